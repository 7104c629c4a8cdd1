// Stand-in for Unity's SceneManager: scenes are the builders registered with Engine.RegisterScene; a load takes effect at the end of the frame.
namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode {
        Single = 0,
        Additive = 1
    }

    public struct Scene {
        int m_BuildIndex;
        string m_Name;

        internal Scene(int buildIndex, string name) {
            m_BuildIndex = buildIndex;
            m_Name = name;
        }

        public string name { get { return m_Name; } }

        public bool IsValid() {
            return m_Name != null;
        }
    }

    public static class SceneManager {
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) {
            Engine.LoadScene(s => s.buildIndex == sceneBuildIndex, sceneBuildIndex.ToString(), mode);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) {
            Engine.LoadScene(s => s.name == sceneName, sceneName, mode);
        }

        public static Scene GetActiveScene() {
            return Engine.activeScene;
        }
    }
}
