/*
 * Builds the match's random events and the scene objects they drive, and reports their state.
 * EventParts moves the events root under the RandomEventManager (m.Events). It adds vibration and
 * the tintable water, then creates each event as a named child through Event and Setup and fills
 * its fields. Nightfall and Firestorm are not created: they are looked up among existing children.
 * The six random events are then registered with EventTimes, along with the dragon and fog, and
 * last each pirate model's AI wander distance and hidden light are set. Helpers build the
 * placeholder, fin, wave, safe-zone and potato prefabs through Once.
 */
using System.Collections.Generic;
using UnityEngine;
using B = HappyHarbor.Build;

namespace HappyHarbor
{
    /// <summary>
    /// The match: the RandomEventManager's clock and its events (children of "Events", moved under the manager; "Tidal
    /// Wave" is the name WaveController looks up), the final firestorm, the sea that events tint (InGameManager.water), sun,
    /// lanterns, clouds, the VibrationManager, the idle timer's event and the pirates' AI settings.
    /// </summary>
    public static partial class MatchScene
    {
        /// <summary>The clock's event times (RandomEventManager.eventSpawnTimes): one a random event, each plays once.</summary>
        public static readonly float[] EventTimes = { 25, 50, 75, 100, 125, 150 };

        static partial void EventParts(Parts m)
        {
            Transform events = m.EventsRoot.transform;
            // Passing false keeps the root's local position. Every event below is a child of it,
            // so they all end up under the manager.
            events.SetParent(m.Events.transform, false);
            B.Object("VibrationManager").AddComponent<VibrationManager>().vibrationsActive = true;
            // This second water plane also sits at y -1, like the scrolling sea.
            // InGameManager.water receives this one.
            GameObject water = B.Object("Water", null, new Vector3(0, -1, 0));
            water.AddComponent<MeshRenderer>().material = Assets.Material("Water", new Color(0.1f, 0.35f, 0.6f));
            m.InGame.water = water;

            // The events made here get a 5 second warning and a chance of 1.
            IntermediaryStorm storm = Event<IntermediaryStorm>(events, "Storm", 5, 1);
            B.Set(storm, "ammo", Items.LightningBolt);
            B.Set(storm, "maxFireRate", 2);

            Megalodon shark = Event<Megalodon>(events, "Megalodon", 5, 1);
            // The fin's start and end points are children of the shark, at z 25 and z -25, so the
            // fin crosses 50 units on z.
            B.Set(shark, "spawnPoint", B.Object("FinStart", shark.transform, new Vector3(0, 0, 25)).transform);
            B.Set(shark, "targetPoint", B.Object("FinEnd", shark.transform, new Vector3(0, 0, -25)).transform);
            B.Set(shark, "finPrefab", Fin());
            B.Set(shark, "finMoveSpeed", 5f);

            Nightfall night = m.Events.GetComponentInChildren<Nightfall>();
            Setup(night, 5, 1);
            Night(m, night);

            SirenSong siren = Event<SirenSong>(events, "SirenSong", 5, 1);
            siren.waterColor = new Color(0.55f, 0.3f, 0.65f);
            siren.sirenPrefab = Placeholder("Siren", new Color(0.3f, 0.8f, 0.7f));
            // The two siren spawns sit at sea height, 4 ahead of and 4 behind the event object on
            // z.
            siren.spawnPoints = new[] { B.Object("SirenSpawn1", siren.transform, new Vector3(0, -1, 4)).transform, B.Object("SirenSpawn2", siren.transform, new Vector3(0, -1, -4)).transform };
            siren.effect = Items.SirenCharmEffect;
            B.Set(siren, "spawnDelay", 1f);
            B.Set(siren, "ignoredStates", new List<PlayerStatus> { PlayerStatus.Dead, PlayerStatus.Stunned, PlayerStatus.Knockout, PlayerStatus.Charmed });
            B.Set(siren, "vfxOffset", new Vector3(0, 0.5f, 0));

            // The name keeps its space because WaveController looks it up. Setup strips the space
            // for the sprite, giving "TidalWaveWarning". The warning here is 6 seconds, not 5.
            TidalWave tide = Event<TidalWave>(events, "Tidal Wave", 6, 1);
            Tide(m, tide);

            HotPotato potato = Event<HotPotato>(events, "HotPotato", 5, 1);
            potato.waterColor = new Color(0.8f, 0.35f, 0.1f);
            // The event's potatoPrefab and the item's realLook both come from the "HotPotato" key.
            // The projectile comes from the separate "HotPotatoShot" key.
            B.Set(potato, "potatoPrefab", Potato(false).gameObject);
            Items.HotPotatoItem.realLook = Potato(false).gameObject;
            Items.HotPotatoItem.projectile = Potato(true).GetComponent<Projectile>();

            TestEvent test = Event<TestEvent>(events, "TestEvent", 3, 0);
            // GameObject.Find finds only active objects, so an active object named
            // "IdleEventSpawner" with that component must already be in the scene.
            GameObject.Find("IdleEventSpawner").GetComponent<IdleEventSpawner>().idleEvent = test;

            // The final firestorm is found, not created. It has a 10 second warning and chance 0,
            // and it is not in the random list.
            Firestorm final = events.GetComponentInChildren<Firestorm>();
            Setup(final, 10, 0);
            final.waterColor = new Color(0.5f, 0.05f, 0.05f);
            B.Set(final, "maxFireRate", 2);
            B.Set(final, "dragons", Placeholder("Dragons", new Color(0.6f, 0.1f, 0.1f), true));

            // These six events are paired with the six EventTimes. The test event and the
            // firestorm are not among them.
            B.Set(m.Events, "events", new List<RandomEvent> { storm, shark, night, siren, tide, potato });
            B.Set(m.Events, "eventSpawnTimes", new List<float>(EventTimes));
            // "Dragon" and "Dragons" are separate Once keys, so this is a different prefab from
            // the firestorm's.
            B.Set(m.Events, "dragon", Placeholder("Dragon", new Color(0.5f, 0.1f, 0.1f), true));
            m.Events.fogPrefab = Once("Fog", () =>
            {
                GameObject fog = Engine.Prefab("Fog");
                B.Object("Mist", fog.transform).AddComponent<ParticleSystem>();
                return fog;
            });
            B.Set(m.Events, "fogSpawnPoint", B.Object("FogSpawnPoint", m.Events.transform).transform);

            // Each pirate model's prefab gets a wander distance of 3 and a disabled light 2.5
            // above it. The Once key includes the model index (for example "PirateLight0"), so
            // each model gets its light once.
            for (int model = 0; model < Models; model++)
            {
                GameObject pirate = PiratePrefab(model);
                pirate.GetComponent<WanderBehaviour>().maxWanderDistance = 3f;
                Once("PirateLight" + model, () =>
                {
                    Light light = B.Object("Light", pirate.transform, new Vector3(0, 2.5f, 0)).AddComponent<Light>();
                    light.intensity = 2f;
                    light.enabled = false;
                    return light;
                });
            }
        }

