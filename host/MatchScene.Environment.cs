/*
 * Builds the scenery around both ships and gives short status strings for its components.
 * EnvironmentParts makes the sea first. For each ship it adds the mast, a stern light and a
 * deck-preview object, then adds the sky spawner, the dolphin and the item black hole below the
 * sea. It then adds components to two prefabs made by the other parts, and it makes the cheats
 * last, using the first two ships' world cells. The Describe overloads report cheats, mast, rings,
 * spinner, cannon bar and held items.
 */
using System.Collections.Generic;
using UnityEngine;
using B = HappyHarbor.Build;

namespace HappyHarbor
{
    /// <summary>
    /// The match: the scene around the ships (sea, birds and drifting props, masts, stern lights, the
    /// leaping dolphin and its ripples, spinning tiles, the editor's deck previews, the item black hole, the pulsing
    /// cannon bars) and the cheats.
    /// </summary>
    public static partial class MatchScene
    {
        static partial void EnvironmentParts(Parts m)
        {
            Sea();
            foreach (ShipParts ship in m.Ships)
            {
                Mast(ship);
                // The stern light is a child of the ship root at cell (6, 6), 2.5 up, so it moves
                // with the ship.
                GameObject stern = B.Object("SternLight", ship.Root.transform, ship.Cell(6, 6) + new Vector3(0, 2.5f, 0));
                stern.AddComponent<Light>().color = new Color(1f, 0.8f, 0.5f);
                stern.AddComponent<PulsatingLight>();
                // Each ship gets its own DeckPreview child carrying DeckDestroyer.
                B.Object("DeckPreview", ship.Root.transform).AddComponent<DeckDestroyer>();
            }
            Sky();
            Dolphin();
            // The hole sits at y -7, below the sea at y -1. Its trigger box of 200 × 2 × 200 spans
            // x and z from -100 to 100 and y from -8 to -6, so anything that sinks through it
            // there reaches ItemBlackHole's trigger.
            GameObject hole = B.Object("ItemBlackHole", null, new Vector3(0, -7, 0));
            BoxCollider sink = hole.AddComponent<BoxCollider>();
            sink.isTrigger = true;
            sink.size = new Vector3(200, 2, 200);
            hole.AddComponent<ItemBlackHole>();

            // Added once to the other parts' prefabs: the station tiles turn at random, a cannon's cooldown bar pulses.
            Once("UntargetableSpinner", () => m.TilePrefabs.Find(p => p.Key == Tiles.Untargetable).Value.gameObject.AddComponent<TileSpinner>());
            // The bar pulse goes on the child named "Cannon" inside the cannon tile prefab.
            Once("CannonBarPulse", () => CannonTile().transform.Find("Cannon").gameObject.AddComponent<PulsAtRadialBar>());

            // The cheats come last, after the decks. The summary gives the reason.
            CheatKeys(m);
        }

        /// <summary>The sea: two pieces scrolling south under the ships (WaterMovement), recycled ahead of each other.</summary>
        static void Sea()
        {
            // The sea sits at y -1, the same height as the spawn points and the Water made by the
            // events part. WaterPlace is its child, turned 180° about y.
            GameObject sea = B.Object("Sea", null, new Vector3(0, -1, 0));
            Transform place = B.Object("WaterPlace", sea.transform).transform;
            place.rotation = Quaternion.Euler(0, 180, 0);
            WaterMovement water = sea.AddComponent<WaterMovement>();
            water.waterPlace = place;
            water.offset = 80f;
            water.speed = 0.2f;
            // The two pieces are given in this order, calm first, each built once under its own
            // name.
            water.waterPref = new[] { SeaPiece("SeaCalm", new Color(0.1f, 0.35f, 0.6f)), SeaPiece("SeaWaves", new Color(0.15f, 0.4f, 0.65f)) };
        }

        static GameObject SeaPiece(string name, Color color)
        {
            // The piece's name is both the Once key and the material name.
            return Once(name, () =>
            {
                GameObject go = Engine.Prefab(name);
                go.AddComponent<MeshRenderer>().material = Assets.Material(name, color);
                return go;
            });
        }

