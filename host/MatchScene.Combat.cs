using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using B = HappyHarbor.Build;

namespace HappyHarbor
{
    /// <summary>
    /// The match: the cannons and turrets, the balls and what they do, the fire, slime, drunken, taunt bomb and
    /// armour tiles, each ship's health, its bars and the sinking.
    /// </summary>
    public static partial class MatchScene
    {
        /// <summary>ShipHealth.maxHealth, on the scale of Items' damages (an explosive shot 50, the taunt bomb 200, a fire 5 a second).</summary>
        public const float ShipMaxHealth = 1000f;

        static partial void CombatParts(Parts m)
        {
            foreach (DeliverableItem shot in Items.Ammunition) shot.projectile = Cannonball();
            Items.GhostEffect.propToSpawn = GhostProp();
            // A cannon's aim ends a tile short of the first row hitbox in its way: the rows sit just behind each deck's far edge.
            RowHitbox().transform.localScale = new Vector3(1, 4, 2);
            // CannonUI reads the Nightfall under the RandomEventManager as soon as a cannon is loaded (the events part sets it up).
            B.Object("Nightfall", m.Events.transform).AddComponent<Nightfall>().particles = GameObject.Find("ParticleSystemManager");
            // The sea's surface (Water) ends the arc between the ships; a trigger, so that a ball falls through it into the water.
            GameObject sea = B.Object("SeaSurface", null, new Vector3(0, -1, 0));
            sea.layer = LayerMask.NameToLayer("Water");
            BoxCollider water = sea.AddComponent<BoxCollider>();
            water.isTrigger = true;
            water.size = new Vector3(200, 0.2f, 200);
            Image fade = FadePanel();
            foreach (ShipParts ship in m.Ships) ShipHull(m, ship, fade);

            AddTile(m, Tiles.Cannon, CannonTile());
            AddTile(m, Tiles.Turret, TurretTile());
            AddTile(m, Tiles.Broken, RepairableTile<ShipTile>("BrokenTile", Tiles.Broken, new Color(0.15f, 0.1f, 0.05f)));
            AddTile(m, Tiles.Fire, FireTile());
            AddTile(m, Tiles.Slime, SlimeTile("SlimeTile", Tiles.Slime, Items.SlimeTileEffect, new Color(0.3f, 0.8f, 0.2f)));
            AddTile(m, Tiles.Drunken, SlimeTile("DrunkenTile", Tiles.Drunken, Items.DrunkenTileEffect, new Color(0.6f, 0.3f, 0.1f)));
            AddTile(m, Tiles.Dynamite, DynamiteTile());
            AddTile(m, Tiles.Armored, ArmoredTile());
        }

        /// <summary>Adds a tile prefab to the decks' TileList unless another part gave that type already.</summary>
        static void AddTile(Parts m, Tiles type, ShipTile prefab)
        {
            if (!m.TilePrefabs.Exists(p => p.Key == type)) m.TilePrefabs.Add(new KeyValuePair<Tiles, ShipTile>(type, prefab));
        }