        static T Event<T>(Transform events, string name, float warning, float chance) where T : RandomEvent
        {
            // The event object is named after the event and is a child of the events root. The
            // sprite lookup in Setup uses that name.
            T e = B.Object(name, events).AddComponent<T>();
            Setup(e, warning, chance);
            return e;
        }

        static void Setup(RandomEvent e, float warning, float chance)
        {
            e.WarningTime = warning;
            e.SpawnChance = chance;
            // The sprite name is the object's name with spaces removed, plus "Warning". For
            // example, "Storm" gives "StormWarning". For the found events, their existing object
            // names are used.
            e.WarningIndicator = Assets.Sprite(e.name.Replace(" ", "") + "Warning");
        }

        /// <summary>A blank prefab to look at (the siren; with an Animator and up in the sky, the dragons and clouds).</summary>
        static GameObject Placeholder(string name, Color color, bool animated = false)
        {
            return Once(name, () =>
            {
                GameObject go = Engine.Prefab(name);
                // Animated placeholders start 15 up. The clouds are moved afterwards by Night.
                if (animated) go.transform.position = new Vector3(0, 15, 0);
                go.AddComponent<MeshRenderer>().material = Assets.Material(name, color);
                if (animated) go.AddComponent<Animator>();
                return go;
            });
        }

        /// <summary>The megalodon's fin: a kinematic trigger that destroys what it runs into.</summary>
        static GameObject Fin()
        {
            return Once("MegalodonFin", () =>
            {
                GameObject go = Engine.Prefab("MegalodonFin");
                // The rigidbody is kinematic, so scripts move the fin rather than physics. It lets
                // Unity report trigger contacts. The box spans y -0.5 to 1 and z -1.5 to 1.5.
                go.layer = Layers.Of("Megalodon");
                BoxCollider box = go.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(1, 1.5f, 3);
                box.center = new Vector3(0, 0.25f, 0);
                go.AddComponent<Rigidbody>().isKinematic = true;
                go.AddComponent<MeshRenderer>().material = Assets.Material("MegalodonFin", new Color(0.4f, 0.45f, 0.5f));
                go.AddComponent<MegalodonController>();
                return go;
            });
        }

