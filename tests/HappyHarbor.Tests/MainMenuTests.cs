/*
 * Drives the main menu scene through the Harness command runner, each test booting afresh with no
 * settings file, and asserts on the printed object tree, sounds and game state. Tests cover the
 * menu pages, the settings file written on apply and read back at the next boot, the co-op lobby
 * and the side-select screen that both lead to the tutorial choice, and the difficulty, tutorial
 * and team-name buttons after it.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace HappyHarbor.Tests
{
    public class MainMenuTests : Harness
    {
        const string Settings = "Canvas/SettingsMenu/";

        [Fact]
        public void StartsAtTheMenuWithItsMusicAndFirstButtonSelected()
        {
            Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            string shown = Run("show");
            Assert.Contains("PlayButton  (0, 0, 0)  image=none  [selected]", shown);
            Assert.Matches(@"SoundManager\(Clone\).*playing=MenuSong", shown);
            Assert.True(GameManager.Instance.gameObject.transform.parent == null);
            // A wait and an axis command without their argument are expected to print bad command
            // and leave the runner able to run the next command; carriage returns are stripped so
            // the check holds with either line ending.
            string bad = Run("wait", "axis Horizontal_1", "scene");
            Assert.Contains("bad command: wait\nbad command: axis Horizontal_1\nMainMenu", bad.Replace("\r", ""));
            NoErrors();
        }

        [Fact]
        public void CreditsPageSwapsTheSongAndBackReturns()
        {
            string credits = Run("click Canvas/Menu/CreditsButton", "wait 1", "show Canvas");
            Assert.Contains("[sound] Credits", credits);
            Assert.Contains("CreditsMenu", credits);
            Assert.DoesNotContain("PlayButton", credits);
            string back = Run("press Back_1", "wait 3", "show Canvas", "show SoundManager(Clone)");
            Assert.Contains("PlayButton  (0, 0, 0)  image=none  [selected]", back);
            Assert.DoesNotContain("CreditsMenu", back);
            Assert.Matches(@"playing=MenuSong", back);
            NoErrors();
        }

        [Fact]
        public void ControlsPageOpensAndBackReturns()
        {
            Assert.Contains("Controls", Run("click Canvas/Menu/ControlsButton", "show Canvas/ControllerMenu"));
            // The back button of pad 2, not only pad 1, is expected to close the controls page and
            // leave menuState at menustate.
            Assert.Contains("no active object", Run("press Back_2", "show Canvas/ControllerMenu"));
            Assert.Equal(MainMenu.MenuState.menustate, Object.FindObjectOfType<MainMenu>().menuState);
        }

        [Fact]
        public void QuitFromTheMenuEndsTheGame()
        {
            Assert.Contains("[quit]", Run("click Canvas/Menu/QuitButton"));
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void SettingsAreSavedAppliedAndReadBackAtTheNextStart()
        {
            Assert.Matches("FPS .*text=\"\\d\\d FPS\"", Run("wait 1", "show Canvas/FPS"));
            // Resolution slider to 3, quality to 1, both toggles off, then Apply writes the file
            // checked below.
            Run("click Canvas/Menu/SettingsButton", "set " + Settings + "Resolution/Slider 3", "set " + Settings + "Quality/Slider 1",
                "set " + Settings + "FullScreen off", "set " + Settings + "ShowFps off", "wait 0.1", "click " + Settings + "ApplyButton");
            // The first line reads 8 here and is also rewritten to 8 in the next test, so it does
            // not echo the resolution slider's 3.
            Assert.Equal(new[] { "8", "3", "0", "1", "1", "0" }, File.ReadAllLines("Settings.txt"));
            Assert.Equal(1280, Screen.width);
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            Assert.False(GameManager.Instance.showFps);

            // A second boot without deleting the file, unlike the Harness constructor, makes the
            // game read back what Apply saved.
            Game.Boot();
            string shown = Run("click Canvas/Menu/SettingsButton", "wait 0.1", "show Canvas");
            Assert.Contains("text=\"Resolution: 1280 X 720\"", shown);
            Assert.Contains("text=\"Graphics: Low\"", shown);
            Assert.Contains("FullScreen  (0, 0, 0)  toggle=off", shown);
            Assert.Contains("ShowFps  (0, 0, 0)  toggle=off", shown);
            // Show prints two spaces after an object's name, so this matches only an object named
            // FPS; the ShowFps toggle differs in case and stays out of the match.
            Assert.DoesNotContain("FPS  ", shown);
            NoErrors();
        }

        [Fact]
        public void ASettingsFileFromAnotherScreenIsIgnored()
        {
            // A file whose first line is 5 rather than the 8 an apply writes is expected to be
            // discarded: the resolution falls back to 1920 X 1080 and the first line is rewritten
            // to 8.
            File.WriteAllLines("Settings.txt", new[] { "5", "0", "0", "0", "0", "0" });
            Game.Boot();
            Assert.Contains("text=\"Resolution: 1920 X 1080\"", Run("click Canvas/Menu/SettingsButton", "wait 0.1", "show " + Settings + "Resolution"));
            Assert.Equal("8", File.ReadAllLines("Settings.txt")[0]);
        }

        [Fact]
        public void VolumeSlidersSetTheMusicAndEffectsVolume()
        {
            string shown = Run("click Canvas/Menu/SettingsButton", "wait 0.1", "set " + Settings + "Music/Slider 0.3",
                "set " + Settings + "Effects/Slider 0.2", "wait 0.1", "show SoundManager(Clone)");
            Assert.Matches("playing=MenuSong. volume=0.3", shown);
            Assert.Equal(0.2f, SoundManager.Instance.volumeSFX);
            NoErrors();
        }

        [Fact]
        public void RecipeBookHasAButtonPerRecipeAndShowsTheSelectedOne()
        {
            string buttons = Run("click Canvas/Menu/RecipesButton", "wait 0.1", "show Canvas/RecipesMenu/Buttons");
            // Six recipe buttons in all, each either a forge or a crafting one, with the first
            // forge button selected and its panel's video playing.
            Assert.Equal(6, Regex.Matches(buttons, "Recipe(Forge|Crafting)Button").Count);
            Assert.Contains("RecipeForgeButton(Clone)  (0, 0, 0)  image=none  [selected]", buttons);
            Assert.Contains("video=ExplosiveShotVideo playing", Run("show Canvas/RecipesMenu/ExplosiveShot"));

            // Selecting a crafting button is expected to swap the shown panel from ExplosiveShot
            // to GhostShot.
            string ghost = Run("select Canvas/RecipesMenu/Buttons/RecipeCraftingButton(Clone)#2", "wait 0.1", "show Canvas/RecipesMenu/GhostShot");
            // The recipe row lists the ghost shot icon, then the explosive and incendiary icons,
            // in this order; of the three pips the first shows Damage and the next two NoDamage.
            Assert.Matches(@"Recipe .*\n.*image=GhostShotIcon\n.*image=ExplosiveShotIcon\n.*image=IncendiaryShotIcon", ghost);
            Assert.Matches(@"Pip1 .*image=Damage\n.*image=NoDamage\n.*image=NoDamage", ghost);
            Assert.Contains("video=GhostShotVideo playing", ghost);
            Assert.Contains("image=AlchemyTable", ghost);
            Assert.Contains(Items.RecipeTexts[4], ghost);
            Assert.Contains("no active object", Run("show Canvas/RecipesMenu/ExplosiveShot"));
            NoErrors();
        }

        [Fact]
        public void RecipePanelsArePreloadedHiddenAndTheBookIsClosedAtStart()
        {
            Assert.Contains("no active object", Run("show Canvas/RecipesMenu"));
            // Though closed, the recipes menu keeps a unit scale; opening it and backing out with
            // pad 1 is expected to hide it again.
            Assert.Equal(Vector3.one, Object.FindObjectOfType<MainMenu>().recipesMenu.transform.localScale);
            Assert.Contains("no active object", Run("click Canvas/Menu/RecipesButton", "press Back_1", "show Canvas/RecipesMenu"));
        }

        [Fact]
        public void CreditsRollUpAndTheStickScrollsThem()
        {
            Run("click Canvas/Menu/CreditsButton", "wait 2");
            // After two seconds the roll sits at -500; one second of stick up brings it to -250,
            // and reopening the page restarts it at -600, each checked to one decimal place.
            Assert.Equal(-500f, Roll(), 1);
            Run("axis Vertical_1 1", "wait 1");
            Assert.Equal(-250f, Roll(), 1);
            Run("axis Vertical_1 0", "press Back_1", "click Canvas/Menu/CreditsButton");
            Assert.Equal(-600f, Roll(), 1);
        }

        float Roll() { return Find<Transform>("Canvas/CreditsMenu/Roll").position.y; }

        [Fact]
        public void LobbyTeamsUpThePadsAndOpensTheTutorialChoice()
        {
            // Pads 1, 2 and 3 all push left, but after 0.6 s only pads 1 and 2 are expected at
            // -300 while pad 3 stays at 0.
            Run("click Canvas/Menu/PlayButton", "wait 0.1", "axis Horizontal_1 -1", "axis Horizontal_2 -1", "axis Horizontal_3 -1", "wait 0.6");
            Assert.Equal(new[] { -300f, -300f, 0f, 0f }, Pads());
            Color before = Pad(3).GetComponent<UnityEngine.UI.Image>().color;
            // Pad 3 moves right, the fourth image's colour is expected to change after pad 4's
            // Interact, the sticks are released and pads 1 to 3 lock in; pad 4 never locks.
            Run("axis Horizontal_3 1", "press Interact_4", "wait 0.6", "axis Horizontal_1 0", "axis Horizontal_2 0", "axis Horizontal_3 0",
                "press PickUp_1", "press PickUp_2", "press PickUp_3");
            Assert.Equal(new[] { -300f, -300f, 300f, 0f }, Pads());
            Assert.NotEqual(before, Pad(3).GetComponent<UnityEngine.UI.Image>().color);
            // Pad 1's Pause opens the tutorial choice with Yes selected; the lobby result is then
            // read from the controllers: teams 1, 1, 2, 2, with pad 4 inactive and grey.
            Assert.Contains("YesButton  (0, 0, 0)  image=none  [selected]", Run("press Pause_1", "show Canvas/TutorialMenu"));
            GameManager.Controller[] pads = GameManager.Instance.controllers;
            Assert.Equal(new[] { 1, 1, 2, 2 }, System.Array.ConvertAll(pads, p => p.GetTeam()));
            Assert.Equal(new[] { false, false, false, true }, System.Array.ConvertAll(pads, p => p.GetInactive()));
            Assert.Equal(Color.grey, pads[3].GetColor());
            Assert.Contains("Controller Space", Run("press Back_1", "wait 0.6", "show Canvas/COOPMenu"));
            Assert.Equal(new[] { 0f, 0f, 0f, 0f }, Pads());
            // Back in the lobby, the pad that sat out joins a side: all four play.
            Run("axis Horizontal_1 -1", "axis Horizontal_2 -1", "axis Horizontal_3 1", "axis Horizontal_4 1", "wait 0.6", "axis Horizontal_1 0", "axis Horizontal_2 0",
                "axis Horizontal_3 0", "axis Horizontal_4 0", "press PickUp_1", "press PickUp_2", "press PickUp_3", "press PickUp_4", "press Pause_1");
            // The controllers array fetched earlier is read again, and all four entries are
            // expected to report active.
            Assert.Equal(new[] { false, false, false, false }, System.Array.ConvertAll(pads, p => p.GetInactive()));
            NoErrors();
        }

        [Fact]
        public void StartNeedsBothSidesFilledAndLocked()
        {
            // Only pad 1 is locked, on the left, so Pause must not open the tutorial choice;
            // adding pad 2 on the right without locking still does not, and only after pad 2 locks
            // does its own Pause open it.
            Run("click Canvas/Menu/PlayButton", "wait 0.1", "axis Horizontal_1 -1", "wait 0.1", "press PickUp_1", "press Pause_1");
            Assert.Contains("no active object", Run("show Canvas/TutorialMenu"));
            Run("axis Horizontal_2 1", "wait 0.1", "press Pause_1");
            Assert.Contains("no active object", Run("show Canvas/TutorialMenu"));
            Assert.Contains("[selected]", Run("press PickUp_2", "press Pause_2", "show Canvas/TutorialMenu"));
        }

        /// <summary>
        /// ControllerImage of the i-th child of the lobby's Controller Space, i from 0 to 3; Pads
        /// lists their world x positions in that order.
        /// </summary>
        GameObject Pad(int i) { return GameObject.Find("Canvas/COOPMenu/Controller Space").transform.GetChild(i).Find("ControllerImage").gameObject; }
        float[] Pads() { return new[] { Pad(0), Pad(1), Pad(2), Pad(3) }.Select(p => p.transform.position.x).ToArray(); }

        [Fact]
        public void OlderSideSelectSendsFourReadyPadsToTheTutorialChoice()
        {
            // On the side-select screen pads 1 to 3 go left and pad 4 right, then pad 3 crosses to
            // the right; the printed positions of Console1 and Console3 check the outcome.
            Run("click Canvas/Menu/SideSelectButton", "axis Horizontal_1 -1", "axis Horizontal_2 -1", "axis Horizontal_3 -1", "axis Horizontal_4 1", "wait 0.7",
                "axis Horizontal_3 1", "wait 0.1", "axis Horizontal_3 0", "wait 1");
            string shown = Run("show Canvas/SideSelectMenu");
            Assert.Contains("Console1  (-436.36, 150, 0)", shown);
            Assert.Contains("Console3  (436.36, -50, 0)", shown);
            // Of two ready pads, one backs out, then the other: it is no longer ready either, and the menu stays.
            string backed = Run("press PickUp_1", "press PickUp_2", "press Back_1", "press Back_2", "wait 0.1", "show Canvas/SideSelectMenu");
            Assert.Contains("Console2", backed);
            Assert.DoesNotContain("image=Ready", backed);
            Assert.Contains("YesButton  (0, 0, 0)  image=none  [selected]", Run("press PickUp_1", "press PickUp_2", "press PickUp_3", "press PickUp_4", "wait 0.1", "show Canvas/TutorialMenu"));
            NoErrors();
        }

        /// <summary>Two pads, one a side, through the lobby to the tutorial choice.</summary>
        void ToTutorialChoice()
        {
            // Starting point for the difficulty, tutorial and team-name tests; sticks are released
            // before the pads lock in.
            Run("click Canvas/Menu/PlayButton", "wait 0.1", "axis Horizontal_1 -1", "axis Horizontal_2 1", "wait 0.1",
                "axis Horizontal_1 0", "axis Horizontal_2 0", "press PickUp_1", "press PickUp_2", "press Pause_1");
        }

        [Fact]
        public void DifficultyButtonsSetTheDifficultyAndStartTheMatch()
        {
            ToTutorialChoice();
            // Easy is expected to set a six minute round with three recipes and no AdvancedShots
            // panel; hard shows six recipes, and PickUp_1 on it starts loading with game state
            // gamescene.
            string easy = Run("select Canvas/TutorialMenu/EasyButton", "wait 0.1", "show Canvas/TutorialMenu/Difficulty");
            Assert.Equal(GameDifficulties.easy, GameManager.Instance.currentDifficulty);
            Assert.Contains("text=\"Round time: 6 min\"", easy);
            Assert.Equal(3, Regex.Matches(easy, "Recipe\\(Clone\\)").Count);
            Assert.DoesNotContain("AdvancedShots", easy);
            string hard = Run("select Canvas/TutorialMenu/HardButton", "wait 0.1", "show Canvas/TutorialMenu/Difficulty");
            Assert.Equal(GameDifficulties.hard, GameManager.Instance.currentDifficulty);
            Assert.Equal(6, Regex.Matches(hard, "Recipe\\(Clone\\)").Count);
            Assert.Contains("slider=0", Run("press PickUp_1", "wait 0.1", "show Canvas/LoadingScreenNew"));
            Assert.Equal(GameManager.GameState.gamescene, GameManager.Instance.currentGS);
            NoErrors();
        }

        [Theory]
        [InlineData("NoButton", "artScene")]
        [InlineData("YesButton", "Tutorial")]
        public void TutorialChoiceLoadsItsSceneBehindTheLoadingScreen(string button, string scene)
        {
            ToTutorialChoice();
            // Both buttons share one path: 1.5 s in, the loading slider reads 0.3, and after 4 s
            // more the named scene is reported loaded.
            Assert.Contains("slider=0.3", Run("click Canvas/TutorialMenu/" + button, "wait 1.5", "show Canvas/LoadingScreenNew"));
            Assert.Contains("[scene] " + scene, Run("wait 4"));
        }

        [Fact]
        public void TeamNamesButtonPicksTwoDifferentNames()
        {
            Run("click Canvas/Menu/PlayButton");
            // Names are drawn at random, so ten rounds check that the two names always differ and
            // that the lobby labels match GameManager's fields.
            for (int i = 0; i < 10; i++)
            {
                string shown = Run("click Canvas/COOPMenu/TeamNamesButton", "show Canvas/COOPMenu");
                string left = GameManager.Instance.leftTeamName, right = GameManager.Instance.rightTeamName;
                Assert.NotEqual(left, right);
                Assert.Contains("LeftTeamName  (0, 0, 0)  text=\"" + left + "\"", shown);
                Assert.Contains("RightTeamName  (0, 0, 0)  text=\"" + right + "\"", shown);
            }
            ToTutorialChoice();
            // After 5.5 s of loading, the match HUD is expected to carry the names last picked in
            // the lobby.
            string hud = Run("click Canvas/TutorialMenu/NoButton", "wait 5.5", "show Canvas/ShipsHealthUi");
            Assert.Contains("TeamNameA  (0, 0, 0)  text=\"" + GameManager.Instance.leftTeamName + "\"", hud);
            Assert.Contains("TeamNameB  (0, 0, 0)  text=\"" + GameManager.Instance.rightTeamName + "\"", hud);
        }
    }
}
