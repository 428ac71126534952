using System;
using System.IO;
using Example;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts a fresh world from the example host's scenes and reads what it printed;
    /// an exception inside the game's code fails the test.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        private readonly StringWriter output = new StringWriter();
        private readonly TextWriter original = Console.Out;

        protected SceneTest()
        {
            Console.SetOut(output);
        }

        protected string Output => output.ToString();

        protected static void Boot(string scene) => Commands.Boot(scene);

        /// <summary>Loads a scene after setting the prefs that it reads at its start.</summary>
        protected static void Load(string scene, params string[] prefs)
        {
            Boot("Intro");
            Run(prefs);
            Run("load " + scene);
        }

        protected static void Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                Commands.Run(line);
            }
        }

        protected static GameObject Find(string name) => Scene.Find(name);

        protected static string Text(string name) => Find(name).GetComponent<TextMeshProUGUI>().text;

        protected static bool Shown(string name) => Find(name).activeInHierarchy;

        protected static T Get<T>() where T : Component => Scene.Get<T>();

        public void Dispose()
        {
            Console.SetOut(original);
            Assert.Empty(Host.Errors);
        }
    }
}
