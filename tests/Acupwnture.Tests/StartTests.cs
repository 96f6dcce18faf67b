/*
 * Checks the start flow: the game opens on the splash screen alone, ignores Enter until the prompt
 * shows, and then reaches an eight-entry main menu with the splash removed.
 */
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Acupwnture.Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashShowsFirstAndEnterClaimsThePadForTheMainMenu()
        {
            TestGame game = new TestGame();
                Assert.IsType<SplashScreen>(Assert.Single(game.Screens));

                // Enter before the prompt has faded in is not taken.
                game.Press(Keys.Enter);
                Assert.IsType<SplashScreen>(Assert.Single(game.Screens));

                // Steps until the splash's confirmAlpha reaches 255, presses Enter, then waits for
                // an active main menu.
                MainMenuScreen menu = game.ToMainMenu();
                Assert.Equal(8, TestGame.Field<System.Collections.Generic.List<MenuEntry>>(menu, "menuEntries").Count);
                Assert.Null(game.Screen<SplashScreen>());
        }
    }
}
