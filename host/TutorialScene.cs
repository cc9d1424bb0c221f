using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using B = HappyHarbor.Build;
using I = ButtonScript.TutorialInstructions;

namespace HappyHarbor
{
    /// <summary>
    /// The "Tutorial" scene, as the Unity scene holds it: the match's ships and managers (no countdown), a deck without
    /// cannon tiles whose one cannon is a scene object, ButtonScript's step lists, the popups and TextBoxManager.
    /// </summary>
    public static class TutorialScene
    {
        /// <summary>TextBoxManager.textFile, beside TextBoxManager: one popup a line, one more than the groups.</summary>
        public const string TextFile = "TutorialText.txt";
        /// <summary>The tutorial deck (ShipTileManager.tileSetup, both ships): stations on U cells, the cannon on (2,0), the dynamite cell (3,0).</summary>
        static readonly string[] Deck = { "NNNUUNN", "NNNNNNN", "UNUUUNN", "NNNNNNN", "NNUUUNN", "NNNNNNN", "NNNUUNN" };

        /// <summary>
        /// The groups, each a popup: forge an explosive shot; load, fire and patch the hole; ship B corks ship A's
        /// preloaded cannon; pirates swapped, brew a drunken barrel; dynamite; the recipes and the ready check.
        /// </summary>
        static readonly I[][] Groups =
        {
            new[] { I.IronSpawnerPickUp, I.BarrelDown, I.BarrelUp, I.FurnacePlace, I.IronSpawnerPickUp, I.BarrelDown, I.BarrelUp, I.FurnacePlace, I.FurnaceBeforePickUp, I.FurnacePickUp },
            new[] { I.BarrelUp, I.BarrelDown, I.CannonPlace, I.CannonShoot, I.CannonShoot, I.RepairTile },
            new[] { I.PlugSpawnerPickUp, I.BarrelUp, I.BarrelDown, I.CannonPlace, I.CannonShoot, I.CannonShoot },
            Brew().Concat(Brew()).Concat(new[] { I.CraftingInteract, I.CraftingPickUp, I.BarrelUp }).ToArray(),
            new[] { I.RepairTreasure },
            new[] { I.PanelInteract }
        };
        const int Plug = 2, Drunken = 3, Treasure = 4, Recipes = 5;

        /// <summary>Two rums through the barrel into the furnace, the taunt shot out and onto the alchemy table.</summary>
        static I[] Brew()
        {
            return new[] { I.RumSpawnerPickUp, I.BarrelDown, I.BarrelUp, I.FurnacePlace, I.RumSpawnerPickUp, I.BarrelDown, I.BarrelUp, I.FurnacePlace, I.FurnaceBeforePickUp, I.FurnacePickUp, I.CraftingPlace };
        }

