using UnityEngine;
using Xunit;

namespace HappyHarbor.Tests
{
    public class MainMenuTests : Harness
    {
        [Fact]
        public void StartsAtTheMenuWithItsMusicAndFirstButtonSelected()
        {
            Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            string shown = Run("show");
            Assert.Contains("PlayButton  (0, 0, 0)  image=none  [selected]", shown);
            Assert.Matches(@"SoundManager\(Clone\).*playing=MenuSong", shown);
            Assert.True(GameManager.Instance.gameObject.transform.parent == null);
            NoErrors();
        }

        [Fact]
        public void CreditsPageSwapsTheSongAndBackReturns()
        {
            string credits = Run("click Canvas/MainMenu/Menu/CreditsButton", "wait 1", "show Canvas/MainMenu");
            Assert.Contains("[sound] Credits", credits);
            Assert.Contains("CreditsMenu", credits);
            Assert.DoesNotContain("PlayButton", credits);
            string back = Run("press Back_1", "wait 3", "show Canvas/MainMenu", "show SoundManager(Clone)");
            Assert.Contains("PlayButton  (0, 0, 0)  image=none  [selected]", back);
            Assert.DoesNotContain("CreditsMenu", back);
            Assert.Matches(@"playing=MenuSong", back);
            NoErrors();
        }

        [Fact]
        public void ControlsPageOpensAndBackReturns()
        {
            Assert.Contains("Controls", Run("click Canvas/MainMenu/Menu/ControlsButton", "show Canvas/MainMenu/ControllerMenu"));
            Assert.Contains("no active object", Run("press Back_2", "show Canvas/MainMenu/ControllerMenu"));
            Assert.Equal(MainMenu.MenuState.menustate, Object.FindObjectOfType<MainMenu>().menuState);
        }

        [Fact]
        public void QuitFromTheMenuEndsTheGame()
        {
            Assert.Contains("[quit]", Run("click Canvas/MainMenu/Menu/QuitButton"));
            Assert.True(Engine.QuitRequested);
        }
    }
}
