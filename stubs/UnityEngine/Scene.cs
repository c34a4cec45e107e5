// Stand-in for the Unity engine's scene loading and events. The host registers each scene in build
// order as the method that builds it.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// The host's part: the scenes in build order.
        /// </summary>
        public static System.Action[] scenesInBuild = new System.Action[0];
        static Scene active;

        public static Scene GetActiveScene() => active;

        /// <summary>
        /// The scene's objects are destroyed at the end of the frame, then the scene is built.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => PlayerLoop.sceneToLoad = sceneBuildIndex;

        internal static void Build(int sceneBuildIndex)
        {
            active.buildIndex = sceneBuildIndex;
            scenesInBuild[sceneBuildIndex]();
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent<T0>
    {
        System.Action<T0> calls;

        public void AddListener(System.Action<T0> call) => calls += call;

        public void Invoke(T0 arg0) => calls?.Invoke(arg0);
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// The scripts import this namespace and use none of it.
    /// </summary>
    static class Namespace
    {
    }
}
