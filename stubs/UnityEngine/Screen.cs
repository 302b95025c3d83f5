// A stand-in for the Unity engine, written for this project: the screen, whose size the host sets
// (1024x768 until it does).
namespace UnityEngine
{
    public static class Screen
    {
        const int DefaultWidth = 1024;
        const int DefaultHeight = 768;

        static int s_width = DefaultWidth;
        static int s_height = DefaultHeight;

        public static int width
        {
            get { return s_width; }
        }

        public static int height
        {
            get { return s_height; }
        }

        /// <summary>
        /// Back to 1024x768, for a fresh world.
        /// </summary>
        internal static void ResetState()
        {
            s_width = DefaultWidth;
            s_height = DefaultHeight;
        }
    }
}
