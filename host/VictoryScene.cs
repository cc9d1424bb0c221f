/*
 * Builds the victory menu scene in code: a tagged camera, a canvas whose victory panel carries two
 * team score texts with hidden crowns, the name, score and button components, two usage panels and
 * a loading screen. A podium object then gets its VictoryPlayerPlacement fields filled by name
 * through Build.Set, with pose prefab arrays, a title panel prefab, offsets and icon sprites.
 * Last, four pirate figures are made in a row and handed to VictorySceneManager. An EventSystem
 * must already exist when the play-again button is made the first selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace HappyHarbor
{
    /// <summary>The "VictoryMenu" scene, as the Unity scene holds it: podium, cages, scores, team names, buttons.</summary>
    public static class VictoryScene
    {
        /// <summary>
        /// Count of pirate mesh variants; Poses makes one prefab per index from 0 to 4.
        /// </summary>
        const int Meshes = 5;

        public static void Build()
        {
            GameObject camera = HappyHarbor.Build.Object("Main Camera", null, new Vector3(0, 1, -10));
            // The tag lets lookups by "MainCamera" find this camera.
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();

            Transform ui = HappyHarbor.Build.Canvas().transform;

            GameObject panel = HappyHarbor.Build.Object("VictoryPanel", ui);
            Text victoryText = HappyHarbor.Build.Text(panel.transform, "VictoryText", "");
            Text scoreLeft = HappyHarbor.Build.Text(victoryText.transform, "TeamLeft", "");
            GameObject crownLeft = Crown(scoreLeft.transform);
            Text scoreRight = HappyHarbor.Build.Text(victoryText.transform, "TeamRight", "");
            GameObject crownRight = Crown(scoreRight.transform);
            TeamsNames names = panel.AddComponent<TeamsNames>();
            names.leftTeamName = victoryText.gameObject;
            ScoreMenu scores = panel.AddComponent<ScoreMenu>();
            // Index 0 is the left team's text and index 1 the right team's, matching crown1 and
            // crown2.
            scores.playerScore = new[] { scoreLeft, scoreRight };
            scores.crown1 = crownLeft;
            scores.crown2 = crownRight;
            VictorySceneButtons buttons = panel.AddComponent<VictorySceneButtons>();
            // This button gets a second listener below, DestroyTitles on the placement, which runs
            // after Restart because persistent calls run in the order they were added.
            Button again = HappyHarbor.Build.Button(panel.transform, "PlayAgainButton", "Play again", buttons, "Restart");
            HappyHarbor.Build.Button(panel.transform, "MenuButton", "Main menu", buttons, "BackToMenu");
            // FindObjectOfType gives null when there is no EventSystem, and this line would then
            // throw.
            Object.FindObjectOfType<EventSystem>().firstSelectedGameObject = again.gameObject;

            GameObject mostUsed = HappyHarbor.Build.Object("MostUsedPanel", ui);
            GameObject leastUsed = HappyHarbor.Build.Object("LeastUsedPanel", ui);
            MainMenuScene.LoadingScreen(ui);

            GameObject podium = HappyHarbor.Build.Object("Podium");
            VictoryPlayerPlacement placement = podium.AddComponent<VictoryPlayerPlacement>();
            again.onClick.AddPersistentListener(placement, "DestroyTitles");
            // Fields are written by name, so a renamed field in VictoryPlayerPlacement breaks this
            // wiring; the two random places sit at x -1.5 and 1.5.
            Set(placement, "randomPlaces", new List<Transform>
            {
                HappyHarbor.Build.Object("PlaceLeft", podium.transform, new Vector3(-1.5f, 1, 0)).transform,
                HappyHarbor.Build.Object("PlaceRight", podium.transform, new Vector3(1.5f, 1, 0)).transform
            });
            Set(placement, "leftLoserCagePlace", HappyHarbor.Build.Object("LeftCage", podium.transform, new Vector3(-5, 0, 2)).transform);
            Set(placement, "rightLoserCagePlace", HappyHarbor.Build.Object("RightCage", podium.transform, new Vector3(5, 0, 2)).transform);
            string[] poses = { "MostStunned", "Laziest", "Canoneer", "Carpenter", "Runner", "Alchemist", "Blacksmith", "LeftLoserCage", "RightLoserCage", "Default" };
            // The field name is the pose with its first letter lowered plus "Prefab":
            // "MostStunned" gives "mostStunnedPrefab", "LeftLoserCage" gives
            // "leftLoserCagePrefab"; each receives an array of five prefabs.
            foreach (string pose in poses)
                Set(placement, char.ToLower(pose[0]) + pose.Substring(1) + "Prefab", Poses(pose));
            Set(placement, "titlePanelPrefab", TitlePanel());
            Set(placement, "panelOffsetWinners", new Vector3(0, 2.5f, 0));
            Set(placement, "panelOffsetLosers", new Vector3(0, 3.5f, 0));
            // Field and sprite names come from one word: "incendiary" fills field "incendiaryIcon"
            // with sprite "IncendiaryIcon".
            foreach (string icon in new[] { "incendiary", "explosive", "dynamite", "slime", "drunken", "ghost" })
                Set(placement, icon + "Icon", Assets.Sprite(char.ToUpper(icon[0]) + icon.Substring(1) + "Icon"));
            Set(placement, "canvas", ui);
            Set(placement, "mostUsedPanel", mostUsed);
            Set(placement, "mostUsedText", HappyHarbor.Build.Text(mostUsed.transform, "Text", ""));
            Set(placement, "mostUsedImage", HappyHarbor.Build.Image(mostUsed.transform, "Image"));
            Set(placement, "leastUsedPanel", leastUsed);
            Set(placement, "leastUsedText", HappyHarbor.Build.Text(leastUsed.transform, "Text", ""));
            Set(placement, "leastUsedImage", HappyHarbor.Build.Image(leastUsed.transform, "Image"));

            GameObject crew = HappyHarbor.Build.Object("VictoryPlayers", null, new Vector3(0, 0, 8));
            GameObject[] figures = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                // x is i * 2 - 3, so the four figures stand at -3, -1, 1 and 3, two apart and
                // centred on the parent, which sits at z 8.
                figures[i] = HappyHarbor.Build.Object("VictoryPlayer" + (i + 1), crew.transform, new Vector3(i * 2 - 3, 0, 0));
                HappyHarbor.Build.Object("pirate", figures[i].transform).AddComponent<MeshRenderer>().material = Assets.Material("Pirate", Color.white);
            }
            crew.AddComponent<VictorySceneManager>().victoryPlayers = figures;
        }

        static void Set(object target, string field, object value) { HappyHarbor.Build.Set(target, field, value); }

        static GameObject Crown(Transform team)
        {
            // Created inactive, so no crown shows until ScoreMenu turns one on.
            GameObject crown = HappyHarbor.Build.Inactive("Crown", team);
            crown.AddComponent<Image>().sprite = Assets.Sprite("Crown");
            return crown;
        }

        /// <summary>One prefab per pirate mesh in the given pose, each with its "Pirate" model.</summary>
        static GameObject[] Poses(string pose)
        {
            GameObject[] prefabs = new GameObject[Meshes];
            for (int mesh = 0; mesh < Meshes; mesh++)
            {
                // Each prefab is named pose plus mesh index, e.g. "Runner0" to "Runner4", and gets
                // a child "Pirate" with material "Pirate0" to "Pirate4".
                prefabs[mesh] = Engine.Prefab(pose + mesh);
                GameObject pirate = HappyHarbor.Build.Object("Pirate", prefabs[mesh].transform);
                pirate.AddComponent<MeshRenderer>().material = Assets.Material("Pirate" + mesh, Color.white);
            }
            return prefabs;
        }

        static GameObject TitlePanel()
        {
            // The title panel prefab carries an Image and a child Text, which
            // VictoryPlayerPlacement fills per title.
            GameObject prefab = Engine.Prefab("TitlePanel");
            GameObject text = HappyHarbor.Build.Object("Text", prefab.transform);
            prefab.AddComponent<Image>();
            text.AddComponent<Text>();
            return prefab;
        }
    }
}