        public static void Build()
        {
            MatchScene.Parts m = MatchScene.Scene();
            Object.DestroyImmediate(GameObject.FindWithTag("MainCamera").GetComponent<StartOfGameCount>());
            Object.DestroyImmediate(m.Canvas.transform.Find("Countdown").gameObject);
            m.RecipesUi.SetActive(false);

            ButtonScript b = m.Buttons;
            GameObject cannonPrefab = m.TilePrefabs.Find(p => p.Key == Tiles.Cannon).Value.transform.Find("Cannon").gameObject;
            foreach (MatchScene.ShipParts s in m.Ships)
            {
                B.Set(s.Deck, "loadFromFile", false);
                for (int row = 0; row < Deck.Length; row++)
                    s.Deck.tileSetup[row].rowList = Deck[row].Select(c => MatchScene.TileCodes[c]).ToList();
                GameObject cannon = Object.Instantiate(cannonPrefab, s.Root.transform);
                cannon.name = "Cannon";
                cannon.transform.localPosition = s.Cell(2, 0);
                cannon.transform.localRotation = Quaternion.Euler(0, s.Index == 0 ? 90 : -90, 0);
                GameObject barrel = B.Object("BarrelDown", s.Root.transform, s.Cell(3, 0));
                barrel.AddComponent<MeshRenderer>().material = Assets.Material("BarrelDown", new Color(0.5f, 0.3f, 0.15f));
                if (s.Index == 0) { b.shipACannonHolder = cannon; b.shipABarrelDown = barrel; }
                else { b.shipBCannonHolder = cannon; b.shipBBarrelDown = barrel; }
            }

            Transform ui = m.Canvas.transform;
            b.PopupA = Page(ui, "WaitingA", "Ship A is ready. Waiting for ship B...");
            b.PopupB = Page(ui, "WaitingB", "Ship B is ready. Waiting for ship A...");
            b.ReadyPopup = Page(ui, "ReadyPopup", "Press Back when you are ready");
            b.X = new List<GameObject>();
            b.V = new List<GameObject>();
            for (int i = 1; i <= 4; i++)
            {
                Transform slot = B.Object("Player" + i, b.ReadyPopup.transform).transform;
                b.X.Add(B.Image(slot, "X", Assets.Sprite("NotReady")).gameObject);
                b.V.Add(B.Image(slot, "V", Assets.Sprite("Ready")).gameObject);
                b.V[i - 1].SetActive(false);
            }
            b.RecipeUi = m.RecipesUi;
            b.posY = 2f;
            b.SmokeRealItem = Items.TauntShot;
            b.SlimeRealItem = Items.SlimeShot;
            b.IncendiaryRealItem = Items.IncendiaryShot;
            b.plug = Plug;
            b.drunken = Drunken;
            b.treasure = Treasure;
            b.recipes = Recipes;
            b.tutorial = Groups.Select(g => new TutorialInstructionsWrapper { list = g.ToList() }).ToList();

            GameObject controls = B.Object("ControlsPopup", ui);
            B.Text(controls.transform, "Text", "Stick: walk  A: pick up / put down  X: use  Back: dash (ready at the end)");
            DestroyPopup close = controls.AddComponent<DestroyPopup>();
            close.CanvasPopUp = controls;
            B.Button(controls.transform, "OkButton", "OK", close, "DestroyPopUp");
            b.canvasPopup = controls;

            TextBoxManager text = B.Object("TextBoxManager").AddComponent<TextBoxManager>();
            text.iconsOrText = false;
            text.textBox = B.Image(ui, "TextBox", Assets.Sprite("Scroll")).gameObject;
            text.theText = B.Text(text.textBox.transform, "Text", "");
            text.canvas = Page(ui, "TutorialEnd", "The tutorial is over!");
            text.yesButton = B.Button(text.canvas.transform, "YesButton", "To battle!", m.PauseUi.GetComponent<PauseMenu>(), "LoadGameScene");
            text.buttonManager = b.gameObject;
            text.textFile = new TextAsset(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Assets", "Scripts", "UI", TextFile))) { name = "TutorialText" };
        }

        /// <summary>An inactive page under the canvas with its line of text.</summary>
        static GameObject Page(Transform ui, string name, string line)
        {
            GameObject page = B.Inactive(name, ui);
            B.Text(page.transform, "Text", line);
            return page;
        }

        /// <summary>What the players see of the steps: each ship's button prompt and the object it stands over.</summary>
        static string Describe(ButtonScript b)
        {
            var list = B.Get<List<TupleListWrapper>>(b, "tutorialList");
            int group = B.Get<int>(b, "group");
            if (!B.Get<bool>(b, "createdTutorial") || group >= list.Count) return null;
            if (TutorialManager.Instance.finalStage) return "group=" + group + " ready check";
            int[] current = B.Get<int[]>(b, "current");
            GameObject[] target = B.Get<GameObject[]>(b, "target");
            string s = "group=" + group;
            for (int i = 0; i < 2; i++)
            {
                s += (i == 0 ? "  ship A: " : "  ship B: ") + (current[i] >= list[group].list.Count ? "done" : "step " + (current[i] + 1) + "/" + list[group].list.Count);
                if (current[i] < list[group].list.Count)
                    s += target[i] == null ? " no prompt" : " " + target[i].GetComponent<Image>().sprite.name + " over " + Over(list[group][current[i]].objects[i]);
            }
            return s;
        }

        /// <summary>The object's name and where it stands, to the metre.</summary>
        static string Over(GameObject go)
        {
            Vector3 p = go.transform.position;
            return go.name + " (" + Mathf.RoundToInt(p.x) + ", " + Mathf.RoundToInt(p.y) + ", " + Mathf.RoundToInt(p.z) + ")";
        }
    }
}
