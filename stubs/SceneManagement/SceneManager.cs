// Stands in for UnityEngine.SceneManagement.SceneManager: the scene named is built from
// Host.AssetsPath/Scenes/NAME.json at the end of the frame.
using System.IO;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            if (!File.Exists(SceneLoader.ScenePath(sceneName)))
                throw new FileNotFoundException("Scene '" + sceneName + "' has no file " + SceneLoader.ScenePath(sceneName));
            Engine.PendingScene = sceneName;
        }
    }
}
