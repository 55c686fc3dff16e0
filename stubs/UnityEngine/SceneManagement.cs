// Plain stand-in for UnityEngine.SceneManagement: a scene is made by the builder that the host registered
// for its name (Engine.RegisterScene); the objects made meanwhile are its roots. A scene with no builder
// logs Unity's "not in the build" error and gives null.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }

        public string name { get { return m_Data != null ? m_Data.name : null; } }
        public bool isLoaded { get { return m_Data != null && m_Data.loaded; } }
        public int handle { get { return m_Data != null ? m_Data.handle : 0; } }
        public GameObject[] GetRootGameObjects() { return m_Data == null ? new GameObject[0] : Engine.RootsOf(m_Data); }

        public override bool Equals(object other) { return other is Scene s && s.m_Data == m_Data; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        public static int sceneCount { get { return Engine.s_Scenes.Count; } }
        public static Scene GetSceneAt(int index) { return new Scene(Engine.s_Scenes[index]); }
        public static Scene GetSceneByName(string name) { return new Scene(Engine.s_Scenes.FirstOrDefault(s => s.name == name)); }

        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName, LoadSceneMode.Single, true); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Engine.LoadScene(sceneName, mode, false); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return Engine.UnloadScene(Engine.s_Scenes.FirstOrDefault(s => s.name == sceneName)); }
    }
}
