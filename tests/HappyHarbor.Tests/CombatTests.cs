/*
 * Plays whole matches through the Harness script runner and checks combat results. Each test first
 * calls StartMatch, which splits the four pads two per ship and switches to the game scene. The
 * test then either steers pirate 1 to a cannon with scripted stick and button input, or has
 * ShipA's cannon deliver an item straight at a ShipB tile. Waits advance game time, and the
 * assertions read logged sounds, tile types, ship health, team scores and the text the show
 * command prints. The static helpers search the scene again on every call, so they see current
 * objects after each Run.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace HappyHarbor.Tests
{
    /// <summary>The match, part 3: cannons and turrets, what each shot does, fire, special tiles, ship health and sinking.</summary>
    public class CombatTests : Harness
    {
        /// <summary>The lobby's result (pads 1, 2 on ShipA, 3, 4 on ShipB), the given deck layout, "No" to the tutorial, then the countdown if asked.</summary>
        void StartMatch(bool countdown = true, int layout = 0)
        {
            GameManager gm = GameManager.Instance;
            for (int i = 0; i < 4; i++)
            {
                // Slot i gets i + 1 as both its first and last argument, team 1 for slots 0 and 1
                // and team 2 for slots 2 and 3, and keeps its current colour; this puts pirates 1
                // and 2 on ShipA and pirates 3 and 4 on ShipB.
                gm.controllers[i].SetController(i + 1, i < 2 ? 1 : 2, gm.controllers[i].GetColor(), false, i + 1);
                // The standard settings get the same values, with the colour read from
                // controllers, so both lists agree.
                gm.standardControllerSettings[i].SetController(i + 1, i < 2 ? 1 : 2, gm.controllers[i].GetColor(), false, i + 1);
            }
            // currentLayout is a private static field, so it is set by reflection, and this
            // happens before nextGS switches the game to the match scene; 0 is the default layout
            // and 2 the third one.
            typeof(ShipTileManager).GetField("currentLayout", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, layout);
            gm.nextGS = GameManager.GameState.gamescene;
            // With countdown false only the 5.2 second wait runs, so the match begins while the
            // countdown is still on; the tests that pass false fire through Shoot or Deliver
            // rather than by walking a pirate at the start.
            Run("wait 5.2", countdown ? "wait 3.1" : "wait 0");
        }

        /// <summary>
        /// First throws when no pirate has that number.
        /// </summary>
        static PlayerController Pirate(int player) { return Object.FindObjectsOfType<PlayerController>().First(p => p.playerNumber == player); }
        static ShipTileManager Deck(string ship) { return GameObject.Find(ship + "/Deck").GetComponent<ShipTileManager>(); }
        /// <summary>
        /// Tile always reads ShipB's deck, which is the target of every Shoot.
        /// </summary>
        static ShipTile Tile(int row, int column) { return Deck("ShipB").GetTile(row, column); }
        static float Health(string ship) { return GameObject.Find(ship).GetComponent<ShipHealth>().GetHealth(); }
        static CannonScript Cannon(string ship, int index) { return Deck(ship).GetCannonList()[index].GetComponent<CannonScript>(); }

        /// <summary>Pirate 1 walks from its start to behind ShipA's cannon on row 2 and faces it.</summary>
        void WalkToCannon()
        {
            // The timings fit pirate 1's start on the default layout: 0.7 s right, 0.3 s up, then
            // a 0.06 s tap right to face the cannon, and 0.3 s to settle.
            Run("axis Horizontal_1 1", "wait 0.7", "axis Horizontal_1 0", "axis Vertical_1 1", "wait 0.3", "axis Vertical_1 0",
                "axis Horizontal_1 1", "wait 0.06", "axis Horizontal_1 0", "wait 0.3");
        }

        /// <summary>ShipA's cannon fires the ammo at ShipB's tile, as the cheats and turrets do (the ball flies and lands).</summary>
        static void Shoot(DeliverableItem ammo, int row, int column, int cannon = 0)
        {
            // Giving Deliver a target transform lands the ammo on that tile with no pirate aiming
            // it; callers still wait about 3 s for the ball to arrive.
            Deck("ShipA").GetCannonList()[cannon].Deliver(ammo, Tile(row, column).transform);
        }

        [Fact]
        public void APirateLoadsLightsAimsAndFiresAtTheEnemyTileUnderTheCrosshair()
        {
            StartMatch();
            WalkToCannon();
            PlayerController p = Pirate(1);
            // Give puts the shot straight into the pirate's hands; PickUp then loads it into the
            // cannon it faces, which the PickDrop sound and the ammo icon confirm.
            p.Give(Items.ExplosiveShot);
            Assert.Contains("[sound] PickDrop", Run("press PickUp_1", "wait 0.1"));
            Assert.Contains("image=ExplosiveShotIcon", Run("show Canvas/PanelUi"));
            Assert.Contains("[sound] Fuse", Run("press Interact_1", "wait 1"));
            // The crosshair's x one second after lighting is where its sweep starts.
            float start = GameObject.Find("Crosshair(Clone)").transform.position.x;
            Assert.Contains("arc 14 points", Run("wait 1.6", "show ShipA/Deck/CannonTile(Clone)"));
            Vector3 aim = GameObject.Find("Crosshair(Clone)").transform.position;
            // Over 1.6 s the crosshair must move more than 7 units and end past x 5, over ShipB,
            // while the aiming pirate stays locked.
            Assert.True(aim.x - start > 7f && aim.x > 5f, "the crosshair sweeps over ShipB's deck");
            Assert.False(p.canMove);

            // Either Cannon1 or Cannon2 may play, hence the regex; firing frees the pirate again.
            Assert.Matches(@"\[sound\] Cannon[12]", Run("press Interact_1", "wait 3.1"));
            Assert.True(p.canMove);
            Run("wait 3");
            // The Broken tile is looked for within 3.5 units of the aim point on the x-z plane
            // only, so a height difference between crosshair and tiles does not matter.
            Assert.Contains(Deck("ShipB").GetComponentsInChildren<ShipTile>(), t => t.tileType == Tiles.Broken
                && Vector3.Distance(new Vector3(t.transform.position.x, 0, t.transform.position.z), new Vector3(aim.x, 0, aim.z)) < 3.5f);
            // One explosive hit takes 1000 to 950, which the bar shows as 950 / 1000 = 0.95, and
            // adds 500 to ShipA team's first score entry.
            Assert.Equal(950f, Health("ShipB"));
            Assert.Equal(500f, GameManager.Instance.teamScore[0][0]);
            Assert.Contains("HealthShip  (0, 0, 0)  slider=0.95", Run("show Canvas/ShipsHealthUi/HealthBarB"));
            // The panel must show the radial loading bar part filled, a fraction of the form 0.x.
            Assert.Matches(@"ProgressBar\(Clone\)  .*\n    Loading  .*image=RadialBar fill=0\.\d", Run("show Canvas/PanelUi"));
            NoErrors();
        }

        [Fact]
        public void ACorkThatLandsWhileTheShotWaitsCancelsItAndTheNextLightAimsAnew()
        {
            StartMatch();
            WalkToCannon();
            Pirate(1).Give(Items.ExplosiveShot);
            // Loads, lights and fires at once, with the second Interact one second after the
            // first.
            Run("press PickUp_1", "wait 0.1", "press Interact_1", "wait 1", "press Interact_1");
            // Position and facing are saved before the cork arrives so they can be restored after
            // it knocks the pirate back.
            Vector3 stand = Pirate(1).transform.localPosition;
            Quaternion face = Pirate(1).transform.rotation;
            // ShipB's first cannon delivers a cork with no target; Stuck follows within 3.5 s and
            // Champagne within 12 s more.
            Deck("ShipB").GetCannonList()[0].Deliver(Items.PlugShot);
            Assert.Contains("[sound] Stuck", Run("wait 3.5"));
            Assert.Contains("[sound] Champagne", Run("wait 12"));
            // The cork knocked the pirate back; it stands at the cannon again, loads and lights it.
            Pirate(1).transform.localPosition = stand;
            Pirate(1).transform.rotation = face;
            Pirate(1).Give(Items.ExplosiveShot);
            Assert.Contains("[sound] Fuse", Run("wait 0.1", "press PickUp_1", "wait 0.1", "press Interact_1", "wait 1"));
            float start = GameObject.Find("Crosshair(Clone)").transform.position.x;
            // No Cannon sound within 3 s shows the cancelled shot does not fire on its own, and a
            // sweep of more than 5 units shows the new light aims afresh.
            Assert.DoesNotMatch(@"\[sound\] Cannon[12]", Run("wait 3"));
            Assert.True(GameObject.Find("Crosshair(Clone)").transform.position.x - start > 5f, "the crosshair sweeps");
            NoErrors();
        }

        [Fact]
        public void LightingAnEmptyCannonDoesNothingAndABallFiredShortFallsInTheSea()
        {
            StartMatch();
            WalkToCannon();
            // An empty cannon gives no fuse and no crosshair, and the pirate can still move.
            string empty = Run("press Interact_1", "wait 0.5");
            Assert.DoesNotContain("[sound] Fuse", empty);
            Assert.Null(GameObject.Find("Crosshair(Clone)"));
            Assert.True(Pirate(1).canMove);

            Pirate(1).Give(Items.ExplosiveShot);
            // Firing 0.5 s after lighting stops the crosshair before it reaches ShipB. Nothing
            // lies under it, so the ball hits the water, ShipB keeps 1000 and the cannon is left
            // empty.
            string shot = Run("press PickUp_1", "wait 0.2", "press Interact_1", "wait 0.5", "press Interact_1", "wait 6");
            Assert.Contains("[log] Crosshair failed to find a tile below it", shot);
            Assert.Matches(@"\[sound\] WaterHit[01]", shot);
            Assert.Equal(1000f, Health("ShipB"));
            Assert.Null(Cannon("ShipA", 0).ownedItem);
            NoErrors();
        }

        [Fact]
        public void OnTheThirdLayoutTurretsFireByThemselvesAndArmourHalvesAShotThenWearsOff()
        {
            StartMatch(true, 2);
            // On this layout ShipB's tile (3, 1) starts armoured.
            Assert.Equal(Tiles.Armored, Tile(3, 1).tileType);
            Shoot(Items.ExplosiveShot, 3, 1);
            string turrets = Run("wait 3");
            // The armour halves the explosive's 50 damage, so 1000 becomes 975.
            Assert.Equal(975f, Health("ShipB"));
            // No pirate fires here, so this Cannon sound comes from the turrets.
            Assert.Matches(@"\[sound\] Cannon[12]", turrets);
            Run("wait 7");
            // After 7 s more a turret shot must have broken a tile on ShipA's row 5, every
            // armoured tile on ShipB must be gone, and (2, 1) must be Normal.
            Assert.Contains(Deck("ShipA").GetComponentsInChildren<ShipTile>(), t => t.tileType == Tiles.Broken && t.row == 5);
            Assert.DoesNotContain(Deck("ShipB").GetComponentsInChildren<ShipTile>(), t => t.tileType == Tiles.Armored);
            Assert.Equal(Tiles.Normal, Tile(2, 1).tileType);
            NoErrors();
        }

        [Fact]
        public void TileShotsChangeTheirAreaHurtTheShipAndTheSlimeAndTheTauntBombRunTheirCourse()
        {
            StartMatch(false);
            Shoot(Items.ExplosiveShot, 1, 5);
            Run("wait 0.3");
            Shoot(Items.SlimeShot, 5, 5);
            Run("wait 0.3");
            Shoot(Items.DrunkenBarrel, 5, 1, 1);
            Run("wait 0.3");
            Shoot(Items.TauntShot, 0, 1, 1);
            // Shots leave 0.3 s apart from cannons 0 and 1; 3 s covers the last landing.
            string landed = Run("wait 3");
            Assert.Contains("[sound] Fuse", landed);
            Assert.Equal(Tiles.Broken, Tile(1, 5).tileType);
            // Exactly two broken tiles, one of them the explosive's target (1, 5).
            Assert.Equal(2, Deck("ShipB").GetComponentsInChildren<ShipTile>().Count(t => t.tileType == Tiles.Broken));
            // The slime covers (5, 5) and its four neighbours in a plus shape.
            foreach (var (row, column) in new[] { (5, 5), (4, 5), (6, 5), (5, 4), (5, 6) }) Assert.Equal(Tiles.Slime, Tile(row, column).tileType);
            Assert.Equal(Tiles.Drunken, Tile(5, 1).tileType);
            Assert.Equal(Tiles.Dynamite, Tile(0, 1).tileType);
            // Together the landings take 90 health (1000 to 910) and score 900.
            Assert.Equal(910f, Health("ShipB"));
            Assert.Equal(900f, GameManager.Instance.teamScore[0][0]);
            // Only ShipB's pirates 3 and 4 are taunted.
            Assert.Equal(new[] { 0, 0, 1, 1 }, new[] { 1, 2, 3, 4 }.Select(n => Pirate(n).isTaunted));

            // Pirate 3 walks right then south onto the slime, which slows it.
            Assert.Contains("[sound] Slime", Run("axis Horizontal_3 1", "wait 0.6", "axis Horizontal_3 0", "axis Vertical_3 -1", "wait 0.6", "axis Vertical_3 0", "wait 0.3"));
            Assert.Contains(PlayerStatus.Slowed, Pirate(3).StatusEffects);

            // After 19 s the dynamite tile has gone off: another 200 health is lost (910 to 710),
            // the tile is Normal again, and both the taunt and the slime have ended.
            string blast = Run("wait 19");
            Assert.Contains("[sound] Bomb", blast);
            Assert.Contains("[sound] ByePirate", blast);
            Assert.Equal(710f, Health("ShipB"));
            Assert.Equal(Tiles.Normal, Tile(0, 1).tileType);
            Assert.Equal(0, Pirate(3).isTaunted);
            Assert.Equal(Tiles.Normal, Tile(5, 5).tileType);
            Assert.DoesNotContain(PlayerStatus.Slowed, Pirate(3).StatusEffects);
            // A 2x2 slime block is painted by hand, and GetCluster from (5, 5) must find all four
            // connected tiles.
            foreach (var (row, column) in new[] { (5, 5), (5, 6), (6, 5), (6, 6) }) Deck("ShipB").RefreshTile(row, column, Tiles.Slime);
            Assert.Equal(4, Deck("ShipB").GetCluster(5, 5, Tiles.Slime).Count);
            NoErrors();
        }

        [Fact]
        public void LightningStunsTheCrewAroundAGhostHauntsTheDeckAndACorkPlugsTheEnemyCannonForAWhile()
        {
            StartMatch(false);
            CannonScript enemy = Cannon("ShipB", 0);
            // The enemy cannon is preloaded so the cork has a shot to cancel.
            enemy.Place(Items.ExplosiveShot);
            Shoot(Items.LightningBolt, 3, 3);
            Run("wait 0.3");
            Shoot(Items.GhostShot, 5, 5);
            Run("wait 0.3");
            Deck("ShipA").GetCannonList()[0].Deliver(Items.PlugShot);
            string hit = Run("wait 3");
            Assert.Contains("[sound] Thunder", hit);
            Assert.Contains(PlayerStatus.Stunned, Pirate(3).StatusEffects);
            Assert.NotNull(GameObject.Find("ShipB/GhostProp(Clone)"));
            // Lightning and ghost together take 35, so 1000 becomes 965.
            Assert.Equal(965f, Health("ShipB"));
            Assert.Contains("[sound] Stuck", hit);
            Assert.Null(enemy.ownedItem);
            Assert.Contains("empty cooldown=", Run("show ShipB/Deck/CannonTile(Clone)/Cannon"));
            Assert.Contains("plugged", Run("show ShipB/Deck/CannonTile(Clone)/Cannon"));
            // While plugged, the cannon is empty, cooling down, and no longer tagged Interactable.
            Assert.Equal("Untagged", enemy.tag);

            // Within 11 s the plug pops: the tag is restored, the plug is hidden and the ghost
            // prop is gone.
            Assert.Contains("[sound] Champagne", Run("wait 11"));
            Assert.Equal("Interactable", enemy.tag);
            Assert.False(enemy.plug.activeSelf);
            Assert.Null(GameObject.Find("ShipB/GhostProp(Clone)"));
            NoErrors();
        }

        [Fact]
        public void FireBurnsTheShipAndThePirateInItAndSpreads()
        {
            StartMatch();
            // Capping the first ramp step's cluster size at 1 keeps the early spread small, so the
            // landing leaves exactly two fires.
            Deck("ShipB").GetComponent<ShipFireManager>().fireSpreadRamp[0].maximumClusterSize = 1;
            Shoot(Items.IncendiaryShot, 3, 5);
            string lit = Run("wait 3");
            Assert.Contains("[sound] Fire", lit);
            Assert.Equal(2, Deck("ShipB").GetComponentsInChildren<ShipTileFire>().Length);
            Assert.Equal(Tiles.Fire, Tile(3, 5).tileType);
            Assert.Contains("fires=2  playing=Fire", Run("show ShipB/Deck"));
            float health = Health("ShipB");
            Assert.True(health < 970f);

            // Pirate 3 walks 0.7 s right into the fire and stays 2 s; 2.7 s at 10 a second is 27,
            // just over the 25 checked.
            Run("axis Horizontal_3 1", "wait 0.7", "axis Horizontal_3 0", "wait 2");
            Assert.True(Pirate(3).hitPoints < 195f);
            Assert.True(health - Health("ShipB") > 25f, "two fires burn 10 a second");
            Run("wait 3");
            // Within 3 s more the fire spreads to at least a third tile.
            Assert.True(Deck("ShipB").GetComponentsInChildren<ShipTileFire>().Length >= 3);
            NoErrors();
        }

        [Fact]
        public void AShipAtZeroSinksTheScreenFadesAndTheVictorySceneComesWithTheWinners()
        {
            StartMatch();
            // Taking 960 first leaves 40, so the 50 damage shot ends at -10, as the show text
            // checks.
            GameObject.Find("ShipB").GetComponent<ShipHealth>().ShipTakeDamage(960);
            Shoot(Items.ExplosiveShot, 3, 5);
            string sink = Run("wait 3");
            Assert.Matches(@"\[sound\] ShipDestruct[0-3]", sink);
            Assert.Equal(1, GameManager.Instance.winTeam);
            Assert.False(GameManager.Instance.isAbleToPause);
            Assert.False(GameObject.Find("Canvas").GetComponent<Canvas>().enabled);
            // Team 2's pirates are gone from the scene once their ship sinks.
            Assert.DoesNotContain(Object.FindObjectsOfType<PlayerController>(), p => p.playerTeam == 2);
            Assert.Contains("slider=0", Run("show Canvas/ShipsHealthUi/HealthBarB"));
            Assert.Matches(@"ShipB  .*health=-10/1000 sinking, screen fade=0\.\d", Run("show ShipB"));
            Assert.True(GameObject.Find("ShipB").transform.position.y < -0.3f);
            // Within 5 s more the VictoryMenu scene loads and winTeam is still 1.
            Assert.Contains("[scene] VictoryMenu", Run("wait 5"));
            Assert.Equal(1, GameManager.Instance.winTeam);
            NoErrors();
        }
    }
}
