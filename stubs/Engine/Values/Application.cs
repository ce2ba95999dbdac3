// Stand-in for UnityEngine.Application; settings GAME_PLATFORM, GAME_DATA, GAME_OFFLINE.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static bool QuitRequested;
        public static event Action Quitting;

        public static RuntimePlatform platform =>
            Enum.TryParse(Environment.GetEnvironmentVariable("GAME_PLATFORM"), true, out RuntimePlatform p) ? p : RuntimePlatform.Android;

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
            Environment.GetEnvironmentVariable("GAME_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;

        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static bool isEditor => false;
        public static bool isPlaying => true;

        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        public static void Quit()
        {
            QuitRequested = true;
            Quitting?.Invoke();
        }
    }
}
