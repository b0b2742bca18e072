// Stand-in for Unity's scene manager (UnityEngine.SceneManagement): scenes come from a build list that
// the host registers, each a builder that makes the scene's objects in code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public class Scene
    {
        public string name;
        public int buildIndex;
        internal bool loaded;
    }

    public static class SceneManager
    {
        internal static readonly List<(string name, Action build)> buildList = new List<(string, Action)>();
        static readonly List<Scene> scenes = new List<Scene>();
        static Scene active;

        public static event Events.UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => active;

        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode = LoadSceneMode.Single) => new AsyncOperation(() => Load(index, mode));

        public static AsyncOperation UnloadSceneAsync(Scene scene) => new AsyncOperation(() => Unload(scene));

        static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                scenes.ToList().ForEach(Unload);
            // An index outside the build list throws here, where Unity logs an error and
            // LoadSceneAsync returns null.
            Scene scene = new Scene { name = buildList[index].name, buildIndex = index };
            Engine.building = scene;
            buildList[index].build();
            Engine.building = null;
            scenes.Add(scene);
            scene.loaded = true;
            Time.timeSinceLevelLoad = 0f;
            Engine.Awake(Engine.Live().Where(g => g.scene == scene));
            if (mode == LoadSceneMode.Single || active is null)
            {
                Scene previous = active;
                active = scene;
                activeSceneChanged?.Invoke(previous, scene);
            }
        }

        static void Unload(Scene scene)
        {
            foreach (GameObject g in Engine.Live().Where(g => g.scene == scene && g.transform.parent is null))
                Object.Destroy(g);
            scenes.Remove(scene);
            scene.loaded = false;
            // Unloading the last scene leaves no active scene here, where Unity refuses to unload
            // the last loaded scene.
            if (active == scene)
                active = scenes.FirstOrDefault();
        }

        internal static void Reset()
        {
            buildList.Clear();
            scenes.Clear();
            active = null;
            activeSceneChanged = null;
        }
    }
}
