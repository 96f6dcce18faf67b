using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using System;
using System.IO;
using System.Xml.Serialization;

namespace Acupwnture
{
    /// <summary>
    /// General Save State Class
    /// </summary>
    public class SaveState
    {
        #region Fields
        
        /// <summary>
        /// The delegate that is used to get a storage device.
        /// </summary>
        public delegate void StorageDeviceDelegate(StorageDevice storageDevice);

        /// <summary>
        /// The storage device that will be used for retrieving and saving the game.
        /// </summary>
        static StorageDevice device;

        public static string SaveGameContainerName = "Acupwnture";

        ///<Summary>
        ///Allows loading Storage Device without requiring us to load a delegate
        ///</Summary>
        public static void LoadDevice()
        {
            try
            {
                // The empty callback only forces the device to be chosen and cached; nothing is
                // read or written here.
                GetStorageDevice(
                 delegate(StorageDevice storageDevice) { });
            }
            catch (Exception e)
            {

            }
        }

        #endregion
        #region Saving and Loading

        /// <summary>
        /// Load the player's progress
        /// </summary>
        public static void LoadGame()
        {
            try
            {
                GetStorageDevice(
                   delegate(StorageDevice storageDevice) { DoLoadGame(storageDevice); });
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Performs the actual loading game functionality on an asyc thread.
        /// </summary>
        /// <param name="device">The storage device to load the game from.</param>
        public static void DoLoadGame(StorageDevice device)
        {
            // Open a storage container.
            try
            {
                if (device == null) { return; }
                if (!device.IsConnected) { return; }
                using (StorageContainer container = device.OpenContainer(SaveGameContainerName))
                {
                    //Construct a file path
                    string filePath = Path.Combine(container.Path, "savegame.sav");
                    // Unlike the score tables, a missing save file leaves all progress fields
                    // untouched.
                    if (File.Exists(filePath))
                    {
                        using (FileStream stream = File.OpenRead(filePath))
                        {
                            // Create a new serializer to handle the conversion and 
                            // cast the result into the correct game type
                            XmlSerializer serializer =
                                new XmlSerializer(typeof(SaveGameDescription));
                            // A malformed or truncated file throws here and is swallowed by the
                            // outer catch, leaving StageData partly or wholly unchanged.
                            SaveGameDescription findGame =
                                 (SaveGameDescription)serializer.Deserialize(stream);

                            //Returns loaded game data to Game, loads preferences to settings page
                            StageData.selectedElement = findGame.Element;
                            StageData.stage = findGame.Level;
                            MainMenuScreen.difficulty = findGame.Difficulty;
                            // nofileFound is only cleared here; it stays unchanged when the file
                            // is missing, unreadable or the device is gone.
                            MainMenuScreen.nofileFound = false;

                        }
                    }

                }
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Save the player's progress
        /// </summary>
        public static void SaveGame()
        {
            try
            {
                GetStorageDevice(
                   delegate(StorageDevice device) { DoSaveGame(device); });
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Performs the actual save game functionality on an asyc thread.
        /// </summary>
        /// <param name="device">The storage device to save the game to.</param>
        public static void DoSaveGame(StorageDevice device)
        {
            SaveGameDescription gameData = new SaveGameDescription();
            // The stored level is one past the current stage, so a save taken during stage 3 loads
            // back as stage 4.
            gameData.Level = StageData.stage + 1;
            gameData.Difficulty = MainMenuScreen.difficulty;
            gameData.Element = StageData.selectedElement;
            // Open a storage container.
            try
            {
                if (device == null) { return; }
                if (!device.IsConnected) { return; }
                using (StorageContainer container = device.OpenContainer(SaveGameContainerName))
                {
                    // Get the path of the save game.
                    string fullPath = Path.Combine(container.Path, "savegame.sav");

                    // Open the file, creating it if necessary.
                    FileStream fileStream = File.Open(fullPath, FileMode.Create);
                    try
                    {
                        // Covert the object to XML data and put it in the stream.
                        XmlSerializer serializer =
                            new XmlSerializer(typeof(SaveGameDescription));
                        serializer.Serialize(fileStream, gameData);
                    }
                    finally
                    {
                        // Close the file.
                        fileStream.Close();
                    }
                }
            }
            catch (Exception e)
            {

            }
        }
        #endregion

        #region Save/Load Endless High Scores
        
        /// <summary>
        /// Each array holds exactly five entries, in table order; load and save both copy indices 0
        /// to 4.
        /// </summary>
        [Serializable]
        public class HighScoreData
        {
            public string[] PlayerName;
            public int[] Level;
            public int[] Score;

            public HighScoreData()
            {
                PlayerName = new string[5];
                Level = new int[5];
                Score = new int[5];
            }
        }
        #region Load Endless
        /// <summary>
        /// Load the High Score File
        /// </summary>
        public static void LoadEndless()
        {
            try
            {
                GetStorageDevice(
                   delegate(StorageDevice storageDevice) { DoLoadEndless(storageDevice); });
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Performs the actual loading game functionality on an asyc thread.
        /// </summary>
        /// <param name="device">The storage device to load the game from.</param>
        public static void DoLoadEndless(StorageDevice device)
        {
            // Open a storage container.
            try
            {
                if (device == null) { return; }
                if (!device.IsConnected) { return; }
                using (StorageContainer container = device.OpenContainer(SaveGameContainerName))
                {
                    //Construct a file path
                    string filePath = Path.Combine(container.Path, "endless.sav");
                    if (File.Exists(filePath))
                    {
                        using (FileStream stream = File.OpenRead(filePath))
                        {
                            // Create a new serializer to handle the conversion and 
                            // cast the result into the correct game type
                            XmlSerializer serializer =
                                new XmlSerializer(typeof(HighScoreData));
                            HighScoreData endlessData =
                                 (HighScoreData)serializer.Deserialize(stream);

                            //Returns loaded game data to Game, loads preferences to settings page
                            for (int i = 0; i < 5; i++)
                            {
                                // If a file holds fewer than five entries, the index throws and
                                // the catch leaves the remaining slots as they were.
                                StageData.PlayerName[i] = endlessData.PlayerName[i];
                                StageData.Level[i] = endlessData.Level[i];
                                StageData.Score[i] = endlessData.Score[i];
                            }
                            // endlessFound is set after a load or after defaults are made, but
                            // stays false when no device is connected or reading throws.
                            MainMenuScreen.endlessFound = true;

                        }
                    }
                    else if (!File.Exists(filePath))
                    {
                        // A missing file means the table starts from default values rather than
                        // staying empty.
                        StageData.InitializeEndless();
                        MainMenuScreen.endlessFound = true;
                    }

                }
            }
            catch (Exception e)
            {

            }
        }
        #endregion

        /// <summary>
        /// Save the High Score
        /// </summary>
        public static void SaveEndless()
        {
            try
            {
                GetStorageDevice(
                   delegate(StorageDevice device) { DoSaveEndless(device); });
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Performs the actual high score save functionality on an asyc thread.
        /// </summary>
        /// <param name="device">The storage device to save the score to.</param>
        public static void DoSaveEndless(StorageDevice device)
        {
            HighScoreData highScoreData = new HighScoreData();
            for (int i = 0; i < 5; i++)
            {
                highScoreData.PlayerName[i] = StageData.PlayerName[i];
                highScoreData.Level[i] = StageData.Level[i];
                highScoreData.Score[i] = StageData.Score[i];
            }
            // Open a storage container.
            try
            {
                if (device == null) { return; }
                if (!device.IsConnected) { return; }
                using (StorageContainer container = device.OpenContainer(SaveGameContainerName))
                {
                    // Get the path of the save game.
                    string fullPath = Path.Combine(container.Path, "endless.sav");

                    // Open the file, creating it if necessary.
                    FileStream fileStream = File.Open(fullPath, FileMode.Create);
                    try
                    {
                        // Covert the object to XML data and put it in the stream.
                        XmlSerializer serializer =
                            new XmlSerializer(typeof(HighScoreData));
                        serializer.Serialize(fileStream, highScoreData);
                    }
                    finally
                    {
                        // Close the file.
                        fileStream.Close();
                    }
                }
            }
            catch (Exception e)
            {

            }
        }
        #endregion

        #region Save/Load Challenges

        /// <summary>
        /// These five classes share one layout, so a file saved for one challenge also deserializes
        /// as another.
        /// </summary>
        public class ChallengeOne
        {
            public string[] PlayerName;
            public float[] Time;
            /// <summary>
            /// Count is never set or copied by the code here, so it is serialized with its default
            /// value.
            /// </summary>
            public int Count;

            public ChallengeOne()
            {
                PlayerName = new string[5];
                Time = new float[5];
            }
        }
        public class ChallengeTwo
        {
            public string[] PlayerName;
            public float[] Time;

            public ChallengeTwo()
            {
                PlayerName = new string[5];
                Time = new float[5];
            }
        }
        public class ChallengeThree
        {
            public string[] PlayerName;
            public float[] Time;

            public ChallengeThree()
            {
                PlayerName = new string[5];
                Time = new float[5];
            }
        }
        public class ChallengeFour
        {
            public string[] PlayerName;
            public float[] Time;

            public ChallengeFour()
            {
                PlayerName = new string[5];
                Time = new float[5];
            }
        }
        public class ChallengeFive
        {
            public string[] PlayerName;
            public float[] Time;

            public ChallengeFive()
            {
                PlayerName = new string[5];
                Time = new float[5];
            }
        }

        #region Load Challenges
        /// <summary>
        /// Load the Challenge One Score file
        /// </summary>
        public static void LoadChallengeOne()
        {
            try
            {
                GetStorageDevice(
                   delegate(StorageDevice storageDevice) { DoLoadChallengeOne(storageDevice); });
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Performs the actual loading of the Challenge One Scores
        /// </summary>
        /// <param name="device">The storage device to load the scores from.</param>
        public static void DoLoadChallengeOne(StorageDevice device)
        {
            // Open a storage container.
            try
            {
                if (device == null) { return; }
                if (!device.IsConnected) { return; }
                using (StorageContainer container = device.OpenContainer(SaveGameContainerName))
                {
                    //Construct a file path
                    string filePath = Path.Combine(container.Path, "challenge1.sav");
                    if (File.Exists(filePath))
                    {
                        using (FileStream stream = File.OpenRead(filePath))
                        {
                            // Create a new serializer to handle the conversion and 
                            // cast the result into the correct game type
                            XmlSerializer serializer =
                                new XmlSerializer(typeof(ChallengeOne));
                            ChallengeOne challengeData =
                                 (ChallengeOne)serializer.Deserialize(stream);

                            //Returns loaded game data to Game, loads preferences to settings page
                            for (int i = 0; i < 5; i++)
                            {
                                // The challenge tables use their own StageData arrays, the
                                // numbered suffix matching the challenge and its file name.
                                StageData.PlayerName1[i] = challengeData.PlayerName[i];
                                StageData.Time1[i] = challengeData.Time[i];

                            }
                            MainMenuScreen.challengeOneFound = true;

                        }
                    }
                    else if (!File.Exists(filePath))
                    {
                        StageData.InitializeChallenge1();
                        // Each found flag is set on both the loaded and the defaulted path, so it
                        // only stays false when loading fails.
                        MainMenuScreen.challengeOneFound = true;
                    }

                }
            }
            catch (Exception e)
            {

            }
        }
        #endregion

        /// <summary>
        /// Save the High Score
        /// </summary>
        public static void SaveChallengeOne()
        {
            try
            {
                GetStorageDevice(
                   delegate(StorageDevice device) { DoSaveChallengeOne(device); });
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Performs the actual high score save functionality on an asyc thread.
        /// </summary>
        /// <param name="device">The storage device to save the score to.</param>
        public static void DoSaveChallengeOne(StorageDevice device)
        {
            ChallengeOne challengeData = new ChallengeOne();
            for (int i = 0; i < 5; i++)
            {
                challengeData.PlayerName[i] = StageData.PlayerName1[i];
                challengeData.Time[i] = StageData.Time1[i];
            }
            // Open a storage container.
            try
            {
                if (device == null) { return; }
                if (!device.IsConnected) { return; }
                using (StorageContainer container = device.OpenContainer(SaveGameContainerName))
                {
                    // Get the path of the save game.
                    string fullPath = Path.Combine(container.Path, "challenge1.sav");

                    // Open the file, creating it if necessary.
                    FileStream fileStream = File.Open(fullPath, FileMode.Create);
                    try
                    {
                        // Covert the object to XML data and put it in the stream.
                        XmlSerializer serializer =
                            new XmlSerializer(typeof(ChallengeOne));
                        serializer.Serialize(fileStream, challengeData);
                    }
                    finally
                    {
                        // Close the file.
                        fileStream.Close();
                    }
                }
            }
            catch (Exception e)
            {

            }
        }
        #region Load Challenge Two
        /// <summary>
        /// Load the Challenge Two Score file
        /// </summary>
        public static void LoadChallengeTwo()
        {
            try
            {
                GetStorageDevice(
                   delegate(StorageDevice storageDevice) { DoLoadChallengeTwo(storageDevice); });
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Performs the actual loading of the Challenge Two Scores
        /// </summary>
        /// <param name="device">The storage device to load the scores from.</param>
        public static void DoLoadChallengeTwo(StorageDevice device)
        {
            // Open a storage container.
            try
            {
                if (device == null) { return; }
                if (!device.IsConnected) { return; }
                using (StorageContainer container = device.OpenContainer(SaveGameContainerName))
                {
                    //Construct a file path
                    string filePath = Path.Combine(container.Path, "challenge2.sav");
                    if (File.Exists(filePath))
                    {
                        using (FileStream stream = File.OpenRead(filePath))
                        {
                            // Create a new serializer to handle the conversion and 
                            // cast the result into the correct game type
                            XmlSerializer serializer =
                                new XmlSerializer(typeof(ChallengeTwo));
                            ChallengeTwo challengeData =
                                 (ChallengeTwo)serializer.Deserialize(stream);

                            //Returns loaded game data to Game, loads preferences to settings page
                            for (int i = 0; i < 5; i++)
                            {
                                StageData.PlayerName2[i] = challengeData.PlayerName[i];
                                StageData.Time2[i] = challengeData.Time[i];
                            }
                            MainMenuScreen.challengeTwoFound = true;

                        }
                    }
                    else if (!File.Exists(filePath))
                    {
                        StageData.InitializeChallenge2();
                        MainMenuScreen.challengeTwoFound = true;
                    }

                }
            }
            catch (Exception e)
            {

            }
        }
        #endregion

        /// <summary>
        /// Save the High Score
        /// </summary>
        public static void SaveChallengeTwo()
        {
            try
            {
                GetStorageDevice(
                   delegate(StorageDevice device) { DoSaveChallengeTwo(device); });
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Performs the actual high score save functionality on an asyc thread.
        /// </summary>
        /// <param name="device">The storage device to save the score to.</param>
        public static void DoSaveChallengeTwo(StorageDevice device)
        {
            ChallengeTwo challengeData = new ChallengeTwo();
            for (int i = 0; i < 5; i++)
            {
                challengeData.PlayerName[i] = StageData.PlayerName2[i];
                challengeData.Time[i] = StageData.Time2[i];
            }
            // Open a storage container.
            try
            {
                if (device == null) { return; }
                if (!device.IsConnected) { return; }
                using (StorageContainer container = device.OpenContainer(SaveGameContainerName))
                {
                    // Get the path of the save game.
                    string fullPath = Path.Combine(container.Path, "challenge2.sav");

                    // Open the file, creating it if necessary.
                    FileStream fileStream = File.Open(fullPath, FileMode.Create);
                    try
                    {
                        // Covert the object to XML data and put it in the stream.
                        XmlSerializer serializer =
                            new XmlSerializer(typeof(ChallengeTwo));
                        serializer.Serialize(fileStream, challengeData);
                    }
                    finally
                    {
                        // Close the file.
                        fileStream.Close();
                    }
                }
            }
            catch (Exception e)
            {

            }
        }

        #region Load Challenge Three
        /// <summary>
        /// Load the Challenge Three Score file
        /// </summary>
        public static void LoadChallengeThree()
        {
            try
            {
                GetStorageDevice(
                   delegate(StorageDevice storageDevice) { DoLoadChallengeThree(storageDevice); });
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Performs the actual loading of the Challenge Three Scores
        /// </summary>
        /// <param name="device">The storage device to load the scores from.</param>
        public static void DoLoadChallengeThree(StorageDevice device)
        {
            // Open a storage container.
            try
            {
                if (device == null) { return; }
                if (!device.IsConnected) { return; }
                using (StorageContainer container = device.OpenContainer(SaveGameContainerName))
                {
                    //Construct a file path
                    string filePath = Path.Combine(container.Path, "challenge3.sav");
                    if (File.Exists(filePath))
                    {
                        using (FileStream stream = File.OpenRead(filePath))
                        {
                            // Create a new serializer to handle the conversion and 
                            // cast the result into the correct game type
                            XmlSerializer serializer =
                                new XmlSerializer(typeof(ChallengeThree));
                            ChallengeThree challengeData =
                                 (ChallengeThree)serializer.Deserialize(stream);

                            //Returns loaded game data to Game, loads preferences to settings page
                            for (int i = 0; i < 5; i++)
                            {
                                StageData.PlayerName3[i] = challengeData.PlayerName[i];
                                StageData.Time3[i] = challengeData.Time[i];
                            }
                            MainMenuScreen.challengeThreeFound = true;
                        }
                    }
                    else if (!File.Exists(filePath))
                    {
                        StageData.InitializeChallenge3();
                        MainMenuScreen.challengeThreeFound = true;
                    }

                }
            }
            catch (Exception e)
            {

            }
        }
        #endregion

        /// <summary>
        /// Save the High Score
        /// </summary>
        public static void SaveChallengeThree()
        {
            try
            {
                GetStorageDevice(
                   delegate(StorageDevice device) { DoSaveChallengeThree(device); });
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Performs the actual high score save functionality on an asyc thread.
        /// </summary>
        /// <param name="device">The storage device to save the score to.</param>
        public static void DoSaveChallengeThree(StorageDevice device)
        {
            ChallengeThree challengeData = new ChallengeThree();
            for (int i = 0; i < 5; i++)
            {
                challengeData.PlayerName[i] = StageData.PlayerName3[i];
                challengeData.Time[i] = StageData.Time3[i];
            }
            // Open a storage container.
            try
            {
                if (device == null) { return; }
                if (!device.IsConnected) { return; }
                using (StorageContainer container = device.OpenContainer(SaveGameContainerName))
                {
                    // Get the path of the save game.
                    string fullPath = Path.Combine(container.Path, "challenge3.sav");

                    // Open the file, creating it if necessary.
                    FileStream fileStream = File.Open(fullPath, FileMode.Create);
                    try
                    {
                        // Covert the object to XML data and put it in the stream.
                        XmlSerializer serializer =
                            new XmlSerializer(typeof(ChallengeThree));
                        serializer.Serialize(fileStream, challengeData);
                    }
                    finally
                    {
                        // Close the file.
                        fileStream.Close();
                    }
                }
            }
            catch (Exception e)
            {

            }
        }

        #region Load Challenge Four
        /// <summary>
        /// Load the Challenge Four Score file
        /// </summary>
        public static void LoadChallengeFour()
        {
            try
            {
                GetStorageDevice(
                   delegate(StorageDevice storageDevice) { DoLoadChallengeFour(storageDevice); });
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Performs the actual loading of the Challenge Four Scores
        /// </summary>
        /// <param name="device">The storage device to load the scores from.</param>
        public static void DoLoadChallengeFour(StorageDevice device)
        {
            // Open a storage container.
            try
            {
                if (device == null) { return; }
                if (!device.IsConnected) { return; }
                using (StorageContainer container = device.OpenContainer(SaveGameContainerName))
                {
                    //Construct a file path
                    string filePath = Path.Combine(container.Path, "challenge4.sav");
                    if (File.Exists(filePath))
                    {
                        using (FileStream stream = File.OpenRead(filePath))
                        {
                            // Create a new serializer to handle the conversion and 
                            // cast the result into the correct game type
                            XmlSerializer serializer =
                                new XmlSerializer(typeof(ChallengeFour));
                            ChallengeFour challengeData =
                                 (ChallengeFour)serializer.Deserialize(stream);

                            //Returns loaded game data to Game, loads preferences to settings page
                            for (int i = 0; i < 5; i++)
                            {
                                StageData.PlayerName4[i] = challengeData.PlayerName[i];
                                StageData.Time4[i] = challengeData.Time[i];
                            }
                            MainMenuScreen.challengeFourFound = true;
                        }
                    }
                    else if (!File.Exists(filePath))
                    {
                        StageData.InitializeChallenge4();
                        MainMenuScreen.challengeFourFound = true;
                    }

                }
            }
            catch (Exception e)
            {

            }
        }
        #endregion

        /// <summary>
        /// Save the High Score
        /// </summary>
        public static void SaveChallengeFour()
        {
            try
            {
                GetStorageDevice(
                   delegate(StorageDevice device) { DoSaveChallengeFour(device); });
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Performs the actual high score save functionality on an asyc thread.
        /// </summary>
        /// <param name="device">The storage device to save the score to.</param>
        public static void DoSaveChallengeFour(StorageDevice device)
        {
            ChallengeFour challengeData = new ChallengeFour();
            for (int i = 0; i < 5; i++)
            {
                challengeData.PlayerName[i] = StageData.PlayerName4[i];
                challengeData.Time[i] = StageData.Time4[i];
            }
            // Open a storage container.
            try
            {
                if (device == null) { return; }
                if (!device.IsConnected) { return; }
                using (StorageContainer container = device.OpenContainer(SaveGameContainerName))
                {
                    // Get the path of the save game.
                    string fullPath = Path.Combine(container.Path, "challenge4.sav");

                    // Open the file, creating it if necessary.
                    FileStream fileStream = File.Open(fullPath, FileMode.Create);
                    try
                    {
                        // Covert the object to XML data and put it in the stream.
                        XmlSerializer serializer =
                            new XmlSerializer(typeof(ChallengeFour));
                        serializer.Serialize(fileStream, challengeData);
                    }
                    finally
                    {
                        // Close the file.
                        fileStream.Close();
                    }
                }
            }
            catch (Exception e)
            {

            }
        }

        #region Load Challenge Five
        /// <summary>
        /// Load the Challenge Five Score file
        /// </summary>
        public static void LoadChallengeFive()
        {
            try
            {
                GetStorageDevice(
                   delegate(StorageDevice storageDevice) { DoLoadChallengeFive(storageDevice); });
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Performs the actual loading of the Challenge Five Scores
        /// </summary>
        /// <param name="device">The storage device to load the scores from.</param>
        public static void DoLoadChallengeFive(StorageDevice device)
        {
            // Open a storage container.
            try
            {
                if (device == null) { return; }
                if (!device.IsConnected) { return; }
                using (StorageContainer container = device.OpenContainer(SaveGameContainerName))
                {
                    //Construct a file path
                    string filePath = Path.Combine(container.Path, "challenge5.sav");
                    if (File.Exists(filePath))
                    {
                        using (FileStream stream = File.OpenRead(filePath))
                        {
                            // Create a new serializer to handle the conversion and 
                            // cast the result into the correct game type
                            XmlSerializer serializer =
                                new XmlSerializer(typeof(ChallengeFive));
                            ChallengeFive challengeData =
                                 (ChallengeFive)serializer.Deserialize(stream);

                            //Returns loaded game data to Game, loads preferences to settings page
                            for (int i = 0; i < 5; i++)
                            {
                                StageData.PlayerName5[i] = challengeData.PlayerName[i];
                                StageData.Time5[i] = challengeData.Time[i];
                            }
                            MainMenuScreen.challengeFiveFound = true;
                        }
                    }
                    else if (!File.Exists(filePath))
                    {
                        StageData.InitializeChallenge5();
                        MainMenuScreen.challengeFiveFound = true;
                    }

                }
            }
            catch (Exception e)
            {

            }
        }
        #endregion

        /// <summary>
        /// Save the High Score
        /// </summary>
        public static void SaveChallengeFive()
        {
            try
            {
                GetStorageDevice(
                   delegate(StorageDevice device) { DoSaveChallengeFive(device); });
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Performs the actual high score save functionality on an asyc thread.
        /// </summary>
        /// <param name="device">The storage device to save the score to.</param>
        public static void DoSaveChallengeFive(StorageDevice device)
        {
            ChallengeFive challengeData = new ChallengeFive();
            for (int i = 0; i < 5; i++)
            {
                challengeData.PlayerName[i] = StageData.PlayerName5[i];
                challengeData.Time[i] = StageData.Time5[i];
            }
            // Open a storage container.
            try
            {
                if (device == null) { return; }
                if (!device.IsConnected) { return; }
                using (StorageContainer container = device.OpenContainer(SaveGameContainerName))
                {
                    // Get the path of the save game.
                    string fullPath = Path.Combine(container.Path, "challenge5.sav");

                    // Open the file, creating it if necessary.
                    FileStream fileStream = File.Open(fullPath, FileMode.Create);
                    try
                    {
                        // Covert the object to XML data and put it in the stream.
                        XmlSerializer serializer =
                            new XmlSerializer(typeof(ChallengeFive));
                        serializer.Serialize(fileStream, challengeData);
                    }
                    finally
                    {
                        // Close the file.
                        fileStream.Close();
                    }
                }
            }
            catch (Exception e)
            {

            }
        }

        #endregion

        #region Retrieval
        /// <summary>
        /// Gets the storage device.
        /// </summary>
        /// <param name="retrievalDelegate">The retrieval delegate.</param>
        public static void GetStorageDevice(StorageDeviceDelegate retrievalDelegate)
        {
            // tryLoad stays true when the selector is shown or no device is chosen; it is cleared
            // only when a connected device was already cached and the callback ran inline.
            MainMenuScreen.tryLoad = true;
            try
            {
                // Make sure a valid delegate was passed.
                if (retrievalDelegate == null) { throw new ArgumentNullException("retrievalDelegate"); }

                // Sure a storage device is selected.
                if (device != null && device.IsConnected)
                {
                    // With a cached, connected device the callback runs at once on the calling
                    // thread, so Load and Save finish before GetStorageDevice returns.
                    retrievalDelegate(device);
                    MainMenuScreen.tryLoad = false;
                }
                else
                {
                    // A cached device that has been disconnected is dropped so the selector is
                    // asked for a fresh one.
                    device = null;

                    // Since we may have to wait for the user to select a storage device,
                    // we pass the delegate to the asyncronous callback so we can retrieve it
                    // later.
                    if (!Guide.IsVisible)
                    {
                        // If the Guide is already visible, no selector is opened and the callback
                        // is never run, so the request is lost rather than queued.
                        Guide.BeginShowStorageDeviceSelector(
                            new AsyncCallback(GetStorageDeviceResult), retrievalDelegate);
                    }
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Handles the retrieval of a storage device.
        /// </summary>
        /// <param name="result">The result.</param>
        static void GetStorageDeviceResult(IAsyncResult result)
        {
            // Make sure the state of the result is valid.
            if (result == null || !result.IsCompleted)
            {
                // Without a completed result there is no device to fetch, and the callback is not
                // run.
                return;
            }

            // Retrieve the storage device that was selected.
            device = Guide.EndShowStorageDeviceSelector(result);

            // Validate that we have a device that was selected and is connected.
            if (device != null && device.IsConnected)
            {
                // Parse the state which is the delegate that we passed in.
                StorageDeviceDelegate retrievalDelegate = result.AsyncState as StorageDeviceDelegate;
                if (retrievalDelegate != null)
                {
                    // This runs on the selector's callback thread, not the game thread, so the Do
                    // methods may change static game state while the game is updating.
                    retrievalDelegate(device);
                }
            }
        }

        #endregion

    }
}
