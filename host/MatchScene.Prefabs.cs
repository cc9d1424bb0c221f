/*
 * Builds the match's reusable prefabs and caches them: every builder passes a key and a factory to
 * Once, which keeps the made object in one static dictionary and hands the same instance to each
 * later caller of that key. Builders call one another, so PiratePrefab pulls in Ghost and
 * HelpText, and tile builders in the combat part go through TilePrefab. Because all keys share one
 * namespace, a key must be asked for with the same, or a compatible, type each time. A caller that
 * changes a cached object, as the combat part does with the row hitbox's scale, changes it for
 * every later user.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using B = HappyHarbor.Build;
using Object = UnityEngine.Object;

namespace HappyHarbor
{
    /// <summary>The match's prefabs (assets: made once per start of the game and kept), reusable by the other parts.</summary>
    public static partial class MatchScene
    {
        /// <summary>
        /// Keys are plain strings shared by every builder, so two builders that pick the same key
        /// get the same object.
        /// </summary>
        static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

        /// <summary>The prefab made under this key, made now if it is not there yet.</summary>
        public static T Once<T>(string key, Func<T> make) where T : Object
        {
            // The factory runs only on a miss. The null test uses Unity's equality, so an entry
            // whose object has been destroyed counts as missing and is made again under the same
            // key.
            if (!prefabs.TryGetValue(key, out Object made) || made == null) prefabs[key] = made = make();
            // This cast throws InvalidCastException if the key was first filled with an object
            // that is not a T. For example, a key first made as a GameObject and later asked for
            // as a Transform fails here.
            return (T)made;
        }

        /// <summary>A deck tile: a 2 x 2 solid slab whose top is the deck's surface, on the ShipTile layer.</summary>
        public static T TilePrefab<T>(string name, Tiles type, Color color) where T : ShipTile
        {
            // The cache key is the bare name, so the type and colour of the first call under a
            // name win for every later call with that name.
            return Once(name, () =>
            {
                GameObject go = Engine.Prefab(name);
                go.layer = Layers.Of("ShipTile");
                BoxCollider box = go.AddComponent<BoxCollider>();
                box.size = new Vector3(2, 1, 2);
                // A height of 1 and a centre of -0.5 put the box between y = -1 and y = 0, so its
                // top lies at the object's origin, the deck's surface.
                box.center = new Vector3(0, -0.5f, 0);
                go.AddComponent<MeshRenderer>().material = Assets.Material(name, color);
                T tile = go.AddComponent<T>();
                // The tile type is set once on the cached prefab, and every copy placed on a deck
                // starts with it.
                tile.tileType = type;
                return tile;
            });
        }

        /// <summary>The trigger across a deck row that a cannon's aim finds (sized in world units by its scale).</summary>
        static TileRowDetector RowHitbox()
        {
            return Once("TileRowHitbox", () =>
            {
                GameObject go = Engine.Prefab("TileRowHitbox");
                go.layer = Layers.Of("TileRowHitbox");
                // Scaling does the sizing here: the collider keeps its default unit size, so this
                // scale gives a 14 x 4 x 2 box in world units. A later change to the scale on the
                // cached object resizes it for every user.
                go.transform.localScale = new Vector3(14, 4, 2);
                go.AddComponent<BoxCollider>().isTrigger = true;
                return go.AddComponent<TileRowDetector>();
            });
        }

        static GameObject StairsBlocker()
        {
            return Once("StairsBlocker", () =>
            {
                GameObject go = Engine.Prefab("StairsBlocker");
                // The collider is solid rather than a trigger, so it physically stops whatever
                // walks into it.
                go.AddComponent<BoxCollider>().size = new Vector3(1.4f, 5f, 1.4f);
                go.AddComponent<MeshRenderer>().material = Assets.Material("StairsBlocker", new Color(0.4f, 0.25f, 0.1f));
                return go;
            });
        }

        /// <summary>A barrel that rolls between PointA and PointB (the layout sets them), knocking out the pirates it runs into.</summary>
        static GameObject RollingBarrel()
        {
            return Once("RollingBarrel", () =>
            {
                GameObject root = Engine.Prefab("RollingBarrel");
                Transform a = B.Object("PointA", root.transform).transform;
                Transform b = B.Object("PointB", root.transform).transform;
                GameObject barrel = B.Object("Barrel", root.transform);
                GameObject model = B.Object("Model", barrel.transform);
                model.AddComponent<MeshRenderer>().material = Assets.Material("RollingBarrel", new Color(0.45f, 0.28f, 0.12f));
                MovingBarrel moving = barrel.AddComponent<MovingBarrel>();
                // Both colliders sit on the barrel object itself, offset 0.15 forward and 0.15
                // back along z, so MovingBarrel can tell a hit at its front from a hit at its
                // back.
                moving.frontCollider = barrel.AddComponent<BoxCollider>();
                moving.backCollider = barrel.AddComponent<BoxCollider>();
                moving.frontCollider.center = new Vector3(0, 0, 0.15f);
                moving.backCollider.center = new Vector3(0, 0, -0.15f);
                moving.pointA = a;
                moving.pointB = b;
                moving.realObject = model;
                moving.speed = 4f;
                moving.firstMove = 30f;
                moving.knockoutEffect = Items.KnockoutEffect;
                moving.playerParticleType = ParticleType.stunParticles;
                return root;
            });
        }

        /// <summary>ParticleSystemManager's list: a prefab per particle type, named after it.</summary>
        static ParticleList Particles()
        {
            // The two lists are filled in step, so particleList[i] and prefabList[i] always
            // describe the same particle type.
            ParticleList list = new ParticleList { particleList = new List<ParticleType>(), prefabList = new List<GameObject>() };
            foreach (ParticleType type in Enum.GetValues(typeof(ParticleType)))
            {
                // The none value gets no prefab, which keeps it out of both lists.
                if (type == ParticleType.none) continue;
                list.particleList.Add(type);
                // Once runs the factory at once, inside this iteration, so the lambda builds the
                // prefab for the current type. Its cache key is "Particles" plus the type's name,
                // while the object itself is named after the type alone.
                list.prefabList.Add(Once("Particles" + type, () =>
                {
                    GameObject go = Engine.Prefab(type.ToString());
                    go.AddComponent<ParticleSystem>();
                    return go;
                }));
            }
            return list;
        }

        /// <summary>A pad button's picture (ButtonScript's prompts, ShowHints).</summary>
        static GameObject ButtonHint(string name)
        {
            // The key is the bare name, the same namespace that tile names use, so a button name
            // must not match any other prefab key.
            return Once(name, () =>
            {
                GameObject go = Engine.Prefab(name);
                go.AddComponent<Image>().sprite = Assets.Sprite(name);
                return go;
            });
        }

        /// <summary>The panel over a station that shows its item's icon (TableUI, InteractibleUI).</summary>
        public static Transform IconPanel()
        {
            return Once("ItemPanel", () =>
            {
                GameObject go = Engine.Prefab("ItemPanel");
                go.AddComponent<RectTransform>();
                // The same cached Transform is returned each time, so CannonUI's panelPrefab and
                // hintPrefab get one shared panel.
                return go.transform;
            });
        }

        public static Image IconImage()
        {
            return Once("ItemIcon", () => Engine.Prefab("ItemIcon").AddComponent<Image>());
        }

        /// <summary>A radial bar (ProgressRadialBar.progressRadialBar): its "Loading" image fills up.</summary>
        public static Transform ProgressBar()
        {
            return Once("ProgressBar", () =>
            {
                GameObject go = Engine.Prefab("ProgressBar");
                go.AddComponent<RectTransform>();
                // The radial image goes on a child object named "Loading", not on the root.
                B.Object("Loading", go.transform).AddComponent<Image>().sprite = Assets.Sprite("RadialBar");
                return go.transform;
            });
        }

        static GameObject Ghost()
        {
            return Once("Ghost", () =>
            {
                GameObject go = Engine.Prefab("Ghost");
                go.AddComponent<MeshRenderer>().material = Assets.Material("Ghost", new Color(0.8f, 0.9f, 1f));
                go.AddComponent<GhostPassesOn>();
                return go;
            });
        }

        /// <summary>
        /// A pirate (SpawnCharacters.playerPrefab[model]): body collider and rigidbody, the "pirate" model with its team and
        /// health materials, the vision trigger in front, the hands (placeholder), the bucket that its Animator's "Extinguish"
        /// state shows, the help prompt, the hints and the AI behaviours (off).
        /// </summary>
        public static GameObject PiratePrefab(int model)
        {
            return Once("Pirate" + model, () =>
            {
                // The cache key uses model, but the object and its material use model + 1: model 0
                // gives key "Pirate0", object "Pirate1" and material "Pirate1".
                GameObject p = Engine.Prefab("Pirate" + (model + 1));
                p.tag = "Player";
                p.layer = Layers.Of("Player");
                GameObject body = B.Object("pirate", p.transform);
                GameObject vision = B.Object("Vision", p.transform, new Vector3(0, 0.9f, 1f));
                Transform hands = B.Object("Placeholder", p.transform, new Vector3(0, 1.4f, 0.6f)).transform;
                GameObject dust = B.Object("DustPoint", p.transform);
                GameObject effects = B.Object("EffectPoint", p.transform, new Vector3(0, 2.2f, 0));
                // The bucket starts inactive. Only the Extinguish clip's active curve on "Bucket"
                // shows it.
                GameObject bucket = B.Inactive("Bucket", p.transform);
                bucket.transform.localPosition = new Vector3(0, 1f, 0.8f);

                Color healthy = new Color(0.2f, 0.8f, 0.2f), low = new Color(0.8f, 0.1f, 0.1f);
                MeshRenderer look = body.AddComponent<MeshRenderer>();
                // The body has two material slots: the team material first, then the health
                // material, starting in the same healthy green that PlayerController gets as
                // HealthyColor.
                look.materials = new[] { Assets.Material("Pirate" + (model + 1), Color.white), Assets.Material("PirateHealth", healthy) };
                BoxCollider sight = vision.AddComponent<BoxCollider>();
                sight.isTrigger = true;
                sight.size = new Vector3(1f, 1.8f, 1.2f);
                vision.AddComponent<PlayerVisionScript>();

                // Freezing rotation keeps the physics from tipping the pirate over when it
                // collides with something.
                p.AddComponent<Rigidbody>().freezeRotation = true;
                BoxCollider box = p.AddComponent<BoxCollider>();
                box.size = new Vector3(0.8f, 1.8f, 0.8f);
                box.center = new Vector3(0, 0.9f, 0);
                AnimationClip extinguish = new AnimationClip("Extinguish", 1f);
                extinguish.SetActiveCurve("Bucket");
                RuntimeAnimatorController moves = new RuntimeAnimatorController("Pirate", new AnimationClip("Idle", 1f), extinguish);
                // The "extinguish" parameter drives both ways: true moves Idle to Extinguish,
                // false moves back to Idle.
                moves.AddTransition("Idle", "Extinguish", "extinguish", true);
                moves.AddTransition("Extinguish", "Idle", "extinguish", false);
                p.AddComponent<Animator>().runtimeAnimatorController = moves;
                bucket.AddComponent<BucketWater>();
                PlayerParticles particles = p.AddComponent<PlayerParticles>();
                particles.particleSpawnPoint = dust;
                particles.effectSpawnPoint = effects;
                particles.minSpeed = 0.5f;
                PlayerController pc = p.AddComponent<PlayerController>();
                pc.HealthyColor = healthy;
                pc.LowHpColor = low;
                // Ghost() is cached, so every pirate model shares one ghost prefab.
                pc.playerGhost = Ghost();
                B.Set(pc, "playerRenderer", look);
                B.Set(pc, "placeholder", hands);
                B.Set(pc, "dashEnabled", true);

                PlayerInteractable help = p.AddComponent<PlayerInteractable>();
                // Per its name, interactableStates holds Stunned, Knockout and Charmed: the
                // statuses in which PlayerInteractable lets a pirate be helped.
                help.interactableStates = new List<PlayerStatus> { PlayerStatus.Stunned, PlayerStatus.Knockout, PlayerStatus.Charmed };
                B.Set(help, "curvyTextPrefab", HelpText());
                ShowHints hints = p.AddComponent<ShowHints>();
                B.Set(hints, "hintPrefab", Once("HintPanel", () => { GameObject g = Engine.Prefab("HintPanel"); g.AddComponent<RectTransform>(); return g.transform; }));
                B.Set(hints, "imagePrefab", Once("HintImage", () => Engine.Prefab("HintImage").AddComponent<Image>()));
                hints.buttons = new[] { Assets.Sprite("ButtonA"), Assets.Sprite("ButtonX"), Assets.Sprite("ButtonY"), Assets.Sprite("ButtonB") };
                // The three AI behaviours are added but disabled, so the pirate starts under its
                // PlayerController.
                foreach (AIMovementBehavior ai in new AIMovementBehavior[] { p.AddComponent<WanderBehaviour>(), p.AddComponent<JumpToTargetBehaviour>(), p.AddComponent<PathFollower>() })
                    ai.enabled = false;
                return p;
            });
        }

        /// <summary>The wavy "help!" text over a stunned pirate (PlayerInteractable.curvyTextPrefab).</summary>
        static Transform HelpText()
        {
            return Once("HelpText", () =>
            {
                GameObject go = Engine.Prefab("HelpText");
                B.Text(go.transform, "Text", "Help!");
                go.AddComponent<SequenceText>();
                return go.transform;
            });
        }

        /// <summary>Item.realLook of every item that lies in the world: a small solid box that can be picked up from the floor.</summary>
        public static void ItemLooks()
        {
            foreach (Item item in Items.All)
            {
                // PlayerItem gets no look and keeps whatever realLook it already has.
                if (item == Items.PlayerItem) continue;
                // The key is "Look" plus the item's name, so two items with the same itemName
                // share one look. That look's RealItem points only at the first of them.
                item.realLook = Once("Look" + item.itemName, () =>
                {
                    GameObject go = Engine.Prefab(item.itemName);
                    go.tag = "Interactable";
                    // The ItemOnFloor layer, the Interactable tag, the solid collider and the
                    // rigidbody together let the box rest on the deck and be found for pickup.
                    go.layer = Layers.Of("ItemOnFloor");
                    go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
                    go.AddComponent<MeshRenderer>().material = Assets.Material(item.itemName, new Color(0.7f, 0.7f, 0.7f));
                    go.AddComponent<Rigidbody>();
                    go.AddComponent<RealItem>().ownedItem = item;
                    return go;
                });
            }
        }
    }
}
