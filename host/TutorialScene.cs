using UnityEngine;

namespace HappyHarbor
{
    /// <summary>The "Tutorial" scene, as the Unity scene holds it.</summary>
    public static class TutorialScene
    {
        public static void Build()
        {
            Canvas canvas = HappyHarbor.Build.Canvas();
            MainMenuScene.LoadingScreen(canvas.transform);
        }
    }
}
