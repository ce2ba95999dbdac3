// Stand-in for UnityEngine.Application; the setting GAME_DATA.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static bool QuitRequested;
        public static event Action Quitting;

        public static RuntimePlatform platform =>
            RuntimePlatform.Android;

        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "archery-game-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static NetworkReachability internetReachability =>
            NetworkReachability.ReachableViaLocalAreaNetwork;

        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static bool isEditor => false;
        public static bool isPlaying => true;

        /// <summary>
        /// Only logs the link in this stub; Unity has the system open it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        public static void Quit()
        {
            QuitRequested = true;
            Quitting?.Invoke();
        }
    }
}
