using UnityEngine;
using UnityEngine.SceneManagement;

// The engine stand-in is static: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    // A fresh engine with the scene Assets/Scenes/NAME.json built (it is built at the end of the first frame).
    public static void Scene(string name)
    {
        Host.Reset();
        SceneManager.LoadScene(name);
        Host.Frame();
    }
}
