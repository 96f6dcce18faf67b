/*
 * Shows an animated preview of the next stage on a tower backdrop and then loads the matching
 * gameplay screen. The constructor takes the chosen element and a stage number from 0 to 15. The
 * first Update fills the label strings and texture-index tables for that pair. After that, each
 * Update call steps the scroll, fade and hold counters, and Draw reads them to lay out the current
 * tier. When the black fade completes, Update calls ExitScreen and then SelectStage, which passes
 * the next screens to LoadingScreen.Load. LoadContent must run before the first Draw, because it
 * loads every texture and sets the two anchors all positions are measured from.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Acupwnture
{
    /// <summary>
    /// Stages fall into five layouts. Stages 0–4 are one column of five single-element steps.
    /// Stages 5–9 are a five-column, two-row tier, and 10–12 a three-column, two-row tier. Stages
    /// 13–14 are a two-column tier with each pair side by side, and stage 15 is a lone symbol at
    /// the top. The first stage of each dual group scrolls the backdrop and fades its tier in,
    /// while the other dual stages start with both finished. Stage 15 jumps the backdrop but still
    /// fades its symbol in.
    /// </summary>
    public class IntroStageScreen : GameScreen
    {
        /// <summary>
        /// Compared against (int)Element values in SelectStage, CalculateString and
        /// CalculateSymbols. A value matching none of the five leaves the strings empty and the
        /// symbol indices at zero, and SelectStage then loads nothing.
        /// </summary>
        int selectedElement;
        /// <summary>
        /// Stage index, expected from 0 to 15. It selects the row in all three lookup tables and,
        /// through its range, which branch Update and Draw take. A value above 15 matches no branch
        /// in either method.
        /// </summary>
        int stage;

        /// <summary>
        /// Tower backdrop, drawn first in every frame so all labels and symbols land on top of it.
        /// </summary>
        Texture2D backgroundTexture;
        /// <summary>
        /// Set to (0, -720) by LoadContent and never changed afterwards. Draw adds
        /// backgroundIncrement to its Y, so the texture's top edge sits 720 pixels above the screen
        /// until the increment grows.
        /// </summary>
        Vector2 backgroundPosition;
        /// <summary>
        /// How far the backdrop has slid down, in pixels. It starts at the field default of 0 and
        /// settles on 200 for stages 5–9, 440 for 10–12 and 720 for 13–15. The dual and void
        /// headers add it to their Y so they move together with the backdrop.
        /// </summary>
        int backgroundIncrement;
        /// <summary>
        /// Set once the current tier's scroll has reached its target. Until then tierAlpha cannot
        /// rise, so the tier's symbols fade in only after the motion stops.
        /// </summary>
        bool scrollDone;

        /// <summary>
        /// Symbol textures indexed 0 to 5 in the load order fire, metal, rock, water, tree, qi.
        /// Every number stored in singleSymbol, doubleSymbol1 and doubleSymbol2 is an index into
        /// this order.
        /// </summary>
        Texture2D[] symbols;
        /// <summary>
        /// Highlight textures in the same index order as symbols. One index from the symbol tables
        /// therefore picks both a symbol and its matching glow.
        /// </summary>
        Texture2D[] glow;

        /// <summary>
        /// Seconds summed from ElapsedGameTime once elementAlpha has reached 250; the black fade
        /// starts when it passes 2. It is only ever increased, never reset.
        /// </summary>
        float timer;

        /// <summary>
        /// Label for the single stages 0–4 and for stage 15. CalculateString leaves it empty for
        /// stages 5–14.
        /// </summary>
        string singleString;
        /// <summary>
        /// Upper label of a dual stage (the left one for stages 13–14). It stays empty for stages
        /// 0–4 and 15.
        /// </summary>
        string doubleString1;
        /// <summary>
        /// Lower label of a dual stage (the right one for stages 13–14), always set by
        /// CalculateString together with doubleString1.
        /// </summary>
        string doubleString2;

        /// <summary>
        /// Opacity of the current stage's label and glow. It rises by 2 per Update from 0 and stops
        /// at 250, a multiple of the step, so the equality test for 250 is met after exactly 125
        /// calls.
        /// </summary>
        int elementAlpha;
        /// <summary>
        /// Opacity of the tier symbols in the dual and void layouts. It rises by 5 to exactly 255,
        /// taking 51 steps. Reaching 255 unlocks the label fade in the shared block of Update. For
        /// stages 0–4 it stays 0, which keeps that block from running.
        /// </summary>
        int tierAlpha;

        /// <summary>
        /// Guards the table lookup so it runs once, on the first Update, rather than every frame.
        /// </summary>
        bool stringsCalculated;
        /// <summary>
        /// Symbol index for each single step. Entries 0–4 match stages 0–4, and entry 5 holds the
        /// index that stage 15 draws.
        /// </summary>
        int[] singleSymbol;
        /// <summary>
        /// Entry k is the upper symbol of stage k + 5. Entries 0–4 feed stages 5–9, entries 5–7
        /// feed 10–12, and entries 8–9 feed 13–14.
        /// </summary>
        int[] doubleSymbol1;
        /// <summary>
        /// Partner of doubleSymbol1 at the same index: the lower symbol of each pair, or the
        /// right-hand one for stages 13–14.
        /// </summary>
        int[] doubleSymbol2;

        /// <summary>
        /// Anchor of the bottom step. The single column rises 80 pixels per step from here, and
        /// every other layout's glows and symbols are fixed offsets from it.
        /// </summary>
        Vector2 stairsPosition;
        /// <summary>
        /// Anchor for stage labels: 130 pixels right of stairsPosition on the same 640 row.
        /// </summary>
        Vector2 stairsStringPosition;

        /// <summary>
        /// Header texts, reassigned inside each Draw branch before they are drawn, so the empty
        /// strings set by the constructor are never displayed.
        /// </summary>
        string cycle;
        string cycle2;

        /// <summary>
        /// Opacity passed to the back-buffer fade at the end of Draw. It relies on the field
        /// default of 0 and rises by 5, reaching 255 after 51 steps. That is the call in which
        /// Update exits this screen and requests the next one.
        /// </summary>
        int transitionAlpha;

        /// <summary>
        /// Stores the element and stage and zeroes the counters. The lookup tables are filled
        /// later, on the first Update. backgroundIncrement and transitionAlpha are not set here and
        /// keep their default of zero.
        /// </summary>
        public IntroStageScreen(int selectedElement, int stage)
        {
            this.selectedElement = selectedElement;
            this.stage = stage;

            // Forces the first Update to run CalculateString and CalculateSymbols.
            stringsCalculated = false;

            elementAlpha = 0;
            tierAlpha = 0;

            singleString = "";
            doubleString1 = "";
            doubleString2 = "";

            // Sizes follow the layouts: six single entries (stages 0–4 plus stage 15) and ten dual
            // pairs (stages 5–14). Until CalculateSymbols runs, every entry is 0, the fire
            // texture's index.
            singleSymbol = new int[6];
            doubleSymbol1 = new int[10];
            doubleSymbol2 = new int[10];

            timer = 0;

            // Cleared so stage 5, 10 and 13 must finish their own scroll before tierAlpha can
            // rise.
            scrollDone = false;
            cycle = "";
            cycle2 = "";
        }

        /// <summary>
        /// Loads the textures through the game's shared ContentManager. It places both anchors from
        /// the viewport width, so the layout centres horizontally while every row uses fixed pixel
        /// heights.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;

            backgroundTexture = content.Load<Texture2D>("Graphics/Tower/Tower");
            // Starting 720 pixels up pairs with backgroundIncrement's range of 0 to 720. At the
            // final value of 720, Draw puts the texture's top edge at Y 0.
            backgroundPosition = new Vector2(0, -720);

            symbols = new Texture2D[6];

            // This load order fixes the meaning of every index written in CalculateSymbols.
            // Reordering these lines would change which symbol each stage shows without any other
            // code noticing.
            symbols[0] = content.Load<Texture2D>("Graphics/Tower/fireSym");
            symbols[1] = content.Load<Texture2D>("Graphics/Tower/metalSym");
            symbols[2] = content.Load<Texture2D>("Graphics/Tower/rockSym");
            symbols[3] = content.Load<Texture2D>("Graphics/Tower/waterSym");
            symbols[4] = content.Load<Texture2D>("Graphics/Tower/treeSym");
            symbols[5] = content.Load<Texture2D>("Graphics/Tower/qiSym");

            // Loaded in exactly the same order as symbols, so index k names the same element in
            // both arrays.
            glow = new Texture2D[6];

            glow[0] = content.Load<Texture2D>("Graphics/Tower/fireGlow");
            glow[1] = content.Load<Texture2D>("Graphics/Tower/metalGlow");
            glow[2] = content.Load<Texture2D>("Graphics/Tower/rockGlow");
            glow[3] = content.Load<Texture2D>("Graphics/Tower/waterGlow");
            glow[4] = content.Load<Texture2D>("Graphics/Tower/treeGlow");
            glow[5] = content.Load<Texture2D>("Graphics/Tower/qiGlow");

            // On a 1280-wide viewport this gives (610, 640) for the symbols and (740, 640) for the
            // labels. Stage 4 of the single column then sits at Y 640 - 4 × 80 = 320.
            stairsPosition = new Vector2(viewport.Width / 2f - 30, 640);
            stairsStringPosition = new Vector2(viewport.Width / 2f + 100, 640);            
        }

        /// <summary>
        /// Chooses the gameplay screen for this element and stage and passes it to
        /// LoadingScreen.Load. Every case lists a GamePlaySetUpScreen after the gameplay screen.
        /// Each element's cases follow the same order as its branch in CalculateString, so the
        /// label just shown matches the level that loads. A dual label containing Stone pairs with
        /// a screen whose name uses Earth. Called from Update in the same call as ExitScreen.
        /// </summary>
        public void SelectStage()
        {
            // Each element's sixteen stages visit the five single-element screens, the ten
            // two-element screens and the Space screen once each. Stages 5–9 always use the same
            // five pairs, in a rotation of the Fire order, and stages 10–14 use the other five.
            switch (selectedElement)
            {
                case (int)Element.Fire:
                    {
                        // Stages 0–4 load single-element screens, 5–14 the two-element screens,
                        // and 15 the Space screen.
                        switch (stage)
                        {
                            case 0:
                                // Only stage 0 can add TutorialOne to the load list, and only on
                                // Easy or Normal. Any other difficulty value loads the same stage
                                // without it.
                                if (MainMenuScreen.difficulty == Difficulty.Easy || MainMenuScreen.difficulty == Difficulty.Normal)
                                    LoadingScreen.Load(ScreenManager, true, new WoodGamePlayScreen(), new GamePlaySetUpScreen(), new TutorialOne());
                                else
                                    LoadingScreen.Load(ScreenManager, true, new WoodGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            // Stages 1–4 pass just the gameplay screen and the setup screen,
                            // whatever the difficulty.
                            case 1:
                                LoadingScreen.Load(ScreenManager, true, new MetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 2:
                                LoadingScreen.Load(ScreenManager, true, new FireGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 3:
                                LoadingScreen.Load(ScreenManager, true, new WaterGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 4:
                                LoadingScreen.Load(ScreenManager, true, new StoneGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            // Stage 5 always pairs the chosen element with one other. For Fire it
                            // is FireWood, matching the Fire and Wood labels CalculateString gives
                            // this stage.
                            case 5:
                                LoadingScreen.Load(ScreenManager, true, new FireWoodGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 6:
                                LoadingScreen.Load(ScreenManager, true, new WaterWoodGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 7:
                                LoadingScreen.Load(ScreenManager, true, new WaterMetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            // CalculateString labels Fire stage 8 as Stone over Metal, and this
                            // case loads EarthMetalGamePlayScreen for it.
                            case 8:
                                LoadingScreen.Load(ScreenManager, true, new EarthMetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 9:
                                LoadingScreen.Load(ScreenManager, true, new FireEarthGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 10:
                                LoadingScreen.Load(ScreenManager, true, new WoodMetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 11:
                                LoadingScreen.Load(ScreenManager, true, new FireMetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 12:
                                LoadingScreen.Load(ScreenManager, true, new WoodEarthGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 13:
                                LoadingScreen.Load(ScreenManager, true, new FireWaterGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 14:
                                LoadingScreen.Load(ScreenManager, true, new WaterEarthGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            // Stage 15 leads to the same SpaceGamePlayScreen from every element.
                            case 15:
                                LoadingScreen.Load(ScreenManager, true, new SpaceGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                        }
                    } break;

                // Metal's single stages run Stone, Wood, Metal, Fire, Water. Its dual stages use
                // the same ten screens as Fire's in a different order.
                case (int)Element.Metal:
                    {
                        switch (stage)
                        {
                            case 0:
                                // Metal's stage 0 is the Stone screen, the level Fire reaches at
                                // stage 4. The tutorial rule is the same as in every other
                                // element.
                                if (MainMenuScreen.difficulty == Difficulty.Easy || MainMenuScreen.difficulty == Difficulty.Normal)
                                    LoadingScreen.Load(ScreenManager, true, new StoneGamePlayScreen(), new GamePlaySetUpScreen(), new TutorialOne());
                                else
                                    LoadingScreen.Load(ScreenManager, true, new StoneGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 1:
                                LoadingScreen.Load(ScreenManager, true, new WoodGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 2:
                                LoadingScreen.Load(ScreenManager, true, new MetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 3:
                                LoadingScreen.Load(ScreenManager, true, new FireGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 4:
                                LoadingScreen.Load(ScreenManager, true, new WaterGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 5:
                                LoadingScreen.Load(ScreenManager, true, new EarthMetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 6:
                                LoadingScreen.Load(ScreenManager, true, new FireEarthGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 7:
                                LoadingScreen.Load(ScreenManager, true, new FireWoodGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 8:
                                LoadingScreen.Load(ScreenManager, true, new WaterWoodGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 9:
                                LoadingScreen.Load(ScreenManager, true, new WaterMetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 10:
                                LoadingScreen.Load(ScreenManager, true, new WoodEarthGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 11:
                                LoadingScreen.Load(ScreenManager, true, new WoodMetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 12:
                                LoadingScreen.Load(ScreenManager, true, new WaterEarthGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 13:
                                LoadingScreen.Load(ScreenManager, true, new FireMetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 14:
                                LoadingScreen.Load(ScreenManager, true, new FireWaterGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 15:
                                LoadingScreen.Load(ScreenManager, true, new SpaceGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                        }
                    } break;

                // Earth starts with the Fire screen. Its own element's single stage, Stone, falls
                // on stage 2.
                case (int)Element.Earth:
                    {
                        switch (stage)
                        {
                            case 0:
                                if (MainMenuScreen.difficulty == Difficulty.Easy || MainMenuScreen.difficulty == Difficulty.Normal)
                                    LoadingScreen.Load(ScreenManager, true, new FireGamePlayScreen(), new GamePlaySetUpScreen(), new TutorialOne());
                                else
                                    LoadingScreen.Load(ScreenManager, true, new FireGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 1:
                                LoadingScreen.Load(ScreenManager, true, new WaterGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 2:
                                LoadingScreen.Load(ScreenManager, true, new StoneGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 3:
                                LoadingScreen.Load(ScreenManager, true, new WoodGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 4:
                                LoadingScreen.Load(ScreenManager, true, new MetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 5:
                                LoadingScreen.Load(ScreenManager, true, new FireEarthGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 6:
                                LoadingScreen.Load(ScreenManager, true, new FireWoodGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 7:
                                LoadingScreen.Load(ScreenManager, true, new WaterWoodGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 8:
                                LoadingScreen.Load(ScreenManager, true, new WaterMetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 9:
                                LoadingScreen.Load(ScreenManager, true, new EarthMetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 10:
                                LoadingScreen.Load(ScreenManager, true, new FireWaterGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 11:
                                LoadingScreen.Load(ScreenManager, true, new WaterEarthGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 12:
                                LoadingScreen.Load(ScreenManager, true, new FireMetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 13:
                                LoadingScreen.Load(ScreenManager, true, new WoodEarthGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 14:
                                LoadingScreen.Load(ScreenManager, true, new WoodMetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 15:
                                LoadingScreen.Load(ScreenManager, true, new SpaceGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                        }
                    } break;

                // Water starts with the Metal screen and reaches its own Water screen at stage 2.
                case (int)Element.Water:
                    {
                        switch (stage)
                        {
                            case 0:
                                if (MainMenuScreen.difficulty == Difficulty.Easy || MainMenuScreen.difficulty == Difficulty.Normal)
                                    LoadingScreen.Load(ScreenManager, true, new MetalGamePlayScreen(), new GamePlaySetUpScreen(), new TutorialOne());
                                else
                                    LoadingScreen.Load(ScreenManager, true, new MetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 1:
                                LoadingScreen.Load(ScreenManager, true, new FireGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 2:
                                LoadingScreen.Load(ScreenManager, true, new WaterGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 3:
                                LoadingScreen.Load(ScreenManager, true, new StoneGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 4:
                                LoadingScreen.Load(ScreenManager, true, new WoodGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 5:
                                LoadingScreen.Load(ScreenManager, true, new WaterMetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 6:
                                LoadingScreen.Load(ScreenManager, true, new EarthMetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 7:
                                LoadingScreen.Load(ScreenManager, true, new FireEarthGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 8:
                                LoadingScreen.Load(ScreenManager, true, new FireWoodGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 9:
                                LoadingScreen.Load(ScreenManager, true, new WaterWoodGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 10:
                                LoadingScreen.Load(ScreenManager, true, new FireMetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 11:
                                LoadingScreen.Load(ScreenManager, true, new FireWaterGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 12:
                                LoadingScreen.Load(ScreenManager, true, new WoodMetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 13:
                                LoadingScreen.Load(ScreenManager, true, new WaterEarthGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 14:
                                LoadingScreen.Load(ScreenManager, true, new WoodEarthGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 15:
                                LoadingScreen.Load(ScreenManager, true, new SpaceGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                        }
                    } break;

                // Wood starts with the Water screen and reaches its own Wood screen at stage 2.
                case (int)Element.Wood:
                    {
                        switch (stage)
                        {
                            case 0:
                                if (MainMenuScreen.difficulty == Difficulty.Easy || MainMenuScreen.difficulty == Difficulty.Normal)
                                    LoadingScreen.Load(ScreenManager, true, new WaterGamePlayScreen(), new GamePlaySetUpScreen(), new TutorialOne());
                                else
                                    LoadingScreen.Load(ScreenManager, true, new WaterGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 1:
                                LoadingScreen.Load(ScreenManager, true, new StoneGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 2:
                                LoadingScreen.Load(ScreenManager, true, new WoodGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 3:
                                LoadingScreen.Load(ScreenManager, true, new MetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 4:
                                LoadingScreen.Load(ScreenManager, true, new FireGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 5:
                                LoadingScreen.Load(ScreenManager, true, new WaterWoodGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 6:
                                LoadingScreen.Load(ScreenManager, true, new WaterMetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 7:
                                LoadingScreen.Load(ScreenManager, true, new EarthMetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 8:
                                LoadingScreen.Load(ScreenManager, true, new FireEarthGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 9:
                                LoadingScreen.Load(ScreenManager, true, new FireWoodGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 10:
                                LoadingScreen.Load(ScreenManager, true, new WaterEarthGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 11:
                                LoadingScreen.Load(ScreenManager, true, new WoodEarthGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 12:
                                LoadingScreen.Load(ScreenManager, true, new FireWaterGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 13:
                                LoadingScreen.Load(ScreenManager, true, new WoodMetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 14:
                                LoadingScreen.Load(ScreenManager, true, new FireMetalGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                            case 15:
                                LoadingScreen.Load(ScreenManager, true, new SpaceGamePlayScreen(), new GamePlaySetUpScreen());
                                break;
                        }
                    } break;
            }
        }

        /// <summary>
        /// Fills the labels from the same element-and-stage table as SelectStage. Stages 0–4 and 15
        /// set singleString, and stages 5–14 set the two dual strings. Any field a case leaves
        /// alone keeps the constructor's empty string. Each element's stage 0–4 labels are the
        /// cyclic order Wood, Metal, Fire, Water, Stone entered at a different point. As a result,
        /// the chosen element's own name always lands on stage 2.
        /// </summary>
        private void CalculateString()
        {
            // An element value outside the five cases leaves all three strings empty, and Draw
            // then shows no stage label.
            switch (selectedElement)
            {
                case (int)Element.Fire:
                    {
                        switch (stage)
                        {
                            // Stages 0–4 for Fire read Wood, Metal, Fire, Water, Stone, the start
                            // of the cyclic order.
                            case 0:
                                singleString = "Wood";
                                break;
                            case 1:
                                singleString = "Metal";
                                break;
                            case 2:
                                singleString = "Fire";
                                break;
                            case 3:
                                singleString = "Water";
                                break;
                            case 4:
                                singleString = "Stone";
                                break;
                            // Dual cases write the upper label first. Draw puts doubleString1
                            // above doubleString2, or left of it for stages 13–14, in step with
                            // doubleSymbol1 and doubleSymbol2.
                            case 5:
                                doubleString1 = "Fire";
                                doubleString2 = "Wood";
                                break;
                            case 6:
                                doubleString1 = "Water";
                                doubleString2 = "Wood";
                                break;
                            case 7:
                                doubleString1 = "Water";
                                doubleString2 = "Metal";
                                break;
                            case 8:
                                doubleString1 = "Stone";
                                doubleString2 = "Metal";
                                break;
                            case 9:
                                doubleString1 = "Fire";
                                doubleString2 = "Stone";
                                break;
                            case 10:
                                doubleString1 = "Wood";
                                doubleString2 = "Metal";
                                break;
                            case 11:
                                doubleString1 = "Fire";
                                doubleString2 = "Metal";
                                break;
                            case 12:
                                doubleString1 = "Wood";
                                doubleString2 = "Stone";
                                break;
                            case 13:
                                doubleString1 = "Fire";
                                doubleString2 = "Water";
                                break;
                            case 14:
                                doubleString1 = "Water";
                                doubleString2 = "Stone";
                                break;
                            // Stage 15 uses singleString rather than the dual pair, because the
                            // void layout in Draw reads that field.
                            case 15:
                                singleString = "Qi";
                                break;
                        }
                    } break;

                // Metal enters the cycle at Stone, giving Stone, Wood, Metal, Fire, Water for
                // stages 0–4.
                case (int)Element.Metal:
                    {
                        switch (stage)
                        {
                            case 0:
                                singleString = "Stone";
                                break;
                            case 1:
                                singleString = "Wood";
                                break;
                            case 2:
                                singleString = "Metal";
                                break;
                            case 3:
                                singleString = "Fire";
                                break;
                            case 4:
                                singleString = "Water";
                                break;
                            case 5:
                                doubleString1 = "Stone";
                                doubleString2 = "Metal";
                                break;
                            case 6:
                                doubleString1 = "Fire";
                                doubleString2 = "Stone";
                                break;
                            case 7:
                                doubleString1 = "Fire";
                                doubleString2 = "Wood";
                                break;
                            case 8:
                                doubleString1 = "Water";
                                doubleString2 = "Wood";
                                break;
                            case 9:
                                doubleString1 = "Water";
                                doubleString2 = "Metal";
                                break;
                            case 10:
                                doubleString1 = "Wood";
                                doubleString2 = "Stone";
                                break;
                            case 11:
                                doubleString1 = "Wood";
                                doubleString2 = "Metal";
                                break;
                            case 12:
                                doubleString1 = "Water";
                                doubleString2 = "Stone";
                                break;
                            case 13:
                                doubleString1 = "Fire";
                                doubleString2 = "Metal";
                                break;
                            case 14:
                                doubleString1 = "Fire";
                                doubleString2 = "Water";
                                break;
                            case 15:
                                singleString = "Qi";
                                break;
                        }
                    } break;

                // Earth's own element appears as Stone, so stage 2 shows Stone here.
                case (int)Element.Earth:
                    {
                        switch (stage)
                        {
                            case 0:
                                singleString = "Fire";
                                break;
                            case 1:
                                singleString = "Water";
                                break;
                            case 2:
                                singleString = "Stone";
                                break;
                            case 3:
                                singleString = "Wood";
                                break;
                            case 4:
                                singleString = "Metal";
                                break;
                            case 5:
                                doubleString1 = "Fire";
                                doubleString2 = "Stone";
                                break;
                            case 6:
                                doubleString1 = "Fire";
                                doubleString2 = "Wood";
                                break;
                            case 7:
                                doubleString1 = "Water";
                                doubleString2 = "Wood";
                                break;
                            case 8:
                                doubleString1 = "Water";
                                doubleString2 = "Metal";
                                break;
                            case 9:
                                doubleString1 = "Stone";
                                doubleString2 = "Metal";
                                break;
                            case 10:
                                doubleString1 = "Fire";
                                doubleString2 = "Water";
                                break;
                            case 11:
                                doubleString1 = "Water";
                                doubleString2 = "Stone";
                                break;
                            case 12:
                                doubleString1 = "Fire";
                                doubleString2 = "Metal";
                                break;
                            case 13:
                                doubleString1 = "Wood";
                                doubleString2 = "Stone";
                                break;
                            case 14:
                                doubleString1 = "Wood";
                                doubleString2 = "Metal";
                                break;
                            case 15:
                                singleString = "Qi";
                                break;
                        }
                    } break;

                // Water enters the cycle at Metal, giving Metal, Fire, Water, Stone, Wood.
                case (int)Element.Water:
                    {
                        switch (stage)
                        {
                            case 0:
                                singleString = "Metal";
                                break;
                            case 1:
                                singleString = "Fire";
                                break;
                            case 2:
                                singleString = "Water";
                                break;
                            case 3:
                                singleString = "Stone";
                                break;
                            case 4:
                                singleString = "Wood";
                                break;
                            case 5:
                                doubleString1 = "Water";
                                doubleString2 = "Metal";
                                break;
                            case 6:
                                doubleString1 = "Stone";
                                doubleString2 = "Metal";
                                break;
                            case 7:
                                doubleString1 = "Fire";
                                doubleString2 = "Stone";
                                break;
                            case 8:
                                doubleString1 = "Fire";
                                doubleString2 = "Wood";
                                break;
                            case 9:
                                doubleString1 = "Water";
                                doubleString2 = "Wood";
                                break;
                            case 10:
                                doubleString1 = "Fire";
                                doubleString2 = "Metal";
                                break;
                            case 11:
                                doubleString1 = "Fire";
                                doubleString2 = "Water";
                                break;
                            case 12:
                                doubleString1 = "Wood";
                                doubleString2 = "Metal";
                                break;
                            case 13:
                                doubleString1 = "Water";
                                doubleString2 = "Stone";
                                break;
                            case 14:
                                doubleString1 = "Wood";
                                doubleString2 = "Stone";
                                break;
                            case 15:
                                singleString = "Qi";
                                break;
                        }
                    } break;

                // Wood enters the cycle at Water, giving Water, Stone, Wood, Metal, Fire.
                case (int)Element.Wood:
                    {
                        switch (stage)
                        {
                            case 0:
                                singleString = "Water";
                                break;
                            case 1:
                                singleString = "Stone";
                                break;
                            case 2:
                                singleString = "Wood";
                                break;
                            case 3:
                                singleString = "Metal";
                                break;
                            case 4:
                                singleString = "Fire";
                                break;
                            case 5:
                                doubleString1 = "Water";
                                doubleString2 = "Wood";
                                break;
                            case 6:
                                doubleString1 = "Water";
                                doubleString2 = "Metal";
                                break;
                            case 7:
                                doubleString1 = "Stone";
                                doubleString2 = "Metal";
                                break;
                            case 8:
                                doubleString1 = "Fire";
                                doubleString2 = "Stone";
                                break;
                            case 9:
                                doubleString1 = "Fire";
                                doubleString2 = "Wood";
                                break;
                            case 10:
                                doubleString1 = "Water";
                                doubleString2 = "Stone";
                                break;
                            case 11:
                                doubleString1 = "Wood";
                                doubleString2 = "Stone";
                                break;
                            case 12:
                                doubleString1 = "Fire";
                                doubleString2 = "Water";
                                break;
                            case 13:
                                doubleString1 = "Wood";
                                doubleString2 = "Metal";
                                break;
                            case 14:
                                doubleString1 = "Fire";
                                doubleString2 = "Metal";
                                break;
                            case 15:
                                singleString = "Qi";
                                break;
                        }
                    } break;
            }
        }

        /// <summary>
        /// Writes the chosen element's symbol index for every step of every tier at once, not just
        /// the current stage, because Draw shows a whole tier with one step highlighted. Each
        /// number indexes symbols and glow by the load order in LoadContent. For Fire, 4, 1, 0, 3,
        /// 2 read tree, metal, fire, water, rock, matching the Wood, Metal, Fire, Water, Stone
        /// labels.
        /// </summary>
        private void CalculateSymbols()
        {
            // If selectedElement matches no branch, the arrays keep their zeroed contents, so
            // every slot would draw the fire texture.
            if (selectedElement == (int)Element.Fire)
            {
                singleSymbol[0] = 4;
                singleSymbol[1] = 1;
                singleSymbol[2] = 0;
                singleSymbol[3] = 3;
                singleSymbol[4] = 2;
                // Entry 5 is the qi texture for all five elements and is used only by stage 15.
                singleSymbol[5] = 5;

                // Pair 0 is stage 5. Indices 0 and 4 are the fire and tree textures, matching that
                // stage's Fire and Wood labels.
                doubleSymbol1[0] = 0;
                doubleSymbol2[0] = 4;

                doubleSymbol1[1] = 3;
                doubleSymbol2[1] = 4;

                doubleSymbol1[2] = 3;
                doubleSymbol2[2] = 1;

                doubleSymbol1[3] = 2;
                doubleSymbol2[3] = 1;

                // Pairs 5–9 feed stages 10–14. Draw's tier loops read 5–7 for the three-column
                // tier and 8–9 for the two-column one.
                doubleSymbol1[4] = 0;
                doubleSymbol2[4] = 2;

                doubleSymbol1[5] = 4;
                doubleSymbol2[5] = 1;

                doubleSymbol1[6] = 0;
                doubleSymbol2[6] = 1;

                doubleSymbol1[7] = 4;
                doubleSymbol2[7] = 2;

                // Pair 8 is stage 13: fire and water, drawn side by side in that layout to match
                // the Fire and Water labels.
                doubleSymbol1[8] = 0;
                doubleSymbol2[8] = 3;

                doubleSymbol1[9] = 3;
                doubleSymbol2[9] = 2;
            }
            else if (selectedElement == (int)Element.Metal)
            {
                // Metal's singles 2, 4, 1, 0, 3 read rock, tree, metal, fire, water, in step with
                // its labels Stone, Wood, Metal, Fire, Water.
                singleSymbol[0] = 2;
                singleSymbol[1] = 4;
                singleSymbol[2] = 1;
                singleSymbol[3] = 0;
                singleSymbol[4] = 3;
                singleSymbol[5] = 5;

                doubleSymbol1[0] = 2;
                doubleSymbol2[0] = 1;

                doubleSymbol1[1] = 0;
                doubleSymbol2[1] = 2;

                doubleSymbol1[2] = 0;
                doubleSymbol2[2] = 4;

                doubleSymbol1[3] = 3;
                doubleSymbol2[3] = 4;

                doubleSymbol1[4] = 3;
                doubleSymbol2[4] = 1;

                doubleSymbol1[5] = 4;
                doubleSymbol2[5] = 2;

                doubleSymbol1[6] = 4;
                doubleSymbol2[6] = 1;

                doubleSymbol1[7] = 3;
                doubleSymbol2[7] = 2;

                doubleSymbol1[8] = 0;
                doubleSymbol2[8] = 1;

                doubleSymbol1[9] = 0;
                doubleSymbol2[9] = 3;
            }
            else if (selectedElement == (int)Element.Earth)
            {
                // Earth's singles 0, 3, 2, 4, 1 read fire, water, rock, tree, metal, matching its
                // labels.
                singleSymbol[0] = 0;
                singleSymbol[1] = 3;
                singleSymbol[2] = 2;
                singleSymbol[3] = 4;
                singleSymbol[4] = 1;
                singleSymbol[5] = 5;

                doubleSymbol1[0] = 0;
                doubleSymbol2[0] = 2;

                doubleSymbol1[1] = 0;
                doubleSymbol2[1] = 4;

                doubleSymbol1[2] = 3;
                doubleSymbol2[2] = 4;

                doubleSymbol1[3] = 3;
                doubleSymbol2[3] = 1;

                doubleSymbol1[4] = 2;
                doubleSymbol2[4] = 1;

                doubleSymbol1[5] = 0;
                doubleSymbol2[5] = 3;

                doubleSymbol1[6] = 3;
                doubleSymbol2[6] = 2;

                doubleSymbol1[7] = 0;
                doubleSymbol2[7] = 1;

                doubleSymbol1[8] = 4;
                doubleSymbol2[8] = 2;

                doubleSymbol1[9] = 4;
                doubleSymbol2[9] = 1;
            }
            else if (selectedElement == (int)Element.Water)
            {
                // Water's singles 1, 0, 3, 2, 4 read metal, fire, water, rock, tree.
                singleSymbol[0] = 1;
                singleSymbol[1] = 0;
                singleSymbol[2] = 3;
                singleSymbol[3] = 2;
                singleSymbol[4] = 4;
                singleSymbol[5] = 5;

                doubleSymbol1[0] = 3;
                doubleSymbol2[0] = 1;

                doubleSymbol1[1] = 2;
                doubleSymbol2[1] = 1;

                doubleSymbol1[2] = 0;
                doubleSymbol2[2] = 2;

                doubleSymbol1[3] = 0;
                doubleSymbol2[3] = 4;

                doubleSymbol1[4] = 3;
                doubleSymbol2[4] = 4;

                doubleSymbol1[5] = 0;
                doubleSymbol2[5] = 1;

                doubleSymbol1[6] = 0;
                doubleSymbol2[6] = 3;

                doubleSymbol1[7] = 4;
                doubleSymbol2[7] = 1;

                doubleSymbol1[8] = 3;
                doubleSymbol2[8] = 2;

                doubleSymbol1[9] = 4;
                doubleSymbol2[9] = 2;
            }
            else if (selectedElement == (int)Element.Wood)
            {
                // Wood's singles 3, 2, 4, 1, 0 read water, rock, tree, metal, fire.
                singleSymbol[0] = 3;
                singleSymbol[1] = 2;
                singleSymbol[2] = 4;
                singleSymbol[3] = 1;
                singleSymbol[4] = 0;
                singleSymbol[5] = 5;

                doubleSymbol1[0] = 3;
                doubleSymbol2[0] = 4;

                doubleSymbol1[1] = 3;
                doubleSymbol2[1] = 1;

                doubleSymbol1[2] = 2;
                doubleSymbol2[2] = 1;

                doubleSymbol1[3] = 0;
                doubleSymbol2[3] = 2;

                doubleSymbol1[4] = 0;
                doubleSymbol2[4] = 4;

                doubleSymbol1[5] = 3;
                doubleSymbol2[5] = 2;

                doubleSymbol1[6] = 4;
                doubleSymbol2[6] = 2;

                doubleSymbol1[7] = 0;
                doubleSymbol2[7] = 3;

                doubleSymbol1[8] = 4;
                doubleSymbol2[8] = 1;

                doubleSymbol1[9] = 0;
                doubleSymbol2[9] = 1;
            }
        }

        /// <summary>
        /// Advances the preview by one step per call. The first call fills the tables. The stage
        /// range then runs either the single-column timing (stages 0–4) or the scroll and tier fade
        /// (stages 5–15). A shared block then fades the label in once the tier is fully visible.
        /// Counters move a fixed amount per call rather than by elapsed time, except the two-second
        /// hold, which sums ElapsedGameTime.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Tables are filled lazily here. A Draw that came before this would show empty labels
            // and index-0 symbols, because the arrays start zeroed.
            if (!stringsCalculated)
            {
                CalculateString();
                CalculateSymbols();

                stringsCalculated = true;
            }



            // Single stages skip the scroll and tier fade, since their column is drawn fully
            // opaque, so only the label and glow fade in. tierAlpha stays 0 for these stages, so
            // the shared block below never runs for them.
            if (stage < 5)
            {
                // Steps of 2 from 0 hit 250 exactly after 125 calls, about two seconds at 60
                // updates per second.
                if (elementAlpha < 250)
                    elementAlpha += 2;

                // The hold timer runs only after the fade-in has finished, so the label stays
                // fully visible for two seconds.
                if (elementAlpha == 250)
                {
                    timer += (float)gameTime.ElapsedGameTime.TotalSeconds;

                    // timer is compared here, never reset, so it keeps growing through the black
                    // fade.
                    if (timer >= 2)
                    {
                        // Rises 5 per call, taking 51 calls to go from 0 to 255.
                        transitionAlpha += 5;
                        // The equality fires once. If Update runs again, the next call lifts
                        // transitionAlpha to 260 and the test fails, so the next screen is not
                        // requested a second time.
                        if (transitionAlpha == 255)
                        {
                            // The exit and the load request happen in the same call, at the moment
                            // the fade value reaches full 255.
                            ExitScreen();
                            SelectStage();                            
                        }
                    }
                }
            }
            else if(stage >= 5 && stage < 10)
            {
                // Stage 5 is the only stage of this group that animates. It slides the backdrop
                // from 0 to 200 and then fades the five-column tier in.
                if (stage == 5)
                {
                    // Going from 0 to 200 in steps of 2 takes 100 calls. scrollDone is set on the
                    // following call, through the else branch.
                    if (backgroundIncrement < 200)
                        backgroundIncrement += 2;
                    else
                        scrollDone = true;

                    // tierAlpha reaches exactly 255 after 51 calls, which the shared block below
                    // waits for.
                    if (scrollDone && tierAlpha < 255)
                        tierAlpha += 5;
                }
                else
                {
                    // Stages 6–9 are forced into their final state on every call, so the label
                    // fade starts on the very first call.
                    tierAlpha = 255;
                    backgroundIncrement = 200;
                }
            }
            else if (stage >= 10 && stage < 13)
            {
                // backgroundIncrement is 0 on a new screen, so this jumps straight to where the
                // 5–9 tier ended instead of scrolling through it.
                if (backgroundIncrement < 200)
                    backgroundIncrement = 200;

                if (stage == 10)
                {
                    // Stage 10 scrolls on from 200 to 440, which takes 120 calls of 2. The lower
                    // bound always holds after the jump above.
                    if (backgroundIncrement >= 200 && backgroundIncrement < 440)
                        backgroundIncrement += 2;
                    else
                        scrollDone = true;

                    if (scrollDone && tierAlpha < 255)
                        tierAlpha += 5;
                }
                else
                {
                    // Stages 11 and 12 are held at the final offset and full tier opacity on every
                    // call.
                    tierAlpha = 255;
                    backgroundIncrement = 440;
                }
            }
            else if (stage >= 13 && stage < 15)
            {
                // The same jump as above, this time to where the 10–12 tier ended.
                if (backgroundIncrement < 440)
                    backgroundIncrement = 440;

                if (stage == 13)
                {
                    // Stage 13 slides from 440 to 720 in 140 calls. At 720, Draw places the
                    // backdrop's top edge at Y 0.
                    if (backgroundIncrement >= 440 && backgroundIncrement < 720)
                        backgroundIncrement += 2;
                    else
                        scrollDone = true;

                    if (scrollDone && tierAlpha < 255)
                        tierAlpha += 5;
                }
                else
                {
                    // Stage 14 is held at the end of the scroll with its tier fully visible.
                    tierAlpha = 255;
                    backgroundIncrement = 720;
                }
            }
            else if (stage == 15)
            {
                // Stage 15 has no scroll of its own. The first call jumps to 720 and sets
                // scrollDone together, so only the symbol fade plays.
                if (backgroundIncrement < 720)
                {
                    backgroundIncrement = 720;
                    scrollDone = true;
                }

                // Runs from the first call, because scrollDone was set just above. 51 calls bring
                // the qi symbol to full opacity.
                if (scrollDone && tierAlpha < 255)
                    tierAlpha += 5;
            }

            // Shared by stages 5–15: the label and glow fade in, hold for two seconds, and then
            // the black fade runs, with the same numbers as the single-stage block. For stages
            // 6–9, 11–12 and 14 this starts on the first call, because tierAlpha is forced to 255
            // above.
            if (tierAlpha == 255)
            {
                // 125 calls of 2, as in the single-stage block.
                if (elementAlpha < 250)
                    elementAlpha += 2;

                if (elementAlpha == 250)
                {
                    // Accumulates real elapsed seconds, so the two-second hold does not depend on
                    // the update rate.
                    timer += (float)gameTime.ElapsedGameTime.TotalSeconds;

                    if (timer >= 2)
                    {
                        transitionAlpha += 5;
                        // The same once-only equality as in the single-stage block: a later call
                        // would push transitionAlpha past 255.
                        if (transitionAlpha == 255)
                        {
                            ExitScreen();
                            SelectStage();
                        }
                    }
                }
            }

            // The base update runs after this screen's own counters on every call, including the
            // one that requested the exit.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Draws the backdrop, the header for the stage's group, the current stage's label and glow
        /// at elementAlpha, and the tier's symbols, then applies the black fade. Each text is built
        /// from several DrawString calls: black copies offset by a pixel, darker offset copies, and
        /// the white text. Stage labels add a WinScreenFont pass at half opacity on top. Headers
        /// add backgroundIncrement to their Y, while labels, glows and symbols are fixed offsets
        /// from the two anchors.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;

            // NonPremultiplied blending reads the alpha in each Color(255, 255, 255, a) as
            // straight transparency, which every fade here depends on. With premultiplied
            // blending, a white tint with a low alpha would not fade the sprite out.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // The drawn Y is -720 + backgroundIncrement, so the backdrop moves down as Update
            // raises the increment.
            spriteBatch.Draw(backgroundTexture, new Vector2(backgroundPosition.X,
                backgroundPosition.Y + backgroundIncrement), Color.White);

            // backgroundIncrement is never changed for stages 0–4, so the backdrop stays at Y -720
            // and this layout can use fixed coordinates.
            if (stage < 5)
            {
                // Only the first header text is used in this layout; cycle2 is not drawn.
                cycle = "Single Cycle";

                // Rotation is in radians: 5.2621675 is about 301.5 degrees, the same as turning
                // about 58.5 degrees the other way. Every copy of the header uses the same angle
                // and origin so the stacked copies stay aligned.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle, new Vector2(129, 601), Color.Black,
                    5.2621675f, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle, new Vector2(131, 601), Color.Black,
                    5.2621675f, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                // Three semi-transparent grey copies stepped 2 to 4 pixels down and right form a
                // soft drop shadow under the white pass that follows.
                for (int i = 2; i < 5; i++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle, new Vector2(130 + i, 600 + i), new Color((byte)64,
                        (byte)64, (byte)64, (byte)128), 5.2621675f, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                // The white pass goes last, so it sits on top of the black and grey copies.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle, new Vector2(130, 600), Color.White,
                    5.2621675f, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                // Stage labels climb 80 pixels per stage, matching the symbol column. Stage 3 puts
                // the label at Y 640 - 240 = 400, level with its symbol. The black copies use
                // elementAlpha, so the outline fades in with the text.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, singleString, new Vector2(stairsStringPosition.X - 1,
                    stairsStringPosition.Y - stage * 80 - 1),
                    new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, singleString, new Vector2(stairsStringPosition.X + 1,
                    stairsStringPosition.Y - stage * 80 + 1),
                    new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                // Four grey shadow copies at offsets 2 to 5, drawn at half of elementAlpha.
                for (int i = 2; i < 6; i++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, singleString, new Vector2(stairsStringPosition.X + i,
                        stairsStringPosition.Y - stage * 80 + i),
                        new Color((byte)64, (byte)64, (byte)64, (byte)(elementAlpha / 2)), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                // The main white label, at full elementAlpha.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, singleString, new Vector2(stairsStringPosition.X,
                    stairsStringPosition.Y - stage * 80),
                    new Color((byte)255, (byte)255, (byte)255, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                // A second pass with WinScreenFont at half of elementAlpha lies exactly on the
                // white text. With elementAlpha at 250, its alpha is 125.
                spriteBatch.DrawString(Fonts.WinScreenFont, singleString, new Vector2(stairsStringPosition.X,
                    stairsStringPosition.Y - stage * 80),
                    new Color((byte)255, (byte)255, (byte)255, (byte)(elementAlpha / 2.0f)), 0, Vector2.Zero, 0.5f,
                    SpriteEffects.None, 0);

                // The glow is drawn before the symbol loop, so the current step's symbol lands on
                // top of its own glow.
                spriteBatch.Draw(glow[singleSymbol[stage]], new Vector2(stairsPosition.X, stairsPosition.Y - stage * 80),
                    new Color((byte)255, (byte)255, (byte)255, (byte)elementAlpha));

                // All five steps are drawn at full opacity from the first frame; stage only
                // decides which one gets the glow.
                for (int i = 0; i < 5; i++)
                {
                    spriteBatch.Draw(symbols[singleSymbol[i]], new Vector2(stairsPosition.X, stairsPosition.Y - i * 80), Color.White);
                }
            }
            else if (stage >= 5 && stage < 10)
            {
                cycle = "Dual";
                cycle2 = "Insulting";

                // The Y is 80 + backgroundIncrement. During stage 5's scroll these move from 80
                // down to 280 with the backdrop, and stages 6–9 show them at 280 and 340.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle, new Vector2(129, 79 + backgroundIncrement), Color.Black,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle, new Vector2(131, 81 + backgroundIncrement), Color.Black,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                for (int i = 2; i < 5; i++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle, new Vector2(130 + i, 80 + backgroundIncrement + i), new Color((byte)64,
                        (byte)64, (byte)64, (byte)128), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle, new Vector2(130, 80 + backgroundIncrement), Color.White,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                // Second header line, built the same way 60 pixels lower.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle2, new Vector2(129, 139 + backgroundIncrement), Color.Black,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle2, new Vector2(131, 141 + backgroundIncrement), Color.Black,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                for (int i = 2; i < 5; i++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle2, new Vector2(130 + i, 140 + backgroundIncrement + i), new Color((byte)64,
                        (byte)64, (byte)64, (byte)128), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle2, new Vector2(130, 140 + backgroundIncrement), Color.White,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                // Upper label columns are 138 pixels apart, on a row 420 above the anchor. On a
                // 1280-wide viewport, stage 7 gives X = 740 - 390 + 2 × 138 = 626 and Y = 220.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString1, new Vector2(stairsStringPosition.X - 391 + (stage - 5) * 138,
                    stairsStringPosition.Y - 421),
                    new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString1, new Vector2(stairsStringPosition.X - 389 + (stage - 5) * 138,
                    stairsStringPosition.Y - 419),
                    new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                // Unlike the single-stage labels, these offset copies are black at full
                // elementAlpha rather than grey at half.
                for (int i = 2; i < 6; i++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString1, new Vector2(stairsStringPosition.X - 390 + (stage - 5) * 138 + i,
                        stairsStringPosition.Y - 420 + i),
                        new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString1, new Vector2(stairsStringPosition.X - 390 + (stage - 5) * 138,
                    stairsStringPosition.Y - 420),
                    new Color((byte)255, (byte)255, (byte)255, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFont, doubleString1, new Vector2(stairsStringPosition.X - 390 + (stage - 5) * 138,
                    stairsStringPosition.Y - 420),
                    new Color((byte)255, (byte)255, (byte)255, (byte)(elementAlpha / 2.0f)), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                // The lower label uses the same columns 220 pixels lower, at Y 440 from the 640
                // anchor.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString2, new Vector2(stairsStringPosition.X - 391 + (stage - 5) * 138,
                    stairsStringPosition.Y - 201),
                    new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString2, new Vector2(stairsStringPosition.X - 389 + (stage - 5) * 138,
                    stairsStringPosition.Y - 199),
                    new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                for (int i = 2; i < 6; i++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString2, new Vector2(stairsStringPosition.X - 390 + (stage - 5) * 138 + i,
                        stairsStringPosition.Y - 200 + i),
                        new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString2, new Vector2(stairsStringPosition.X - 390 + (stage - 5) * 138,
                    stairsStringPosition.Y - 200),
                    new Color((byte)255, (byte)255, (byte)255, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFont, doubleString2, new Vector2(stairsStringPosition.X - 390 + (stage - 5) * 138,
                    stairsStringPosition.Y - 200),
                    new Color((byte)255, (byte)255, (byte)255, (byte)(elementAlpha / 2.0f)), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                // stage - 5 picks both the pair and its column. Glows sit 140 apart at Y 300 and
                // 380. For stage 7 on a 1280-wide viewport, X = 610 - 240 + 280 = 650.
                spriteBatch.Draw(glow[doubleSymbol1[stage - 5]], new Vector2(stairsPosition.X - 240 + (stage - 5) * 140, stairsPosition.Y - 340),
                    new Color((byte)255, (byte)255, (byte)255, (byte)elementAlpha));
                spriteBatch.Draw(glow[doubleSymbol2[stage - 5]], new Vector2(stairsPosition.X - 240 + (stage - 5) * 140, stairsPosition.Y - 260),
                    new Color((byte)255, (byte)255, (byte)255, (byte)elementAlpha));

                // All five columns use tierAlpha, so during stage 5 they stay hidden until the
                // scroll has finished.
                for (int i = 0; i < 5; i++)
                {
                    spriteBatch.Draw(symbols[doubleSymbol1[i]], new Vector2(stairsPosition.X - 240 + i * 140, stairsPosition.Y - 340), new Color((byte)255, (byte)255, (byte)255, (byte)tierAlpha));
                    spriteBatch.Draw(symbols[doubleSymbol2[i]], new Vector2(stairsPosition.X - 240 + i * 140, stairsPosition.Y - 260), new Color((byte)255, (byte)255, (byte)255, (byte)tierAlpha));
                }
            }
            else if (stage >= 10 && stage < 13)
            {
                // The 10–12 and 13–14 groups share these header texts, placed for each group's own
                // scroll range.
                cycle = "Dual";
                cycle2 = "Destruction";

                // The Y is -200 + backgroundIncrement: 0 once Update jumps the increment to 200,
                // and 240 when stage 10 reaches 440.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle, new Vector2(129, -201 + backgroundIncrement), Color.Black,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle, new Vector2(131, -199 + backgroundIncrement), Color.Black,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                for (int i = 2; i < 5; i++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle, new Vector2(130 + i, -200 + backgroundIncrement + i), new Color((byte)64,
                        (byte)64, (byte)64, (byte)128), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle, new Vector2(130, -200 + backgroundIncrement), Color.White,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle2, new Vector2(129, -141 + backgroundIncrement), Color.Black,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle2, new Vector2(131, -139 + backgroundIncrement), Color.Black,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                for (int i = 2; i < 5; i++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle2, new Vector2(130 + i, -140 + backgroundIncrement + i), new Color((byte)64,
                        (byte)64, (byte)64, (byte)128), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle2, new Vector2(130, -140 + backgroundIncrement), Color.White,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                // Three columns 175 apart. Stage 11 on a 1280-wide viewport gives X = 740 - 300 +
                // 175 = 615 and Y = 640 - 480 = 160.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString1, new Vector2(stairsStringPosition.X - 301 + (stage - 10) * 175,
                    stairsStringPosition.Y - 481),
                    new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString1, new Vector2(stairsStringPosition.X - 299 + (stage - 10) * 175,
                    stairsStringPosition.Y - 479),
                    new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                for (int i = 2; i < 6; i++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString1, new Vector2(stairsStringPosition.X - 300 + (stage - 10) * 175 + i,
                        stairsStringPosition.Y - 480 + i),
                        new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString1, new Vector2(stairsStringPosition.X - 300 + (stage - 10) * 175,
                    stairsStringPosition.Y - 480),
                    new Color((byte)255, (byte)255, (byte)255, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFont, doubleString1, new Vector2(stairsStringPosition.X - 300 + (stage - 10) * 175,
                    stairsStringPosition.Y - 480),
                    new Color((byte)255, (byte)255, (byte)255, (byte)(elementAlpha / 2.0f)), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                // The lower label shares the columns, at Y 380.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString2, new Vector2(stairsStringPosition.X - 301 + (stage - 10) * 175,
                    stairsStringPosition.Y - 261),
                    new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString2, new Vector2(stairsStringPosition.X - 299 + (stage - 10) * 175,
                    stairsStringPosition.Y - 259),
                    new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                for (int i = 2; i < 6; i++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString2, new Vector2(stairsStringPosition.X - 300 + (stage - 10) * 175 + i,
                        stairsStringPosition.Y - 260 + i),
                        new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString2, new Vector2(stairsStringPosition.X - 300 + (stage - 10) * 175,
                    stairsStringPosition.Y - 260),
                    new Color((byte)255, (byte)255, (byte)255, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFont, doubleString2, new Vector2(stairsStringPosition.X - 300 + (stage - 10) * 175,
                    stairsStringPosition.Y - 260),
                    new Color((byte)255, (byte)255, (byte)255, (byte)(elementAlpha / 2.0f)), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                // The pair index is still stage - 5 (5 to 7 here), while the column offset counts
                // from stage 10. The rows sit at Y 240 and 320.
                spriteBatch.Draw(glow[doubleSymbol1[stage - 5]], new Vector2(stairsPosition.X - 140 + (stage - 10) * 175, stairsPosition.Y - 400),
                    new Color((byte)255, (byte)255, (byte)255, (byte)elementAlpha));
                spriteBatch.Draw(glow[doubleSymbol2[stage - 5]], new Vector2(stairsPosition.X - 140 + (stage - 10) * 175, stairsPosition.Y - 320),
                    new Color((byte)255, (byte)255, (byte)255, (byte)elementAlpha));

                // i + 5 maps the three columns onto pairs 5–7.
                for (int i = 0; i < 3; i++)
                {
                    spriteBatch.Draw(symbols[doubleSymbol1[i + 5]], new Vector2(stairsPosition.X - 140 + i * 175, stairsPosition.Y - 400), new Color((byte)255, (byte)255, (byte)255, (byte)tierAlpha));
                    spriteBatch.Draw(symbols[doubleSymbol2[i + 5]], new Vector2(stairsPosition.X - 140 + i * 175, stairsPosition.Y - 320), new Color((byte)255, (byte)255, (byte)255, (byte)tierAlpha));
                }
            }
            else if (stage >= 13 && stage < 15)
            {
                // Same header texts as stages 10–12, positioned for the 440 to 720 scroll.
                cycle = "Dual";
                cycle2 = "Destruction";

                // The Y is -480 + backgroundIncrement: -40 as stage 13 starts at 440, and 240 once
                // it reaches 720.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle, new Vector2(129, -481 + backgroundIncrement), Color.Black,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle, new Vector2(130, -479 + backgroundIncrement), Color.Black,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                for (int i = 2; i < 5; i++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle, new Vector2(130 + i, -480 + backgroundIncrement + i), new Color((byte)64,
                        (byte)64, (byte)64, (byte)128), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle, new Vector2(130, -480 + backgroundIncrement), Color.White,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle2, new Vector2(129, -421 + backgroundIncrement), Color.Black,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle2, new Vector2(130, -419 + backgroundIncrement), Color.Black,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                for (int i = 2; i < 5; i++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle2, new Vector2(130 + i, -420 + backgroundIncrement + i), new Color((byte)64,
                        (byte)64, (byte)64, (byte)128), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle2, new Vector2(130, -420 + backgroundIncrement), Color.White,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                // Upper labels step 190 apart, starting 260 left of the label anchor at Y 160.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString1, new Vector2(stairsStringPosition.X - 261 + (stage - 13) * 190,
                    stairsStringPosition.Y - 481),
                    new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString1, new Vector2(stairsStringPosition.X - 259 + (stage - 13) * 190,
                    stairsStringPosition.Y - 479),
                    new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                for (int i = 2; i < 6; i++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString1, new Vector2(stairsStringPosition.X - 260 + (stage - 13) * 190 + i,
                        stairsStringPosition.Y - 480 + i),
                        new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString1, new Vector2(stairsStringPosition.X - 260 + (stage - 13) * 190,
                    stairsStringPosition.Y - 480),
                    new Color((byte)255, (byte)255, (byte)255, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFont, doubleString1, new Vector2(stairsStringPosition.X - 260 + (stage - 13) * 190,
                    stairsStringPosition.Y - 480),
                    new Color((byte)255, (byte)255, (byte)255, (byte)(elementAlpha / 2.0f)), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                // The second label sits 90 pixels further right than the first (offset -170 versus
                // -260) and 220 lower, at Y 380.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString2, new Vector2(stairsStringPosition.X - 171 + (stage - 13) * 190,
                    stairsStringPosition.Y - 261),
                    new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString2, new Vector2(stairsStringPosition.X - 169 + (stage - 13) * 190,
                    stairsStringPosition.Y - 259),
                    new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                for (int i = 2; i < 6; i++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString2, new Vector2(stairsStringPosition.X - 170 + (stage - 13) * 190 + i,
                        stairsStringPosition.Y - 260 + i),
                        new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, doubleString2, new Vector2(stairsStringPosition.X - 170 + (stage - 13) * 190,
                    stairsStringPosition.Y - 260),
                    new Color((byte)255, (byte)255, (byte)255, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFont, doubleString2, new Vector2(stairsStringPosition.X - 170 + (stage - 13) * 190,
                    stairsStringPosition.Y - 260),
                    new Color((byte)255, (byte)255, (byte)255, (byte)(elementAlpha / 2.0f)), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                // Here the two symbols of a pair share one row at Y 280. The first is 110 left of
                // the anchor, the second 90 pixels to its right, and the next pair 200 further
                // along. stage - 5 gives pair 8 or 9.
                spriteBatch.Draw(glow[doubleSymbol1[stage - 5]], new Vector2(stairsPosition.X - 110 + (stage - 13) * 200, stairsPosition.Y - 360),
                    new Color((byte)255, (byte)255, (byte)255, (byte)elementAlpha));
                spriteBatch.Draw(glow[doubleSymbol2[stage - 5]], new Vector2(stairsPosition.X - 20 + (stage - 13) * 200, stairsPosition.Y - 360),
                    new Color((byte)255, (byte)255, (byte)255, (byte)elementAlpha));

                // i + 8 draws pairs 8 and 9, for stages 13 and 14.
                for (int i = 0; i < 2; i++)
                {
                    spriteBatch.Draw(symbols[doubleSymbol1[i + 8]], new Vector2(stairsPosition.X - 110 + i * 200, stairsPosition.Y - 360), new Color((byte)255, (byte)255, (byte)255, (byte)tierAlpha));
                    spriteBatch.Draw(symbols[doubleSymbol2[i + 8]], new Vector2(stairsPosition.X - 20 + i * 200, stairsPosition.Y - 360), new Color((byte)255, (byte)255, (byte)255, (byte)tierAlpha));
                }
            }
            else if (stage == 15)
            {
                // Headers for the void layout. With backgroundIncrement at 720 from the first
                // call, they land at Y 40 and 100.
                cycle = "Into the";
                cycle2 = "Void";

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle, new Vector2(129, -681 + backgroundIncrement), Color.Black,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle, new Vector2(131, -679 + backgroundIncrement), Color.Black,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                for (int i = 2; i < 5; i++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle, new Vector2(130 + i, -680 + backgroundIncrement + i), new Color((byte)64,
                        (byte)64, (byte)64, (byte)128), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle, new Vector2(130, -680 + backgroundIncrement), Color.White,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle2, new Vector2(129, -621 + backgroundIncrement), Color.Black,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle2, new Vector2(131, -619 + backgroundIncrement), Color.Black,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                for (int i = 2; i < 5; i++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle2, new Vector2(130 + i, -620 + backgroundIncrement + i), new Color((byte)64,
                        (byte)64, (byte)64, (byte)128), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, cycle2, new Vector2(130, -620 + backgroundIncrement), Color.White,
                    0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                // The Qi label sits 105 left of the label anchor at Y 640 - 640 = 0; on a
                // 1280-wide viewport that is X 635.
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, singleString, new Vector2(stairsStringPosition.X - 105, stairsStringPosition.Y - 641),
                    new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                spriteBatch.DrawString(Fonts.WinScreenFontWhite, singleString, new Vector2(stairsStringPosition.X - 105, stairsStringPosition.Y - 639),
                    new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                for (int i = 2; i < 6; i++)
                    spriteBatch.DrawString(Fonts.WinScreenFontWhite, singleString, new Vector2(stairsStringPosition.X - 105 + i, stairsStringPosition.Y - 640 + i),
                        new Color((byte)0, (byte)0, (byte)0, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFontWhite, singleString, new Vector2(stairsStringPosition.X - 105, stairsStringPosition.Y - 640),
                    new Color((byte)255, (byte)255, (byte)255, (byte)elementAlpha), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                spriteBatch.DrawString(Fonts.WinScreenFont, singleString, new Vector2(stairsStringPosition.X - 105, stairsStringPosition.Y - 640),
                    new Color((byte)255, (byte)255, (byte)255, (byte)(elementAlpha / 2.0f)), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                // singleSymbol[5] is the qi index for all five elements. The glow sits at
                // (stairsPosition.X + 32, 110), which is X 642 on a 1280-wide viewport.
                spriteBatch.Draw(glow[singleSymbol[5]], new Vector2(stairsPosition.X + 32, stairsPosition.Y - 530),
                    new Color((byte)255, (byte)255, (byte)255, (byte)elementAlpha));

                // The symbol waits on tierAlpha, which Update starts raising on this stage's first
                // call because scrollDone is set there.
                spriteBatch.Draw(symbols[singleSymbol[5]], new Vector2(stairsPosition.X + 32, stairsPosition.Y - 530), new Color((byte)255, (byte)255, (byte)255, (byte)tierAlpha));
            }

            // The batch is closed before the screen manager's fade call, so that call comes after
            // all of this screen's sprites.
            spriteBatch.End();

            // transitionAlpha is 0 until the hold ends. It then climbs by 5 per update and reaches
            // 255 in the call that exits the screen.
            this.ScreenManager.FadeBackBufferToBlack(transitionAlpha);
        }
    }
}
