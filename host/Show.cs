/*
 * Walks the scene hierarchy depth first and prints one line per active object, indented two spaces
 * per level, with its world position and a short description of its components. With a null path
 * it starts from every active root and then adds a line for each gamepad whose rumble is nonzero;
 * otherwise it prints only the subtree under the object GameObject.Find returns. Descriptions come
 * from a table built once by reflection and looked up per component type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XInputDotNetPure;

namespace HappyHarbor
{
    /// <summary>
    /// The host's `show`: the active objects with their position and what a person would see of them.
    /// Any static method named Describe in the host, taking one component and returning a string, adds to it.
    /// </summary>
    public static class Show
    {
        /// <summary>
        /// Scans every type in the assembly, private methods included, and keys each Describe
        /// method by its parameter type; ToDictionary throws if two such methods take the same
        /// type, which fails the type initializer.
        /// </summary>
        static readonly Dictionary<Type, MethodInfo> describers = typeof(Show).Assembly.GetTypes()
            .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(m => m.Name == "Describe" && m.ReturnType == typeof(string) && m.GetParameters().Length == 1)
            .ToDictionary(m => m.GetParameters()[0].ParameterType);

        public static void Print(string path)
        {
            if (path == null)
            {
                // An inactive object is skipped together with its whole subtree, here for roots
                // and below for children.
                foreach (GameObject root in Engine.Roots().Where(g => g.activeSelf)) Print(root.transform, 0);
                foreach (PlayerIndex pad in Enum.GetValues(typeof(PlayerIndex)))
                {
                    var (left, right) = GamePad.GetVibration(pad);
                    if (left != 0 || right != 0) Engine.Print("pad " + pad + " rumble " + F(left) + " " + F(right));
                }
                return;
            }
            GameObject go = GameObject.Find(path);
            // GameObject.Find only finds active objects, so an inactive path reports nothing
            // found.
            if (go == null) Engine.Print("no active object at " + path);
            else Print(go.transform, 0);
        }

        static void Print(Transform t, int depth)
        {
            var parts = new List<string> { new string(' ', depth * 2) + t.name, V(t.position) };
            foreach (Component c in t.GetComponents<Component>())
            {
                // Climbs from the component's own type towards Component, so a describer for a
                // base class also covers subclasses; the break keeps only the nearest match.
                for (Type type = c.GetType(); type != null && type != typeof(Component); type = type.BaseType)
                    if (describers.TryGetValue(type, out MethodInfo m))
                    {
                        string s = (string)m.Invoke(null, new object[] { c });
                        // A describer may return null or empty to stay silent, as the AudioSource
                        // one does when nothing plays.
                        if (!string.IsNullOrEmpty(s)) parts.Add(s);
                        break;
                    }
            }
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == t.gameObject) parts.Add("[selected]");
            Engine.Print(string.Join("  ", parts));
            foreach (Transform child in t)
                if (child.gameObject.activeSelf) Print(child, depth + 1);
        }

        /// <summary>
        /// At most two decimals, trailing zeros dropped and a dot as separator whatever the
        /// culture: 2f gives "2", 1.5f gives "1.5", 0.126f gives "0.13".
        /// </summary>
        public static string F(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
        public static string V(Vector3 v) { return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")"; }
        public static string C(Color c) { return "rgb(" + F(c.r) + ", " + F(c.g) + ", " + F(c.b) + ")"; }

        static string Describe(Text t) { return "text=\"" + t.text + "\""; }
        static string Describe(Slider s) { return "slider=" + F(s.value); }
        static string Describe(Toggle t) { return "toggle=" + (t.isOn ? "on" : "off"); }
        /// <summary>
        /// The fill is shown only when partial, below 1.
        /// </summary>
        static string Describe(Image i) { return "image=" + (i.sprite == null ? "none" : i.sprite.name) + (i.fillAmount < 1 ? " fill=" + F(i.fillAmount) : ""); }
        static string Describe(AudioSource a) { return a.isPlaying && a.clip != null ? "playing=" + a.clip.name + " volume=" + F(a.volume) : null; }
        /// <summary>
        /// Only the first shared material's colour is reported; a disabled renderer or one with no
        /// materials reads as hidden.
        /// </summary>
        static string Describe(MeshRenderer r) { return r.enabled && r.sharedMaterials.Length > 0 ? "color=" + C(r.sharedMaterials[0].color) : "hidden"; }
    }
}
