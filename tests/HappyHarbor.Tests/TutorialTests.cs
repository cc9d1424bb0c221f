/*
 * Plays the tutorial scene end to end through the harness's text commands, converting deck grid
 * cells to world positions and back so pirates can be routed around stations. Go finds a path by
 * breadth-first search on ship A's grid, trims it to its corner cells, and has Walk steer the ship
 * A pirate and its ship B mirror together, so every step is played on both ships at once. Press,
 * Fire and Smelt build whole tutorial steps from these moves. The facts then check prompts, held
 * items, tile states and scene changes, and each one starts from StartTutorial and waits out the
 * opening popup before acting.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace HappyHarbor.Tests
{
    /// <summary>
    /// The guided tutorial ("Tutorial"), played by four pads. Both crews play at once: each move of pirate 1 or 2 on ShipA
    /// is made by pirate 3 or 4 on ShipB, mirrored. Pirate 1 (3) starts as the crafter, pirate 2 (4) as the gunner.
    /// </summary>
    public class TutorialTests : Harness
    {
        /// <summary>
        /// Deck cells as (row, column). A *Spot cell is where a pirate stands to use the station
        /// beside it. BarrelG is the cell the gunner uses at the barrel and BarrelC the one the
        /// crafter uses, as Smelt shows.
        /// </summary>
        static readonly (int, int) Iron = (2, 3), IronSpot = (3, 3), Rum = (2, 4), RumSpot = (3, 4), Plug = (0, 3), PlugSpot = (1, 3), Forge = (0, 4), ForgeSpot = (1, 4),
            Barrel = (4, 2), BarrelG = (3, 2), BarrelC = (4, 1), Table = (6, 3), TableSpot = (5, 3), Cannon = (2, 0), CannonSpot = (2, 1);

        /// <summary>Four pads, two a side, through the lobby; "Yes" to the tutorial, its loading screen.</summary>
        string StartTutorial()
        {
            // Pads 1 and 2 hold their sticks to -1 and pads 3 and 4 to +1 for 0.6 s, which puts
            // two pads on each side. The sticks are then released, every pad presses PickUp,
            // Pause_1 is pressed and the tutorial's Yes button is clicked, with 5.5 s left for
            // loading.
            return Run("click Canvas/Menu/PlayButton", "wait 0.1", "axis Horizontal_1 -1", "axis Horizontal_2 -1", "axis Horizontal_3 1", "axis Horizontal_4 1", "wait 0.6",
                "axis Horizontal_1 0", "axis Horizontal_2 0", "axis Horizontal_3 0", "axis Horizontal_4 0",
                "press PickUp_1", "press PickUp_2", "press PickUp_3", "press PickUp_4", "press Pause_1", "click Canvas/TutorialMenu/YesButton", "wait 5.5");
        }

        /// <summary>
        /// First throws if no pirate has that number, which fails the test at once.
        /// </summary>
        static PlayerController Pirate(int player) { return Object.FindObjectsOfType<PlayerController>().First(p => p.playerNumber == player); }
        /// <summary>
        /// The invariant culture keeps the decimal separator a dot whatever the machine's locale,
        /// so axis commands parse the same everywhere.
        /// </summary>
        static string N(float f) { return f.ToString("0.###", CultureInfo.InvariantCulture); }
        /// <summary>
        /// Ship A lies on negative x and ship B is mirrored onto positive x. For example, Iron (2,
        /// 3) for pirate 1 gives x = -(6 + 2·3) = -12 and z = 6 - 2·2 = 2, which is the IronSpawner
        /// position (-12, 0, 2) in the step text.
        /// </summary>
        static Vector3 Cell(int player, int row, int column) { return new Vector3((player > 2 ? 1 : -1) * (6 + 2 * column), 0, 6 - 2 * row); }
        static ShipTile Tile(int player, int row, int column)
        {
            // Picks the deck tile within 0.5 units of the cell centre and throws if there is none.
            return GameObject.Find(player > 2 ? "ShipB/Deck" : "ShipA/Deck").GetComponentsInChildren<ShipTile>().First(t => Vector3.Distance(t.transform.position, Cell(player, row, column)) < 0.5f);
        }
        /// <summary>
        /// Cells outside the 7×7 grid and Untargetable tiles are treated as blocked. The bounds
        /// check runs first, so Tile is never asked for a cell off the deck.
        /// </summary>
        static bool Walkable(int player, int row, int column) { return row >= 0 && row < 7 && column >= 0 && column < 7 && Tile(player, row, column).tileType != Tiles.Untargetable; }
        /// <summary>
        /// Returns the ButtonScript dump, whose text gives the group and each ship's step number
        /// and prompt.
        /// </summary>
        string Steps() { return Run("show ButtonScript"); }

        /// <summary>Steers each pirate with its stick to the point, letting go in time to stop there (or, passing, going on).</summary>
        void Walk(bool stop, params (int player, Vector3 to)[] moves)
        {
            Rigidbody[] bodies = moves.Select(m => Pirate(m.player).GetComponent<Rigidbody>()).ToArray();
            // 500 rounds of 0.02 s give roughly 10 s of game time before the walk counts as
            // failed.
            for (int frame = 0; frame < 500; frame++)
            {
                bool all = true;
                for (int i = 0; i < moves.Length; i++)
                {
                    var (player, to) = moves[i];
                    Rigidbody body = bodies[i];
                    Vector3 d = to - body.position, v = body.velocity;
                    // Only horizontal distance and speed matter, so falling or bobbing does not
                    // affect steering.
                    d.y = v.y = 0;
                    // When stopping, the stick is released once the remaining distance is within
                    // the estimated coasting distance v²/20 + 0.1. At a speed of 4 that is 16/20 +
                    // 0.1 = 0.9, so pushing stops 0.9 units short and the pirate coasts in.
                    bool push = !stop || d.magnitude > 0.15f && d.magnitude > v.sqrMagnitude / 20f + 0.1f;
                    // A stopping pirate has arrived only when it is within 0.3 units and nearly
                    // still. A passing pirate only needs to come within 0.5 units and keeps its
                    // speed for the next leg.
                    all &= stop ? d.magnitude < 0.3f && v.magnitude < 0.3f : d.magnitude < 0.5f;
                    // The stick is set to the unit direction toward the target, or to 0 once
                    // pushing should stop.
                    Run("axis Horizontal_" + player + " " + (push ? N(d.x / d.magnitude) : "0"), "axis Vertical_" + player + " " + (push ? N(d.z / d.magnitude) : "0"));
                }
                // All moves are driven in the same frame, so a pirate and its mirror walk side by
                // side and the loop ends only when both have arrived.
                if (all) return;
                Run("wait 0.02");
            }
            Assert.Fail("could not walk");
        }

        /// <summary>Walks the pirate and its mirror on ShipB (player + 2) round the stations to the cell, then turns them to face the cell beside.</summary>
        void Go(int player, (int row, int column) cell, (int row, int column) face)
        {
            Vector3 p = Pirate(player).transform.position;
            // Inverts Cell for ship A (negative x). The mirror's start is therefore never read,
            // and it is assumed to stand on the same cell.
            var start = (Mathf.RoundToInt((6 - p.z) / 2), Mathf.RoundToInt((-p.x - 6) / 2));
            // Maps each reached cell to the cell it was reached from. The start maps to itself,
            // which also marks it as visited.
            var from = new Dictionary<(int, int), (int, int)> { [start] = start };
            var queue = new Queue<(int, int)>(new[] { start });
            while (queue.Count > 0)
            {
                var (r, c) = queue.Dequeue();
                // Explores the four neighbours, so paths take only straight steps and each cell is
                // visited once.
                foreach (var next in new[] { (r + 1, c), (r - 1, c), (r, c + 1), (r, c - 1) })
                    if (!from.ContainsKey(next) && Walkable(player, next.Item1, next.Item2)) { from[next] = (r, c); queue.Enqueue(next); }
            }
            var way = new List<(int, int)>();
            // Walks back from the target to the start. If the target was never reached, from[at]
            // throws and the test fails.
            for (var at = cell; at != start; at = from[at])
                if (way.Count < 2 || (way[0].Item1 - at.Item1) * (way[1].Item2 - at.Item2) != (way[0].Item2 - at.Item2) * (way[1].Item1 - at.Item1)) way.Insert(0, at);
                else way[0] = at;
            // Each leg passes through its corner without stopping. Only the final leg stops, for
            // both pirates.
            for (int i = 0; i < way.Count; i++) Walk(i == way.Count - 1, (player, Cell(player, way[i].Item1, way[i].Item2)), (player + 2, Cell(player + 2, way[i].Item1, way[i].Item2)));
            // The face cell is one cell away, so d/2 is a unit direction. The mirror's x is
            // negated because ship B is flipped.
            Vector3 d = Cell(player, face.row, face.column) - Cell(player, cell.row, cell.column);
            Run("axis Horizontal_" + player + " " + N(d.x / 2), "axis Vertical_" + player + " " + N(d.z / 2),
                "axis Horizontal_" + (player + 2) + " " + N(-d.x / 2), "axis Vertical_" + (player + 2) + " " + N(d.z / 2), "wait 0.25",
                "axis Horizontal_" + player + " 0", "axis Vertical_" + player + " 0", "axis Horizontal_" + (player + 2) + " 0", "axis Vertical_" + (player + 2) + " 0", "wait 0.5");
        }

        /// <summary>The pirate and its mirror press the button n times.</summary>
        string Press(string button, int player, int n = 1)
        {
            string printed = "";
            // Returns the concatenated harness output so callers can look for sounds or logs
            // caused by the presses.
            for (int i = 0; i < n; i++) printed += Run("press " + button + "_" + player, "press " + button + "_" + (player + 2), "wait 0.2");
            return printed;
        }

        /// <summary>The pirate lights its cannon, waits until its crosshair is over the other deck's column and fires.</summary>
        void Fire(int player, int column)
        {
            // The first Interact lights the cannon and the second fires it once the crosshair is
            // in place.
            Run("press Interact_" + player, "wait 0.2");
            // Waits until a crosshair lies on the other ship's side at or beyond the column's x.
            // For pirate 2 and column 5 that means x ≥ 16. It gives up after about 10 s.
            for (int i = 0; i < 500 && !Object.FindObjectsOfType<MeshRenderer>().Any(r => r.name == "Crosshair(Clone)" && (player > 2 ? -1 : 1) * r.transform.position.x >= 6 + 2 * column); i++) Run("wait 0.02");
            // The 6 s wait lets the shot land and the tutorial move to its next step.
            Run("press Interact_" + player, "wait 6");
        }

        /// <summary>The gunner passes ingredients through the barrel, the crafter forges them; the crafter takes the product.</summary>
        void Smelt(int gunner, int crafter, (int, int) spawner, (int, int) spot)
        {
            // Two rounds put two ingredients into the forge, as in the two-iron recipe the popup
            // describes.
            for (int i = 0; i < 2; i++)
            {
                Go(gunner, spot, spawner);
                // A spawner reports presses out of 3, so three presses take one item.
                Press("PickUp", gunner, 3);
                Go(gunner, BarrelG, Barrel);
                Press("PickUp", gunner);
                Go(crafter, BarrelC, Barrel);
                Press("PickUp", crafter);
                Go(crafter, ForgeSpot, Forge);
                Press("PickUp", crafter);
            }
            // Leaves time for the forge to finish before the crafter picks up the product.
            Run("wait 5.5");
            Press("PickUp", crafter);
        }

        /// <summary>Group 0 played and the next popup over: the crafters hold an explosive shot.</summary>
        void ForgeGroup()
        {
            // The crafter moves to its barrel side first, so it is clear of the gunner's route to
            // the spawner.
            Go(1, BarrelC, Barrel);
            Smelt(2, 1, Iron, IronSpot);
            Run("wait 5");
        }

        [Fact]
        public void TheTutorialRunsStepByStepFromTheMenuToTheMatch()
        {
            Assert.Contains("[scene] Tutorial", StartTutorial());
            // The step popup pauses the game by setting the time scale to 0 until it closes.
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains("two irons forge an explosive shot", Run("show Canvas/TextBox"));
            Run("wait 3.5");
            Assert.Equal(1f, Time.timeScale);
            Assert.Contains("group=0  ship A: step 1/10 ButtonA over IronSpawner (-12, 0, 2)  ship B: step 1/10 ButtonA over IronSpawner (12, 0, 2)", Steps());
            Assert.Equal(2, Run("show Canvas/EventsUi").Split("ButtonA(Clone)").Length - 1);
            // In group 0 only the gunners (pirates 2 and 4) may act.
            Assert.True(Pirate(2).isAbleToInteract && Pirate(4).isAbleToInteract && !Pirate(1).isAbleToInteract && !Pirate(3).isAbleToInteract);
            ForgeGroup();
            Assert.Equal("ExplosiveShot", Pirate(1).heldObj.itemName);

            Assert.Contains("group=1  ship A: step 1/6 ButtonA over Barrel", Steps());
            Go(1, BarrelC, Barrel);
            Press("PickUp", 1);
            Press("PickUp", 2);
            Go(2, CannonSpot, Cannon);
            Press("PickUp", 2);
            // Both gunners fire at column 5 of the other deck, which should leave a broken tile on
            // ship A to repair.
            Fire(2, 5);
            Fire(4, 5);
            Match prompt = Regex.Match(Steps(), @"ship A: step 6/6 ButtonX over BrokenTile\(Clone\) \((\S+), 0, (\S+)\)  ship B: step 6/6 ButtonX over BrokenTile");
            Assert.True(prompt.Success);
            // Inverts Cell on the broken tile's position. For example, (-16, 0, 0) gives row 3 and
            // column 5.
            int row = (6 - int.Parse(prompt.Groups[2].Value)) / 2, column = (-6 - int.Parse(prompt.Groups[1].Value)) / 2;
            // Stands above, left of or below the tile, whichever is walkable first, and faces it.
            // The cell to its right is never tried.
            Go(2, new[] { (row - 1, column), (row, column - 1), (row + 1, column) }.First(c => Walkable(2, c.Item1, c.Item2)), (row, column));
            Assert.Contains("[sound] Repair", Press("Interact", 2, 4));
            Assert.Equal(Tiles.Normal, Tile(2, row, column).tileType);

            // Ship A finishes group 1 before ship B. The wait's output is joined with the dump so
            // both can be searched together.
            Assert.Contains("group=2  ship A: done  ship B: step 1/6 ButtonA over PlugSpawner", Run("wait 5") + Steps());
            Assert.Contains("WaitingA", Run("show Canvas"));
            Assert.Contains("holds=TauntShot", Run("show ShipA/Cannon"));
            Go(1, PlugSpot, Plug);
            Press("PickUp", 1, 3);
            Go(1, BarrelC, Barrel);
            Press("PickUp", 1);
            Go(2, BarrelG, Barrel);
            Press("PickUp", 2);
            Go(2, CannonSpot, Cannon);
            Press("PickUp", 2);
            // The plugged cannon plays Stuck when the gunner tries to use it.
            Assert.Contains("[sound] Stuck", Press("Interact", 2, 2) + Run("wait 1"));
            Assert.Matches("Cannon  .*  empty .*plugged", Run("show ShipA/Cannon"));

            // Group 3 should place pirate 1 where the gunner stood, within 0.3 units, and give it
            // the gunner's role.
            Vector3 gunnerSpot = Pirate(2).transform.position;
            Assert.Contains("group=3  ship A: step 1/25 ButtonA over RumSpawner", Run("wait 6") + Steps());
            Assert.InRange(Vector3.Distance(gunnerSpot, Pirate(1).transform.position), 0f, 0.3f);
            Assert.True(Pirate(1).isAbleToInteract && !Pirate(2).isAbleToInteract);
            Smelt(1, 2, Rum, RumSpot);
            Go(2, TableSpot, Table);
            Press("PickUp", 2);
            Smelt(1, 2, Rum, RumSpot);
            Go(2, TableSpot, Table);
            Press("PickUp", 2);
            // Interact at the table starts crafting from the two products placed on it. The 6.5 s
            // wait covers crafting.
            Assert.Contains("[sound] Crafting2", Press("Interact", 2) + Run("wait 6.5"));
            Press("PickUp", 2);
            Go(2, BarrelC, Barrel);
            Press("PickUp", 2);
            Assert.Contains("holds=DrunkenBarrel", Run("show ShipB/Barrel"));

            Assert.Contains("group=4  ship A: step 1/1 ButtonX over DynamiteTile(Clone)", Run("wait 6") + Steps());
            Assert.Contains("no active object", Run("show ShipA/BarrelDown"));
            // Stands at (3, 1) facing the dynamite tile at (3, 0), then repairs it with four
            // presses.
            Go(1, (3, 1), (3, 0));
            Press("Interact", 1, 4);
            Assert.Equal(Tiles.Normal, Tile(1, 3, 0).tileType);

            Assert.Contains("Press Back when you are ready", Run("wait 6", "show Canvas/ReadyPopup"));
            Assert.Contains("FurnaceRecipesA", Run("show Canvas/RecipesUi"));
            // Back_3 is pressed twice so pad 3 toggles back to not ready, which gives the V V X V
            // pattern below.
            Run("press Back_1", "press Back_2", "press Back_3", "press Back_3", "press Back_4", "wait 2");
            Assert.Equal(new[] { "V", "V", "X", "V" }, new[] { 1, 2, 3, 4 }.Select(i => GameObject.Find("Canvas/ReadyPopup/Player" + i + "/V") != null ? "V" : "X"));
            // Pad 3's third Back makes all four pads ready and opens the end menu.
            Assert.Contains("YesButton  (0, 0, 0)  image=none  [selected]", Run("press Back_3", "wait 2", "show Canvas/TutorialEnd"));
            // Both ships end the tutorial with the same health.
            Assert.Equal(950f, GameObject.Find("ShipA").GetComponent<ShipHealth>().GetHealth());
            Assert.Equal(950f, GameObject.Find("ShipB").GetComponent<ShipHealth>().GetHealth());
            NoErrors();

            Assert.Contains("[scene] artScene", Run("click Canvas/TutorialEnd/YesButton", "wait 6"));
            Assert.False(TutorialManager.Instance.tutorial);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void OnlyTheStepsPirateActsAndOnlyOnTheStepsObject()
        {
            StartTutorial();
            Run("wait 3.5");
            // The crafter tries the gunner's spawner, which must not count the presses.
            Go(1, IronSpot, Iron);
            Press("PickUp", 1, 3);
            Assert.Contains("presses=0/3", Run("show ShipA/IronSpawner"));
            // Moves the crafter off the gunner's route before the gunner walks.
            Go(1, BarrelC, Barrel);
            Go(2, RumSpot, Rum);
            Press("PickUp", 2, 3);
            Assert.Contains("presses=0/3", Run("show ShipA/RumSpawner"));
            Assert.Null(Pirate(2).heldObj);
            // The same gunner at the step's own spawner gets the iron and the step advances.
            Go(2, IronSpot, Iron);
            Press("PickUp", 2, 3);
            Assert.Equal("Iron", Pirate(2).heldObj.itemName);
            Assert.Contains("ship A: step 2/10 ButtonA over Barrel", Steps());
            NoErrors();
        }

        [Fact]
        public void AShotIntoTheSeaPutsTheGunnerBackAtTheReloadedCannon()
        {
            StartTutorial();
            Run("wait 3.5");
            ForgeGroup();
            Go(1, BarrelC, Barrel);
            Press("PickUp", 1);
            Press("PickUp", 2);
            Go(2, CannonSpot, Cannon);
            Press("PickUp", 2);
            // Firing 0.3 s after lighting sends the shot into the sea before the crosshair reaches
            // the other deck.
            string shot = Run("press Interact_2", "wait 0.3", "press Interact_2", "wait 3.5");
            Assert.Contains("[log] Crosshair failed to find a tile below it", shot);
            Assert.Contains("ship A: step 4/6 ButtonX over Cannon", Steps());
            // After the miss, the step goes back to firing and the cannon is given an explosive
            // shot again.
            Assert.Contains("holds=ExplosiveShot", Run("wait 3", "show ShipA/Cannon"));
            Assert.Equal(1000f, GameObject.Find("ShipB").GetComponent<ShipHealth>().GetHealth());
            NoErrors();
        }
    }
}
