using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using B = HappyHarbor.Build;

namespace HappyHarbor
{
    /// <summary>
    /// The "artScene" scene, as the Unity scene holds it: two ships with their decks, stations and pirates, the
    /// managers and the match UI. Other parts (crafting, combat, events, environment) are added in their own
    /// partial files through the hooks below; the tutorial's builder reuses Scene().
    /// </summary>
    public static partial class MatchScene
    {
        /// <summary>The deck layouts (ShipTileManager.layoutList), text files beside ShipTileManager.</summary>
        public static readonly string[] LayoutFiles = { "Layout1.txt", "Layout2.txt", "Layout3.txt" };
        /// <summary>The layout file's character for each tile type (ShipTileManager.tileMap).</summary>
        public static readonly Dictionary<char, Tiles> TileCodes = new Dictionary<char, Tiles>
        {
            ['N'] = Tiles.Normal, ['A'] = Tiles.Armored, ['B'] = Tiles.Broken, ['G'] = Tiles.Grill, ['U'] = Tiles.Untargetable,
            ['F'] = Tiles.Fire, ['S'] = Tiles.Slime, ['D'] = Tiles.Dynamite, ['T'] = Tiles.Turret, ['R'] = Tiles.Barrel,
            ['X'] = Tiles.BarrelBroken, ['K'] = Tiles.Drunken, ['C'] = Tiles.Cannon, ['E'] = Tiles.Empty
        };
        /// <summary>
        /// Half the gap between the ship roots: ShipA sits at x = -12 and ShipB at x = 12, 24
        /// apart.
        /// </summary>
        const float ShipX = 12f;
        /// <summary>The pirate models the lobby deals out (COOPMenu.GiveRandomMesh: 0 to 4).</summary>
        public const int Models = 5;

        /// <summary>What the scene holds, for the parts added on top of it.</summary>
        public class Parts
        {
            public Canvas Canvas;
            public GameObject PanelUi, ShipsHealthUi, RecipesUi, EventsUi, PauseUi;
            public InGameManager InGame;
            public SpawnCharacters Spawner;
            public ButtonScript Buttons;
            public RandomEventManager Events;
            /// <summary>The "Events" root that holds the random events.</summary>
            public GameObject EventsRoot;
            /// <summary>
            /// Index 0 is ShipA and 1 is ShipB; InGameManager's ship arrays use the same index.
            /// </summary>
            public readonly ShipParts[] Ships = new ShipParts[2];
            /// <summary>The tile prefabs (ShipTileManager.tileTypes); the first is what an unknown type falls back to.</summary>
            public readonly List<KeyValuePair<Tiles, ShipTile>> TilePrefabs = new List<KeyValuePair<Tiles, ShipTile>>();
        }

        /// <summary>A ship: its root ("ShipA"/"ShipB"), its deck (ShipTileManager) and where its deck cells lie.</summary>
        public class ShipParts
        {
            public int Index;
            public GameObject Root;
            public ShipTileManager Deck;
            /// <summary>Tile prefabs for this ship only (as each ShipTileManager has its own list), before the shared ones of that type.</summary>
            public readonly List<KeyValuePair<Tiles, ShipTile>> TilePrefabs = new List<KeyValuePair<Tiles, ShipTile>>();
            /// <summary>The centre of deck cell (row, column) on the deck's surface, local to Root.</summary>
            public Vector3 Cell(int row, int column)
            {
                Transform d = Deck.transform;
                // Each column moves -2 along the deck's local x and each row moves rowOffset along
                // local z, then the deck's rotation turns this. For ShipB (deck at (-6,0,6),
                // turned 180, rowOffset 2), cell (1,1) gives (-2,0,2) turned to (2,0,-2), plus the
                // deck: (-4,0,4). rowOffset is read on every call, so it must be set before any
                // cell is asked for.
                return d.localPosition + d.localRotation * new Vector3(-2f * column, 0, B.Get<float>(Deck, "rowOffset") * row);
            }
            /// <summary>The same cell in world space.</summary>
            public Vector3 WorldCell(int row, int column) { return Root.transform.TransformPoint(Cell(row, column)); }
        }

