/*
 * Drives full matches through the harness and checks the event clock, the random events, pirates
 * steered by AI behaviours, and the idle timer. StartMatch sets up four pads and the game scene,
 * waits out loading, stores whether the event clock starts at play, and can wait out the
 * countdown. Tests that change the clock's duration, events or spawn times do so between those two
 * waits. WalkTo and Stick turn a target into axis commands step by step, and Wait formats a
 * computed delay. Private fields are written and read through Build's Set and Get.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using B = HappyHarbor.Build;

namespace HappyHarbor.Tests
{
    /// <summary>The match, part 4: the clock and its random events, the wandering pirates, the idle timer.</summary>
    public class EventTests : Harness
    {
        /// <summary>Four pads (1, 2 on ShipA, 3, 4 on ShipB), "No" to the tutorial, the loading screen; the countdown runs if asked.</summary>
        void StartMatch(bool countdown = true, bool clock = false)
        {
            GameManager gm = GameManager.Instance;
            for (int i = 0; i < 4; i++)
            {
                // Slots 0 and 1 join team 1 and slots 2 and 3 team 2, each on pad i + 1. The
                // standard settings get the same values.
                gm.controllers[i].SetController(i + 1, i < 2 ? 1 : 2, gm.controllers[i].GetColor(), false, i + 1);
                gm.standardControllerSettings[i].SetController(i + 1, i < 2 ? 1 : 2, gm.controllers[i].GetColor(), false, i + 1);
            }
            gm.nextGS = GameManager.GameState.gamescene;
            Run("wait 5.2");
            // The flag is written after loading but before the countdown wait. Tests passing clock
            // true can therefore still change the clock's settings before it runs.
            B.Set(RandomEventManager.instance, "startEventsOnPlay", clock);
            // When countdown is false, the caller must run the 3.1 s itself.
            if (countdown) Run("wait 3.1");
        }

        /// <summary>Steers the pirate with its stick to (x, z), letting go in time to stop there, then turns it to face the direction.</summary>
        void WalkTo(int player, float x, float z, Vector3 face)
        {
            PlayerController p = Pirate(player);
            // At most 400 steps of 0.02 s, 8 s in all. If the target is not reached by then, the
            // walk ends without failing.
            for (int i = 0; i < 400; i++)
            {
                // Only the horizontal distance counts, since y is zeroed.
                Vector3 d = new Vector3(x - p.transform.position.x, 0, z - p.transform.position.z);
                Vector3 v = p.GetComponent<Rigidbody>().velocity;
                float speed = new Vector3(v.x, 0, v.z).magnitude;
                // Push while more than 0.2 away and farther than the estimated coasting distance
                // speed² / 20 + 0.1. For example, at speed 4 the pirate coasts 0.8 + 0.1 = 0.9, so
                // the stick is released 0.9 before the target.
                bool push = d.magnitude > 0.2f && d.magnitude > speed * speed / 20 + 0.1f;
                // The loop ends only once the stick is released and the pirate is nearly still.
                if (!push && speed < 0.01f) break;
                Stick(player, push ? d.normalized : Vector3.zero);
            }
            // A 0.08 s push towards face turns the pirate, and the 0.3 s wait lets it settle after
            // the stick is freed.
            if (face != Vector3.zero) { Stick(player, face); Run("wait 0.08"); }
            Stick(player, Vector3.zero);
            Run("wait 0.3");
        }

        void Stick(int player, Vector3 d)
        {
            // Invariant formatting keeps a decimal point in the axis values whatever the culture.
            // Each call advances 0.02 s.
            Run(System.FormattableString.Invariant($"axis Horizontal_{player} {d.x}"), System.FormattableString.Invariant($"axis Vertical_{player} {d.z}"), "wait 0.02");
        }

        /// <summary>
        /// Invariant formatting for the same reason. Callers pass computed delays such as a target
        /// time minus Time.time.
        /// </summary>
        static string Wait(float seconds) { return "wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture); }

        /// <summary>
        /// First throws if no pirate has that number.
        /// </summary>
        static PlayerController Pirate(int player) { return Object.FindObjectsOfType<PlayerController>().First(p => p.playerNumber == player); }
        /// <summary>
        /// Events are looked up among the event manager's children, and the result is null if none
        /// has that type.
        /// </summary>
        static T Event<T>() where T : RandomEvent { return RandomEventManager.instance.GetComponentInChildren<T>(); }

        [Fact]
        public void ClockCountsDownWarnsWithAlarmAndRumbleThenStartsTheEventAndTheFinalOneAtZero()
        {
            StartMatch(false, true);
            RandomEventManager clock = RandomEventManager.instance;
            // A 20 s match with the storm as its only event, at spawn time 8.
            B.Set(clock, "gameDuration", 20);
            B.Set(clock, "events", new List<RandomEvent> { Event<IntermediaryStorm>() });
            B.Set(clock, "eventSpawnTimes", new List<float> { 8 });
            Run("wait 3.1");
            // One second after the countdown, the clock reads 19.
            Assert.Contains("text=\"00 : 19\"", Run("wait 1", "show Canvas/EventsUi"));

            // By 3.5 s the warning is up: alarm bell, storm warning image, rumble on pads One and
            // Four, and the clock animator's start flag.
            string warning = Run("wait 2.5", "show");
            Assert.Contains("[sound] AlarmBell", warning);
            Assert.Contains("WarningSpot  (0, 0, 0)  image=StormWarning", warning);
            Assert.Contains("pad One rumble 0.5 0.5", warning);
            Assert.Contains("pad Four rumble 0.5 0.5", warning);
            Assert.True(GameObject.Find("Canvas/EventsUi/Clock").GetComponent<Animator>().GetBool("start"));

            // By 8.5 s the storm has struck both ships and its warning is gone. The manager logs
            // that no valid event remains to play.
            string storm = Run("wait 5", "show");
            Assert.Contains("[sound] Thunder", storm);
            Assert.Contains("[log] Shot ship A", storm);
            Assert.Contains("[log] Shot ship B", storm);
            Assert.DoesNotContain("WarningSpot", storm);
            Assert.Matches(@"Storm  \(0, 0, 0\)  chance=0 active", storm);
            Assert.Contains("[log] RandomEventManager: No valid event to play!", storm);

            // By 11.5 s the final event warns with alarm, sudden-death music, one dragon, the
            // firestorm image and red clock text.
            string final = Run("wait 3", "show");
            Assert.Contains("[sound] AlarmBell", final);
            Assert.Contains("[sound] SuddenDeathMusic", final);
            Assert.Contains("Dragon(Clone)", final);
            Assert.Contains("WarningSpot  (0, 0, 0)  image=FirestormWarning", final);
            Assert.Equal(Color.red, GameObject.Find("Canvas/EventsUi/Clock/ClockText").GetComponent<UnityEngine.UI.Text>().color);

            // At 20.5 s the clock reads zero, the firestorm is active, and Dragons(Clone) has
            // taken the single dragon's place.
            string end = Run("wait 9", "show");
            Assert.Contains("text=\"00 : 00\"", end);
            Assert.Contains("Firestorm  (0, 0, 0)  chance=0 active", end);
            Assert.DoesNotContain("Dragon(Clone)", end);
            Assert.Contains("Dragons(Clone)", end);
            Assert.Contains("[log] Shot ship B", end);
            Run("wait 2");
            // Two seconds later, both decks have burning tiles.
            Assert.NotEmpty(GameObject.Find("ShipA/Deck").GetComponentsInChildren<ShipTileFire>());
            Assert.NotEmpty(GameObject.Find("ShipB/Deck").GetComponentsInChildren<ShipTileFire>());
            // Ended, the firestorm takes its vignette and aberration off the camera.
            Event<Firestorm>().StopEvent();
            Run("wait 6");
            var profile = Camera.main.GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().profile;
            // The third argument to Equal is the number of decimal places compared.
            Assert.Equal(0.45f, profile.vignette.settings.intensity, 3);
            Assert.Equal(0.1f, profile.chromaticAberration.settings.intensity, 3);
            NoErrors();
        }

        [Fact]
        public void KeyFSendsTheMegalodonsFinBetweenTheShipsDestroyingWhatItTouches()
        {
            StartMatch();
            // A kinematic iron item at (0, 0, 5) cannot move by itself, so its destruction can
            // only come from the fin.
            GameObject flotsam = Object.Instantiate(Items.Iron.realLook, new Vector3(0, 0, 5), Quaternion.identity);
            flotsam.GetComponent<Rigidbody>().isKinematic = true;
            Run("key F", "wait 1");
            Assert.True(Event<Megalodon>().eventActive);
            // One second after F, the fin sits at z 20, compared to whole units.
            Assert.Equal(20f, GameObject.Find("MegalodonFin(Clone)").transform.position.z, 0);
            Run("wait 3.5");
            Assert.True(flotsam == null);
            // By 10.1 s the fin object is inactive and the event has ended.
            Assert.Contains("no active object", Run("wait 5.6", "show MegalodonFin(Clone)"));
            Assert.False(Event<Megalodon>().eventActive);
            NoErrors();
        }

        [Fact]
        public void KeyMBringsNightWithLanternsThenLightningSetsFireOnTheHealthierShipThenDayReturns()
        {
            StartMatch();
            // 100 damage to ship A leaves ship B the healthier ship, and the lightning must pick
            // ship B.
            GameObject.Find("ShipA").GetComponent<ShipHealth>().ShipTakeDamage(100);
            CannonUI panel = Find<CannonUI>("ShipA/Deck/CannonTile(Clone)/Cannon");
            // alwaysWantPanel is set so the panel's hiding at night and return by day can be
            // checked.
            B.Set(panel, "alwaysWantPanel", true);
            // Pressed again while the night falls, the key starts no second night.
            string dusk = Run("key M", "wait 6", "key M", "wait 3.2", "show Sun", "show ShipB/Lantern", "show RandomEventManager/Nightfall");
            // 9.2 s after the first M, the sun's light is 0, ship B's lantern night light is 3,
            // and ambient is 0.
            Assert.Contains("Sun  (0, 30, 0)  light=0", dusk);
            Assert.Matches(@"Point light - Night  .*light=3", dusk);
            Assert.Contains("active ambient=0", dusk);
            Assert.True(GameManager.Instance.nightEventOn);
            // By 19.2 s the panel is hidden, thunder has sounded, and only ship B burns.
            string peak = Run("wait 10");
            Assert.False(B.Get<Transform>(panel, "targetPanel").gameObject.activeSelf);
            Assert.Contains("[sound] Thunder", peak);
            Assert.NotEmpty(GameObject.Find("ShipB/Deck").GetComponentsInChildren<ShipTileFire>());
            Assert.Empty(GameObject.Find("ShipA/Deck").GetComponentsInChildren<ShipTileFire>());
            // By 29.2 s the sun is back to 1, the night light is gone, and ambient intensity is
            // restored to 1.
            string day = Run("wait 10", "show Sun", "show ShipB/Lantern");
            Assert.True(B.Get<Transform>(panel, "targetPanel").gameObject.activeSelf, "a cannon panel set to stay shows again by day");
            Assert.Contains("Sun  (0, 30, 0)  light=1", day);
            Assert.DoesNotContain("Point light - Night", day);
            Assert.False(GameManager.Instance.nightEventOn);
            Assert.Equal(1f, RenderSettings.ambientIntensity, 2);
            // Stopped while the clouds gather, the night never falls and the sky clears.
            Run("key M", "wait 2");
            Event<Nightfall>().StopEvent();
            // Ten seconds after the stop, no night light exists and the cloud object is inactive.
            string stopped = Run("wait 10", "show ShipB/Lantern", "show CloudsLeft(Clone)");
            Assert.False(GameManager.Instance.nightEventOn);
            Assert.DoesNotContain("Point light - Night", stopped);
            Assert.Contains("no active object", stopped);
            NoErrors();
        }

        [Fact]
        public void TheSirenCharmsAPirateATeamWhoWandersUntilFreedTheOtherJumpsToHerAndRespawns()
        {
            StartMatch();
            Run("key Z", "wait 1.1");
            float charmedAt = Time.time;
            // One pirate per team is charmed, sorted by team, so index 0 is on team 1 and index 1
            // on team 2.
            var charmed = Object.FindObjectsOfType<PlayerController>().Where(p => p.StatusEffects.Contains(PlayerStatus.Charmed)).OrderBy(p => p.playerTeam).ToList();
            Assert.Equal(new[] { 1, 2 }, charmed.Select(p => p.playerTeam));
            PlayerController freed = charmed[0], lost = charmed[1];
            Assert.Contains("ai=WanderBehaviour", Run("show " + lost.transform.parent.name + "/" + lost.name));
            Vector3 start = lost.transform.localPosition;

            // Players 1 and 2 are both team 1, so the helper is the freed pirate's teammate.
            int helper = freed.playerNumber == 1 ? 2 : 1;
            // Up to 200 tries. The helper interacts as soon as its vision's closest collider is
            // the charmed pirate. Otherwise it walks towards it, and within 1.5 it pushes only
            // every fourth step, so it edges closer.
            for (int i = 0; i < 200 && freed.StatusEffects.Contains(PlayerStatus.Charmed); i++)
            {
                Collider seen = Pirate(helper).GetComponentInChildren<PlayerVisionScript>().closestObj;
                Vector3 d = freed.transform.position - Pirate(helper).transform.position;
                if (seen != null && seen.gameObject == freed.gameObject) Run("press Interact_" + helper);
                else Stick(helper, d.magnitude > 1.5f || i % 4 == 0 ? d.normalized : Vector3.zero);
            }
            Stick(helper, Vector3.zero);
            Assert.DoesNotContain(PlayerStatus.Charmed, freed.StatusEffects);
            Assert.False(freed.GetComponent<WanderBehaviour>().enabled);
            // The unfreed pirate has wandered more than 0.5 from where it was charmed.
            Assert.True(Vector3.Distance(start, lost.transform.localPosition) > 0.5f);

            // The wait is computed to land 5.1 s after the charm, whatever the freeing loop took.
            Run(Wait(charmedAt + 5.1f - Time.time));
            Assert.True(lost.GetComponent<JumpToTargetBehaviour>().enabled);
            Assert.Contains(PlayerStatus.Dead, lost.StatusEffects);
            Assert.Contains("Siren(Clone)", Run("show RandomEventManager/Events/SirenSong"));
            // The lost pirate says goodbye within 5 s and respawns with a hello 6 s later, with
            // its jump behaviour off and no statuses left.
            Assert.Contains("[sound] ByePirate", Run("wait 5"));
            Assert.Contains("[sound] HiPirate", Run("wait 6"));
            Assert.False(lost.GetComponent<JumpToTargetBehaviour>().enabled);
            Assert.Empty(lost.StatusEffects);
            NoErrors();
        }

        [Fact]
        public void TheTidalWaveShowsSafeZonesAndLittleWavesThenRespawnsThePiratesInItsPathAndWashesTheDecks()
        {
            StartMatch(false, true);
            // The tidal wave is the only event, at spawn time 8. The 3.1 s countdown is run after
            // these changes.
            B.Set(RandomEventManager.instance, "events", new List<RandomEvent> { Event<TidalWave>() });
            B.Set(RandomEventManager.instance, "eventSpawnTimes", new List<float> { 8 });
            ShipTileManager deckB = GameObject.Find("ShipB/Deck").GetComponent<ShipTileManager>();
            Run("wait 3.1");
            float start = Time.time;
            string warning = Run("wait 2.5", "show ShipA/SafeZones");
            Assert.Contains("[sound] AlarmBell", warning);
            Assert.Matches(@"SafeZoneGreen\(Clone\)  \(-[\d.]+, -?[\d.]+, -[\d.]+\)  color=rgb\(0.2, 0.8, 0.2\)", warning);
            // The green safe zone lies 4 back in z from ship A's root, to one decimal place.
            Assert.Equal(-4f, GameObject.Find("ShipA/SafeZones/SafeZoneGreen(Clone)").transform.position.z - GameObject.Find("ShipA").transform.position.z, 1);
            Assert.Contains("SafeZoneRedUp(Clone)", warning);
            Assert.NotNull(GameObject.Find("LittleWave(Clone)"));
            WalkTo(1, -16, 0, Vector3.zero);
            // Pirate 1 walks in two legs, along x and then along z, to (-16, -4). It is the one
            // pirate the wave must spare.
            WalkTo(1, -16, -4, Vector3.zero);
            Pirate(2).Give(Items.Iron);
            Run("press PickUp_2", "wait 0.5");
            // Single demands that the dropped Iron is the only loose item in the scene.
            RealItem loose = Object.FindObjectsOfType<RealItem>().Single(i => i.CompareTag("Interactable"));
            deckB.RefreshTile(1, 5, Tiles.Slime);

            // The wait is computed to reach 14 s after the countdown, whatever time the walks
            // took.
            string wave = Run(Wait(start + 14 - Time.time));
            Assert.Contains("[sound] TidalWave", wave);
            Assert.DoesNotContain(PlayerStatus.Dead, Pirate(1).StatusEffects);
            foreach (int hit in new[] { 2, 3, 4 }) Assert.Contains(PlayerStatus.Dead, Pirate(hit).StatusEffects);
            Assert.True(loose == null);
            // The wave washed the slimed tile back to Normal.
            Assert.Equal(Tiles.Normal, deckB.GetTile(1, 5).tileType);
            Assert.Contains("no active object", Run("wait 2", "show ShipA/SafeZones/SafeZoneGreen(Clone)"));
            Assert.Contains("[sound] HiPirate", Run("wait 5"));
            NoErrors();
        }

        [Fact]
        public void KeyWSendsTheWaveWithoutWarningFromTheWeakerShipsSide()
        {
            StartMatch();
            GameObject.Find("ShipA").GetComponent<ShipHealth>().ShipTakeDamage(100);
            // W skips the warning: 0.98 s later the wave object already sits at x 30, and no safe
            // zone was made.
            Assert.Matches(@"TidalWave\(Clone\)  \(30(\.\d+)?, 0, 0\)  color=rgb\(0.2, 0.5, 0.8\)  wave", Run("key W", "wait 0.98", "show TidalWave(Clone)"));
            Assert.Null(GameObject.Find("ShipA/SafeZones/SafeZoneGreen(Clone)"));
            // With ship B's crew drowned, the siren charms a pirate of ship A alone.
            Run("wait 3", "key Z", "wait 1.1");
            Assert.Equal(new[] { 1 }, Object.FindObjectsOfType<PlayerController>().Where(p => p.StatusEffects.Contains(PlayerStatus.Charmed)).Select(p => p.playerTeam));
            NoErrors();
        }

        [Fact]
        public void TheHotPotatoLandsOnTheHealthierShipIsFiredAcrossAndExplodesWhereItLies()
        {
            StartMatch();
            // 50 damage to ship B leaves 950 against ship A's 1000, so the potato lands on ship A.
            GameObject.Find("ShipB").GetComponent<ShipHealth>().ShipTakeDamage(50);
            Run("key N");
            float lit = Time.time;
            Assert.Contains("HotPotatoItem", Run("wait 2", "show ShipA/Barrel"));
            // The walk ends at the barrel facing negative z, so PickUp_1 takes the potato.
            WalkTo(1, -10, 0, new Vector3(0, 0, -1));
            Run("press PickUp_1", "wait 0.1");
            Assert.Equal("HotPotatoItem", Pirate(1).heldObj.itemName);
            WalkTo(1, -8, 0, Vector3.zero);
            WalkTo(1, -8, -2, Vector3.right);
            // The potato is put down and then interacted with twice, 2.6 s apart. Afterwards the
            // event reports active with a countdown.
            Assert.Matches(@"active explodes-in=\d", Run("press PickUp_1", "wait 0.2", "press Interact_1", "wait 2.6", "press Interact_1", "show RandomEventManager/Events/HotPotato"));
            // Its time is up while it flies over the sea between the ships: it blows up once over ship B.
            string flying = Run(Wait(lit + 15.2f - Time.time), "show HotPotato(Clone)");
            Assert.DoesNotContain("BigBomb", flying);
            // The regex accepts an x from -4.99 to 4.99, the stretch of sea between the ships.
            Assert.Matches(@"HotPotato\(Clone\)  \(-?[0-4](\.\d+)?, [\d.]+, ", flying);
            string blast = Run("wait 2");
            Assert.Contains("[sound] BigBomb", blast);
            Assert.Equal(1000f, GameObject.Find("ShipA").GetComponent<ShipHealth>().GetHealth());
            // Ship A is untouched. Ship B loses 75 plus 30% of its 950: 950 - (75 + 285) = 590.
            Assert.Equal(950f - (75f + 950f * 0.3f), GameObject.Find("ShipB").GetComponent<ShipHealth>().GetHealth());
            // Its stop key blows up a potato that lies on the barrel, and the barrel is left empty.
            Assert.Contains("holds=HotPotatoItem", Run("key N", "wait 3", "show ShipA/Barrel"));
            // After B, the barrel's show line reads empty.
            Assert.Contains("empty", Run("key B", "wait 0.1", "show ShipA/Barrel"));
            NoErrors();
        }

        [Fact]
        public void WithNobodyActingTheIdleTimerStartsItsEventAndAnyMoveOrPauseHoldsTheCount()
        {
            StartMatch();
            // The idle time is cut to 5 s.
            IdleEventSpawner.Instance.idleTime = 5;
            // A 0.1 s move at 4 s restarts the count, so no alarm comes in the next 4.5 s.
            Run("wait 4", "axis Horizontal_1 1", "wait 0.1", "axis Horizontal_1 0");
            Assert.DoesNotContain("AlarmBell", Run("wait 4.5"));
            // About 5.5 s after the move, the alarm, warning image and pad Two rumble arrive. The
            // test event starts 3 s later.
            string idle = Run("wait 1", "show");
            Assert.Contains("[sound] AlarmBell", idle);
            Assert.Contains("WarningSpot  (0, 0, 0)  image=TestEventWarning", idle);
            Assert.Contains("pad Two rumble 0.5 0.5", idle);
            Assert.Contains("[log] Test event started!", Run("wait 3"));
            // Six paused seconds plus 1.5 s after Back_1 bring no alarm, though the idle time is 5
            // s. The next second does bring one.
            Assert.DoesNotContain("AlarmBell", Run("press Pause_1", "wait 6", "press Back_1", "wait 1.5"));
            Assert.Contains("[sound] AlarmBell", Run("wait 1"));
            NoErrors();
        }

        [Fact]
        public void APathFollowerWalksItsPirateOverTheShipsWaypointsAroundTheStations()
        {
            StartMatch();
            PathFollower path = Pirate(2).GetComponent<PathFollower>();
            path.enabled = true;
            path.IsStopped = false;
            // Pirate 2 is on team 1, so it walks ship A's waypoints to Waypoint55.
            path.Target = GameObject.Find("ShipA/AIDataDeck/Waypoint55");
            Assert.Contains("ai=PathFollower", Run("wait 0.1", "show ShipA/" + Pirate(2).name));
            Run("wait 6");
            // After 6 s it is within 1.2 of the target and still at y 0 to whole units.
            Assert.True(Vector3.Distance(path.Target.transform.position, Pirate(2).transform.position) < 1.2f);
            Assert.Equal(0f, Pirate(2).transform.position.y, 0);
            // A stop walled off by tiles nobody can walk on has no path.
            foreach (string cell in new[] { "55", "56", "65" }) Find<AIWaypoint>("ShipA/AIDataDeck/Waypoint" + cell).IsReachable = false;
            // Ship index 0 is ship A. An empty path means no route from Waypoint00 to Waypoint66
            // once its neighbours are unreachable.
            Assert.Empty(InGameManager.Instance.GetShipWaypoints(0).GetPath(Find<AIWaypoint>("ShipA/AIDataDeck/Waypoint00"), Find<AIWaypoint>("ShipA/AIDataDeck/Waypoint66")));
            NoErrors();
        }
    }
}
