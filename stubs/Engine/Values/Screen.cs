// Stand-in for UnityEngine.Screen: a portrait phone screen (the game's design size 1080x1920).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }
}
