using UnityEngine;
using UnityEngine.UI;

namespace HappyHarbor
{
    /// <summary>The "MainMenu" scene, as the Unity scene holds it.</summary>
    public static class MainMenuScene
    {
        public static void Build()
        {
            GameObject camera = HappyHarbor.Build.Object("Main Camera", null, new Vector3(0, 1, -10));
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();

            Canvas canvas = HappyHarbor.Build.Canvas();
            LoadingScreen(canvas.transform);
            canvas.gameObject.AddComponent<FpsCounter>().fpsText = HappyHarbor.Build.Text(canvas.transform, "FPS", "");

            GameObject menuObject = HappyHarbor.Build.Object("MainMenu", canvas.transform);
            MainMenu menu = menuObject.AddComponent<MainMenu>();
            Transform root = menuObject.transform;

            menu.mainMenu = HappyHarbor.Build.Object("Menu", root);
            menu.controllerMenu = HappyHarbor.Build.Inactive("ControllerMenu", root);
            menu.recipesMenu = HappyHarbor.Build.Inactive("RecipesMenu", root);
            menu.settingsMenu = HappyHarbor.Build.Inactive("SettingsMenu", root);
            menu.creditsMenu = HappyHarbor.Build.Inactive("CreditsMenu", root);

            Transform page = menu.mainMenu.transform;
            menu.firstSelected = HappyHarbor.Build.Button(page, "PlayButton", "Play", null, null);
            HappyHarbor.Build.Button(page, "ControlsButton", "Controls", menu, "ChangeStateControllerMenu");
            HappyHarbor.Build.Button(page, "SettingsButton", "Settings", menu, "ChangeStateSettingsMenu");
            HappyHarbor.Build.Button(page, "RecipesButton", "Recipes", menu, "ChangeStateRecipesMenu");
            HappyHarbor.Build.Button(page, "CreditsButton", "Credits", menu, "ChangeStateCreditsMenu");
            HappyHarbor.Build.Button(page, "QuitButton", "Quit", menu, "QuitGame");

            Transform resolution = HappyHarbor.Build.Object("Resolution", menu.settingsMenu.transform).transform;
            HappyHarbor.Build.Slider(resolution, "Slider", 0, Screen.resolutions.Length - 1, 0, true);
            HappyHarbor.Build.Text(menu.controllerMenu.transform, "Controls", "Move: left stick  Pick up: A  Interact: X  Dash: B  Pause: Start");
            HappyHarbor.Build.Text(menu.creditsMenu.transform, "Credits", "Happy Harbor");
        }

        /// <summary>The loading screen GameManager shows while the next scene loads.</summary>
        public static void LoadingScreen(Transform canvas)
        {
            GameObject loading = HappyHarbor.Build.Inactive("LoadingScreenNew", canvas);
            HappyHarbor.Build.Slider(loading.transform, "Slider", 0, 1, 0);
        }
    }
}
