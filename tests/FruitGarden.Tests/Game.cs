using System;
using System.IO;
using FruitGarden.Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FruitGarden.Tests
{
    /// <summary>
    /// A fresh game on an empty PlayerPrefs file (or on the given one), driven through the host's Player.
    /// </summary>
    public sealed class Game : IDisposable
    {
        public readonly string Prefs = Path.Combine(Path.GetTempPath(), "fruitgarden-" + Guid.NewGuid() + ".json");
        private readonly StringWriter output = new StringWriter();
        private readonly Player player;
        private readonly int errors = Engine.Errors;

        public Game(string prefs = null)
        {
            Prefs = prefs ?? Prefs;
            player = new Player(output, Prefs);
        }

        /// <summary>Errors the game logged since it started (exceptions in messages, coroutines, commands).</summary>
        public int Errors => Engine.Errors - errors;

        /// <summary>Runs the commands and returns what they printed.</summary>
        public string Run(params string[] commands)
        {
            output.GetStringBuilder().Clear();
            foreach (string command in commands)
            {
                player.Execute(command);
            }
            return output.ToString();
        }

        public void Dispose()
        {
            File.Delete(Prefs);
        }
    }
}
