/*
 * Plays matches on ShipA through scripted stick and button input and checks crafting, repairs and
 * consumables. StartMatch brings up a match with pads 1 and 2 on ShipA and holds the turrets. Walk
 * steers a pirate to a grid position by closed-loop stick control, Face turns it with a tap, and
 * button presses work the forge, supply stations, alchemy table, random crate or a damaged tile.
 * Cell turns a row and column into a world point on ShipA's deck, so every walking target is a
 * grid cell. Assertions read logged sounds, UI show text, held items, status effects, tile types
 * and ShipA team's score entries.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using B = HappyHarbor.Build;

namespace HappyHarbor.Tests
{
    /// <summary>The match, part 2: forge, alchemy table, recipe drop-down, repairs, consumables, freeing a teammate.</summary>
    public class CraftingTests : Harness
    {
        /// <summary>The lobby's result (pads 1, 2 on ShipA, 3, 4 on ShipB), "No" to the tutorial, the loading screen and the countdown.</summary>
        void StartMatch()
        {
            GameManager gm = GameManager.Instance;
            for (int i = 0; i < 4; i++)
            {
                // Slot i gets i + 1 as both its first and last argument and team 1 for slots 0 and
                // 1, team 2 for slots 2 and 3, so pirates 1 and 2 play on ShipA.
                gm.controllers[i].SetController(i + 1, i < 2 ? 1 : 2, gm.controllers[i].GetColor(), false, i + 1);
                gm.standardControllerSettings[i].SetController(i + 1, i < 2 ? 1 : 2, gm.controllers[i].GetColor(), false, i + 1);
            }
            gm.nextGS = GameManager.GameState.gamescene;
            // 5.2 s covers the start and loading, and 3.1 s the countdown.
            Run("wait 5.2", "wait 3.1");
            // A layout's turret tiles fire at the other deck by themselves; they are held so that no shot lands where a test stands.
            foreach (TurretScript turret in UnityEngine.Object.FindObjectsOfType<TurretScript>()) { turret.StopAllCoroutines(); turret.enabled = false; }
        }

        static PlayerController Pirate(int player) { return UnityEngine.Object.FindObjectsOfType<PlayerController>().First(p => p.playerNumber == player); }
        /// <summary>
        /// Cells lie 2 units apart along the deck's negative local x and z; row 1, column 3 is
        /// local (-6, 0, -2) before TransformPoint applies the deck's position, rotation and scale.
        /// </summary>
        static Vector3 Cell(int row, int column) { return GameObject.Find("ShipA/Deck").transform.TransformPoint(new Vector3(-2 * column, 0, -2 * row)); }
        /// <summary>
        /// Reads team 0's score list, indexed by ScoreType.
        /// </summary>
        static float Score(GameManager.ScoreType type) { return GameManager.Instance.teamScore[0][(int)type]; }

        /// <summary>Steers pirate n with the stick along one axis (Horizontal: x, Vertical: z) until it stands at the target.</summary>
        void Walk(int n, string axis, float target)
        {
            // Position and velocity come from the rigidbody, so the loop steers on the physics
            // state.
            Rigidbody body = Pirate(n).GetComponent<Rigidbody>();
            bool x = axis == "Horizontal";
            // At most 200 steps of 0.02 s, about 4 s of game time, so an unreachable target ends
            // the loop instead of hanging it.
            for (int i = 0; i < 200; i++)
            {
                float d = target - (x ? body.position.x : body.position.z), v = x ? body.velocity.x : body.velocity.z;
                // Done once within 0.25 units and nearly still, under 0.3 a second.
                if (Math.Abs(d) < 0.25f && Math.Abs(v) < 0.3f) break;
                // && binds before ||, so the stick rests either when close enough, or when moving
                // toward the target with v²/20 at least the distance left, which is a stopping
                // distance v²/2a with a = 10. With v = 4 and d = 1, 16/20 = 0.8 is below 1 and it
                // keeps pushing; at d = 0.7 it coasts.
                bool coast = Math.Abs(d) < 0.25f || v * d > 0 && v * v / 20f >= Math.Abs(d);
                // Otherwise full stick toward the target, by the sign of d.
                Run("axis " + axis + "_" + n + " " + (coast ? 0 : Math.Sign(d)), "wait 0.02");
            }
            // Releases the stick so the pirate does not keep walking after the loop ends.
            Run("axis " + axis + "_" + n + " 0");
        }

        /// <summary>Turns pirate n with a tap of the stick (Vertical 1: north, Horizontal 1: east).</summary>
        void Face(int n, string axis, int value) { Run("axis " + axis + "_" + n + " " + value, "wait 0.1", "axis " + axis + "_" + n + " 0", "wait 0.4"); }

        /// <summary>Pirate n, on row 1, takes from the supply station south of column c (3: iron, 4: rum) or north of it (3: plug).</summary>
        void Take(int n, int column, int facing = -1)
        {
            // Lines up on the column's x on row 1, then faces south (-1) or north (1) before the
            // presses.
            Walk(n, "Horizontal", Cell(1, column).x);
            Face(n, "Vertical", facing);
            Run("press PickUp_" + n, "press PickUp_" + n, "press PickUp_" + n);
        }

        /// <summary>Pirate 2 puts iron then rum into the forge (north of row 1, column 4), which starts forging an incendiary shot.</summary>
        void ForgeIronAndRum()
        {
            // Iron comes from south of column 3 and rum from south of column 4, and each goes into
            // the forge while facing north from column 4.
            Take(2, 3);
            Walk(2, "Horizontal", Cell(1, 4).x);
            Face(2, "Vertical", 1);
            Run("press PickUp_2");
            Take(2, 4);
            Face(2, "Vertical", 1);
            Run("press PickUp_2");
        }

        /// <summary>Pirate 1 walks from its start to the random crate (north of row 3, column 2), which has rolled the given item, and takes it.</summary>
        void TakeFromCrate(Item rolled)
        {
            // Walks only while pirate 1's x is still more than 0.5 short of the crate column, so
            // calls made from the crate skip the walk.
            if (Pirate(1).transform.position.x < Cell(3, 2).x - 0.5f) { Walk(1, "Horizontal", Cell(3, 2).x); Face(1, "Vertical", 1); }
            // Overwriting the crate's rolled item fixes what the press hands out.
            Find<RandomSpawnerScript>("ShipA/RandomCrate").ownedItem = rolled;
            Run("press PickUp_1");
            // Assert.Same checks for the very object from Items.
            Assert.Same(rolled, Pirate(1).heldObj);
        }

        [Fact]
        public void ForgeTurnsTwoBasicsIntoAShotThatIsTakenOutAndScores()
        {
            StartMatch();
            ForgeScript forge = Find<ForgeScript>("ShipA/Forge");
            Take(2, 3);
            Walk(2, "Horizontal", Cell(1, 4).x);
            Face(2, "Vertical", 1);
            // The forge is highlighted once pirate 2 faces it.
            Assert.True(forge.highlighted);
            Run("press PickUp_2");
            Assert.Contains("image=IronIcon", Run("show Canvas/PanelUi/IngredientsPanel(Clone)"));
            Take(2, 4);
            Face(2, "Vertical", 1);
            // The second ingredient starts forging.
            Assert.Contains("[sound] Forge", Run("press PickUp_2"));
            Assert.Contains("forging=", Run("wait 2", "show ShipA/Forge"));
            Assert.Contains("slider=0.", Run("show Canvas/PanelUi/ProgressSlider(Clone)"));
            // 3.1 s after the 2 s check, 5.1 s in all, the shot is done and scores 100 forge
            // points.
            Run("wait 3.1");
            Assert.Same(Items.IncendiaryShot, forge.ownedItem);
            Assert.Equal(100f, Score(GameManager.ScoreType.forge));
            Assert.Contains("image=IncendiaryShotIcon", Run("show Canvas/PanelUi/ProductPanel(Clone)"));
            Run("press PickUp_2");
            Assert.Same(Items.IncendiaryShot, Pirate(2).heldObj);
            Assert.Null(forge.ownedItem);
            NoErrors();
        }

        [Fact]
        public void AShotLeftInTheForgeOverheatsSetsFireInFrontAndTakesTheScoreBack()
        {
            StartMatch();
            ForgeIronAndRum();
            // 5.1 s finishes the shot as in the first forge test; 3.2 s more overheats it.
            Run("wait 5.1");
            Assert.Equal(100f, Score(GameManager.ScoreType.forge));
            string blast = Run("wait 3.2");
            Assert.Contains("[sound] FurnaceExplosion", blast);
            Assert.Equal(0f, Score(GameManager.ScoreType.forge));
            Assert.Null(Find<ForgeScript>("ShipA/Forge").ownedItem);
            ShipTileManager deck = Find<ShipTileManager>("ShipA/Deck");
            foreach (int column in new[] { 4, 5 })
                Assert.True(deck.GetTile(1, column) is ShipTileFire fire && fire.isFriendlyFire);
            NoErrors();
        }

        [Fact]
        public void TheForgeRefusesAnItemNoRecipeTakesAndTheItemStaysInHand()
        {
            StartMatch();
            // Facing north at column 3 takes the plug.
            Take(2, 3, 1);
            Assert.Same(Items.PlugShot, Pirate(2).heldObj);
            Walk(2, "Horizontal", Cell(1, 4).x);
            Face(2, "Vertical", 1);
            // No PickDrop sound: the forge takes nothing and keeps no ingredient.
            Assert.DoesNotContain("PickDrop", Run("press PickUp_2", "wait 0.1"));
            Assert.Same(Items.PlugShot, Pirate(2).heldObj);
            Assert.Empty(Find<CraftingSystem>("ShipA/Forge").GetIngredients());
            NoErrors();
        }

        [Fact]
        public void AlchemyTableCraftsByPressingShowsTheProductAndGivesBackASingleIngredient()
        {
            StartMatch();
            PlayerController p = Pirate(1);
            CraftingTableStandNear table = Find<CraftingTableStandNear>("ShipA/AlchemyTable");
            // Path to the table: along row 3 to column 5, down to row 5, back to column 3, then
            // face south.
            Walk(1, "Horizontal", Cell(3, 5).x);
            Walk(1, "Vertical", Cell(5, 5).z);
            Walk(1, "Horizontal", Cell(5, 3).x);
            Face(1, "Vertical", -1);
            p.Give(Items.ExplosiveShot);
            // The first press puts the shot in and the second gives that single ingredient back.
            Run("wait 0.1", "press PickUp_1", "press PickUp_1");
            Assert.Same(Items.ExplosiveShot, p.heldObj);
            // The third press puts it in again, and TauntShot goes in as the second ingredient.
            Run("press PickUp_1");
            p.Give(Items.TauntShot);
            Assert.Contains("[sound] PickDrop", Run("wait 0.1", "press PickUp_1"));
            Assert.Contains("[sound] Crafting2", Run("press Interact_1", "wait 1"));
            float progress = table.GetProgress();
            // Two more presses advance progress by more than a sixth, beyond what time alone adds.
            Run("press Interact_1", "press Interact_1");
            Assert.True(table.GetProgress() - progress > 1f / 6f);
            Run("wait 4.2");
            // 4.2 s later the product is SlimeShot, scoring 100 forge points, and its model sits
            // at the spawn point.
            Assert.Same(Items.SlimeShot, table.ownedItem);
            Assert.Equal(100f, Score(GameManager.ScoreType.forge));
            Assert.Contains("SlimeShot(Clone)  (" + Show.F(table.itemSpawnPoint.position.x), Run("show ShipA/AlchemyTable"));
            Run("press PickUp_1", "wait 0.1");
            Assert.Same(Items.SlimeShot, p.heldObj);
            Assert.DoesNotContain("SlimeShot(Clone)", Run("show ShipA/AlchemyTable"));
            NoErrors();
        }

        [Fact]
        public void RecipeDropDownsOpenAndCloseAndListWhatIsStillPossible()
        {
            StartMatch();
            Animator furnace = Find<Animator>("Canvas/RecipesUi/FurnaceRecipesA"), crafting = Find<Animator>("Canvas/RecipesUi/CraftingRecipesA");
            // The furnace list starts open.
            Assert.True(furnace.GetBool("start"));
            // ShowFurnace from pad 2 closes ShipA's furnace list and opens its crafting list;
            // ShowCrafting from pad 1 then closes the A list and leaves the B list open.
            Assert.Contains("[log] Show furnace", Run("press ShowFurnace_2"));
            Assert.False(furnace.GetBool("start"));
            Assert.True(crafting.GetBool("start"));
            Run("press ShowCrafting_1");
            Assert.False(crafting.GetBool("start"));
            Assert.True(Find<Animator>("Canvas/RecipesUi/CraftingRecipesB").GetBool("start"));
            Run("press ShowFurnace_1");
            Assert.True(furnace.GetBool("start"));
            // Three recipes are listed; once iron is in the forge only two remain, both showing
            // their shot icons.
            Assert.Equal(3, furnace.transform.childCount);
            Take(2, 3);
            Walk(2, "Horizontal", Cell(1, 4).x);
            Face(2, "Vertical", 1);
            string listed = Run("press PickUp_2", "wait 0.1", "show Canvas/RecipesUi/FurnaceRecipesA");
            Assert.Equal(2, furnace.transform.childCount);
            Assert.Contains("image=ExplosiveShotIcon", listed);
            Assert.Contains("image=IncendiaryShotIcon", listed);
            NoErrors();
        }

        [Fact]
        public void BrokenTileIsRepairedByPressingAndFireIsPutOutFasterWithTwo()
        {
            StartMatch();
            ShipTileManager deck = Find<ShipTileManager>("ShipA/Deck");
            deck.RefreshTile(3, 5, Tiles.Broken);
            // Stands 1.3 units off the broken tile's x on the positive side, then turns toward it.
            Walk(1, "Horizontal", Cell(3, 5).x + 1.3f);
            Face(1, "Horizontal", -1);
            // Three presses start the repair and the tile stays Broken; the fourth finishes it for
            // 100 repair points.
            Assert.Contains("[sound] Repair", Run("press Interact_1", "press Interact_1", "press Interact_1"));
            Assert.Equal(Tiles.Broken, deck.GetTile(3, 5).tileType);
            Run("press Interact_1", "wait 0.1");
            Assert.Equal(Tiles.Normal, deck.GetTile(3, 5).tileType);
            Assert.Equal(100f, Score(GameManager.ScoreType.repair));

            deck.RefreshTile(3, 5, Tiles.Fire);
            Walk(2, "Horizontal", Cell(1, 5).x);
            Walk(2, "Vertical", Cell(3, 5).z + 1.3f);
            Face(2, "Vertical", -1);
            // Fire on the same tile: one press each from pirates 1 and 2, then one more from
            // pirate 1, puts it out in three presses against four for the broken tile alone; the
            // total reaches 200.
            Assert.Contains("[sound] Splash", Run("press Interact_1", "press Interact_2"));
            Assert.Equal(Tiles.Fire, deck.GetTile(3, 5).tileType);
            Run("press Interact_1", "wait 0.1");
            Assert.Equal(Tiles.Normal, deck.GetTile(3, 5).tileType);
            Assert.Equal(200f, Score(GameManager.ScoreType.repair));
            NoErrors();
        }

        [Fact]
        public void EatingOrDrinkingAConsumableChangesThePirateForItsTime()
        {
            StartMatch();
            PlayerController p = Pirate(1);
            TakeFromCrate(Items.Grog);
            Assert.Contains("[sound] Drink", Run("press Interact_1"));
            // Grog inverts movement.
            Assert.True(p.movInverted);
            TakeFromCrate(Items.SaltPork);
            Assert.Contains("[sound] Eat", Run("press Interact_1"));
            Assert.Null(p.heldObj);
            // Statuses are kept in the order they were taken, and salt pork sets speed to 0.7
            // times the default.
            Assert.Equal(new[] { PlayerStatus.Drunk, PlayerStatus.Slowed }, p.StatusEffects);
            Assert.Equal(p.defaultSpeed * 0.7f, p.speed, 3);
            // After 8.1 s both have worn off.
            Run("wait 8.1");
            Assert.Empty(p.StatusEffects);
            Assert.False(p.movInverted);
            Assert.Equal(p.defaultSpeed, p.speed, 3);
            NoErrors();
        }

        [Theory]
        [InlineData("Pufferfish", PlayerStatus.Stunned)]
        [InlineData("Firecracker", PlayerStatus.Knockout)]
        [InlineData("LovePotion", PlayerStatus.Charmed)]
        public void AStunnedKnockedOutOrCharmedPirateShowsItsPromptAndATeammateFreesIt(string food, PlayerStatus status)
        {
            StartMatch();
            PlayerController p = Pirate(1);
            // Items.Get looks the consumable up by its name.
            TakeFromCrate(Items.Get(food));
            Run("press Interact_1", "wait 0.1");
            Assert.Contains(status, p.StatusEffects);
            // The stuck pirate's panel shows "Help!".
            Assert.Contains("text=\"Help!\"", Run("show Canvas/PanelUi"));
            PlayerController mate = Pirate(2);
            PlayerVisionScript sight = mate.GetComponentInChildren<PlayerVisionScript>();
            // The teammate's stick is set to the raw offset toward pirate 1 every 0.02 s, for at
            // most 300 steps, until its vision's closest object is pirate 1.
            for (int i = 0; i < 300 && (sight.closestObj == null || sight.closestObj.gameObject != p.gameObject); i++)
            {
                Vector3 d = p.transform.position - mate.transform.position;
                Run("axis Horizontal_2 " + Show.F(d.x), "axis Vertical_2 " + Show.F(d.z), "wait 0.02");
            }
            Run("axis Horizontal_2 0", "axis Vertical_2 0");
            // hintPanel is private, so it is read through Build.Get; it shows once a teammate sees
            // the stuck pirate.
            Assert.True(B.Get<Transform>(p.GetComponent<ShowHints>(), "hintPanel").gameObject.activeSelf);
            Run("press Interact_2", "wait 0.1");
            // One Interact from the teammate clears every status and the prompt.
            Assert.Empty(p.StatusEffects);
            Assert.True(p.canMove && p.IsNormal);
            Assert.DoesNotContain("text=\"Help!\"", Run("show Canvas/PanelUi"));
            NoErrors();
        }

        [Fact]
        public void TheArmourKitArmoursTheTileUnderfoot()
        {
            StartMatch();
            ShipTileManager deck = Find<ShipTileManager>("ShipA/Deck");
            TakeFromCrate(Items.ArmorKit);
            Assert.Contains("[sound] Repair", Run("press Interact_1", "wait 0.1"));
            Assert.Null(Pirate(1).heldObj);
            // The kit armours (3, 2), the tile pirate 1 stands on at the crate.
            Assert.Equal(Tiles.Armored, deck.GetTile(3, 2).tileType);
            NoErrors();
        }
    }
}
