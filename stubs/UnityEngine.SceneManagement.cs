// Stand-in for the Unity engine's scene manager (UnityEngine.SceneManagement): Scene, SceneManager and
// LoadSceneMode. Scenes are the builders registered with EngineHost.RegisterScene; a load is queued
// and happens at the start of the next frame.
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
        internal SceneData data;

        public string name
        {
            get { return data == null ? null : data.name; }
        }

        /// <summary>The live root objects, in creation order.</summary>
        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            if (data != null)
            {
                foreach (GameObject go in data.roots)
                {
                    if (!go.destroyed)
                    {
                        roots.Add(go);
                    }
                }
            }
            return roots.ToArray();
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            Scene s = new Scene();
            s.data = Runtime.activeScene;
            return s;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        /// <summary>Single replaces every loaded scene; Additive adds one that is not made active.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Runtime.QueueLoad(sceneName, mode == LoadSceneMode.Additive);
        }
    }
}
