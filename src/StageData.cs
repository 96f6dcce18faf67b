/*
 * Holds static state shared by screens: the chosen stage and difficulty, the multipliers derived
 * from them, the running score and time, and five-entry high-score tables for endless mode and
 * five challenges. CalculateStageModifier and CalculateFreezeModifier map the current stage or
 * difficulty to multipliers that game screens read when they are built, so those methods must run
 * first. The Initialize methods fill a table with defaults and save it through SaveState.
 * HighScoreEndless and the BestTimeChallenge methods insert the current score or time into their
 * table when it ranks. All values persist until overwritten.
 */
using System;
using Microsoft.Xna.Framework.GamerServices;

namespace Acupwnture
{
    public static class StageData
    {
        public static int selectedElement;
        public static float difficultyModifier;
        public static float freezeTimerModifier;
        public static float freezeTimerModifierEndless;
        // sets the current stage to easy, stage 1
        public static int stage = 0;

        // used for random attacks when the "Random" setting is selected
        public static int randomAttack = 0;

        // used for random music when the "Random Music" setting is enabled
        public static int randomMusic = 0;

        // shared integer for score data in all stages
        public static int score = 0;

        // shared integer for time data in all stages
        public static float time = 0;

        // modifies the bar requirements based upon difficulty chosen
        public static float stageModifier;

        /// <summary>
        /// This method is called to modify the difficulty by 20% or 10% depending on the user's choice
        /// </summary>
        public static void CalculateStageModifier()
        {
            // if stage is Kony, easy, or stoned
            if (stage == 0 || stage == 5 || stage == 10)
            {
                // Stages fall into five columns by their remainder mod 5, so stage 7 gives 1.0 and
                // stage 13 gives 1.1. Stage 15 gives 1, and any other value leaves stageModifier
                // as it was.
                stageModifier = .8f;
            }
            // if stage is sandstorm, normal, or siren
            else if (stage == 1 || stage == 6 || stage == 11)
            {
                stageModifier = .9f;
            }
            // if stage is kitty, hard, or hyper
            else if (stage == 2 || stage == 7 || stage == 12)
            {
                stageModifier = 1f;
            }
            // if stage is chopper, insane, or snow
            else if (stage == 3 || stage == 8 || stage == 13)
            {
                stageModifier = 1.1f;
            }
            // if stage is virus, cyber, or lion
            else if (stage == 4 || stage == 9 || stage == 14)
            {
                stageModifier = 1.2f;
            }
            // if stage is endless
            else if (stage == 15)
            {
                stageModifier = 1f;
            }
        }

        // freeze timer modifier
        public static void CalculateFreezeModifier()
        {
            // The checks compare floats exactly, so only values equal to these literals match;
            // anything else leaves freezeTimerModifier unchanged. A lower difficulty gives a
            // longer freeze, from 3 at .7 down to 1 at 1.3.
            if (difficultyModifier == .7f)
            {
                freezeTimerModifier = 3f;
            }
            else if (difficultyModifier == 1f)
            {
                freezeTimerModifier = 2f;
            }
            else if (difficultyModifier == 1.2f)
            {
                freezeTimerModifier = 1.5f;
            }
            else if (difficultyModifier == 1.3f)
            {
                freezeTimerModifier = 1.0f;
            }
        }

        // initialize the endless high score list
        public static string[] PlayerName = new string[5];
        /// <summary>
        /// Level and Score are parallel to PlayerName by index, with index 0 holding the highest
        /// score.
        /// </summary>
        public static int[] Level = new int[5];
        public static int[] Score = new int[5];

        public static void InitializeEndless()
        {
            // endless high scores
            PlayerName[0] = "Ava";
            Level[0] = 9;
            Score[0] = 200000;

            PlayerName[1] = "Ben";
            Level[1] = 8;
            Score[1] = 170000;

            PlayerName[2] = "Cleo";
            Level[2] = 7;
            Score[2] = 150000;

            PlayerName[3] = "Drew";
            Level[3] = 5;
            Score[3] = 55000;

            PlayerName[4] = "Eli";
            Level[4] = 2;
            Score[4] = 10200;

            // The defaults are saved at once, so a save made after this holds the reset table.
            SaveState.SaveEndless();
        }

