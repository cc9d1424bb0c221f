/*
 * Sets GameManager's end-of-match state directly (team names, four controllers, title stats,
 * projectile counts, scores and the winner) and then switches nextGS to the victory scene. Every
 * fact therefore starts from the same result. The facts read the harness dumps of the podium,
 * players and panel, or follow the Play Again and Menu buttons.
 */
using UnityEngine;
using Xunit;

namespace HappyHarbor.Tests
{
    /// <summary>The "VictoryMenu" scene, reached as a sinking ship leaves it: GameManager's end-of-match state, then nextGS.</summary>
    public class VictoryTests : Harness
    {
        /// <summary>
        /// Gives the harness output of the first 0.1 s after the switch, which includes the
        /// scene-load log.
        /// </summary>
        string EndMatch(int winTeam)
        {
            GameManager gm = GameManager.Instance;
            gm.leftTeamName = "Salty Seadogs";
            gm.rightTeamName = "Bilge Rats";
            // The second argument alternates 2, 1, 2, 1, and the facts show controllers 0 and 2
            // winning when winTeam is 2 and being caged when it is 1. A channel of 200 appears as
            // 200/255 ≈ 0.78 in the dumped colours.
            gm.controllers[0].SetController(1, 2, new Color32(200, 0, 0, 255), false, 0);
            gm.controllers[1].SetController(2, 1, new Color32(0, 200, 0, 255), false, 1);
            gm.controllers[2].SetController(3, 2, new Color32(0, 0, 200, 255), false, 2);
            gm.controllers[3].SetController(4, 1, new Color32(200, 200, 0, 255), false, 3);
            // Player 1 gets 7 toward Canoneer and player 3 gets 4 toward Carpenter, and these
            // figures appear in the title texts.
            gm.IncreaseProgressToStat(PlayerTitle.Canoneer, 1, 7);
            gm.IncreaseProgressToStat(PlayerTitle.Carpenter, 3, 4);
            // Four explosive shots and two slime shots. No drunken shot is counted, so it shows as
            // least used with 0.
            Shots(ProjectileType.Explosive, 4);
            Shots(ProjectileType.Slime, 2);
            // A team's row holds damage, crafting and repair in that order. The right side's
            // damage of 12000 is expected to be shown as 10000.
            gm.teamScore[0][0] = 2500; gm.teamScore[0][1] = 900; gm.teamScore[0][2] = 300;
            gm.teamScore[1][0] = 12000; gm.teamScore[1][1] = 1200; gm.teamScore[1][2] = 500;
            gm.winTeam = winTeam;
            // Setting nextGS is what makes GameManager leave for the victory scene.
            gm.nextGS = GameManager.GameState.victoryscene;
            return Run("wait 0.1");
        }

        static void Shots(ProjectileType type, int count)
        {
            // A bare instance with only its type set is enough for IncreaseProjectileCount to
            // count one shot of that type per call.
            DeliverableItem shot = ScriptableObject.CreateInstance<DeliverableItem>();
            shot.type = type;
            for (int i = 0; i < count; i++) GameManager.Instance.IncreaseProjectileCount(shot);
        }

        [Fact]
        public void WinnersStandInTitlePosesAndLosersSitInCages()
        {
            Assert.Contains("[scene] VictoryMenu", EndMatch(2));
            string podium = Run("show Podium", "show Canvas", "show VictoryPlayers");
            // Either podium place may hold either winner, so the pattern allows Left or Right.
            Assert.Matches(@"Place(Left|Right)  \S+ \S+ \S+\n    Canoneer0\(Clone\).*\n      Pirate  .*color=rgb\(0.78, 0, 0\)", podium);
            Assert.Matches(@"Place(Left|Right)  \S+ \S+ \S+\n    Carpenter2\(Clone\).*\n      Pirate  .*color=rgb\(0, 0, 0.78\)", podium);
            Assert.Matches(@"LeftCage  .*\n    LeftLoserCage1\(Clone\).*\n      Pirate  .*color=rgb\(0, 0.78, 0\)", podium);
            Assert.Matches(@"RightCage  .*\n    RightLoserCage3\(Clone\)", podium);
            Assert.Contains("text=\"CANNONEER \n SHOT 7 PROJECTILES\"", podium);
            Assert.Contains("text=\"CARPENTER \n REPAIRED 4 TILES\"", podium);
            Assert.Matches("MOST USED : 4 X \"\n    Image  .*image=ExplosiveIcon", podium);
            Assert.Matches("LEAST USED : 0 X \"\n    Image  .*image=DrunkenIcon", podium);
            Assert.Matches(@"VictoryPlayer1  .*\n    pirate  .*color=rgb\(0, 0.41, 0\)\n  VictoryPlayer2  .*\n    pirate  .*color=rgb\(0, 0, 0.49\)", podium);
            Assert.Contains("[sound] VictorySong", Run("wait 1"));
            NoErrors();
        }

        [Fact]
        public void CrownScoresAndVictoryLineGoToTheRightTeam()
        {
            EndMatch(2);
            string panel = Run("show Canvas/VictoryPanel");
            Assert.Contains("VictoryText  (0, 0, 0)  text=\"VICTORY FOR Bilge Rats!\"", panel);
            Assert.Contains("TeamLeft  (0, 0, 0)  text=\"Damage score: 2500\nCrafting score: 900\nRepair score: 300\"\n    TeamRight", panel);
            // The crown sits under the winning team's score block.
            Assert.Contains("TeamRight  (0, 0, 0)  text=\"Damage score: 10000\nCrafting score: 1200\nRepair score: 500\"\n      Crown  (0, 0, 0)  image=Crown", panel);
            NoErrors();
        }

        [Fact]
        public void LeftTeamsWinCrownsTheLeftSideAndCagesTheOthers()
        {
            EndMatch(1);
            string shown = Run("show Canvas/VictoryPanel", "show Podium");
            Assert.Contains("VICTORY FOR Salty Seadogs!", shown);
            Assert.Contains("Repair score: 300\"\n      Crown", shown);
            // With the left team winning, controllers 0 and 2 are caged.
            Assert.Matches(@"LeftCage  .*\n    LeftLoserCage0\(Clone\)", shown);
            Assert.Matches(@"RightCage  .*\n    RightLoserCage2\(Clone\)", shown);
            NoErrors();
        }

        [Fact]
        public void PlayAgainShowsTheLoadingScreenThenStartsAFreshMatch()
        {
            EndMatch(2);
            string loading = Run("click Canvas/VictoryPanel/PlayAgainButton", "wait 2", "show Canvas");
            Assert.Contains("LoadingScreenNew", loading);
            Assert.DoesNotContain("TitlePanel", loading);
            Assert.Equal(0, GameManager.Instance.winTeam);
            // Play Again clears the winner and every score before the new match loads.
            Assert.All(GameManager.Instance.teamScore, team => Assert.All(team, score => Assert.Equal(0f, score)));
            Assert.Contains("[scene] artScene", Run("wait 4"));
        }

        [Fact]
        public void BackReturnsToTheMainMenu()
        {
            EndMatch(1);
            string menu = Run("click Canvas/VictoryPanel/MenuButton", "wait 1", "show Canvas/Menu");
            Assert.Contains("[scene] MainMenu", menu);
            Assert.Contains("[sound] MenuSong", menu);
            Assert.Contains("PlayButton  (0, 0, 0)  image=none  [selected]", menu);
            NoErrors();
        }
    }
}
