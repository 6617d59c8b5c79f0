// Stands in for UnityEngine.Application: the running player, the scene name, quitting and opened links.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        internal static readonly List<string> OpenedUrls = new List<string>();
        internal static bool quit;

        public static string loadedLevelName { get; internal set; } = "";
        public static bool isEditor { get { return false; } }
        public static string streamingAssetsPath { get { return Path.Combine(Host.AssetsPath, "StreamingAssets"); } }
        public static SystemLanguage systemLanguage { get { return Host.Language; } }

        /// <summary>
        /// Only adds the URL to OpenedUrls; Unity opens it in the browser instead.
        /// </summary>
        public static void OpenURL(string url) { OpenedUrls.Add(url); }

        public static void Quit()
        {
            if (quit) return;
            quit = true;
            Engine.Quit();
        }

        internal static void Reset()
        {
            OpenedUrls.Clear();
            quit = false;
            loadedLevelName = "";
        }
    }
}