        // initialize the challenge mode 1 high score list
        public static string[] PlayerName1 = new string[5];
        /// <summary>
        /// Time1 is parallel to PlayerName1 and ascending, because a lower time ranks higher.
        /// </summary>
        public static float[] Time1 = new float[5];

        public static void InitializeChallenge1()
        {
            PlayerName1[0] = "Ava";
            Time1[0] = 90;

            PlayerName1[1] = "Ben";
            Time1[1] = 100;

            PlayerName1[2] = "Cleo";
            Time1[2] = 120;

            PlayerName1[3] = "Drew";
            Time1[3] = 140;

            PlayerName1[4] = "Eli";
            Time1[4] = 160;

            // Each challenge initializer saves its table right after filling it, like the endless
            // one.
            SaveState.SaveChallengeOne();
        }

        // initialize the challenge mode 2 high score list
        public static string[] PlayerName2 = new string[5];
        public static float[] Time2 = new float[5];

        public static void InitializeChallenge2()
        {
            PlayerName2[0] = "Ava";
            Time2[0] = 150;

            PlayerName2[1] = "Ben";
            Time2[1] = 180;

            PlayerName2[2] = "Cleo";
            Time2[2] = 200;

            PlayerName2[3] = "Drew";
            Time2[3] = 220;

            PlayerName2[4] = "Eli";
            Time2[4] = 230;

            // Saving here stores the second table's defaults straight away.
            SaveState.SaveChallengeTwo();
        }

        // initialize the challenge mode 3 high score list
        public static string[] PlayerName3 = new string[5];
        public static float[] Time3 = new float[5];

        public static void InitializeChallenge3()
        {
            PlayerName3[0] = "Ava";
            Time3[0] = 160;

            PlayerName3[1] = "Ben";
            Time3[1] = 180;

            PlayerName3[2] = "Cleo";
            Time3[2] = 200;

            PlayerName3[3] = "Drew";
            Time3[3] = 220;

            PlayerName3[4] = "Eli";
            Time3[4] = 240;

            // Defaults for the third challenge go straight to storage.
            SaveState.SaveChallengeThree();
        }

        // initialize the challenge mode 4 high score list
        public static string[] PlayerName4 = new string[5];
        public static float[] Time4 = new float[5];

        public static void InitializeChallenge4()
        {
            PlayerName4[0] = "Ava";
            Time4[0] = 160;

            PlayerName4[1] = "Ben";
            Time4[1] = 180;

            PlayerName4[2] = "Cleo";
            Time4[2] = 200;

            PlayerName4[3] = "Drew";
            Time4[3] = 220;

            PlayerName4[4] = "Eli";
            Time4[4] = 240;

            // The fourth table is written and saved in the same way.
            SaveState.SaveChallengeFour();
        }

        // initialize the challenge mode 5 high score list
        public static string[] PlayerName5 = new string[5];
        public static float[] Time5 = new float[5];

        public static void InitializeChallenge5()
        {
            PlayerName5[0] = "Finn";
            Time5[0] = 190;

            PlayerName5[1] = "Ben";
            Time5[1] = 205;

            PlayerName5[2] = "Cleo";
            Time5[2] = 220;

            PlayerName5[3] = "Drew";
            Time5[3] = 240;

            PlayerName5[4] = "Eli";
            Time5[4] = 250;

            // The fifth table holds its own default times and is saved the same way.
            SaveState.SaveChallengeFive();
        }

