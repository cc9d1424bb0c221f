/*
 * Drives a whole match through the harness's text commands and checks the cheat keys and the scene
 * around the ships. Lobby fills all four controller slots and asks for the game scene. StartMatch
 * adds the waits for loading and for the countdown, and every test begins from one of the two.
 * Tests send key, hold, axis and wait commands through Run and search its returned text for sound,
 * scene and show lines. They also inspect live objects, with Deck and Lying as shared lookups for
 * a ship's tiles and for loose items, and every test ends with NoErrors.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace HappyHarbor.Tests
{
    /// <summary>The match ("artScene"), part 5: the cheats and the scene around the ships.</summary>
    public class EnvironmentTests : Harness
    {
        /// <summary>The lobby's result (pads 1, 2 on ship A, 3, 4 on ship B) and "No" to the tutorial: the match loads in about 5 s.</summary>
        static void Lobby()
        {
            GameManager gm = GameManager.Instance;
            for (int i = 0; i < 4; i++)
            {
                // The second argument is the team: slots 0 and 1 get 1, slots 2 and 3 get 2. The
                // first and last arguments are both i + 1, so slot 2 becomes pad 3 on team 2.
                gm.controllers[i].SetController(i + 1, i < 2 ? 1 : 2, gm.controllers[i].GetColor(), false, i + 1);
                // The standard settings get the same values, with the colour read from
                // controllers[i], so both copies agree.
                gm.standardControllerSettings[i].SetController(i + 1, i < 2 ? 1 : 2, gm.controllers[i].GetColor(), false, i + 1);
            }
            // Lobby only sets state and runs no commands, so callers must wait afterwards for the
            // scene to load.
            gm.nextGS = GameManager.GameState.gamescene;
        }

        /// <summary>The match after its 3-2-1 countdown.</summary>
        void StartMatch()
        {
            Lobby();
            // 5.2 s covers the loading screen and 3.1 s the three-second countdown, each with a
            // small margin.
            Run("wait 5.2", "wait 3.1");
        }

        /// <summary>
        /// GameObject.Find returns null for a missing ship, and the GetComponent call then throws a
        /// NullReferenceException.
        /// </summary>
        static ShipTileManager Deck(string ship) { return GameObject.Find(ship + "/Deck").GetComponent<ShipTileManager>(); }
        /// <summary>
        /// The Interactable tag is what separates a loose item from a held or placed copy. The
        /// result may be empty, which tests use to assert that nothing was dropped.
        /// </summary>
        static RealItem[] Lying(Item item) { return Object.FindObjectsOfType<RealItem>().Where(i => i.ownedItem == item && i.CompareTag("Interactable")).ToArray(); }

        [Fact]
        public void WithCheatsOnKeypadKeysDropShotsOnBothDecksAndFireThemFromEveryCannon()
        {
            StartMatch();
            // The show line is compared as exact text, so the double spaces in the expected string
            // matter.
            Assert.Contains("Cheats  (0, 0, 0)  cheats on", Run("key BackQuote", "show Cheats"));
            Run("key Keypad2", "wait 1");
            RealItem[] shots = Lying(Items.ExplosiveShot);
            Assert.Equal(2, shots.Length);
            // One shot must lie on each side. x below -6 is one deck and x above 6 the other, and
            // y under 0.5 keeps the shot on the floor rather than in the air.
            Assert.Single(shots, s => s.transform.position.x < -6 && s.transform.position.y < 0.5f);
            Assert.Single(shots, s => s.transform.position.x > 6 && s.transform.position.y < 0.5f);

            // The expected count is the sum of both decks' cannon lists, so the test holds for any
            // deck layout.
            int cannons = Deck("ShipA").GetCannonList().Count + Deck("ShipB").GetCannonList().Count;
            // Keypad3 is pressed while Keypad0 is held, and the 0.3 s wait lets the shots go off
            // before the output is read.
            string fired = Run("hold Keypad0", "key Keypad3", "release Keypad0", "wait 0.3", "show");
            // Each cannon must play one Cannon1 or Cannon2 sound and spawn one incendiary
            // cannonball, so both counts equal the cannon total.
            Assert.Equal(cannons, Regex.Matches(fired, @"\[sound\] Cannon[12]").Count);
            Assert.Equal(cannons, Regex.Matches(fired, "Cannonball.*shot=IncendiaryEffect").Count);
            Assert.Empty(Lying(Items.IncendiaryShot));
            NoErrors();
        }

        [Fact]
        public void CheatKeysSwitchCannonTargetingRotateThePiratesAndSinkAShip()
        {
            StartMatch();
            Run("key BackQuote");
            // T switches targeting, and the Cheats show line reports both flags.
            Assert.Contains("cheats on targeting off", Run("key T", "show Cheats"));
            // Only enabled cannons are checked.
            Assert.All(Object.FindObjectsOfType<CannonScript>().Where(c => c.enabled), c => Assert.False(c.isTargetingEnabled));
            // The player objects are captured before CC, so the same four can be read again after
            // the swap.
            GameObject[] pirates = Enumerable.Range(0, 4).Select(i => InGameManager.Instance.GetPlayer(i)).ToArray();
            Run("press CC");
            // Each pirate's number moves up by one, and 4 wraps round to 1.
            Assert.Equal(new[] { 2, 3, 4, 1 }, pirates.Select(p => p.GetComponent<PlayerController>().playerNumber));
            Assert.Contains("health=0/1000 sinking", Run("key O", "wait 0.1", "show ShipA"));
            // Six seconds after ship A sinks, the victory menu loads, and winTeam records team 2.
            Assert.Contains("[scene] VictoryMenu", Run("wait 6"));
            Assert.Equal(2, GameManager.Instance.winTeam);
            NoErrors();
        }

        [Fact]
        public void WithCheatsOffTheCheatKeysDoNothing()
        {
            StartMatch();
            // Two presses turn cheats on and then off again.
            Run("key BackQuote", "key BackQuote");
            Assert.False(GameManager.Instance.cheatsOn);
            // All the cheat keys go in one run, so a single output can be checked against all of
            // them.
            string shown = Run("key Keypad2", "hold Keypad0", "key Keypad3", "release Keypad0", "key T", "press CC", "key P", "wait 1", "show");
            Assert.DoesNotContain("[sound] Cannon", shown);
            Assert.DoesNotContain("cheats on", shown);
            Assert.Empty(Lying(Items.ExplosiveShot));
            // The numbers stay 1 to 4 in order, so CC rotated nothing.
            Assert.Equal(new[] { 1, 2, 3, 4 }, Enumerable.Range(0, 4).Select(i => InGameManager.Instance.GetPlayer(i).GetComponent<PlayerController>().playerNumber));
            Assert.Contains("health=1000/1000", Run("show ShipB"));
            Assert.All(Object.FindObjectsOfType<CannonScript>().Where(c => c.enabled), c => Assert.True(c.isTargetingEnabled));
            NoErrors();
        }

        [Fact]
        public void PeriodOrEnterHeldFiresFromOneShipOnlyAndDropsNothing()
        {
            StartMatch();
            Run("key BackQuote");
            // With KeypadPeriod held, Keypad4 fires exactly as many cannons as ship A has.
            string fromA = Run("hold KeypadPeriod", "key Keypad4", "release KeypadPeriod", "wait 0.2");
            Assert.Equal(Deck("ShipA").GetCannonList().Count, Regex.Matches(fromA, @"\[sound\] Cannon[12]").Count);
            // Right after firing, every projectile lies at negative x.
            Assert.All(Object.FindObjectsOfType<Projectile>(), b => Assert.True(b.transform.position.x < 0));
            // The 3 s gap lets ship A's projectiles clear, so the next position check sees only
            // ship B's.
            Run("wait 3");
            string fromB = Run("hold KeypadEnter", "key Keypad4", "release KeypadEnter", "wait 0.2");
            Assert.Equal(Deck("ShipB").GetCannonList().Count, Regex.Matches(fromB, @"\[sound\] Cannon[12]").Count);
            Assert.All(Object.FindObjectsOfType<Projectile>(), b => Assert.True(b.transform.position.x > 0));
            Assert.Empty(Lying(Items.SlimeShot));
            NoErrors();
        }

        [Fact]
        public void TheSeaScrollsBirdsAndPropsCrossLightsRingsAndTheDolphinMoveTilesTurnAndDeckPreviewsGo()
        {
            // Lobby without StartMatch: the test watches the first frames of the scene, so it
            // polls in 0.02 s steps until artScene is active.
            Lobby();
            Run("wait 4.5");
            while (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "artScene") Run("wait 0.02");
            // A deck preview still exists on the first frame and is gone one step later, along
            // with any DeckDestroyer.
            Assert.NotNull(GameObject.Find("ShipA/DeckPreview"));
            Run("wait 0.02");
            Assert.Null(GameObject.Find("ShipA/DeckPreview"));
            Assert.Empty(Object.FindObjectsOfType<DeckDestroyer>());

            Transform place = GameObject.Find("Sea/WaterPlace").transform;
            // The first sea tile under WaterPlace is kept, so its z can be measured and its
            // destruction seen.
            GameObject first = place.GetChild(0).gameObject;
            float z = first.transform.position.z;
            float light = Find<Light>("ShipA/SternLight").intensity;
            string rings = Run("show DolphinPatrol/Ripples"), dolphin = Run("show DolphinPatrol/Dolphin");
            Run("wait 1");
            // After 1 s it has moved 10 towards negative z, checked to one decimal place, which
            // gives a scroll speed of about 10 units per second.
            Assert.Equal(z - 10, first.transform.position.z, 1);
            Assert.NotEqual(light, Find<Light>("ShipA/SternLight").intensity);
            Assert.NotEqual(rings, Run("show DolphinPatrol/Ripples"));
            Assert.NotEqual(dolphin, Run("show DolphinPatrol/Dolphin"));
            // A yaw that is not a multiple of 90 shows at least one TileSpinner in mid-turn.
            Assert.Contains(Object.FindObjectsOfType<TileSpinner>(), t => t.transform.localEulerAngles.y % 90 != 0);

            Run("wait 7.5");
            // Unity's overloaded == makes a destroyed object equal null, so this shows the tile
            // was destroyed 8.5 s into the scene.
            Assert.True(first == null);
            Assert.Equal(2, place.childCount);
            // The two remaining tiles lie exactly 80 apart in z.
            Assert.Equal(80f, Mathf.Abs(place.GetChild(0).position.z - place.GetChild(1).position.z), 0);
            // Birds and environmental movers are gathered as plain Components, so they can be
            // checked together.
            Component[] crossing = Object.FindObjectsOfType<BirbMover>().Cast<Component>().Concat(Object.FindObjectsOfType<EnvironmentalMover>()).ToArray();
            Assert.NotEmpty(crossing);
            Assert.All(crossing, c => Assert.StartsWith("SpawnPoint", c.transform.parent.name));
            Run("wait 16");
            // After 16 s more, every one of them has been destroyed.
            Assert.All(crossing, c => Assert.True(c == null));
            NoErrors();
        }

        [Fact]
        public void TheMastTurnsSeeThroughWhileAPirateStandsAtItsFoot()
        {
            StartMatch();
            Assert.DoesNotContain("see-through", Run("show ShipA/Mast"));
            // Walking pirate 1 right for 0.6 s brings it to the mast's foot. The mast then shows a
            // lighter colour and the see-through flag, while ship B's mast does not.
            Run("axis Horizontal_1 1", "wait 0.6", "axis Horizontal_1 0", "wait 0.3");
            Assert.Matches(@"Mast  \(.*\)  color=rgb\(0.75, 0.65, 0.55\)  see-through", Run("show ShipA/Mast"));
            Assert.DoesNotContain("see-through", Run("show ShipB/Mast"));
            Run("axis Horizontal_1 -1", "wait 1", "axis Horizontal_1 0", "wait 0.3");
            // After walking back left, the darker colour ends the line, so the see-through flag is
            // gone.
            Assert.Contains("color=rgb(0.45, 0.3, 0.15)\n", Run("show ShipA/Mast"));
            NoErrors();
        }

        [Fact]
        public void AnItemLostOverboardGoesThroughTheBlackHoleOntoTheInHandLayerAndIsGone()
        {
            StartMatch();
            // After the presses and the walk right, the loop polls up to 100 steps of 0.02 s, 2 s
            // in all, for a loose Iron item.
            Run("press PickUp_1", "press PickUp_1", "press PickUp_1", "axis Horizontal_1 1", "wait 1.5", "axis Horizontal_1 0");
            for (int i = 0; i < 100 && Lying(Items.Iron).Length == 0; i++) Run("wait 0.02");
            // Single throws unless exactly one Iron item lies loose.
            RealItem lost = Lying(Items.Iron).Single();
            Assert.Equal(LayerMask.NameToLayer("ItemOnFloor"), lost.gameObject.layer);
            while (lost.transform.position.y > -8.5f) Run("wait 0.02");
            Assert.Contains("holds=Iron layer=ItemInHand", Run("show Iron(Clone)"));
            Run("wait 1");
            // Within one more second the item is destroyed.
            Assert.True(lost == null);
            NoErrors();
        }

        [Fact]
        public void PuttingOutAFireSwingsTheBucketWhichSplashesAndIsPutAway()
        {
            StartMatch();
            // Tile (3, 5) of ship A is set on fire directly, without running any event.
            Deck("ShipA").RefreshTile(3, 5, Tiles.Fire);
            // A 0.35 s walk left brings pirate 1 next to the fire.
            Run("axis Horizontal_1 -1", "wait 0.35", "axis Horizontal_1 0", "wait 0.3");
            GameObject bucket = InGameManager.Instance.GetPlayer(0).transform.Find("Bucket").gameObject;
            Assert.Contains("[sound] Splash", Run("press Interact_1"));
            Assert.Matches(@"waterExtinguishPaticles\(Clone\)  \(.*\)  emitting", Run("wait 0.02", "show"));
            Assert.True(bucket.activeSelf);
            // The bucket must be within 0.3 of the splash particles, so it swings out to where the
            // water lands.
            Assert.True(Vector3.Distance(bucket.transform.position, GameObject.Find("waterExtinguishPaticles(Clone)").transform.position) < 0.3f);
            Run("wait 1.1");
            // By 1.1 s later the bucket is hidden again, and 4 s after that the particles are
            // destroyed.
            Assert.False(bucket.activeSelf);
            Run("wait 4");
            Assert.Null(GameObject.Find("waterExtinguishPaticles(Clone)"));
            NoErrors();
        }

        [Fact]
        public void ACannonsCooldownBarPulsesOnlyOnceLessThanHalfFull()
        {
            StartMatch();
            // Cheats and targeting off, and a shot is dropped. The scripted moves then have pirate
            // 2 pick up, walk, put down and interact.
            Run("key BackQuote", "key T", "key Keypad2", "wait 1", "axis Horizontal_2 -1", "wait 0.3", "axis Horizontal_2 0", "wait 0.3", "press PickUp_2");
            Run("axis Vertical_2 -1", "wait 0.6", "axis Vertical_2 0", "wait 0.5", "axis Horizontal_2 1", "wait 0.4", "axis Horizontal_2 0", "wait 0.5");
            Run("press PickUp_2", "wait 0.1", "press Interact_2", "wait 3.2");
            // Single demands that exactly one cannon ends with a positive maximum cooldown.
            CannonScript cannon = Object.FindObjectsOfType<CannonScript>().Single(c => c.GetMaxCooldown() > 0);
            Transform bar = cannon.GetComponent<ProgressRadialBar>().target;
            Vector3 scale = bar.localScale;
            Run("wait 3");
            // 6.2 s after firing, the fill is above half and the bar keeps its scale.
            Assert.True(bar.GetChild(0).GetComponent<UnityEngine.UI.Image>().fillAmount > 0.5f);
            Assert.Equal(scale, bar.localScale);
            Run("wait 3");
            // Three seconds later the fill is below half and the scale has changed, which is the
            // pulse.
            Assert.True(bar.GetChild(0).GetComponent<UnityEngine.UI.Image>().fillAmount < 0.5f);
            Assert.NotEqual(scale, bar.localScale);
            // The cannon's great-grandparent is the ship root, so the ship's Deck show line is
            // read.
            Assert.Matches(@"Cannon  .*cooldown=\d.*  bar scale=", Run("show " + cannon.transform.parent.parent.parent.name + "/Deck"));
            NoErrors();
        }
    }
}
