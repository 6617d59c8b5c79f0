// Stands in for the Unity player around the game: where the assets are, the device's settings, and the frame
// runner that the start (play/) and the tests drive.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Host
    {
        static string prefsFile;

        public static string AssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets");

        // PlayerPrefs are read from this file when it is set, and PlayerPrefs.Save writes it; null: no file.
        public static string PrefsFile
        {
            get { return prefsFile; }
            set { prefsFile = value; PlayerPrefs.Load(value); }
        }

        // Host name -> base URL on 127.0.0.1 for WWW.
        public static Dictionary<string, string> HostMap { get; set; } = new Dictionary<string, string>();
        public static List<Func<IEnumerable<string>>> ScreenExtras { get; set; } = new List<Func<IEnumerable<string>>>();
        public static int ScreenWidth { get; set; } = 1280;
        public static int ScreenHeight { get; set; } = 720;
        public static SystemLanguage Language { get; set; } = SystemLanguage.English;
        // Debug.LogError messages and exceptions thrown by game callbacks since the last Reset.
        public static List<string> Errors { get; } = new List<string>();

        public static event Action OnReset;

        public static void Reset()
        {
            Engine.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Clear();
            Application.Reset();
            Resources.Clear();
            GUI.Reset();
            Physics2D.Reset();
            Random.Reset();
            Cursor.visible = true;
            AudioListener.volume = 1;
            Screen.sleepTimeout = -2;
            Errors.Clear();
            OnReset?.Invoke();
        }

        public static void Frame() { Engine.Frame(); }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Engine.Step - 1e-3);
            for (int i = 0; i < frames; i++) Frame();
        }
    }
}
