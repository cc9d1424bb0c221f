// The game's item, recipe and effect assets, made in code as the Unity project's ScriptableObject
// assets would be.
//
// Names the code compares (itemName, or the asset name) are kept exactly: "PlugShot", "HotPotatoItem",
// "PlayerItem", "ArmorKit", "TutorialArmorKit"; every other item follows the same pattern, asset name ==
// itemName, with no spaces. Shots by ProjectileType (the victory screen's names): Explosive, Incendiary,
// Taunt (the dynamite tile, ShipTileTaunt) are forged from basics (ItemType.Semi, the blacksmith's
// "damaging shots"); Slime, Ghost, DrunkenBarrel are brewed at the alchemy table from forged shots
// (ItemType.Final, the alchemist's "utilitary shots", the colours of CraftingTableEffects).
// Every recipe has two ingredients (recipeDimension 2): one ingredient twice, or two different ones.
// Art is blank: each item has a named placeholder icon. realLook (the item as it lies in the world) and
// DeliverableItem.projectile (the flying ball) are prefabs the scene builders make and set here;
// SpawnEffect.propToSpawn of the ghost shot too.
// Effect damage is in ship health points at the scale the inspector gives ShipHealth.maxHealth
// (ShipTileTaunt's surprise damage is 200).
using System.Collections.Generic;
using UnityEngine;

namespace HappyHarbor
{
    /// <summary>The item catalogue: every Item, DeliverableItem, Consumable and Effect asset.</summary>
    public static class Items
    {
        // ---------- basics: from the supply stations, into the forge ----------
        public static Item Iron;
        public static Item Rum;

        // ---------- forge products (Semi): two basics, fired from a cannon ----------
        public static DeliverableItem ExplosiveShot;
        public static DeliverableItem IncendiaryShot;
        public static DeliverableItem TauntShot;

        // ---------- alchemy table products (Final): two forge products ----------
        public static DeliverableItem SlimeShot;
        public static DeliverableItem GhostShot;
        public static DeliverableItem DrunkenBarrel;

        // ---------- ammunition that is not crafted ----------
        /// <summary>From the plug station: fired at an enemy cannon (SeekCannon), corks it for a while.</summary>
        public static DeliverableItem PlugShot;
        /// <summary>The hot potato event's bomb; the event itself does the explosion.</summary>
        public static DeliverableItem HotPotatoItem;
        /// <summary>The storm event's ammo (IntermediaryStorm.ammo): a strike that stuns pirates around it.</summary>
        public static DeliverableItem LightningBolt;
        /// <summary>The final firestorm event's ammo (Firestorm.ammo).</summary>
        public static DeliverableItem DragonFire;

        // ---------- other items ----------
        /// <summary>A pirate carried by a teammate (PlayerInteractable.ownedItem); realLook is the pirate.</summary>
        public static Item PlayerItem;

        // ---------- consumables ----------
        public static Consumable Orange;
        public static Consumable Grog;
        public static Consumable ArmorKit;
        public static Consumable TutorialArmorKit;
        /// <summary>Poisonous: the pirate who eats it is stunned until it wears off or a mate helps.</summary>
        public static Consumable Pufferfish;
        /// <summary>Goes off in the mouth: the pirate is knocked flat.</summary>
        public static Consumable Firecracker;
        /// <summary>The pirate who drinks it is charmed and wanders off.</summary>
        public static Consumable LovePotion;
        /// <summary>Heavy food: the pirate is slowed down.</summary>
        public static Consumable SaltPork;

        // ---------- effects of the shots ----------
        public static TileEffect ExplosiveEffect;
        public static FireStarterEffect IncendiaryEffect;
        public static TileEffect TauntShotEffect;
        public static TileEffect SlimeEffect;
        /// <summary>Spawns the ghost prop on the tile hit; set propToSpawn to the prop prefab.</summary>
        public static SpawnEffect GhostEffect;
        public static TileEffect DrunkenEffect;
        public static StationEffect PlugEffect;
        public static TileEffect HotPotatoEffect;
        public static RadialEffect LightningEffect;
        public static StunEffect ElectrocutedEffect;
        public static FireStarterEffect DragonFireEffect;

