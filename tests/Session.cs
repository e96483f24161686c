/*
 * Runs the game in-process for tests. Each Session points the persistent data path at its own
 * folder, resets the engine, and restores the game assembly's static fields to the values first
 * seen. It then routes output into Lines and seeds Random before booting. Do executes text
 * commands and returns only the lines they printed, failing on any exception or error line.
 * Parallel test runs are disabled because the engine and statics are shared by every session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>One run of the example on a data folder: a fresh engine, the game's statics as at launch.</summary>
    public sealed class Session
    {
        /// <summary>
        /// Holds the values of every static field in the game assembly that is neither const nor
        /// readonly, as captured by the first Session.
        /// </summary>
        static Dictionary<FieldInfo, object> initialStatics;

        public readonly string DataPath;
        public readonly List<string> Lines = new List<string>();

        public Session(string dataPath = null, int seed = 1, Action before = null)
        {
            // Without a given path, each session gets a new empty folder, so saved data starts
            // blank. Relaunch passes the old path to keep what was saved.
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "wire-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
            // The before action runs after the reset and before Boot, so anything it saves is
            // present when the game launches.
            Engine.Reset();
            RestoreStatics();
            Engine.Output = Lines.Add;
            UnityEngine.Random.InitState(seed);
            before?.Invoke();
            Commands.Boot();
        }

        /// <summary>The next run of the game on the same data folder.</summary>
        public Session Relaunch(int seed = 1, Action before = null) => new Session(DataPath, seed, before);

        static void RestoreStatics()
        {
            var fields = typeof(Assets.Scripts.GameState).Assembly.GetTypes()
                .Where(t => !t.IsGenericTypeDefinition)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly);
            if (initialStatics == null)
            {
                // The first call only records the values, since no game code has run yet.
                initialStatics = fields.ToDictionary(f => f, f => f.GetValue(null));
                return;
            }
            // Later sessions write the recorded values back, undoing what earlier runs changed.
            foreach (var kv in initialStatics) kv.Key.SetValue(null, kv.Value);
        }

        /// <summary>Runs the commands and returns what they printed.</summary>
        public List<string> Do(params string[] commands)
        {
            // Marks where this call's output begins, so earlier lines are neither returned nor
            // checked.
            int start = Lines.Count;
            foreach (var c in commands) Commands.Execute(c);
            var printed = Lines.Skip(start).ToList();
            Assert.DoesNotContain(printed, l => l.StartsWith("exception") || l.StartsWith("error"));
            return printed;
        }

        /// <summary>The value of a line "name: value" that show printed.</summary>
        public static string Value(List<string> lines, string name) =>
            lines.LastOrDefault(l => l.StartsWith(name + ": "))?.Substring(name.Length + 2);

        public List<string> Show() => Do("show");
    }
}