        /// <summary>The sun, the reflection probe, a lantern on each ship, the clouds and the lightning for Nightfall.</summary>
        static void Night(Parts m, Nightfall night)
        {
            GameObject sun = B.Object("Sun", null, new Vector3(0, 30, 0));
            sun.transform.rotation = Quaternion.Euler(50, -30, 0);
            sun.AddComponent<Animator>();
            // The sun's Light is what Nightfall gets; its Animator stays on the same object.
            night.sun = sun.AddComponent<Light>();
            night.reflectionProbe = B.Object("ReflectionProbe");
            night.reflectionProbe.AddComponent<ReflectionProbe>();
            // The array has two slots indexed by s.Index, so ship indices must be 0 or 1.
            night.lamps = new GameObject[2];
            foreach (ShipParts s in m.Ships)
            {
                GameObject lamp = B.Object("Lantern", s.Root.transform, s.Cell(3, 0) + new Vector3(0, 2.5f, 0));
                lamp.AddComponent<MeshRenderer>().material = Assets.Material("Lantern", new Color(0.9f, 0.8f, 0.4f));
                // The night light starts inactive, at intensity 0 and range 2. The day light is
                // active with range 5.
                Light nightLight = B.Inactive("Point light - Night", lamp.transform).AddComponent<Light>();
                nightLight.intensity = 0f;
                nightLight.range = 2f;
                B.Object("Point light - Day", lamp.transform).AddComponent<Light>().range = 5f;
                night.lamps[s.Index] = lamp;
            }
            night.cloudsLeft = Placeholder("CloudsLeft", new Color(0.3f, 0.3f, 0.35f), true);
            // This overrides the 15-up position Placeholder gave the prefab, moving the clouds to
            // x -30 and 30 at height 12.
            night.cloudsLeft.transform.position = new Vector3(-30, 12, 0);
            night.cloudsRight = Placeholder("CloudsRight", new Color(0.3f, 0.3f, 0.35f), true);
            night.cloudsRight.transform.position = new Vector3(30, 12, 0);
            night.lightningLightPrefab = Once("LightningLight", () =>
            {
                GameObject go = Engine.Prefab("LightningLight");
                go.transform.position = new Vector3(0, 20, 0);
                go.AddComponent<Light>().intensity = 0f;
                go.SetActive(false);
                return go;
            });
            // Nightfall is given m.PanelUi as its ingredients panel.
            night.ingredientsPanel = m.PanelUi;
            night.nightfallTime = 5f;
            night.peakDuration = 8f;
            night.numberOfLightnings = 2;
            night.numberOfLightsBetweenLightnings = 1;
            night.lightningLightIntensity = 8f;
            night.lightningLightDuration = 0.4f;
            night.nightIntensity = 0.2f;
            night.nightLampsIntensity = 3f;
            night.nightLampRange = 12f;
            night.intensityOfShirt = 2f;
        }

        /// <summary>
        /// The tidal wave: it comes along x over both decks; its two colliders leave out row 5 (z -5 to -3), the green safe
        /// zone shown on each ship during the warning, between the red ones.
        /// </summary>
        static void Tide(Parts m, TidalWave tide)
        {
            B.Set(tide, "wavePrefab", Once("TidalWave", () =>
            {
                GameObject go = Engine.Prefab("TidalWave");
                // Each box spans z from center − depth/2 to center + depth/2. The first covers -9
                // to -5.2 and the second -2.8 to 9. The gap between them takes in row 5 (z -5 to
                // -3). Both are 4 high with centre y 1, spanning y -1 to 3.
                foreach (var (z, depth) in new[] { (-7.1f, 3.8f), (3.1f, 11.8f) })
                {
                    BoxCollider box = go.AddComponent<BoxCollider>();
                    box.isTrigger = true;
                    box.size = new Vector3(2, 4, depth);
                    box.center = new Vector3(0, 1, z);
                }
                go.AddComponent<Rigidbody>().isKinematic = true;
                go.AddComponent<MeshRenderer>().material = Assets.Material("TidalWave", new Color(0.2f, 0.5f, 0.8f));
                go.AddComponent<WaveController>();
                return go;
            }));
            B.Set(tide, "littleWavePrefab", Once("LittleWave", () =>
            {
                GameObject go = Engine.Prefab("LittleWave");
                go.AddComponent<MeshRenderer>().material = Assets.Material("LittleWave", new Color(0.3f, 0.6f, 0.85f));
                go.AddComponent<WaveController>();
                return go;
            }));
            // The big waves spawn 40 to either side on x. The little waves spawn at the same x,
            // 0.5 lower.
            B.Set(tide, "leftSpawn", B.Object("LeftSpawn", tide.transform, new Vector3(-40, 0, 0)).transform);
            B.Set(tide, "rightSpawn", B.Object("RightSpawn", tide.transform, new Vector3(40, 0, 0)).transform);
            B.Set(tide, "littleLeftSpawn", B.Object("LittleLeftSpawn", tide.transform, new Vector3(-40, -0.5f, 0)).transform);
            B.Set(tide, "littleRightSpawn", B.Object("LittleRightSpawn", tide.transform, new Vector3(40, -0.5f, 0)).transform);
            // The strips match the wave gap. Green covers z -5 to -3, the lower red -7 to -5 and
            // the upper red -3 to 7.
            B.Set(tide, "safeZoneGreenPrefab", SafeZone("SafeZoneGreen", -4, 2, new Color(0.2f, 0.8f, 0.2f)));
            B.Set(tide, "safeZoneRedDownPrefab", SafeZone("SafeZoneRedDown", -6, 2, new Color(0.8f, 0.15f, 0.1f)));
            B.Set(tide, "safeZoneRedUpPrefab", SafeZone("SafeZoneRedUp", 2, 10, new Color(0.8f, 0.15f, 0.1f)));
            foreach (ShipParts s in m.Ships)
                B.Set(tide, s.Index == 0 ? "safeZonePlaceA" : "safeZonePlaceB", B.Object("SafeZones", s.Root.transform, s.Cell(3, 3)).transform);
        }

