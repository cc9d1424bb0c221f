using System.IO;
using System.Linq;
using System.Reflection;
using HappyHarbor;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HappyHarbor.Tests
{
    /// <summary>Starts the game afresh, as `dotnet run --project host` does, and types commands into it.</summary>
    public abstract class Harness
    {
        readonly StringWriter output = new StringWriter();
        // The game's static fields as a new start of the program has them (the current layout, singletons...).
        static readonly (FieldInfo field, object value)[] gameStatics = typeof(GameManager).Assembly.GetTypes()
            .Where(t => !t.IsGenericTypeDefinition)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly)
            .Select(f => (f, f.GetValue(null))).ToArray();

        protected Harness()
        {
            // Restored before Boot, so each test starts from the first start's state.
            foreach (var (field, value) in gameStatics) field.SetValue(null, value);
            Engine.Out = output;
            // A fixed seed makes random events repeat from run to run.
            UnityEngine.Random.InitState(1);
            // Saved settings from an earlier test are dropped; Delete does nothing when the file
            // is missing.
            File.Delete("Settings.txt");
            Game.Boot();
        }

        /// <summary>Runs the commands and returns what they printed.</summary>
        protected string Run(params string[] commands)
        {
            // Cleared so only these commands' output is returned.
            output.GetStringBuilder().Clear();
            foreach (string command in commands) Game.Execute(command);
            return output.ToString();
        }

        protected static T Find<T>(string path) where T : Component
        {
            GameObject go = GameObject.Find(path);
            Assert.True(go != null, "no active object at " + path);
            return go.GetComponent<T>();
        }

        protected static void NoErrors()
        {
            Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
        }
    }
}
