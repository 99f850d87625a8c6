// Stand-in for Unity's SceneManagement (Unity can't run here): one scene, built by the host's scene builder (EngineHost.SetSceneBuilder).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name => "Main";
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();

        // As in Unity, the load happens at the start of the next frame: all but DontDestroyOnLoad objects go, the scene is built again.
        public static void LoadScene(string sceneName) => EngineHost.RequestLoadScene();
    }
}
