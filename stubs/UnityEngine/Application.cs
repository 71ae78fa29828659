// Stand-in for UnityEngine's Time, Application, QualitySettings, Screen and Input (the Unity engine cannot run
// here). Time moves only through Player.Tick; the paths are settable so the host and tests can move them.
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        // Summed in double so long runs keep their precision.
        internal static double now;

        public static float time
        {
            get { return (float)now; }
        }

        public static float deltaTime { get; internal set; }
    }

    public static class Application
    {
        private static string streamingPath;

        public static string dataPath { get; set; } = Path.GetFullPath("./Assets");

        // Follows dataPath unless set.
        public static string streamingAssetsPath
        {
            get { return streamingPath ?? dataPath + "/StreamingAssets"; }
            set { streamingPath = value; }
        }

        public static string persistentDataPath { get; set; } = Path.GetFullPath("./Persistent");

        public static string productName { get; set; } = "ETModel";

        public static bool runInBackground { get; set; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; } = -2;
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
    }
}
