using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Each test starts from an empty engine, as a scene would.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected EngineTest()
        {
            EngineHost.Reset();
        }

        public void Dispose()
        {
            EngineHost.SetResourcesPath(null);
            EngineHost.Reset();
        }

        /// <summary>Resources read from tests/Assembly-CSharp.Tests/Data/folder instead of src/Resources.</summary>
        protected static void UseResources(string folder, [CallerFilePath] string source = "")
        {
            EngineHost.SetResourcesPath(Path.Combine(Path.GetDirectoryName(source), "Data", folder));
        }

        /// <summary>Creates an inactive object with a component, so fields can be set before Awake as a scene does.</summary>
        protected static T Build<T>(string name, Transform parent = null) where T : Component
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            if (parent != null)
                go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }
    }
}