        /// <summary>A ship's health (ShipHealth, FloatShip, its bars), its fire manager beside the deck's manager, its hull (Floor) and row hitboxes.</summary>
        static void ShipHull(Parts m, ShipParts ship, Image fade)
        {
            B.Set(ship.Deck, "hitboxOffset", new Vector3(ship.Index == 0 ? -14.5f : 14.5f, 1, 0));
            ShipFireManager fires = ship.Deck.gameObject.AddComponent<ShipFireManager>();
            fires.defaultMeltdownTime = 5f;
            fires.fireSpreadRamp = new List<FireSpread> { new FireSpread { maximumClusterSize = 100, minimumTilesAffected = 1, maximumTilesAffected = 1 } };
            fires.patchesList = new List<FirePatch>();
            fires.firesList = new List<ShipTileFire>();

            // The hull (Floor) ends the aim's arc on the deck and tells which ship a thing is over; its top is just under the pirates' feet.
            GameObject hull = B.Object("Hull", ship.Root.transform, new Vector3(0, -0.55f, 0));
            hull.layer = LayerMask.NameToLayer("Floor");
            BoxCollider floor = hull.AddComponent<BoxCollider>();
            floor.isTrigger = true;
            floor.size = new Vector3(14, 1, 14);

            // A gentle bob, as set in the inspector (FloatShip's amplitudeX default of 100 would throw the ship away).
            FloatShip bob = ship.Root.AddComponent<FloatShip>();
            bob.idShip = ship.Index;
            bob.height = 0.1f;
            bob.amplitudeX = bob.amplitudeZ = 0.1f;
            bob.rotateSpeedX = bob.rotateSpeedZ = 0.5f;

            Slider trailing = B.Slider(m.ShipsHealthUi.transform, ship.Index == 0 ? "HealthBarA" : "HealthBarB", 0, 1, 1);
            Slider health = B.Slider(trailing.transform, "HealthShip", 0, 1, 1);
            ShipHealth h = ship.Root.AddComponent<ShipHealth>();
            h.maxHealth = ShipMaxHealth;
            h.slider = trailing;
            h.fill = B.Image(health.transform, "Fill", Assets.Sprite("HealthFill"));
            h.blackPanelForEnding = fade.gameObject;
            // The ship's breakage, shown stage by stage as its health falls under 3/8, 2/8 and 1/8.
            List<GameObject> stages = new List<GameObject>();
            for (int i = 1; i <= 3; i++)
                stages.Add(Once("ShipDamage" + i, () =>
                {
                    GameObject go = Engine.Prefab("ShipDamage" + i);
                    go.AddComponent<MeshRenderer>().material = Assets.Material("ShipDamage", new Color(0.2f, 0.15f, 0.1f));
                    return go;
                }));
            B.Set(h, "stages", stages);
        }

        /// <summary>The screen that fades to black as a ship sinks: its own canvas, as the match's "Canvas" is switched off then.</summary>
        static Image FadePanel()
        {
            GameObject canvas = B.Object("FadeCanvas");
            canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
            Image black = B.Image(canvas.transform, "BlackPanel");
            black.color = new Color(0, 0, 0, 0);
            return black;
        }

        /// <summary>The flying ball of every shot (DeliverableItem.projectile).</summary>
        static Projectile Cannonball()
        {
            return Once("Cannonball", () =>
            {
                GameObject go = Engine.Prefab("Cannonball");
                go.AddComponent<SphereCollider>().radius = 0.3f;
                go.AddComponent<Rigidbody>();
                go.AddComponent<MeshRenderer>().material = Assets.Material("Cannonball", new Color(0.1f, 0.1f, 0.1f));
                return go.AddComponent<Projectile>();
            });
        }

        /// <summary>The ghost shot's prop (SpawnEffect.propToSpawn), left on the deck for the effect's duration.</summary>
        static GameObject GhostProp()
        {
            return Once("GhostProp", () =>
            {
                GameObject go = Engine.Prefab("GhostProp");
                go.AddComponent<MeshRenderer>().material = Assets.Material("GhostProp", new Color(0.7f, 0.9f, 0.8f));
                return go;
            });
        }

        /// <summary>A tile whose ShipTileBroken is repaired (or put out) by pressing, with its bar and hint; its trigger counts the pirates on it.</summary>
        static T RepairableTile<T>(string name, Tiles type, Color color) where T : ShipTile
        {
            return Once("Repairable" + name, () =>
            {
                T tile = TilePrefab<T>(name, type, color);
                GameObject go = tile.gameObject;
                go.tag = "Interactable";
                tile.isRepairable = true;
                tile.isTargetable = false;
                BoxCollider zone = go.AddComponent<BoxCollider>();
                zone.isTrigger = true;
                zone.size = new Vector3(2, 2, 2);
                zone.center = new Vector3(0, 1, 0);
                ShipTileBroken repair = go.AddComponent<ShipTileBroken>();
                repair.replaceTile = Tiles.Normal;
                repair.repairCount = 3;
                repair.repairMultiplier = 2;
                AddProgress(go);
                return tile;
            });
        }

        /// <summary>A burning tile (also the forge's overheat): hurts its ship and the pirates in it, spreads, is put out by pressing.</summary>
        public static ShipTileFire FireTile()
        {
            return Once("FireTilePrefab", () =>
            {
                ShipTileFire fire = RepairableTile<ShipTileFire>("FireTile", Tiles.Fire, new Color(1f, 0.4f, 0f));
                B.Set(fire, "damageTick", 5f);
                B.Set(fire, "spreadAoe", AreaTypes.CrossRandom);
                return fire;
            });
        }

