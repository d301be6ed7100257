// Stand-in for Unity's Application: data folders on this machine (settable), Quit asks the host's frame loop to end,
// OpenURL only logs (no browser).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string persistent, streaming;

        public static string persistentDataPath
        {
            get
            {
                if (persistent == null)
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    persistent = Path.Combine(string.IsNullOrEmpty(home) ? Path.GetTempPath() : home, ".unity-standin", "Assembly-CSharp");
                }
                Directory.CreateDirectory(persistent);
                return persistent;
            }
            set => persistent = value;
        }

        public static string streamingAssetsPath
        {
            get => streaming ??= Path.Combine(RepoRoot() ?? Directory.GetCurrentDirectory(), "StreamingAssets");
            set => streaming = value;
        }

        // the folder holding Assembly-CSharp.csproj, found from the current directory or from this assembly's place
        static string RepoRoot()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "Assembly-CSharp.csproj"))) return d.FullName;
            return null;
        }

        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        public static void Quit() => UnityHost.QuitRequested = true;
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }
}