        /// <summary>The mast amidships (deck cell 3, 2): see-through while a pirate stands at its foot.</summary>
        static void Mast(ShipParts ship)
        {
            // Cell is local to the ship root, so the mast keeps its place on the deck when the
            // ship moves.
            GameObject mast = B.Object("Mast", ship.Root.transform, ship.Cell(3, 2));
            Material opaque = Assets.Material("Mast", new Color(0.45f, 0.3f, 0.15f));
            mast.AddComponent<MeshRenderer>().material = opaque;
            BoxCollider foot = mast.AddComponent<BoxCollider>();
            foot.isTrigger = true;
            // A box 3 high centred at 1.5 spans local y 0 to 3, from the deck up. Its 1.4 × 1.4
            // footprint is what "at its foot" covers.
            foot.size = new Vector3(1.4f, 3, 1.4f);
            foot.center = new Vector3(0, 1.5f, 0);
            MastTransparent see = mast.AddComponent<MastTransparent>();
            see.mast = mast;
            // The default array holds the same material set on the renderer just above. The
            // transparent one has alpha 0.3.
            see.materialDefault = new[] { opaque };
            see.materialTransparent = new[] { Assets.Material("MastTransparent", new Color(0.75f, 0.65f, 0.55f, 0.3f)) };
        }

        /// <summary>Seagulls crossing over the ships and barrels drifting north past them (EnvironmentalSpawner).</summary>
        static void Sky()
        {
            GameObject sky = B.Object("EnvironmentalSpawner");
            EnvironmentalSpawner spawner = sky.AddComponent<EnvironmentalSpawner>();
            // A new prop is spawned every 6 seconds. The interpretation of the field follows its
            // name.
            B.Set(spawner, "timeBetweenSpawns", 6f);
            // The three spawn points lie at sea height (y -1) on the south side, at x -40, 0 and
            // 40. The centre point is 10 up over the middle.
            B.Set(spawner, "spawnPoints", new List<Transform>
            {
                B.Object("SpawnPoint1", sky.transform, new Vector3(-40, -1, -40)).transform,
                B.Object("SpawnPoint2", sky.transform, new Vector3(0, -1, -45)).transform,
                B.Object("SpawnPoint3", sky.transform, new Vector3(40, -1, -40)).transform
            });
            B.Set(spawner, "centerPoint", B.Object("CenterPoint", sky.transform, new Vector3(0, 10, 0)).transform);
            B.Set(spawner, "toSpawn", new List<GameObject>
            {
                Once("Seagull", () =>
                {
                    GameObject go = Engine.Prefab("Seagull");
                    go.AddComponent<MeshRenderer>().material = Assets.Material("Seagull", Color.white);
                    BirbMover bird = go.AddComponent<BirbMover>();
                    B.Set(bird, "minSpeed", 8f);
                    B.Set(bird, "maxSpeed", 10f);
                    B.Set(bird, "minScale", 0.8f);
                    B.Set(bird, "maxScale", 1.2f);
                    B.Set(bird, "travelDistance", 80f);
                    return go;
                }),
                Once("DriftingBarrel", () =>
                {
                    GameObject go = Engine.Prefab("DriftingBarrel");
                    go.AddComponent<MeshRenderer>().material = Assets.Material("DriftingBarrel", new Color(0.45f, 0.28f, 0.12f));
                    EnvironmentalMover prop = go.AddComponent<EnvironmentalMover>();
                    B.Set(prop, "randomRotationOnStart", true);
                    B.Set(prop, "minSpeed", 4f);
                    B.Set(prop, "maxSpeed", 6f);
                    B.Set(prop, "minScale", 0.8f);
                    B.Set(prop, "maxScale", 1.2f);
                    B.Set(prop, "travelDistance", 60f);
                    return go;
                })
            });
        }