        /// <summary>Slime (slows) or spilt rum (makes drunk) on a tile, for whoever stands in it; it dries up after its time.</summary>
        static ShipTileSlime SlimeTile(string name, Tiles type, PlayerEffect effect, Color color)
        {
            return Once("Sticky" + name, () =>
            {
                ShipTileSlime tile = TilePrefab<ShipTileSlime>(name, type, color);
                BoxCollider zone = tile.gameObject.AddComponent<BoxCollider>();
                zone.isTrigger = true;
                zone.size = new Vector3(2, 2, 2);
                zone.center = new Vector3(0, 1, 0);
                B.Set(tile, "slimeTileEffect", effect);
                B.Set(tile, "slimeDisappears", true);
                B.Set(tile, "timeToLive", 20f);
                B.Set(tile, "revertTo", Tiles.Normal);
                return tile;
            });
        }

        /// <summary>The taunt bomb: lit dynamite that taunts the crew, counts down on its bar and blows up unless defused by repairing.</summary>
        static ShipTileTaunt DynamiteTile()
        {
            return Once("DynamiteTilePrefab", () =>
            {
                ShipTileTaunt bomb = RepairableTile<ShipTileTaunt>("DynamiteTile", Tiles.Dynamite, new Color(0.8f, 0.1f, 0.1f));
                bomb.gameObject.AddComponent<ProgressRadialBar>().progressRadialBar = ProgressBar();
                B.Set(bomb, "tauntEffect", Items.TauntTileEffect);
                B.Set(bomb, "oldTaunt", true);
                B.Set(bomb, "theFinalCountDown", 20f);
                B.Set(bomb, "surpriseDamage", 200f);
                return bomb;
            });
        }

        static ShipTileArmored ArmoredTile()
        {
            return Once("ArmoredTilePrefab", () =>
            {
                ShipTileArmored tile = TilePrefab<ShipTileArmored>("ArmoredTile", Tiles.Armored, new Color(0.5f, 0.5f, 0.55f));
                tile.replaceTile = Tiles.Normal;
                tile.duration = 10f;
                tile.damageReductionPercent = 50f;
                return tile;
            });
        }

        /// <summary>
        /// The cannon tile: the "Cannon" (facing the other ship) with its tip (arc and light), fuse and smoke, plug, and the
        /// crosshair it aims with.
        /// </summary>
        static ShipTile CannonTile()
        {
            return Once("CannonTilePrefab", () =>
            {
                ShipTile tile = TilePrefab<ShipTile>("CannonTile", Tiles.Cannon, new Color(0.4f, 0.3f, 0.2f));
                tile.isTargetable = false;
                GameObject cannon = B.Object("Cannon", tile.transform);
                cannon.transform.localRotation = Quaternion.Euler(0, 90, 0);
                Transform tip = B.Object("CannonTip", cannon.transform, new Vector3(0, 0.5f, 1.1f)).transform;
                GameObject light = B.Object("Light", tip);
                GameObject fuse = B.Object("Fuse", cannon.transform, new Vector3(0, 1.2f, -0.4f));
                GameObject smoke = B.Object("Smoke", cannon.transform, new Vector3(0, 1.2f, 0.6f));
                GameObject plug = B.Object("Plug", cannon.transform, new Vector3(0, 0.5f, 0.8f));

                cannon.tag = "Interactable";
                cannon.layer = LayerMask.NameToLayer("Cannon");
                BoxCollider body = cannon.AddComponent<BoxCollider>();
                body.size = new Vector3(1, 2.4f, 1.2f);
                body.center = new Vector3(0, 1.2f, 0);
                cannon.AddComponent<MeshRenderer>().material = Assets.Material("Cannon", new Color(0.2f, 0.2f, 0.22f));
                LineRenderer arc = tip.gameObject.AddComponent<LineRenderer>();
                arc.material = Assets.Material("Trajectory", Color.white);
                arc.enabled = false;
                light.AddComponent<Light>().enabled = false;
                tip.gameObject.AddComponent<TrajectoryRenderer>();
                fuse.AddComponent<ParticleSystem>().emissionRate = 2f;
                smoke.AddComponent<ParticleSystem>().emissionRate = 8f;
                plug.layer = LayerMask.NameToLayer("Plug");
                plug.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.4f);
                plug.AddComponent<Rigidbody>().isKinematic = true;
                plug.AddComponent<MeshRenderer>().material = Assets.Material("Plug", new Color(0.7f, 0.5f, 0.3f));

                CannonScript script = cannon.AddComponent<CannonScript>();
                B.Set(script, "cannonTip", tip);
                B.Set(script, "cooldownEnabled", true);
                script.crosshair = Once("Crosshair", () =>
                {
                    GameObject c = Engine.Prefab("Crosshair");
                    c.AddComponent<MeshRenderer>().material = Assets.Material("Crosshair", Color.red);
                    return c;
                });
                script.fire = fuse.GetComponent<ParticleSystem>();
                script.smoke = smoke.GetComponent<ParticleSystem>();
                script.plug = plug;
                CannonUI ui = cannon.AddComponent<CannonUI>();
                B.Set(ui, "panelPrefab", IconPanel());
                B.Set(ui, "imagePrefab", IconImage());
                B.Set(ui, "hintPrefab", IconPanel());
                B.Set(ui, "emptySlotSprite", Assets.Sprite("EmptySlot"));
                ui.buttons = new[] { Assets.Sprite("ButtonA"), Assets.Sprite("ButtonX") };
                cannon.AddComponent<ProjectileDeliverySystem>().projectileSpawnPoint = tip;
                cannon.AddComponent<ProgressRadialBar>().progressRadialBar = ProgressBar();
                RuntimeAnimatorController shooting = new RuntimeAnimatorController("Cannon");
                shooting.AddBehaviour("Shoot", ScriptableObject.CreateInstance<CannonAnimationFinisher>());
                cannon.AddComponent<Animator>().runtimeAnimatorController = shooting;
                return tile;
            });
        }

