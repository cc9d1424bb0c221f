/*
 * Boots the engine and then drives it from console text. Boot resets the engine, registers layers
 * and four scenes, creates the sound resources and the item catalogue inside Engine.Author, loads
 * "MainMenu" and runs 0.1 seconds. Main then feeds each input line to Execute until the game quits
 * or input ends. Execute turns the first word into an engine action, resolves object paths through
 * Locate (a name with an optional "#N" suffix), and prints a message for malformed lines instead
 * of throwing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace HappyHarbor
{
    /// <summary>The engine's part: registers the scenes and resources, starts the first scene and runs typed commands.</summary>
    public static class Game
    {
        public static void Boot()
        {
            Engine.Reset();
            Layers.Register();
            Engine.RegisterScene("MainMenu", MainMenuScene.Build);
            Engine.RegisterScene("artScene", MatchScene.Build);
            Engine.RegisterScene("VictoryMenu", VictoryScene.Build);
            Engine.RegisterScene("Tutorial", TutorialScene.Build);
            Engine.Author(() => { Assets.RegisterResources(); Items.Create(); });
            Engine.LoadFirstScene("MainMenu");
            Engine.Run(0.1f);
        }

        /// <summary>Runs one command line; false when the game has quit.</summary>
        public static bool Execute(string line)
        {
            // A null separator splits on any whitespace, and empty entries are dropped, so "
            // press   A " gives ["press", "A"].
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // A blank line does nothing, but it still reports whether a quit has been requested.
            if (words.Length == 0) return !Engine.QuitRequested;
            // arg is null when only the verb is given. Number(null) then throws
            // ArgumentNullException, which the catch below turns into "bad command".
            string arg = words.Length > 1 ? words[1] : null;
            try
            {
                switch (words[0])
                {
                    case "wait": Engine.Run(Number(arg)); break;
                    // "press" and "key" are the same verb: the key is pressed, then one engine
                    // step runs.
                    case "press": case "key": Engine.Press(arg); Engine.Step(); break;
                    case "hold": Engine.Hold(arg); break;
                    case "release": Engine.Release(arg); break;
                    // "axis" needs a third word. Without it, words[2] throws
                    // IndexOutOfRangeException, which the catch reports.
                    case "axis": Engine.SetAxis(arg, Number(words[2])); break;
                    // Find has already printed a message when nothing matches, and it returns
                    // null, so ?. skips the call.
                    case "select": Engine.Guard(() => Find<Selectable>(arg)?.Select()); break;
                    case "click": Engine.Guard(() => Find<Button>(arg)?.Press()); break;
                    case "set": Engine.Guard(() => Set(arg, words[2])); break;
                    case "show": Show.Print(arg); break;
                    case "scene": Engine.Print(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name); break;
                    default: Engine.Print("unknown command: " + words[0]); break;
                }
            }
            catch (Exception e) when (e is ArgumentNullException || e is FormatException || e is IndexOutOfRangeException)
            {
                Engine.Print("bad command: " + line.Trim());
            }
            return !Engine.QuitRequested;
        }

        /// <summary>
        /// The invariant culture makes "0.5" parse with a dot whatever the machine's locale.
        /// </summary>
        static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static T Find<T>(string path) where T : Component
        {
            GameObject go = Locate(path);
            T c = go == null ? null : go.GetComponent<T>();
            if (c == null) Engine.Print("no active " + typeof(T).Name + " at " + path);
            return c;
        }

        /// <summary>PATH, or PATH#N: the Nth active object of that name beside it (copies of one prefab share a name).</summary>
        static GameObject Locate(string path)
        {
            int hash = path.LastIndexOf('#');
            GameObject first = GameObject.Find(hash < 0 ? path : path.Substring(0, hash));
            if (hash < 0 || first == null) return first;
            // Example: for "Slot#2", the first "Slot" is found, then its siblings (or the scene
            // roots if it has no parent) are walked, and the second active object named "Slot" is
            // returned. n counts down and a match is returned at zero. With fewer matches the
            // result is null, and a non-number after '#' throws FormatException.
            int n = int.Parse(path.Substring(hash + 1));
            foreach (GameObject g in first.transform.parent == null ? Engine.Roots() : first.transform.parent.Cast<Transform>().Select(t => t.gameObject))
                if (g.name == first.name && g.activeInHierarchy && --n == 0) return g;
            return null;
        }

        static void Set(string path, string value)
        {
            GameObject go = Locate(path);
            Slider slider = go == null ? null : go.GetComponent<Slider>();
            Toggle toggle = go == null ? null : go.GetComponent<Toggle>();
            // A Slider takes precedence when the object has both components. A Toggle is switched
            // on only by "on", "true" or "1"; any other value turns it off.
            if (slider != null) slider.value = Number(value);
            else if (toggle != null) toggle.isOn = value == "on" || value == "true" || value == "1";
            else Engine.Print("no active Slider or Toggle at " + path);
        }

        public static void Main()
        {
            Boot();
            string line;
            // The loop stops on a quit request or when ReadLine returns null at the end of input.
            while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
                Execute(line);
        }
    }
}