        // high score for endless mode
        public static void HighScoreEndless()
        {
            // The score goes above the first entry it strictly beats, so ties rank below the
            // existing entry. With the defaults, 160000 gives index 2; if it beats none, index
            // stays -1 and nothing changes.
            int index = -1;

            for (int i = 0; i < 5; i++)
            {
                if (score > Score[i])
                {
                    index = i;
                    break;
                }
            }

            // With a gamer signed in, the name comes from the gamer at SplashScreen.playerIndex,
            // or "Player" if that slot is null; with none signed in it is always "Player".
            if (Gamer.SignedInGamers.Count > 0)
            {
                if (index > -1)
                {
                    // Entries from index down shift one place, overwriting the last, so the table
                    // keeps five rows.
                    for (int i = 4; i > index; i--)
                    {
                        PlayerName[i] = PlayerName[i - 1];
                        Score[i] = Score[i - 1];
                        Level[i] = Level[i - 1];
                    }

                    if (Gamer.SignedInGamers[SplashScreen.playerIndex] != null)
                    {
                        PlayerName[index] = Gamer.SignedInGamers[SplashScreen.playerIndex].Gamertag;
                    }
                    else
                    {
                        PlayerName[index] = "Player";
                    }

                    Score[index] = score;
                    // Level is stored one-based, so stage 0 shows as level 1.
                    Level[index] = stage + 1;
                }
            }
            else
            {
                if (index > -1)
                {
                    for (int i = 4; i > index; i--)
                    {
                        PlayerName[i] = PlayerName[i - 1];
                        Score[i] = Score[i - 1];
                        Level[i] = Level[i - 1];
                    }

                    PlayerName[index] = "Player";
                    Score[index] = score;
                    Level[index] = stage + 1;
                }
            }
        }

        // high score for challenge 1
        public static void BestTimeChallenge1()
        {
            // The time goes above the first entry it is strictly lower than. With the defaults,
            // 110 gives index 2: the rows at 120 and 140 move down one and 160 is dropped, while a
            // time equal to 90 places second, not first.
            int index = -1;

            for (int i = 0; i < 5; i++)
            {
                if (time < Time1[i])
                {
                    index = i;
                    break;
                }
            }

            // Naming follows the endless table: a gamertag when available, otherwise "Player".
            if (Gamer.SignedInGamers.Count > 0)
            {
                if (index > -1)
                {
                    for (int i = 4; i > index; i--)
                    {
                        PlayerName1[i] = PlayerName1[i - 1];
                        Time1[i] = Time1[i - 1];
                    }

                    if (Gamer.SignedInGamers[SplashScreen.playerIndex] != null)
                    {
                        PlayerName1[index] = Gamer.SignedInGamers[SplashScreen.playerIndex].Gamertag;
                    }
                    else
                    {
                        PlayerName1[index] = "Player";
                    }

                    Time1[index] = time;
                }
            }
            else
            {
                if (index > -1)
                {
                    for (int i = 4; i > index; i--)
                    {
                        PlayerName1[i] = PlayerName1[i - 1];
                        Time1[i] = Time1[i - 1];
                    }

                    PlayerName1[index] = "Player";
                    Time1[index] = time;
                }
            }
        }

        // high score for challenge 2
        public static void BestTimeChallenge2()
        {
            // Same ranking on the second table. Against its defaults, 175 lands at index 1 and
            // pushes 230 off the end.
            int index = -1;

            for (int i = 0; i < 5; i++)
            {
                if (time < Time2[i])
                {
                    index = i;
                    break;
                }
            }

            if (Gamer.SignedInGamers.Count > 0)
            {
                if (index > -1)
                {
                    // The shift runs from the bottom up so each row is copied before it is
                    // overwritten.
                    for (int i = 4; i > index; i--)
                    {
                        PlayerName2[i] = PlayerName2[i - 1];
                        Time2[i] = Time2[i - 1];
                    }

                    if (Gamer.SignedInGamers[SplashScreen.playerIndex] != null)
                    {
                        PlayerName2[index] = Gamer.SignedInGamers[SplashScreen.playerIndex].Gamertag;
                    }
                    else
                    {
                        PlayerName2[index] = "Player";
                    }

                    Time2[index] = time;
                }
            }
            else
            {
                if (index > -1)
                {
                    for (int i = 4; i > index; i--)
                    {
                        PlayerName2[i] = PlayerName2[i - 1];
                        Time2[i] = Time2[i - 1];
                    }

                    PlayerName2[index] = "Player";
                    Time2[index] = time;
                }
            }
        }

