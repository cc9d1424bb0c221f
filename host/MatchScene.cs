using UnityEngine;

namespace HappyHarbor
{
    /// <summary>The "artScene" scene, as the Unity scene holds it.</summary>
    public static class MatchScene
    {
        public static void Build()
        {
            Canvas canvas = HappyHarbor.Build.Canvas();
            MainMenuScene.LoadingScreen(canvas.transform);
        }
    }
}
