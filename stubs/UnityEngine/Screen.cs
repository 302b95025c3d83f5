// A stand-in for the Unity engine, written for this project: the screen, a fixed 1024x768.
namespace UnityEngine
{
    public static class Screen
    {
        const int DefaultWidth = 1024;
        const int DefaultHeight = 768;

        public static int width
        {
            get { return DefaultWidth; }
        }

        public static int height
        {
            get { return DefaultHeight; }
        }
    }
}