        // ---------- effects of the consumables ----------
        public static MovementEffect EnergizedEffect;
        public static MovementInvertingEffect GrogEffect;
        public static TileEffect ArmorEffect;
        public static StunEffect PufferfishEffect;
        public static KnockbackEffect FirecrackerEffect;
        public static CharmedEffect LovePotionEffect;
        public static MovementEffect SaltPorkEffect;

        // ---------- effects that tiles, props and events hold ----------
        /// <summary>ShipTileSlime.slimeTileEffect of the Slime tile prefab: slows a pirate on it.</summary>
        public static MovementEffect SlimeTileEffect;
        /// <summary>ShipTileSlime.slimeTileEffect of the Drunken tile prefab: spilt rum makes a pirate drunk.</summary>
        public static MovementInvertingEffect DrunkenTileEffect;
        /// <summary>ShipTileTaunt.tauntEffect of the Dynamite tile prefab (applied when oldTaunt is on).</summary>
        public static TauntEffect TauntTileEffect;
        /// <summary>MovingBarrel.knockoutEffect: a rolling barrel flattens a pirate.</summary>
        public static KnockbackEffect KnockoutEffect;
        /// <summary>SirenSong.effect: the siren charms a pirate (the event sets the duration).</summary>
        public static CharmedEffect SirenCharmEffect;

        // ---------- lists ----------
        public static List<Item> All;
        public static List<Item> Basics;
        /// <summary>CraftingSystem.recipes of the forge.</summary>
        public static List<Item> ForgeRecipes;
        /// <summary>CraftingSystem.recipes of the alchemy table.</summary>
        public static List<Item> TableRecipes;
        /// <summary>Forge then table recipes: RecipesMenu.items (and so Difficulties' shots).</summary>
        public static List<Item> Recipes;
        /// <summary>RecipesMenu.shotsDamage, one per entry of Recipes.</summary>
        public static List<Damage> RecipeDamages;
        /// <summary>RecipesMenu.textForShots, one per entry of Recipes.</summary>
        public static List<string> RecipeTexts;
        /// <summary>Every DeliverableItem: what a cannon, a turret, a cheat or an event can fire.</summary>
        public static List<DeliverableItem> Ammunition;
        public static List<Consumable> Consumables;
        public static List<Effect> Effects;

        /// <summary>The item with this itemName, or null.</summary>
        public static Item Get(string itemName)
        {
            return All == null ? null : All.Find(i => i.itemName == itemName);
        }

