// Stand-in for Unity's scene manager (UnityEngine.SceneManagement), not Unity's code: a scene is a
// builder that the host registers under the scene's name, as the build settings list scenes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<string> loaded = new List<string>();

        /// <summary>The loaded scenes, in the order they were loaded.</summary>
        public static IReadOnlyList<string> Loaded => loaded;

        public static void Register(string name, Action builder) => builders[name] = builder;

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!builders.TryGetValue(sceneName, out Action build))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Engine.objects.Where(o => o.Scene != "DontDestroyOnLoad").ToList())
                {
                    Engine.Kill(go);
                }
                loaded.Clear();
                Engine.activeScene = sceneName;
            }
            loaded.Add(sceneName);
            Engine.building = sceneName;
            // Unlike Unity, where LoadScene and LoadSceneAsync finish the load on a later frame,
            // this stub builds and awakens the scene before returning, so the returned operation
            // is already done.
            build();
            Engine.building = null;
            Engine.Awaken();
            return new AsyncOperation();
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            if (!loaded.Remove(sceneName))
            {
                return null;
            }
            foreach (GameObject go in Engine.objects.Where(o => o.Scene == sceneName))
            {
                Object.Destroy(go);
            }
            return new AsyncOperation();
        }
    }
}