        // high score for challenge 3
        public static void BestTimeChallenge3()
        {
            // Against the third table's defaults, 160 equals the top entry and places at index 1,
            // while 159 takes index 0.
            int index = -1;

            for (int i = 0; i < 5; i++)
            {
                if (time < Time3[i])
                {
                    index = i;
                    break;
                }
            }

            if (Gamer.SignedInGamers.Count > 0)
            {
                if (index > -1)
                {
                    for (int i = 4; i > index; i--)
                    {
                        PlayerName3[i] = PlayerName3[i - 1];
                        Time3[i] = Time3[i - 1];
                    }

                    if (Gamer.SignedInGamers[SplashScreen.playerIndex] != null)
                    {
                        PlayerName3[index] = Gamer.SignedInGamers[SplashScreen.playerIndex].Gamertag;
                    }
                    else
                    {
                        PlayerName3[index] = "Player";
                    }

                    Time3[index] = time;
                }
            }
            else
            {
                if (index > -1)
                {
                    for (int i = 4; i > index; i--)
                    {
                        PlayerName3[i] = PlayerName3[i - 1];
                        Time3[i] = Time3[i - 1];
                    }

                    PlayerName3[index] = "Player";
                    Time3[index] = time;
                }
            }
        }

        // high score for challenge 4
        public static void BestTimeChallenge4()
        {
            // Against the fourth table's defaults, a time of 240 or more beats no entry, so index
            // stays -1 and the table is unchanged.
            int index = -1;

            for (int i = 0; i < 5; i++)
            {
                if (time < Time4[i])
                {
                    index = i;
                    break;
                }
            }

            if (Gamer.SignedInGamers.Count > 0)
            {
                if (index > -1)
                {
                    for (int i = 4; i > index; i--)
                    {
                        PlayerName4[i] = PlayerName4[i - 1];
                        Time4[i] = Time4[i - 1];
                    }

                    if (Gamer.SignedInGamers[SplashScreen.playerIndex] != null)
                    {
                        PlayerName4[index] = Gamer.SignedInGamers[SplashScreen.playerIndex].Gamertag;
                    }
                    else
                    {
                        PlayerName4[index] = "Player";
                    }

                    Time4[index] = time;
                }
            }
            else
            {
                if (index > -1)
                {
                    for (int i = 4; i > index; i--)
                    {
                        PlayerName4[i] = PlayerName4[i - 1];
                        Time4[i] = Time4[i - 1];
                    }

                    PlayerName4[index] = "Player";
                    Time4[index] = time;
                }
            }
        }

        // high score for challenge 5
        public static void BestTimeChallenge5()
        {
            // Against the fifth table's defaults, 200 lands at index 1 and the 250 entry is
            // dropped.
            int index = -1;

            for (int i = 0; i < 5; i++)
            {
                if (time < Time5[i])
                {
                    index = i;
                    break;
                }
            }

            if (Gamer.SignedInGamers.Count > 0)
            {
                if (index > -1)
                {
                    for (int i = 4; i > index; i--)
                    {
                        PlayerName5[i] = PlayerName5[i - 1];
                        Time5[i] = Time5[i - 1];
                    }

                    if (Gamer.SignedInGamers[SplashScreen.playerIndex] != null)
                    {
                        PlayerName5[index] = Gamer.SignedInGamers[SplashScreen.playerIndex].Gamertag;
                    }
                    else
                    {
                        PlayerName5[index] = "Player";
                    }

                    Time5[index] = time;
                }
            }
            else
            {
                if (index > -1)
                {
                    for (int i = 4; i > index; i--)
                    {
                        PlayerName5[i] = PlayerName5[i - 1];
                        Time5[i] = Time5[i - 1];
                    }

                    PlayerName5[index] = "Player";
                    // The shared time is read but not reset here, so the caller decides when it
                    // starts over.
                    Time5[index] = time;
                }
            }
        }
    }
}
