/*
 * Gives each test a clean engine loop and its own temporary data folder, plus helpers that find
 * objects by path and tell whether they are shown. The loop and Application.RootDirectory are
 * static, so the assembly runs its tests one at a time.
 */
using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELDERA.Tests
{
    /// <summary>A fresh scene and data folder for each test, driven through the Player's own loop.</summary>
    public abstract class TestPlayer : IDisposable
    {
        /// <summary>
        /// Runs frames without real time, and its output is dropped.
        /// </summary>
        protected readonly Runner runner = new Runner { RealTime = false, Output = _ => { } };
        protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "veldera-test-" + Guid.NewGuid().ToString("N"));

        protected TestPlayer()
        {
            // Clears what an earlier test left in the loop before the data folder is set.
            EngineLoop.Reset();
            Application.RootDirectory = dataDir;
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            // An IOException while deleting is ignored, so teardown still finishes.
            try { Directory.Delete(dataDir, true); } catch (IOException) { }
        }

        protected static GameObject Find(string path) { return Runner.FindObject(path); }

        protected static T Get<T>(string path) where T : Component
        {
            GameObject go = Find(path);
            // Fails with the path in the message when no object is found.
            Assert.True(go != null, "no object " + path);
            return go.GetComponent<T>();
        }

        /// <summary>Is the object shown: active, and not hidden by a CanvasGroup on it?</summary>
        protected static bool Shown(string path)
        {
            GameObject go = Find(path);
            if (go == null || !go.activeInHierarchy) return false;
            // Only the object's own CanvasGroup counts here; a parent's group at alpha 0 is not
            // checked.
            CanvasGroup cg = go.GetComponent<CanvasGroup>();
            return cg == null || cg.alpha > 0;
        }
    }
}