        // The other parts, each implemented in its own partial file (MatchScene.*.cs), run once the ships,
        // stations and pirates are built and before the tile prefabs are handed to the decks.
        static partial void CraftingParts(Parts match); // forge, alchemy tables, consumables, repairs
        static partial void CombatParts(Parts m);     // cannons, shots, fire, special tiles, ship health
        static partial void EventParts(Parts m);      // random events
        static partial void EnvironmentParts(Parts m); // cheats, the scene around

        /// <summary>
        /// Same as Scene() but drops the parts.
        /// </summary>
        public static void Build() { Scene(); }

        /// <summary>Builds the whole scene and returns its parts.</summary>
        public static Parts Scene()
        {
            Parts m = new Parts();
            ItemLooks();
            // Must run before Ui(), which finds the camera by its "MainCamera" tag.
            Camera();
            // Must run before Managers(), which hands the UI roots to InGameManager and puts the
            // clock under EventsUi.
            Ui(m);
            Managers(m);
            // Needs InGame and Buttons from Managers(): Ship() fills InGame's ship arrays and
            // Stations() fills ButtonScript.
            for (int i = 0; i < 2; i++) m.Ships[i] = Ship(m, i);
            // Runs after both ships exist, as it places spawn and respawn points from their cells.
            Crew(m);
            // Normal goes in first and must stay first: it is the fallback, and the hand-off below
            // keeps the first shared prefab ahead of the ships' own.
            m.TilePrefabs.Add(new KeyValuePair<Tiles, ShipTile>(Tiles.Normal, TilePrefab<ShipTile>("NormalTile", Tiles.Normal, new Color(0.55f, 0.4f, 0.25f))));
            ShipTile untargetable = TilePrefab<ShipTile>("UntargetableTile", Tiles.Untargetable, new Color(0.45f, 0.32f, 0.2f));
            untargetable.isTargetable = false;
            m.TilePrefabs.Add(new KeyValuePair<Tiles, ShipTile>(Tiles.Untargetable, untargetable));
            // A partial hook with no implementation is removed by the compiler, so a missing part
            // just adds nothing.
            CraftingParts(m);
            CombatParts(m);
            EventParts(m);
            EnvironmentParts(m);
            foreach (ShipParts ship in m.Ships)
            {
                TileList tiles = new TileList { tileList = new List<Tiles>(), prefabList = new List<ShipTile>() };
                // The order is the first shared prefab, then the ship's own, then the rest of the
                // shared ones. Shared [Normal, Untargetable] with ship [Y] gives Normal, Y,
                // Untargetable.
                foreach (var pair in m.TilePrefabs.Take(1).Concat(ship.TilePrefabs).Concat(m.TilePrefabs.Skip(1))) { tiles.tileList.Add(pair.Key); tiles.prefabList.Add(pair.Value); }
                // Each deck gets its own TileList, so the two decks share no lists.
                B.Set(ship.Deck, "tileTypes", tiles);
            }
            return m;
        }

        static void Camera()
        {
            GameObject camera = B.Object("Main Camera", null, new Vector3(0, 22, -18));
            camera.tag = "MainCamera";
            // Looks from (0,22,-18) along (0,-22,18), straight at the origin.
            camera.transform.rotation = Quaternion.LookRotation(new Vector3(0, -22, 18));
            camera.AddComponent<UnityEngine.Camera>();
            camera.AddComponent<PostProcessingBehaviour>().profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
        }