        /// <summary>Makes every asset anew (once per start of the game, as Unity loads the project's assets).</summary>
        public static void Create()
        {
            All = new List<Item>();
            Basics = new List<Item>();
            ForgeRecipes = new List<Item>();
            TableRecipes = new List<Item>();
            Recipes = new List<Item>();
            RecipeDamages = new List<Damage>();
            RecipeTexts = new List<string>();
            Ammunition = new List<DeliverableItem>();
            Consumables = new List<Consumable>();
            Effects = new List<Effect>();

            CreateEffects();

            Iron = Basic("Iron");
            Rum = Basic("Rum");

            ExplosiveShot = Shot("ExplosiveShot", ItemType.Semi, ProjectileType.Explosive, ExplosiveEffect, 10f);
            Recipe(ExplosiveShot, 5f, Iron, Iron);
            IncendiaryShot = Shot("IncendiaryShot", ItemType.Semi, ProjectileType.Incendiary, IncendiaryEffect, 12f);
            Recipe(IncendiaryShot, 5f, Iron, Rum);
            TauntShot = Shot("TauntShot", ItemType.Semi, ProjectileType.Taunt, TauntShotEffect, 15f);
            Recipe(TauntShot, 5f, Rum, Rum);

            SlimeShot = Shot("SlimeShot", ItemType.Final, ProjectileType.Slime, SlimeEffect, 12f);
            Recipe(SlimeShot, 6f, ExplosiveShot, TauntShot);
            GhostShot = Shot("GhostShot", ItemType.Final, ProjectileType.Ghost, GhostEffect, 15f);
            Recipe(GhostShot, 6f, ExplosiveShot, IncendiaryShot);
            DrunkenBarrel = Shot("DrunkenBarrel", ItemType.Final, ProjectileType.DrunkenBarrel, DrunkenEffect, 15f);
            Recipe(DrunkenBarrel, 6f, TauntShot, TauntShot);

            ForgeRecipes.AddRange(new Item[] { ExplosiveShot, IncendiaryShot, TauntShot });
            TableRecipes.AddRange(new Item[] { SlimeShot, GhostShot, DrunkenBarrel });
            Recipes.AddRange(ForgeRecipes);
            Recipes.AddRange(TableRecipes);
            RecipeDamages.AddRange(new[] { Damage.High, Damage.Medium, Damage.High, Damage.Low, Damage.Low, Damage.Low });
            RecipeTexts.AddRange(new[]
            {
                "Blows a hole in the enemy deck, and one beside it. Pirates standing there go overboard.",
                "Sets the deck on fire; the fire spreads and burns the ship and the pirates on it.",
                "Plants lit dynamite on the enemy deck. Repair it in time or it blows up for heavy damage.",
                "Covers the deck in slime that slows every pirate walking on it. Slime burns well.",
                "Lets a ghost loose on the enemy deck.",
                "Spills rum over the deck: whoever walks through it staggers about drunk."
            });

            PlugShot = Shot("PlugShot", ItemType.Basic, ProjectileType.Taunt, PlugEffect, 8f);
            HotPotatoItem = Shot("HotPotatoItem", ItemType.Basic, ProjectileType.Explosive, HotPotatoEffect, 1f);
            LightningBolt = Shot("LightningBolt", ItemType.Basic, ProjectileType.Explosive, LightningEffect, 10f);
            DragonFire = Shot("DragonFire", ItemType.Basic, ProjectileType.Incendiary, DragonFireEffect, 10f);

            PlayerItem = Plain("PlayerItem", ItemType.Basic);

            Orange = Eat("Orange", EnergizedEffect);
            Grog = Eat("Grog", GrogEffect);
            ArmorKit = Eat("ArmorKit", ArmorEffect);
            TutorialArmorKit = Eat("TutorialArmorKit", ArmorEffect);
            Pufferfish = Eat("Pufferfish", PufferfishEffect);
            Firecracker = Eat("Firecracker", FirecrackerEffect);
            LovePotion = Eat("LovePotion", LovePotionEffect);
            SaltPork = Eat("SaltPork", SaltPorkEffect);
        }

