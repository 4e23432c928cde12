// Stand-in for the Unity engine: scenes from the host's build list, async loads, and the prefs kept
// in memory for the run.
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }

        public string name { get; }
        public int buildIndex { get; }
    }

    /// <summary>A load asked for during a frame happens at its end; outside a frame, at once.</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() => Engine.activeScene;

        /// <summary>The loaded scene; another name gives build index -1.</summary>
        public static Scene GetSceneByName(string name) => name == Engine.activeScene.name ? Engine.activeScene : new Scene(name, -1);

        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex);
        public static void LoadScene(string sceneName) => Engine.RequestLoad(Engine.sceneNames.IndexOf(sceneName), sceneName);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.RequestLoad(Engine.sceneNames.IndexOf(sceneName), sceneName);
    }
}

namespace UnityEngine
{
    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public static class Application
    {
        public static AsyncOperation LoadLevelAsync(int index) => SceneManager.LoadSceneAsync(index);
    }

    public static class PlayerPrefs
    {
        public static int GetInt(string key, int defaultValue = 0) => Engine.prefs.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Engine.prefs[key] = value;
    }
}
