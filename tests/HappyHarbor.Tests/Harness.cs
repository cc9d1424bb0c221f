using System.IO;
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

        protected Harness()
        {
            Engine.Out = output;
            UnityEngine.Random.InitState(1);
            File.Delete("Settings.txt");
            Game.Boot();
        }

        /// <summary>Runs the commands and returns what they printed.</summary>
        protected string Run(params string[] commands)
        {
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
