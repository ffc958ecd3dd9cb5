// Stand-in for the Unity engine's scene loading: the host registers a builder for each build index.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static readonly List<(int index, LoadSceneMode mode, AsyncOperation operation)> pending = new List<(int, LoadSceneMode, AsyncOperation)>();
        static int active = -1;

        /// <summary>
        /// For the host: the code that builds the scene of this build index.
        /// </summary>
        public static void Register(int buildIndex, Action build) => builders[buildIndex] = build;

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var operation = new AsyncOperation();
            pending.Add((sceneBuildIndex, mode, operation));
            return operation;
        }

        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene { buildIndex = buildIndex };
        public static Scene GetActiveScene() => new Scene { buildIndex = active };

        public static bool SetActiveScene(Scene scene)
        {
            active = scene.buildIndex;
            return true;
        }

        /// <summary>
        /// Builds the scenes asked for since the last frame; Single first destroys every loaded object.
        /// </summary>
        internal static void LoadPending()
        {
            var loads = pending.ToArray();
            pending.Clear();
            foreach (var (index, mode, operation) in loads)
            {
                if (!builders.TryGetValue(index, out var build))
                {
                    Debug.LogError("Scene with build index " + index + " couldn't be loaded");
                    continue;
                }
                if (mode == LoadSceneMode.Single)
                {
                    Engine.DestroyAll();
                    active = index;
                }
                Engine.building = true;
                Engine.hold++;
                try
                {
                    build();
                }
                finally
                {
                    Engine.hold--;
                }
                Engine.EndBuild();
                operation.isDone = true;
            }
        }
    }
}
