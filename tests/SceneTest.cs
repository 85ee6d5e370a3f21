using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SiegeSong.Tests
{
    /// <summary>
    /// Each test plays in a new example scene, with a save folder of its own, which the save
    /// list creates as the start does.
    /// </summary>
    public abstract class SceneTest
    {
        protected Scene Scene;
        protected string SaveFolder;

        protected SceneTest()
        {
            string dataPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
            SaveFolder = Path.Combine(dataPath, "SaveGameData");
            Scene = new Scene();
            Scene.List();
        }

        protected static void Near(float x, float y, float z, Vector3 actual)
        {
            Assert.Equal(x, actual.x, 2);
            Assert.Equal(y, actual.y, 2);
            Assert.Equal(z, actual.z, 2);
        }
    }
}
