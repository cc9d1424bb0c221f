/*
 * Builds each ship's forge and alchemy table and reports their state as short status strings.
 * CraftingParts makes both stations for every ship and stores them in match.Buttons by ship index.
 * Forge and AlchemyTable each add their own script and effects, then pass the station to
 * CraftingStation. CraftingStation adds the CraftingSystem, the progress bar and the panels, and
 * hooks the ingredient and recipe panels to the crafting system's ingredient event. The Describe
 * overloads read the forge, table, crafting system, drop-down, broken tile and team scores, and
 * Percent turns a 0–1 fraction into a whole percentage.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using B = HappyHarbor.Build;

namespace HappyHarbor
{
    /// <summary>
    /// The match: each ship's forge (0,4) and alchemy table (6,3) with their panels and recipe drop-downs, and the
    /// decks' setting the armour kit needs. The broken and fire tiles that pirates repair are made in MatchScene.Combat.
    /// </summary>
    public static partial class MatchScene
    {
        /// <summary>
        /// Runs once for the whole match and handles every ship in match.Ships the same way.
        /// </summary>
        static partial void CraftingParts(Parts match)
        {
            foreach (ShipParts s in match.Ships)
            {
                GameObject forge = Forge(match, s);
                GameObject table = AlchemyTable(match, s);
                // Ship index 0 fills the ship A fields; any other index is written to the ship B
                // fields.
                if (s.Index == 0) { match.Buttons.shipAFurnace = forge; match.Buttons.shipACraftingTable = table; }
                else { match.Buttons.shipBFurnace = forge; match.Buttons.shipBCraftingTable = table; }
                // Tiles take the deck's enableTurrets as canHaveTurrets, which the armour kit asks for (PlayerController.ConsumeItem).
                B.Set(s.Deck, "enableTurrets", true);
            }
        }

        /// <summary>The forge: two basics in, a forged shot out after its time; overheats if the shot is left in.</summary>
        static GameObject Forge(Parts m, ShipParts s)
        {
            // The forge is placed at deck cell (0, 4). Its colour is also passed as normalColor
            // below, so the two should be changed together to keep the resting colour matching the
            // built one.
            GameObject go = Station(s, "Forge", 0, 4, new Color(0.35f, 0.3f, 0.3f), 1.4f);
            // Fire, smoke and light are children of the forge, so they move with it. They are
            // stacked at 1.4, 2 and 1.5 above it, and the overheat point sits 1.5 behind it on z.
            ParticleSystem fire = B.Object("Fire", go.transform, new Vector3(0, 1.4f, 0)).AddComponent<ParticleSystem>();
            ParticleSystem smoke = B.Object("Smoke", go.transform, new Vector3(0, 2f, 0)).AddComponent<ParticleSystem>();
            Light light = B.Object("FireLight", go.transform, new Vector3(0, 1.5f, 0)).AddComponent<Light>();
            Transform overheat = B.Object("OverheatPoint", go.transform, new Vector3(0, 1f, -1.5f)).transform;

            // The fields are set by name through B.Set. recipeDimension 2 matches the capacity of
            // 2 that CraftingStation gives the CraftingSystem.
            ForgeScript f = go.AddComponent<ForgeScript>();
            B.Set(f, "typeCrafted", ItemType.Basic);
            B.Set(f, "recipeDimension", 2);
            B.Set(f, "forgeCraftingScore", 100);
            B.Set(f, "fireAoe", AreaTypes.Furnance);
            B.Set(f, "fireParticles", fire);
            B.Set(f, "fireEmissionOn", 20f);
            B.Set(f, "smokeParticles", smoke);
            B.Set(f, "smokeEmissionOn", 10f);
            B.Set(f, "fireLight", light);
            B.Set(f, "lightIntensityOn", 2f);
            B.Set(f, "forgeOverheatParticlesType", ParticleType.forgeOverheat);
            B.Set(f, "overheatParticlesLocation", overheat);
            B.Set(f, "normalColor", new Color(0.35f, 0.3f, 0.3f));
            B.Set(f, "overheatedColor", new Color(1f, 0.2f, 0.1f));
            B.Set(f, "furnaceRenderer", go.GetComponent<MeshRenderer>());
            // The shared parts are added only after ForgeScript is configured. onForge true picks
            // the "FurnaceRecipes" panel name and sets the drop-down's onForge flag.
            CraftingStation(m, s, go, Items.ForgeRecipes, true);
            // Only the forge gets a WarningSign; the alchemy table has none.
            B.Set(go.AddComponent<WarningSign>(), "warningSign", WarningSignPrefab());
            return go;
        }

        /// <summary>The alchemy table: two forged shots in, crafted by pressing, the product shown on it.</summary>
        static GameObject AlchemyTable(Parts m, ShipParts s)
        {
            // The table is placed at deck cell (6, 3) and takes Semi items. Like the forge, it
            // uses two-ingredient recipes and a crafting score of 100.
            GameObject go = Station(s, "AlchemyTable", 6, 3, new Color(0.3f, 0.45f, 0.4f));
            Light light = B.Object("CraftLight", go.transform, new Vector3(0, 1.2f, 0)).AddComponent<Light>();
            CraftingTableStandNear t = go.AddComponent<CraftingTableStandNear>();
            B.Set(t, "typeCrafted", ItemType.Semi);
            B.Set(t, "recipeDimension", 2);
            B.Set(t, "forgeCraftingScore", 100);
            B.Set(t, "timeReduction", 0.5f);
            // itemSpawnPoint is a public field, so it is set directly and not through B.Set. The
            // product appears 2.5 above the table.
            t.itemSpawnPoint = B.Object("ItemSpawnPoint", go.transform, new Vector3(0, 2.5f, 0)).transform;
            CraftingTableEffects effects = go.AddComponent<CraftingTableEffects>();
            B.Set(effects, "craftLight", light);
            B.Set(effects, "craftingParticlesType", ParticleType.alchemyPatricles);
            // onForge false gives the panel the "CraftingRecipes" prefix and selects
            // Items.TableRecipes.
            CraftingStation(m, s, go, Items.TableRecipes, false);
            return go;
        }

        /// <summary>What the forge and the table share: recipes, bar and hints, ingredient and product panels, the drop-down, wired as the inspector does.</summary>
        static void CraftingStation(Parts m, ShipParts s, GameObject go, List<Item> recipes, bool onForge)
        {
            CraftingSystem crafting = go.AddComponent<CraftingSystem>();
            crafting.recipes = recipes;
            // A capacity of 2 matches the stations' recipeDimension of 2.
            crafting.capacity = 2;
            AddProgress(go);

            IngredientsShower ingredients = go.AddComponent<IngredientsShower>();
            // Forge and table slots get the same "IngredientsPanel" prefab. CraftedUI likewise
            // uses "ProductPanel" for both.
            B.Set(ingredients, "panelForgePrefab", UiPanel("IngredientsPanel"));
            B.Set(ingredients, "panelCraftingPrefab", UiPanel("IngredientsPanel"));
            B.Set(ingredients, "imagePrefab", IconImage());
            B.Set(ingredients, "emptySlotSprite", Assets.Sprite("EmptySlot"));
            CraftedUI crafted = go.AddComponent<CraftedUI>();
            B.Set(crafted, "panelForgePrefab", UiPanel("ProductPanel"));
            B.Set(crafted, "panelCraftingPrefab", UiPanel("ProductPanel"));
            B.Set(crafted, "imagePrefab", IconImage());

            // The name is built from the station and the ship. For example, ship index 1's table
            // gives "CraftingRecipesB". The panel is parented under m.RecipesUi rather than under
            // the station.
            GameObject panel = B.Object((onForge ? "FurnaceRecipes" : "CraftingRecipes") + (s.Index == 0 ? "A" : "B"), m.RecipesUi.transform);
            panel.AddComponent<RectTransform>();
            panel.AddComponent<Animator>();
            DropdownRecipeShower dropdown = go.AddComponent<DropdownRecipeShower>();
            B.Set(dropdown, "onForge", onForge);
            B.Set(dropdown, "recipePrefab", RecipeTile());
            B.Set(dropdown, "targetPanel", panel.GetComponent<RectTransform>());

            // Four listeners are added to the crafting system's onIngredientAdded event in this
            // order: each shower's DeleteItems before its UpdateItems, ingredients first, then the
            // drop-down.
            var changed = B.Get<CraftingIngredientsModifiedEvent>(crafting, "onIngredientAdded");
            changed.AddPersistentListener(ingredients, "DeleteItems");
            changed.AddPersistentListener(ingredients, "UpdateItems");
            changed.AddPersistentListener(dropdown, "DeleteItems");
            changed.AddPersistentListener(dropdown, "UpdateItems");
        }

        /// <summary>The bar over a station or tile and its button hint (Progress): index 0 the A button, 1 the X button.</summary>
        static void AddProgress(GameObject go)
        {
            // The slider and the hint image come from Once under fixed keys. Every station gets
            // its own Progress component, but they share these prefabs.
            Progress p = go.AddComponent<Progress>();
            p.progressSlider = Once("ProgressSlider", () =>
            {
                GameObject bar = Engine.Prefab("ProgressSlider");
                bar.AddComponent<RectTransform>();
                bar.AddComponent<Slider>();
                return bar.transform;
            });
            B.Set(p, "hintPrefab", UiPanel("HintPanel"));
            B.Set(p, "imagePrefab", Once("HintImage", () => Engine.Prefab("HintImage").AddComponent<Image>()));
            // The sprite order is the index rule in the summary: element 0 is ButtonA and element
            // 1 is ButtonX.
            p.buttons = new[] { Assets.Sprite("ButtonA"), Assets.Sprite("ButtonX") };
        }

        /// <summary>
        /// Makes a UI prefab holding only a RectTransform. The panel's own name is the key given to
        /// Once.
        /// </summary>
        static Transform UiPanel(string name)
        {
            return Once(name, () =>
            {
                GameObject go = Engine.Prefab(name);
                go.AddComponent<RectTransform>();
                return go.transform;
            });
        }

        /// <summary>The forge's warning sign (WarningSign.warningSign): it flashes by its Animator as the shot overheats.</summary>
        static Transform WarningSignPrefab()
        {
            return Once("WarningSign", () =>
            {
                GameObject go = Engine.Prefab("WarningSign");
                go.AddComponent<Image>().sprite = Assets.Sprite("WarningSign");
                go.AddComponent<Animator>();
                return go.transform;
            });
        }

        /// <summary>One line of a recipe drop-down: the product's icon and its two ingredients'.</summary>
        static GameObject RecipeTile()
        {
            // The tile's content is built by MainMenuScene.RecipeTile, under the key "RecipeTile".
            return Once("RecipeTile", () => MainMenuScene.RecipeTile("RecipeTile"));
        }

        /// <summary>
        /// The status is chosen in priority order. If the raw progress field is above 0, it shows
        /// "forging". Otherwise, if no ingredients are in and an item is owned, it shows "ready".
        /// Otherwise it shows "idle". An overheat part is added whenever destroyProgress is above
        /// 0. For example, GetProgress() of 0.456 gives "forging=46%".
        /// </summary>
        static string Describe(ForgeScript f)
        {
            float progress = B.Get<float>(f, "progress"), overheat = B.Get<float>(f, "destroyProgress");
            // The raw progress field only decides the case; the number shown comes from
            // GetProgress().
            string s = progress > 0 ? "forging=" + Percent(f.GetProgress()) : f.currentIngredients == 0 && f.ownedItem != null ? "ready=" + f.ownedItem.itemName : "idle";
            if (overheat > 0) s += " overheat=" + Percent(f.GetDestroyProgress());
            return s + (f.highlighted ? " [highlighted]" : "");
        }

        static string Describe(CraftingTableStandNear t)
        {
            // This is the same choice as the forge's, with "crafting" and without an overheat
            // part.
            string s = B.Get<float>(t, "progress") > 0 ? "crafting=" + Percent(t.GetProgress()) : t.currentIngredients == 0 && t.ownedItem != null ? "ready=" + t.ownedItem.itemName : "idle";
            return s + (t.highlighted ? " [highlighted]" : "");
        }

        static string Describe(CraftingSystem c)
        {
            Dictionary<Item, int> inside = c.GetIngredients();
            // A null or empty ingredient dictionary gives null, so the line adds nothing.
            if (inside == null || inside.Count == 0) return null;
            // Each item name is repeated by its count. For example, {A: 2, B: 1} gives "in=A+A+B",
            // in the dictionary's enumeration order.
            return "in=" + string.Join("+", inside.SelectMany(e => Enumerable.Repeat(e.Key.itemName, e.Value)));
        }

        static string Describe(DropdownRecipeShower d) { return "recipes=" + (B.Get<bool>(d, "isShowing") ? "open" : "closed"); }

        static string Describe(ShipTileBroken b)
        {
            // This shows repair progress against repairCount, plus the highlight mark.
            return "repair=" + Show.F(b.progress) + "/" + Show.F(b.repairCount) + (b.highlighted ? " [highlighted]" : "");
        }

        /// <summary>The teams' scores (GameManager.teamScore: damage, crafting, repair), as the victory screen will show them.</summary>
        static string Describe(InGameManager m)
        {
            float[][] score = GameManager.Instance.teamScore;
            // A null score table gives null. Otherwise it takes the first three values of rows 0
            // and 1, so both team rows must exist and hold at least three values. The description
            // reads GameManager.Instance, not the manager passed in.
            return score == null ? null : "scores A " + string.Join("/", score[0].Take(3).Select(Show.F)) + " B " + string.Join("/", score[1].Take(3).Select(Show.F)) + " (damage/crafting/repair)";
        }

        /// <summary>
        /// The value is not clamped: 1.2 gives "120%". Mathf.RoundToInt rounds halves to even, so
        /// 0.125 gives "12%".
        /// </summary>
        static string Percent(float f) { return Mathf.RoundToInt(f * 100) + "%"; }
    }
}