        static void Ui(Parts m)
        {
            m.Canvas = B.Canvas();
            Transform ui = m.Canvas.transform;
            MainMenuScene.LoadingScreen(ui);
            m.PanelUi = B.Object("PanelUi", ui);
            m.ShipsHealthUi = B.Object("ShipsHealthUi", ui);
            TeamsNames names = m.ShipsHealthUi.AddComponent<TeamsNames>();
            names.leftTeamName = B.Text(m.ShipsHealthUi.transform, "TeamNameA", "").gameObject;
            names.rightTeamName = B.Text(m.ShipsHealthUi.transform, "TeamNameB", "").gameObject;
            m.RecipesUi = B.Object("RecipesUi", ui);
            m.EventsUi = B.Object("EventsUi", ui);

            Image countdown = B.Image(ui, "Countdown", Assets.Sprite("CountdownBackground"));
            B.Text(countdown.transform, "Text", "3");
            // FindWithTag gives null if Camera() has not run, and this line then fails.
            B.Set(GameObject.FindWithTag("MainCamera").AddComponent<StartOfGameCount>(), "countdownImage", countdown);

            m.PauseUi = B.Object("Pause", ui);
            PauseMenu pause = m.PauseUi.AddComponent<PauseMenu>();
            pause.pauseMenuUi = B.Inactive("PauseMenu", m.PauseUi.transform);
            pause.settingsMenuUi = B.Inactive("SettingsMenu", m.PauseUi.transform);
            pause.recipesMenuUI = B.Inactive("RecipesMenu", m.PauseUi.transform);
            Transform page = pause.pauseMenuUi.transform;
            pause.ResumeButton = B.Button(page, "ResumeButton", "Resume", pause, "Resume");
            Button settings = B.Button(page, "SettingsButton", "Settings", null, null);
            // The listeners run in the order added: show settings, hide the pause page, then
            // ChangePauseState.
            settings.onClick.AddPersistentListener(pause.settingsMenuUi, "SetActive", true);
            settings.onClick.AddPersistentListener(pause.pauseMenuUi, "SetActive", false);
            settings.onClick.AddPersistentListener(pause, "ChangePauseState");
            Button recipes = B.Button(page, "RecipesButton", "Recipes", null, null);
            recipes.onClick.AddPersistentListener(pause.recipesMenuUI, "SetActive", true);
            recipes.onClick.AddPersistentListener(pause.pauseMenuUi, "SetActive", false);
            recipes.onClick.AddPersistentListener(pause, "ChangeRecipeState");
            B.Button(page, "MainMenuButton", "Main menu", pause, "Menu");
            B.Button(page, "QuitButton", "Quit", pause, "QuitButton");
            B.Text(pause.settingsMenuUi.transform, "Title", "Settings");
            // Music starts at full (1) and effects at half (0.5), both on a 0 to 1 range.
            B.Slider(B.Object("Music", pause.settingsMenuUi.transform).transform, "Slider", 0, 1, 1).gameObject.AddComponent<SliderBackgroundInGame>();
            B.Slider(B.Object("Effects", pause.settingsMenuUi.transform).transform, "Slider", 0, 1, 0.5f).gameObject.AddComponent<SliderSFXInGame>();
            MainMenuScene.RecipesPage(m.Canvas.gameObject, pause.recipesMenuUI);
        }