        /// <summary>
        /// The turret tile: fires an explosive ball at the enemy row in front of it every few seconds. Its gun carries a
        /// switched-off CannonScript, whose (empty) fuse ProjectileDeliverySystem stops on each shot.
        /// </summary>
        static ShipTile TurretTile()
        {
            return Once("TurretTilePrefab", () =>
            {
                ShipTile tile = TilePrefab<ShipTile>("TurretTile", Tiles.Turret, new Color(0.35f, 0.35f, 0.4f));
                tile.isTargetable = false;
                GameObject gun = B.Object("Turret", tile.transform);
                gun.transform.localRotation = Quaternion.Euler(0, 90, 0);
                Transform muzzle = B.Object("Muzzle", gun.transform, new Vector3(0, 0.5f, 1.1f)).transform;
                BoxCollider body = gun.AddComponent<BoxCollider>();
                body.size = new Vector3(1, 1.2f, 1.2f);
                body.center = new Vector3(0, 0.6f, 0);
                gun.AddComponent<MeshRenderer>().material = Assets.Material("Turret", new Color(0.25f, 0.25f, 0.3f));
                gun.AddComponent<Animator>();
                gun.AddComponent<ProjectileDeliverySystem>().projectileSpawnPoint = muzzle;
                gun.AddComponent<CannonScript>().enabled = false;
                TurretScript turret = tile.gameObject.AddComponent<TurretScript>();
                turret.ballz = Items.ExplosiveShot.realLook;
                turret.fireRate = 5f;
                return tile;
            });
        }

        static string Describe(ShipHealth h)
        {
            string s = "health=" + Show.F(h.GetHealth()) + "/" + Show.F(h.maxHealth);
            return B.Get<float>(h, "time") > 0 ? s + " sinking, screen fade=" + Show.F(h.blackPanelForEnding.GetComponent<Image>().color.a) : s;
        }

        static string Describe(CannonScript c)
        {
            if (!c.enabled) return null;
            string s = c.ownedItem != null ? "holds=" + c.ownedItem.itemName : "empty";
            if (B.Get<bool>(c, "isFiring")) s += B.Get<bool>(c, "delayStarted") ? " firing" : " lit";
            if (B.Get<bool>(c, "onCooldown")) s += " cooldown=" + Show.F(B.Get<float>(c, "currentCooldown"));
            if (c.plug.activeSelf) s += " plugged";
            return s + (c.highlighted ? " [highlighted]" : "");
        }

        static string Describe(LineRenderer line)
        {
            return line.enabled && line.positionCount > 0 ? "arc " + line.positionCount + " points to " + Show.V(line.GetPosition(line.positionCount - 1)) : null;
        }

        static string Describe(Projectile ball) { return ball.GetEffect() != null ? "shot=" + ball.GetEffect().name : null; }

        static string Describe(ShipFireManager f) { return f.firesList.Count > 0 ? "fires=" + f.firesList.Count : null; }
    }
}