        /// <summary>A blinking strip over the deck rows at z (depth deep), placed under a ship's "SafeZones".</summary>
        static GameObject SafeZone(string name, float z, float depth, Color color)
        {
            return Once(name, () =>
            {
                GameObject go = Engine.Prefab(name);
                // Position and scale are set on the prefab as local values, so they take effect
                // relative to the SafeZones parent. The strip is 14 wide on x.
                go.transform.localPosition = new Vector3(0, 0.05f, z);
                go.transform.localScale = new Vector3(14, 0.1f, depth);
                go.AddComponent<MeshRenderer>().material = Assets.Material(name, color);
                go.AddComponent<SafeZoneBlink>();
                return go;
            });
        }

        /// <summary>The hot potato as it lies or is held (HotPotatoItem.realLook, the event's potatoPrefab) or, with a Projectile, as it flies.</summary>
        static RealItem Potato(bool flying)
        {
            return Once(flying ? "HotPotatoShot" : "HotPotato", () =>
            {
                // Both keys build from a prefab named "HotPotato" with the same tag, layer,
                // collider, renderer and blink. Only the flying one adds a Projectile.
                GameObject go = Engine.Prefab("HotPotato");
                go.tag = "Interactable";
                go.layer = Layers.Of("HotPotato");
                go.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
                go.AddComponent<MeshRenderer>().material = Assets.Material("HotPotato", new Color(0.6f, 0.4f, 0.2f));
                go.AddComponent<Rigidbody>();
                BlinkHotPotatoe blink = go.AddComponent<BlinkHotPotatoe>();
                blink.blinkTimePercentages = new[] { 100f, 50f, 25f };
                blink.blinkRates = new[] { 1f, 0.5f, 0.2f };
                if (flying) go.AddComponent<Projectile>();
                RealItem item = go.AddComponent<RealItem>();
                // Both versions own Items.HotPotatoItem, so the potato on the deck and the thrown
                // one are the same item.
                item.ownedItem = Items.HotPotatoItem;
                return item;
            });
        }

        static string Describe(RandomEvent e) { return "chance=" + Show.F(e.SpawnChance) + (e.eventActive ? " active" : ""); }

        /// <summary>
        /// The ambient intensity is shown only while the event is active.
        /// </summary>
        static string Describe(Nightfall n) { return Describe((RandomEvent)n) + (n.eventActive ? " ambient=" + Show.F(RenderSettings.ambientIntensity) : ""); }

        static string Describe(HotPotato p)
        {
            // The time left is timeTillExplosion minus the time elapsed since startTime. For 10
            // and a start 4 seconds ago, that is 6. It is clamped at 0 and shown only while
            // active.
            float left = B.Get<float>(p, "timeTillExplosion") - (Time.time - B.Get<float>(p, "startTime"));
            return Describe((RandomEvent)p) + (p.eventActive ? " explodes-in=" + Show.F(Mathf.Max(0, left)) : "");
        }

        /// <summary>
        /// A disabled light gives null.
        /// </summary>
        static string Describe(Light l) { return l.enabled ? "light=" + Show.F(l.intensity) : null; }

        static string Describe(AIMovementBehavior ai) { return ai.enabled ? "ai=" + ai.GetType().Name : null; }

        /// <summary>
        /// Fake waves give null; any other wave shows "wave".
        /// </summary>
        static string Describe(WaveController w) { return B.Get<bool>(w, "isFake") ? null : "wave"; }

        /// <summary>
        /// This shows the idle timer against idleTime.
        /// </summary>
        static string Describe(IdleEventSpawner s) { return "idle=" + Show.F(B.Get<float>(s, "timer")) + "/" + Show.F(s.idleTime); }
    }
}