        static void Managers(Parts m)
        {
            m.InGame = B.Object("InGameManager").AddComponent<InGameManager>();
            m.InGame.pauseUi = m.PauseUi;
            m.InGame.panelUi = m.PanelUi;
            m.InGame.shipsHealthUi = m.ShipsHealthUi;
            m.InGame.recipesUi = m.RecipesUi;
            m.InGame.eventsUi = m.EventsUi;
            m.InGame.highlightMaterial = Assets.Material("Highlight", new Color(0.3f, 0.3f, 0.3f));
            m.InGame.baseMaterial = Assets.Material("Base", Color.white);
            // Tiles missing from this list, such as Broken, Fire, Barrel and Cannon, are not
            // walkable.
            m.InGame.walkableTiles = new List<Tiles> { Tiles.Normal, Tiles.Armored, Tiles.Grill, Tiles.Slime, Tiles.Drunken, Tiles.Dynamite };
            m.InGame.replacementList = new ReplacementList
            {
                combinationsList = new List<TileCombination>(),
                overrideList = new List<TilePair> { new TilePair(Tiles.Barrel, Tiles.BarrelBroken) },
                invulnerableTiles = new List<Tiles> { Tiles.Untargetable, Tiles.Cannon, Tiles.Turret }
            };

            m.Spawner = B.Object("SpawnCharacters").AddComponent<SpawnCharacters>();
            B.Set(B.Object("ParticleSystemManager").AddComponent<ParticleSystemManager>(), "particleList", Particles());
            B.Object("BuffManager").AddComponent<BuffManager>();
            B.Object("TutorialManager").AddComponent<TutorialManager>();
            m.Buttons = B.Object("ButtonScript").AddComponent<ButtonScript>();
            m.Buttons.PrefabA = ButtonHint("ButtonA");
            m.Buttons.PrefabB = ButtonHint("ButtonB");
            m.Buttons.PrefabX = ButtonHint("ButtonX");
            m.Buttons.PrefabY = ButtonHint("ButtonY");
            m.Buttons.PrefabLB = ButtonHint("ButtonLB");
            m.Buttons.PrefabRB = ButtonHint("ButtonRB");

            m.Events = B.Object("RandomEventManager").AddComponent<RandomEventManager>();
            GameObject clock = B.Object("Clock", m.EventsUi.transform);
            clock.AddComponent<Animator>();
            Image warning = B.Image(m.EventsUi.transform, "WarningSpot");
            warning.gameObject.SetActive(false);
            B.Set(m.Events, "clockText", B.Text(clock.transform, "ClockText", ""));
            B.Set(m.Events, "warningSpot", warning);
            B.Set(m.Events, "normalClockColor", Color.white);
            B.Set(m.Events, "eventClockColor", new Color(1f, 0.6f, 0f));
            B.Set(m.Events, "endClockColor", Color.red);
            // Both lists start empty here.
            B.Set(m.Events, "events", new List<RandomEvent>());
            B.Set(m.Events, "eventSpawnTimes", new List<float>());
            m.EventsRoot = B.Object("Events");
            Firestorm final = B.Object("Firestorm", m.EventsRoot.transform).AddComponent<Firestorm>();
            B.Set(final, "ammo", Items.DragonFire);
            B.Set(m.Events, "finalEvent", final);
            B.Object("IdleEventSpawner").AddComponent<IdleEventSpawner>();
        }