        /// <summary>A dolphin leaping out of the sea ahead of the ships and swimming back (JumpPatrol), with the ripples where it dives (RingScript).</summary>
        static void Dolphin()
        {
            // The patrol sits 25 ahead on z at y -1, and the jump points are local to it.
            Transform patrol = B.Object("DolphinPatrol", null, new Vector3(0, -1, 25)).transform;
            // Point 1 is under water at x -8, point 2 is the apex at x -4 (world y 1.5), and point
            // 3 is under water again at x 0. Point 4 is deeper at x -4, on the way back.
            Transform[] points =
            {
                B.Object("JumpPoint1", patrol, new Vector3(-8, -1.5f, 0)).transform,
                B.Object("JumpPoint2", patrol, new Vector3(-4, 2.5f, 0)).transform,
                B.Object("JumpPoint3", patrol, new Vector3(0, -1.5f, 0)).transform,
                B.Object("JumpPoint4", patrol, new Vector3(-4, -3, 0)).transform
            };
            GameObject dolphin = B.Object("Dolphin", patrol);
            dolphin.AddComponent<MeshRenderer>().material = Assets.Material("Dolphin", new Color(0.5f, 0.55f, 0.6f));
            JumpPatrol jump = dolphin.AddComponent<JumpPatrol>();
            jump.jumpPoints = points;
            jump.moveSpeed = 6f;

            GameObject ripples = B.Object("Ripples", patrol);
            RingScript rings = ripples.AddComponent<RingScript>();
            // Both ripple rings are laid flat by turning them 90° about x, and they share one
            // "Ripple" material.
            foreach (string name in new[] { "Ring1", "Ring2" })
            {
                GameObject ring = B.Object(name, ripples.transform);
                ring.transform.localRotation = Quaternion.Euler(90, 0, 0);
                ring.AddComponent<MeshRenderer>().material = Assets.Material("Ripple", new Color(0.8f, 0.9f, 1f));
                // The loop's names decide the slot: "Ring1" goes to ring1 and anything else to
                // ring2.
                if (name == "Ring1") rings.ring1 = ring.transform; else rings.ring2 = ring.transform;
            }
        }

        /// <summary>The cheats (Cheats), made after the decks so that their cannon lists exist when it starts; balls drop over each deck.</summary>
        static void CheatKeys(Parts m)
        {
            GameObject go = B.Object("Cheats");
            Cheats cheats = go.AddComponent<Cheats>();
            // Each cheat ball is the realLook prefab of its item. GhostShot's look goes into
            // monkeyBallz.
            cheats.drunkenBallz = Items.DrunkenBarrel.realLook;
            cheats.explosiveBallz = Items.ExplosiveShot.realLook;
            cheats.fireBallz = Items.IncendiaryShot.realLook;
            cheats.slimeBallz = Items.SlimeShot.realLook;
            cheats.tauntBallz = Items.TauntShot.realLook;
            cheats.monkeyBallz = Items.GhostShot.realLook;
            // This reads m.Ships[0] and m.Ships[1], so at least two ships must exist. WorldCell
            // gives a world position, since the placeholders are children of the Cheats object,
            // not of a ship.
            cheats.placeHolderShipA = B.Object("PlaceHolderShipA", go.transform, m.Ships[0].WorldCell(1, 2) + new Vector3(0, 1.5f, 0)).transform;
            cheats.placeHolderShipB = B.Object("PlaceHolderShipB", go.transform, m.Ships[1].WorldCell(1, 2) + new Vector3(0, 1.5f, 0)).transform;
        }

        static string Describe(Cheats c)
        {
            // When cheats are off, the description adds nothing.
            if (!GameManager.Instance.cheatsOn) return null;
            List<ProjectileDeliverySystem> cannons = B.Get<List<ProjectileDeliverySystem>>(c, "cannonsA");
            // Only the first cannon in the private "cannonsA" list is checked. A null or empty
            // list counts as aiming, so nothing extra is reported.
            bool aiming = cannons == null || cannons.Count == 0 || cannons[0].GetComponent<CannonScript>().isTargetingEnabled;
            return "cheats on" + (aiming ? "" : " targeting off");
        }

        static string Describe(MastTransparent m)
        {
            // "see-through" is reported only while the first shared material's name starts with
            // "MastTransparent", the name given to the transparent material.
            return m.mast.GetComponent<MeshRenderer>().sharedMaterials[0].name.StartsWith("MastTransparent") ? "see-through" : null;
        }

        static string Describe(RingScript r) { return "rings=" + Show.F(r.ring1.localScale.y) + "/" + Show.F(r.ring2.localScale.y); }

        static string Describe(TileSpinner t) { return "turned=" + Show.F(t.transform.localEulerAngles.y); }

        static string Describe(PulsAtRadialBar p)
        {
            GameObject bar = B.Get<GameObject>(p, "radialBar");
            // A missing or inactive radial bar gives null; otherwise its x scale is shown.
            return bar != null && bar.activeSelf ? "bar scale=" + Show.F(bar.transform.localScale.x) : null;
        }

        static string Describe(RealItem item)
        {
            // This reuses the Interactable description and marks items on the "ItemInHand" layer.
            string s = Describe((Interactable)item);
            return item.gameObject.layer == LayerMask.NameToLayer("ItemInHand") ? s + " layer=ItemInHand" : s;
        }
    }
}