        static void CreateEffects()
        {
            // Shots.
            ExplosiveEffect = Tile("ExplosiveEffect", Tiles.Broken, AreaTypes.CrossRandom, 50, ParticleType.explosion, "Explosion");
            IncendiaryEffect = New<FireStarterEffect>("IncendiaryEffect");
            IncendiaryEffect.tileType = Tiles.Fire;
            IncendiaryEffect.aoe = AreaTypes.NONE;
            IncendiaryEffect.damage = 30;
            IncendiaryEffect.additionalAffectedTiles = 1;
            IncendiaryEffect.specialTile = Tiles.Slime;
            IncendiaryEffect.effectParticles = ParticleType.cannonballHit;
            IncendiaryEffect.soundClipName = "Fire";
            TauntShotEffect = Tile("TauntShotEffect", Tiles.Dynamite, AreaTypes.NONE, 0, ParticleType.smokeBomb, "");
            SlimeEffect = Tile("SlimeEffect", Tiles.Slime, AreaTypes.Cross, 20, ParticleType.slimeParticles, "Slime");
            GhostEffect = New<SpawnEffect>("GhostEffect");
            GhostEffect.damage = 20;
            GhostEffect.duration = 10f;
            GhostEffect.effectParticles = ParticleType.ghostParticles;
            DrunkenEffect = Tile("DrunkenEffect", Tiles.Drunken, AreaTypes.Cross, 20, ParticleType.drunkenParticles, "Splash");
            PlugEffect = New<StationEffect>("PlugEffect");
            PlugEffect.duration = 10f;
            HotPotatoEffect = Tile("HotPotatoEffect", Tiles.Default, AreaTypes.NONE, 0, ParticleType.none, "");

            ElectrocutedEffect = New<StunEffect>("ElectrocutedEffect");
            ElectrocutedEffect.duration = 3f;
            ElectrocutedEffect.resultingStatus = PlayerStatus.Stunned;
            ElectrocutedEffect.buffParticles = ParticleType.stunParticles;
            LightningEffect = New<RadialEffect>("LightningEffect");
            LightningEffect.effect = ElectrocutedEffect;
            LightningEffect.radius = 3f;
            LightningEffect.damage = 15;
            LightningEffect.effectParticles = ParticleType.lightningStrike;
            LightningEffect.soundClipName = "Thunder";

            DragonFireEffect = New<FireStarterEffect>("DragonFireEffect");
            DragonFireEffect.tileType = Tiles.Fire;
            DragonFireEffect.aoe = AreaTypes.NONE;
            DragonFireEffect.damage = 25;
            DragonFireEffect.additionalAffectedTiles = 0;
            DragonFireEffect.specialTile = Tiles.Slime;
            DragonFireEffect.effectParticles = ParticleType.explosion;
            DragonFireEffect.soundClipName = "Fire";

            // Consumables.
            EnergizedEffect = New<MovementEffect>("EnergizedEffect");
            EnergizedEffect.duration = 10f;
            EnergizedEffect.resultingStatus = PlayerStatus.Energized;
            EnergizedEffect.speedMultiplier = 0.5f;
            EnergizedEffect.craftingMultiplier = 0.5f;
            EnergizedEffect.buffParticles = ParticleType.energizedEffect;
            EnergizedEffect.movementParticles = ParticleType.boostParticles;
            EnergizedEffect.soundClipName = "Eat";
            GrogEffect = Drunk("GrogEffect", 8f, 0.2f, "Drink");
            ArmorEffect = Tile("ArmorEffect", Tiles.Armored, AreaTypes.NONE, 0, ParticleType.buffEffect, "Repair");
            PufferfishEffect = New<StunEffect>("PufferfishEffect");
            PufferfishEffect.duration = 4f;
            PufferfishEffect.resultingStatus = PlayerStatus.Stunned;
            PufferfishEffect.buffParticles = ParticleType.stunParticles;
            PufferfishEffect.soundClipName = "Eat";
            FirecrackerEffect = New<KnockbackEffect>("FirecrackerEffect");
            FirecrackerEffect.duration = 3f;
            FirecrackerEffect.resultingStatus = PlayerStatus.Knockout;
            FirecrackerEffect.buffParticles = ParticleType.stunParticles;
            FirecrackerEffect.soundClipName = "Bomb";
            LovePotionEffect = New<CharmedEffect>("LovePotionEffect");
            LovePotionEffect.duration = 8f;
            LovePotionEffect.resultingStatus = PlayerStatus.Charmed;
            LovePotionEffect.buffParticles = ParticleType.charmedParticles;
            LovePotionEffect.soundClipName = "Drink";
            SaltPorkEffect = New<MovementEffect>("SaltPorkEffect");
            SaltPorkEffect.duration = 8f;
            SaltPorkEffect.resultingStatus = PlayerStatus.Slowed;
            SaltPorkEffect.speedMultiplier = -0.5f;
            SaltPorkEffect.craftingMultiplier = -0.5f;
            SaltPorkEffect.buffParticles = ParticleType.slimePlayerParticles;
            SaltPorkEffect.movementParticles = ParticleType.playerParticles;
            SaltPorkEffect.soundClipName = "Eat";

            // Tiles, props and events.
            SlimeTileEffect = New<MovementEffect>("SlimeTileEffect");
            SlimeTileEffect.duration = 0.5f;
            SlimeTileEffect.resultingStatus = PlayerStatus.Slowed;
            SlimeTileEffect.speedMultiplier = -0.5f;
            SlimeTileEffect.craftingMultiplier = 0f;
            SlimeTileEffect.buffParticles = ParticleType.slimePlayerParticles;
            SlimeTileEffect.movementParticles = ParticleType.slimeParticles;
            DrunkenTileEffect = Drunk("DrunkenTileEffect", 3f, 0f, "");
            TauntTileEffect = New<TauntEffect>("TauntTileEffect");
            KnockoutEffect = New<KnockbackEffect>("KnockoutEffect");
            KnockoutEffect.duration = 3f;
            KnockoutEffect.resultingStatus = PlayerStatus.Knockout;
            KnockoutEffect.buffParticles = ParticleType.stunParticles;
            SirenCharmEffect = New<CharmedEffect>("SirenCharmEffect");
            SirenCharmEffect.duration = 15f;
            SirenCharmEffect.resultingStatus = PlayerStatus.Charmed;
            SirenCharmEffect.buffParticles = ParticleType.charmedParticles;
        }