        /// <summary>ShipA on the left, ShipB on the right, mirrored as the code mirrors barrels and stair blockers: row 0 to the north, column 0 facing the other ship (ShipB's deck turned round, its rows run back).</summary>
        static ShipParts Ship(Parts m, int index)
        {
            ShipParts s = new ShipParts { Index = index };
            s.Root = B.Object(index == 0 ? "ShipA" : "ShipB", null, new Vector3(index == 0 ? -ShipX : ShipX, 0, 0));
            // The deck offset is mirrored, so ShipA's deck lies at world (-6,0,6) and ShipB's at
            // (6,0,6), 12 apart.
            GameObject deck = B.Object("Deck", s.Root.transform, new Vector3(index == 0 ? 6 : -6, 0, 6));
            // With this turn, columns step away from the centre on both ships. ShipA's column c
            // lies at x = -6 - 2c and ShipB's at x = 6 + 2c.
            if (index == 1) deck.transform.localRotation = Quaternion.Euler(0, 180, 0);
            s.Deck = deck.AddComponent<ShipTileManager>();
            // With the 180° turn, +2 local z per row becomes -2 world z, so ShipB's rows run back.
            // ShipA keeps the component's own rowOffset.
            if (index == 1) B.Set(s.Deck, "rowOffset", 2f);
            B.Set(s.Deck, "tileRowHitboxObject", RowHitbox());
            B.Set(s.Deck, "hitboxOffset", new Vector3(index == 0 ? -6 : 6, 1, 0));
            B.Set(s.Deck, "stairsBlocker", StairsBlocker());
            B.Set(s.Deck, "rollingBarrel", RollingBarrel());
            B.Set(s.Deck, "loadFromFile", true);
            B.Set(s.Deck, "tileMap", new TileMap { tileTypes = new List<Tiles>(TileCodes.Values), charCodes = new List<char>(TileCodes.Keys) });
            List<TextAsset> layouts = new List<TextAsset>();
            // The files are read from disk under the app's base directory. A missing file makes
            // File.ReadAllText throw. Each asset is named without its extension, e.g. "Layout1".
            foreach (string file in LayoutFiles)
                layouts.Add(new TextAsset(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Assets", "Scripts", "Layouts", file))) { name = Path.GetFileNameWithoutExtension(file) });
            B.Set(s.Deck, "layoutList", layouts);
            // Appends rowCount rows of columnCount cells, each default(Tiles), sized from the
            // component's own counts.
            for (int row = 0; row < s.Deck.rowCount; row++)
                s.Deck.tileSetup.Add(new ListWrapper { rowList = new List<Tiles>(new Tiles[s.Deck.columnCount]) });
            m.InGame.ships[index] = s.Root;
            m.InGame.shipsTileManager[index] = deck;
            // Runs last, as stations take their places from Cell(), which needs the deck's
            // rowOffset.
            Stations(m, s);
            return s;
        }

        /// <summary>
        /// The supply stations, the random crate, the tables and the barrel, on Untargetable cells of the layouts:
        /// (0,3) plug, (2,2) crate, (2,3) iron, (2,4) rum, (4,2) barrel, (4,3) and (4,4) tables; (0,4), (6,3), (6,4) are free.
        /// Row 3 is the rolling barrels' path; pirate 1 starts on it, facing the iron and rum stations.
        /// </summary>
        static void Stations(Parts m, ShipParts s)
        {
            ButtonScript b = m.Buttons;
            GameObject iron = Spawner(s, "IronSpawner", 2, 3, Items.Iron);
            GameObject rum = Spawner(s, "RumSpawner", 2, 4, Items.Rum);
            GameObject plug = Spawner(s, "PlugSpawner", 0, 3, Items.PlugShot);
            GameObject crate = Station(s, "RandomCrate", 2, 2, new Color(0.6f, 0.45f, 0.2f));
            // A copy, so removing the tutorial kit leaves Items.Consumables as it is. Remove does
            // nothing if the kit is absent.
            List<Item> food = new List<Item>(Items.Consumables);
            food.Remove(Items.TutorialArmorKit);
            B.Set(crate.AddComponent<RandomSpawnerScript>(), "spawnable", food);
            Table(m, s, "Table1", 4, 3);
            Table(m, s, "Table2", 4, 4);
            GameObject barrel = Station(s, "Barrel", 4, 2, new Color(0.5f, 0.3f, 0.15f));
            TableScript barrelTable = barrel.AddComponent<TableScript>();
            ItemShower(barrel);
            InteractibleUI icon = barrel.AddComponent<InteractibleUI>();
            B.Set(icon, "panelPrefab", IconPanel());
            B.Set(icon, "imagePrefab", IconImage());
            B.Set(icon, "emptySlotSprite", Assets.Sprite("EmptySlot"));
            GameObject magnet = B.Object("Magnet", barrel.transform);
            BoxCollider catchZone = magnet.AddComponent<BoxCollider>();
            catchZone.isTrigger = true;
            catchZone.size = new Vector3(4.5f, 2.4f, 4.5f);
            // The centre at half its height puts the zone from 0 to 2.4 above the barrel's origin.
            catchZone.center = new Vector3(0, 1.2f, 0);
            B.Set(magnet.AddComponent<ItemMagnet>(), "barrel", barrelTable);
            if (s.Index == 0) { b.shipAIronSpawner = iron; b.shipARumSpawner = rum; b.shipAPlugSpawner = plug; b.shipABarrel = barrel; b.shipATileManager = s.Deck.gameObject; }
            else { b.shipBIronSpawner = iron; b.shipBRumSpawner = rum; b.shipBPlugSpawner = plug; b.shipBBarrel = barrel; b.shipBTileManager = s.Deck.gameObject; }
        }

        /// <summary>A station on deck cell (row, column): tagged Interactable, solid, coloured (its colour shows the highlight).</summary>
        public static GameObject Station(ShipParts s, string name, int row, int column, Color color, float height = 1f)
        {
            GameObject go = B.Object(name, s.Root.transform, s.Cell(row, column));
            go.tag = "Interactable";
            BoxCollider box = go.AddComponent<BoxCollider>();
            // The centre at half the height puts the box's bottom at the cell's surface, e.g. 0 to
            // 1 for the default height.
            box.size = new Vector3(1.6f, height, 1.6f);
            box.center = new Vector3(0, height / 2, 0);
            go.AddComponent<MeshRenderer>().material = Assets.Material(name, color);
            return go;
        }

        static GameObject Spawner(ShipParts s, string name, int row, int column, Item item)
        {
            GameObject go = Station(s, name, row, column, new Color(0.4f, 0.4f, 0.45f));
            SpawnerScript spawner = go.AddComponent<SpawnerScript>();
            B.Set(spawner, "toSpawn", item);
            B.Set(spawner, "spawnTime", 3f);
            B.Set(spawner, "cooldownTime", 5f);
            return go;
        }

        static void Table(Parts m, ShipParts s, string name, int row, int column)
        {
            GameObject go = Station(s, name, row, column, new Color(0.6f, 0.5f, 0.35f));
            go.AddComponent<TableScript>();
            ItemShower(go);
            TableUI icon = go.AddComponent<TableUI>();
            B.Set(icon, "panelPrefab", IconPanel());
            B.Set(icon, "imagePrefab", IconImage());
            B.Set(icon, "emptySlotSprite", Assets.Sprite("EmptySlot"));
        }

        /// <summary>Shows the station's item on it (InteractableItemShower): the shown copy hangs directly under the station, as HotPotato expects.</summary>
        public static void ItemShower(GameObject station)
        {
            B.Set(station.AddComponent<InteractableItemShower>(), "placeholder", station.transform);
        }

        /// <summary>SpawnCharacters' spawn points (TeamA/TeamB, Player1/Player2), the respawn points with their bars, the pirate models.</summary>
        static void Crew(Parts m)
        {
            SpawnCharacters spawner = m.Spawner;
            for (int team = 0; team < 2; team++)
            {
                ShipParts s = m.Ships[team];
                Transform side = B.Object(team == 0 ? "TeamA" : "TeamB", spawner.transform).transform;
                // Pirate 1 starts on row 3, 40% of the way from column 3 to column 4. Spawn points
                // hang under SpawnCharacters, not the ship, so they take world positions.
                B.Object("Player1", side, Vector3.Lerp(s.WorldCell(3, 3), s.WorldCell(3, 4), 0.4f));
                B.Object("Player2", side, s.WorldCell(1, 1));
                Transform[] respawn = new Transform[2];
                for (int i = 0; i < 2; i++)
                {
                    // Respawn points hang under the ship root, so they take Cell's local
                    // positions, at (1,5) and (5,5).
                    respawn[i] = B.Object("RespawnPoint" + (i + 1), s.Root.transform, s.Cell(i == 0 ? 1 : 5, 5)).transform;
                    respawn[i].gameObject.AddComponent<ProgressRadialBar>().progressRadialBar = ProgressBar();
                }
                if (team == 0) spawner.respawnPointsTeamA = respawn; else spawner.respawnPointsTeamB = respawn;
            }
            // One prefab per model index, 0 to Models - 1.
            spawner.playerPrefab = new GameObject[Models];
            for (int model = 0; model < Models; model++) spawner.playerPrefab[model] = PiratePrefab(model);
        }
    }
}
