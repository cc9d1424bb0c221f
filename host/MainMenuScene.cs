/*
 * Builds the main menu scene in code: a tagged camera, a canvas that carries the menu scripts, and
 * one child object per page, with buttons wired through persistent listeners either to
 * GameObject.SetActive or to a named method on a script. Build creates every page object first and
 * then fills each one through its page builder. The order matters: TutorialPage reads the COOPMenu
 * that LobbyPage adds, DifficultyChoice needs the RecipesMenu that RecipesPage returns, and
 * SideSelectPage needs the yes button from TutorialPage. RecipesPage, RecipeTile and LoadingScreen
 * are public and make the same pieces for other scenes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using B = HappyHarbor.Build;

namespace HappyHarbor
{
    /// <summary>
    /// The "MainMenu" scene, as the Unity scene holds it. The Canvas carries the menu's scripts (MainMenu, Settings,
    /// FpsCounter, RecipesMenu, Difficulties find one another there); each page is a child of the Canvas.
    /// </summary>
    public static class MainMenuScene
    {
        public static void Build()
        {
            GameObject camera = B.Object("Main Camera", null, new Vector3(0, 1, -10));
            // The "MainCamera" tag is what Unity's Camera.main looks up.
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();

            GameObject ui = B.Canvas().gameObject;
            LoadingScreen(ui.transform);
            // The FPS text starts empty; it is handed to the FpsCounter added further down.
            Text fps = B.Text(ui.transform, "FPS", "");

            MainMenu menu = ui.AddComponent<MainMenu>();
            // Only the main page is created active. The other pages start hidden and are shown by
            // buttons or MainMenu methods.
            menu.mainMenu = B.Object("Menu", ui.transform);
            menu.controllerMenu = B.Inactive("ControllerMenu", ui.transform);
            menu.settingsMenu = B.Inactive("SettingsMenu", ui.transform);
            menu.recipesMenu = B.Inactive("RecipesMenu", ui.transform);
            menu.creditsMenu = B.Inactive("CreditsMenu", ui.transform);
            // These three pages are not MainMenu fields; they are passed to their own page
            // builders below.
            GameObject lobby = B.Inactive("COOPMenu", ui.transform);
            GameObject tutorial = B.Inactive("TutorialMenu", ui.transform);
            GameObject sides = B.Inactive("SideSelectMenu", ui.transform);

            Transform page = menu.mainMenu.transform;
            // Play is the menu's first selection. Switch makes it hide the main page, and the
            // listener added next shows the lobby.
            Button play = menu.firstSelected = Switch(page, "PlayButton", "Play", menu.mainMenu, false);
            play.onClick.AddPersistentListener(lobby, "SetActive", true);
            // The side-select button follows the same pattern; SideSelectPage later adds a third
            // listener, PlayGame, to it.
            Button sideSelect = Switch(page, "SideSelectButton", "Side select", menu.mainMenu, false);
            sideSelect.onClick.AddPersistentListener(sides, "SetActive", true);
            // These buttons call MainMenu methods by their string names, so each string must match
            // a method on MainMenu.
            B.Button(page, "ControlsButton", "Controls", menu, "ChangeStateControllerMenu");
            B.Button(page, "SettingsButton", "Settings", menu, "ChangeStateSettingsMenu");
            B.Button(page, "RecipesButton", "Recipes", menu, "ChangeStateRecipesMenu");
            B.Button(page, "CreditsButton", "Credits", menu, "ChangeStateCreditsMenu");
            B.Button(page, "QuitButton", "Quit", menu, "QuitGame");
            B.Text(menu.controllerMenu.transform, "Controls", "Move: left stick  Pick up: A  Interact: X  Dash: B  Pause: Start");

            SettingsPage(ui, menu.settingsMenu.transform);
            ui.AddComponent<FpsCounter>().fpsText = fps;
            RecipesMenu recipes = RecipesPage(ui, menu.recipesMenu);
            CreditsPage(menu.creditsMenu);
            LobbyPage(lobby, menu.mainMenu, tutorial);
            // The yes button is kept for SideSelectPage, which hands it to PlayeMenu.
            Button yes = TutorialPage(tutorial, menu, lobby);
            DifficultyChoice(ui, tutorial.transform, recipes);
            SideSelectPage(sides, menu.mainMenu, tutorial, yes, sideSelect);
        }

        /// <summary>The loading screen GameManager shows while the next scene loads.</summary>
        public static void LoadingScreen(Transform canvas)
        {
            GameObject loading = B.Inactive("LoadingScreenNew", canvas);
            // The progress slider runs from 0 to 1 and starts at 0.
            B.Slider(loading.transform, "Slider", 0, 1, 0);
        }

        // A button wired to GameObject.SetActive, as the inspector wires page changes.
        static Button Switch(Transform parent, string name, string label, GameObject target, bool argument)
        {
            // The button is created without a target method; its only listener is the SetActive
            // call added here, with the given argument.
            Button button = B.Button(parent, name, label, null, null);
            button.onClick.AddPersistentListener(target, "SetActive", argument);
            return button;
        }

        static void SettingsPage(GameObject ui, Transform page)
        {
            Settings settings = ui.AddComponent<Settings>();
            // The resolution slider's maximum is one less than the number of screen resolutions,
            // so its values 0..max line up with Screen.resolutions indices. Quality runs from 0 to
            // 3, which is four levels.
            GameObject[] resolution = Row(page, "Resolution", Screen.resolutions.Length - 1);
            GameObject[] quality = Row(page, "Quality", 3);
            settings.resolutionSlider = resolution[0].GetComponent<Slider>();
            settings.resolutionText = resolution[1].GetComponent<Text>();
            settings.qualitySlider = quality[0].GetComponent<Slider>();
            settings.qualityText = quality[1].GetComponent<Text>();
            // Row returns the right arrow before the left one, so this array holds resolution
            // right, resolution left, quality right, quality left.
            settings.arrawImages = new[] { resolution[2], resolution[3], quality[2], quality[3] };
            // Each toggle starts on and calls the named Settings method whenever its value
            // changes.
            settings.fullScreennToggle = SettingToggle(page, "FullScreen", settings, "FullScreen");
            settings.showHintsToggle = SettingToggle(page, "ShowHints", settings, "SetShowHints");
            settings.showFpsToggle = SettingToggle(page, "ShowFps", settings, "SetShowFps");
            // Music starts at full volume (1) and effects at half (0.5). Each slider gets the
            // component that applies its value.
            B.Slider(B.Object("Music", page).transform, "Slider", 0, 1, 1).gameObject.AddComponent<SliderBackground>();
            B.Slider(B.Object("Effects", page).transform, "Slider", 0, 1, 0.5f).gameObject.AddComponent<SliderSFX>();
            B.Button(page, "ApplyButton", "Apply", settings, "Apply");
        }

        // A setting chosen with the stick: its slider, its text, and the right and left arrows that blink on a change.
        static GameObject[] Row(Transform page, string name, int max)
        {
            Transform row = B.Object(name, page).transform;
            GameObject left = B.Image(row, "LeftArrow", Assets.Sprite("ArrowLeft")).gameObject;
            Slider slider = B.Slider(row, "Slider", 0, max, 0, true);
            GameObject right = B.Image(row, "RightArrow", Assets.Sprite("ArrowRight")).gameObject;
            // The return order is fixed and SettingsPage indexes it: [0] slider, [1] text, [2]
            // right arrow, [3] left arrow. The left arrow is created first but returned last.
            return new[] { slider.gameObject, B.Text(row, "Text", "").gameObject, right, left };
        }

        static Toggle SettingToggle(Transform page, string name, Object target, string method)
        {
            Toggle toggle = B.Toggle(page, name, true);
            toggle.onValueChanged.AddPersistentListener(target, method);
            return toggle;
        }

        /// <summary>The recipe book (RecipesMenu on the canvas), also the pause menu's recipes page.</summary>
        public static RecipesMenu RecipesPage(GameObject ui, GameObject page)
        {
            page.AddComponent<RectTransform>();
            GameObject buttons = B.Object("Buttons", page.transform);
            buttons.AddComponent<VerticalLayoutGroup>();
            // The two panels sit 800 units to the left and right of the page centre.
            GameObject left = B.Object("LeftPanel", page.transform, new Vector3(-800, 0, 0));
            GameObject right = B.Object("RightPanel", page.transform, new Vector3(800, 0, 0));

            RecipesMenu recipes = ui.AddComponent<RecipesMenu>();
            // These are copies of the catalogue lists taken at build time, so Items.Create must
            // already have run. Boot runs it inside Engine.Author before LoadFirstScene. Index i
            // of items, textForShots and shotsDamage describes the same shot.
            recipes.items = new List<Item>(Items.Recipes);
            recipes.textForShots = new List<string>(Items.RecipeTexts);
            recipes.shotsDamage = new List<Damage>(Items.RecipeDamages);
            // One empty VideoClip is made per recipe, in the same order, named after the item, for
            // example "ExplosiveShotVideo".
            recipes.inGameShotsVideos = Items.Recipes.ConvertAll(i => new VideoClip { name = i.itemName + "Video" });
            recipes.damageIndicator = Assets.Sprite("Damage");
            recipes.emptyDamage = Assets.Sprite("NoDamage");
            // The forge image comes first and the alchemy table second, matching Items.Recipes,
            // which lists forge recipes before table recipes.
            recipes.imagesForCraftedPlace = new[] { Assets.Sprite("Forge"), Assets.Sprite("AlchemyTable") };
            recipes.buttonsForRecipes = buttons;
            recipes.recipeMenu = page;
            recipes.recipeForgeButton = RecipeButton("RecipeForgeButton");
            recipes.recipeCraftingButton = RecipeButton("RecipeCraftingButton");
            recipes.recipeForgeInfoPanel = InfoPanel("RecipeForgeInfo");
            recipes.recipeCraftingInfoPanel = InfoPanel("RecipeCraftingInfo");

            RecipesShower shower = recipes.recipeShower = page.AddComponent<RecipesShower>();
            // B.Set assigns by field name, so these strings must match RecipesShower's field names
            // exactly.
            B.Set(shower, "leftPanel", left.AddComponent<RectTransform>());
            B.Set(shower, "rightPanel", right.AddComponent<RectTransform>());
            shower.recipeForgeTile = RecipeTile("RecipeForgeTile");
            shower.recipeCarftingTile = RecipeTile("RecipeCraftingTile");
            return recipes;
        }

        // A recipe in the book's list: a button that shows its recipe panel while it is the selected one.
        static GameObject RecipeButton(string name)
        {
            // The result is a registered prefab rather than a scene object; RecipesMenu receives
            // the prefab.
            GameObject prefab = Engine.Prefab(name);
            Text label = B.Text(prefab.transform, "Text", "");
            prefab.AddComponent<Image>();
            prefab.AddComponent<Button>();
            prefab.AddComponent<RecipeButtonShow>().buttonText = label;
            return prefab;
        }

        // A product and its two ingredients (or three damage pips), as the recipe book and the drop-downs show them.
        public static GameObject RecipeTile(string name)
        {
            GameObject prefab = Engine.Prefab(name);
            prefab.AddComponent<RectTransform>();
            // The tile's script gets three image children: the product first, then the two
            // ingredients.
            return Icons(prefab, "Final", "Ingredient1", "Ingredient2");
        }

        static GameObject InfoPanel(string name)
        {
            GameObject prefab = Engine.Prefab(name);
            Transform t = prefab.transform;
            // The damage indicator reuses the recipe-tile script, with its three icon slots
            // holding the damage pips instead of the product and ingredients.
            GameObject recipe = Tile(t, "Recipe", "Final", "Ingredient1", "Ingredient2"), damage = Tile(t, "DamageIndicator", "Pip1", "Pip2", "Pip3");
            GameObject video = B.Object("RecipeVideo", t);
            video.AddComponent<RawImage>();
            video.AddComponent<VideoPlayer>();
            video.AddComponent<PlayingVideo>();
            GameObject craftedAt = B.Image(t, "CraftedAt").gameObject;
            GameObject text = B.Text(t, "Description", "").gameObject;
            RecipeInfoReferences references = prefab.AddComponent<RecipeInfoReferences>();
            references.emptyRecipe = recipe;
            references.damageIndicator = damage;
            references.videoClipHolder = video;
            references.craftedAtImage = craftedAt;
            references.descriptionText = text;
            return prefab;
        }

        static GameObject Tile(Transform parent, string name, string first, string second, string third)
        {
            return Icons(B.Object(name, parent), first, second, third);
        }

        static GameObject Icons(GameObject go, string first, string second, string third)
        {
            RecipeTileScript tile = go.AddComponent<RecipeTileScript>();
            // The images are created as children in argument order: the first fills finalIcon, and
            // the second and third fill ingIcon1 and ingIcon2.
            tile.finalIcon = B.Image(go.transform, first);
            tile.ingIcon1 = B.Image(go.transform, second);
            tile.ingIcon2 = B.Image(go.transform, third);
            return go;
        }

        static void CreditsPage(GameObject page)
        {
            Transform t = page.transform;
            // The top spot is at y = 600 and the bottom spot at y = -600. The rolling text starts
            // at the bottom spot and CreditsScript moves it toward the top.
            Transform top = B.Object("Top", t, new Vector3(0, 600, 0)).transform;
            Transform bottom = B.Object("Bottom", t, new Vector3(0, -600, 0)).transform;
            Transform roll = B.Object("Roll", t, new Vector3(0, -600, 0)).transform;
            B.Text(roll, "Credits", "Happy Harbor");
            CreditsScript credits = page.AddComponent<CreditsScript>();
            B.Set(credits, "toMove", roll);
            B.Set(credits, "topSpot", top);
            B.Set(credits, "bottomSpot", bottom);
            // Two scroll speeds are set, 50 and 200; the script chooses between them.
            B.Set(credits, "scrollSpeed", 50f);
            B.Set(credits, "scrollSpeedPlayer", 200f);
        }

        static void LobbyPage(GameObject page, GameObject mainMenu, GameObject tutorial)
        {
            Transform t = page.transform;
            B.Object("Controller Space", t);
            Text pressStart = B.Text(t, "PressStart", "Press Start to set sail");
            Text changeColor = B.Text(t, "ChangeColor", "X: change colour  A: ready");
            Text left = B.Text(t, "LeftTeamName", "Scurvy Dogs");
            Text right = B.Text(t, "RightTeamName", "Jolly Rogers");

            COOPMenu coop = page.AddComponent<COOPMenu>();
            B.Set(coop, "panelPrefab", PadPanel());
            // Eight lobby colours, given as RGBA bytes.
            B.Set(coop, "playerColors", new List<Color>
            {
                new Color32(0, 105, 0, 255), new Color32(137, 59, 0, 255), new Color32(0, 0, 124, 255), new Color32(158, 158, 0, 255),
                new Color32(140, 0, 0, 255), new Color32(100, 0, 120, 255), new Color32(0, 120, 120, 255), new Color32(230, 120, 160, 255)
            });
            B.Set(coop, "mainMenu", mainMenu);
            B.Set(coop, "tutorialMenu", tutorial);
            B.Set(coop, "pressStartText", pressStart);
            B.Set(coop, "changeColorText", changeColor);

            TeamsNames names = page.AddComponent<TeamsNames>();
            // Eight candidate team names. The two label texts start with the first two names in
            // this list.
            names.posibleTeamsNames = new List<string> { "Scurvy Dogs", "Jolly Rogers", "Bilge Rats", "Salty Barnacles", "Kraken's Crew", "Sea Wolves", "Rum Runners", "Black Spots" };
            names.leftTeamName = left.gameObject;
            names.rightTeamName = right.gameObject;
            B.Button(t, "TeamNamesButton", "New names", names, "ChangeNameForTheTeams");
        }

        // One pad's panel in the lobby: the pad moves between the three spots; "A" until it is ready, then "Ready".
        static GameObject PadPanel()
        {
            GameObject prefab = Engine.Prefab("ControllerPanel");
            Transform t = prefab.transform;
            // The pad's three spots sit at x = -300, 0 and 300.
            GameObject left = B.Object("LeftSpot", t, new Vector3(-300, 0, 0)), center = B.Object("CenterSpot", t), right = B.Object("RightSpot", t, new Vector3(300, 0, 0));
            GameObject pad = B.Image(t, "ControllerImage", Assets.Sprite("Controller")).gameObject;
            GameObject a = B.Image(pad.transform, "A", Assets.Sprite("AButton")).gameObject;
            GameObject ready = B.Image(pad.transform, "Ready", Assets.Sprite("Ready")).gameObject;
            GameObject leftArrow = B.Image(pad.transform, "LeftArrow", Assets.Sprite("ArrowLeft")).gameObject;
            GameObject rightArrow = B.Image(pad.transform, "RightArrow", Assets.Sprite("ArrowRight")).gameObject;
            ControllerPanel panel = prefab.AddComponent<ControllerPanel>();
            B.Set(panel, "leftSpot", left);
            B.Set(panel, "centerSpot", center);
            B.Set(panel, "rightSpot", right);
            B.Set(panel, "controllerImage", pad);
            B.Set(panel, "AImage", a);
            B.Set(panel, "readyImage", ready);
            B.Set(panel, "leftArraw", leftArrow);
            B.Set(panel, "rightArraw", rightArrow);
            return prefab;
        }

        static Button TutorialPage(GameObject page, MainMenu menu, GameObject lobby)
        {
            B.Text(page.transform, "Question", "Play the tutorial first?");
            Button yes = B.Button(page.transform, "YesButton", "Yes", menu, "LoadTutorialYes");
            B.Button(page.transform, "NoButton", "No", menu, "LoadTutorialNo");
            B.Set(page.AddComponent<TutorialSelectScript>(), "sideSelectMenu", lobby);
            B.Set(lobby.GetComponent<COOPMenu>(), "tutorialButton", yes);
            return yes;
        }

        // The difficulty buttons (name "<Difficulty>Button") and the panel that tells what each one means.
        static void DifficultyChoice(GameObject ui, Transform page, RecipesMenu recipes)
        {
            // The button names become "EasyButton", "MediumButton", "HardButton" and
            // "CustomButton". ChooseDifficulty is added without setting any fields.
            foreach (string level in new[] { "Easy", "Medium", "Hard", "Custom" })
            {
                GameObject button = B.Object(level + "Button", page);
                B.Text(button.transform, "Text", level);
                button.AddComponent<Image>();
                button.AddComponent<ChooseDifficulty>();
            }
            Transform panel = B.Object("Difficulty", page).transform;
            Difficulties difficulties = ui.AddComponent<Difficulties>();
            difficulties.recipeMenuScript = recipes;
            difficulties.advancedShots = B.Text(panel, "AdvancedShots", "Alchemy table shots").gameObject;
            difficulties.events = B.Text(panel, "Events", "Random events").gameObject;
            difficulties.Time = B.Text(panel, "Time", "").gameObject;
            difficulties.placeForShots = B.Object("Shots", panel);
            difficulties.customLoadout = B.Text(panel, "CustomLoadout", "Custom loadout").gameObject;
            difficulties.playButton = B.Text(panel, "PlayButton", "A: set sail").gameObject;
            difficulties.emptyRecipe = RecipeTile("Recipe");
            difficulties.emptyLoadout = Engine.Prefab("Loadout");
            // There is one round-time line per difficulty, in the same order as the buttons: Easy
            // 6 min, Medium 8 min, Hard 10 min, and Custom chosen by the players.
            difficulties.RoundTime = new[] { "Round time: 6 min", "Round time: 8 min", "Round time: 10 min", "Round time: your choice" };
        }

        static void SideSelectPage(GameObject page, GameObject mainMenu, GameObject tutorial, Button yes, Button opener)
        {
            var consoles = new GameObject[4];
            var a = new GameObject[4];
            var ready = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                consoles[i] = B.Image(page.transform, "Console" + (i + 1), Assets.Sprite("Controller")).gameObject;
                // The four controllers are stacked vertically at y = 150 - i*100, giving 150, 50,
                // -50 and -150.
                consoles[i].transform.localPosition = new Vector3(0, 150 - i * 100, 0);
                a[i] = B.Image(consoles[i].transform, "A", Assets.Sprite("AButton")).gameObject;
                ready[i] = B.Image(consoles[i].transform, "Ready", Assets.Sprite("Ready")).gameObject;
                // The A images start visible and the Ready images start hidden.
                ready[i].SetActive(false);
            }
            PlayeMenu sides = page.AddComponent<PlayeMenu>();
            sides.playerSideMenu = page;
            sides.tutorialSelect = tutorial;
            sides.yesNo = yes;
            sides.console = consoles;
            sides.A_button = a;
            sides.Ready_img = ready;
            sides.mainMenu = mainMenu;
            // The side page fills both playerSideMenu and playMenu.
            sides.playMenu = page;
            sides.playMenuButton = opener;
            sides.numberOfPlayers = 4;
            sides.lerpDuration = 0.5f;
            sides.sensitivity = 0.5f;
            // The opener now runs three listeners: hide the main page, show the side page, then
            // call PlayGame.
            opener.onClick.AddPersistentListener(sides, "PlayGame");
        }

        /// <summary>
        /// Reads the private controllerImage field by name and reports its Image colour through
        /// Show.C.
        /// </summary>
        static string Describe(ControllerPanel panel) { return "color=" + Show.C(B.Get<GameObject>(panel, "controllerImage").GetComponent<Image>().color); }
        /// <summary>
        /// Returns null when no clip is set; otherwise a line such as "video=SlimeShotVideo
        /// playing".
        /// </summary>
        static string Describe(VideoPlayer video) { return video.clip == null ? null : "video=" + video.clip.name + (video.isPlaying ? " playing" : ""); }
    }
}