        static T New<T>(string name) where T : Effect
        {
            T effect = ScriptableObject.CreateInstance<T>();
            effect.name = name;
            Effects.Add(effect);
            return effect;
        }

        static TileEffect Tile(string name, Tiles tile, AreaTypes aoe, int damage, ParticleType particles, string sound)
        {
            TileEffect effect = New<TileEffect>(name);
            effect.tileType = tile;
            effect.aoe = aoe;
            effect.canRepair = false;
            effect.damage = damage;
            effect.effectParticles = particles;
            effect.soundClipName = sound;
            return effect;
        }

        // Drunk: the controls are swapped at random, effectRefreshCount times over the duration.
        static MovementInvertingEffect Drunk(string name, float duration, float speed, string sound)
        {
            MovementInvertingEffect effect = New<MovementInvertingEffect>(name);
            effect.duration = duration;
            effect.resultingStatus = PlayerStatus.Drunk;
            effect.speedMultiplier = speed;
            effect.craftingMultiplier = 0f;
            effect.buffParticles = ParticleType.drunkenParticles;
            effect.movementParticles = ParticleType.playerParticles;
            effect.effectRefreshCount = 3;
            effect.alterationVariations = new List<MovementModifier>
            {
                new MovementModifier { xAxisModifier = -1f, zAxisModifier = -1f, randomForceAdded = 0f },
                new MovementModifier { xAxisModifier = -1f, zAxisModifier = 1f, randomForceAdded = 0.3f },
                new MovementModifier { xAxisModifier = 1f, zAxisModifier = -1f, randomForceAdded = 0.3f }
            };
            effect.soundClipName = sound;
            return effect;
        }

        static T Make<T>(string name, ItemType type) where T : Item
        {
            T item = ScriptableObject.CreateInstance<T>();
            item.name = name;
            item.itemName = name;
            item.icon = Assets.Sprite(name + "Icon");
            item.ingredients = new List<Item>();
            item.quantities = new List<int>();
            HappyHarbor.Build.Set(item, "itemType", type);
            All.Add(item);
            return item;
        }

        static Item Basic(string name)
        {
            Item item = Make<Item>(name, ItemType.Basic);
            Basics.Add(item);
            return item;
        }

        static Item Plain(string name, ItemType type)
        {
            return Make<Item>(name, type);
        }

        static DeliverableItem Shot(string name, ItemType type, ProjectileType projectileType, Effect effect, float cooldown)
        {
            DeliverableItem shot = Make<DeliverableItem>(name, type);
            shot.type = projectileType;
            shot.effect = effect;
            shot.cooldown = cooldown;
            Ammunition.Add(shot);
            return shot;
        }

        static Consumable Eat(string name, Effect effect)
        {
            Consumable consumable = Make<Consumable>(name, ItemType.Basic);
            consumable.effect = effect;
            Consumables.Add(consumable);
            return consumable;
        }

        // Two ingredients: the same one twice is one entry of quantity 2, as RecipesMenu reads it.
        static void Recipe(Item product, float duration, Item first, Item second)
        {
            product.craftingDuration = duration;
            if (first == second)
            {
                product.ingredients.Add(first);
                product.quantities.Add(2);
            }
            else
            {
                product.ingredients.Add(first);
                product.quantities.Add(1);
                product.ingredients.Add(second);
                product.quantities.Add(1);
            }
        }
    }
}
