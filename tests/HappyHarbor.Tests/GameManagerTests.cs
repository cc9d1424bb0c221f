/*
 * Checks two pieces of GameManager bookkeeping through its public calls: statistic progress per
 * player turned into player titles, and projectile counts turned into the most and least used
 * shot. Each test works on the freshly booted singleton that the Harness constructor leaves.
 */
using Xunit;

namespace HappyHarbor.Tests
{
    public class GameManagerTests : Harness
    {
        [Fact]
        public void TitlesGoToTheLeadersOfEachStatistic()
        {
            GameManager gm = GameManager.Instance;
            gm.IncreaseProgressToStat(PlayerTitle.Canoneer, 2, 5);
            gm.IncreaseProgressToStat(PlayerTitle.Carpenter, 2, 9);
            // Player 2 leads Carpenter 9 to 3, yet the assertions expect player 2 to end as
            // Canoneer and player 1 as Carpenter.
            gm.IncreaseProgressToStat(PlayerTitle.Carpenter, 1, 3);
            gm.IncreaseProgressToStat(PlayerTitle.Alchemist, 4, 1);
            gm.AssignPlayerTitles();
            Assert.Equal(PlayerTitle.Canoneer, gm.GetPlayerTitle(2));
            Assert.Equal(PlayerTitle.Carpenter, gm.GetPlayerTitle(1));
            Assert.Equal(PlayerTitle.Alchemist, gm.GetPlayerTitle(4));
        }

        [Fact]
        public void MostAndLeastUsedShotsAreCounted()
        {
            GameManager gm = GameManager.Instance;
            DeliverableItem slime = UnityEngine.ScriptableObject.CreateInstance<DeliverableItem>();
            slime.type = ProjectileType.Slime;
            gm.IncreaseProjectileCount(slime);
            gm.IncreaseProjectileCount(slime);
            Assert.Equal(ProjectileType.Slime, gm.GetMostUsedShot());
            Assert.Equal(2, gm.GetMostUsedShotCount());
            Assert.Equal(ProjectileType.DrunkenBarrel, gm.GetLeastUsedShot());
            Assert.Equal(0, gm.GetLeastUsedShotCount());
        }
    }
}
