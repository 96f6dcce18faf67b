namespace Acupwnture
{
    public static class Program
    {
        /// <summary>
        /// The main entry point for the game.
        /// </summary>
        static void Main(string[] args)
        {
            using (AcupwntureGame game = new AcupwntureGame())
            {
                game.Run();
            }
        }
    }
}
