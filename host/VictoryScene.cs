using UnityEngine;

namespace HappyHarbor
{
    /// <summary>The "VictoryMenu" scene, as the Unity scene holds it.</summary>
    public static class VictoryScene
    {
        public static void Build()
        {
            Canvas canvas = HappyHarbor.Build.Canvas();
            MainMenuScene.LoadingScreen(canvas.transform);
        }
    }
}
