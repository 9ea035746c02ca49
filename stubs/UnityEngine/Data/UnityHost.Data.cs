// Stand-in host members for Unity's data holders (not the engine): what the Unity player would be given
// (product name, version, prefs file) and what it shows outside the game (log lines, opened URLs, GUI labels, quit).
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class UnityHost
    {
        /// <summary>Every line Debug printed, warnings and errors prefixed "Warning: " / "Error: ".</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>The URLs Application.OpenURL was asked to open, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>The text of every GUI.Label drawn, in order.</summary>
        public static readonly List<string> GuiLabels = new List<string>();

        /// <summary>Set by Application.Quit; the host loop ends when it sees it.</summary>
        public static bool QuitRequested { get; set; }

        static UnityHost()
        {
            resetting += ResetData;
        }

        /// <summary>On Reset: empties the lists, forgets unsaved prefs (read again from the file) and the settings made.</summary>
        static void ResetData()
        {
            Log.Clear();
            OpenedUrls.Clear();
            GuiLabels.Clear();
            QuitRequested = false;
            PlayerPrefs.SetFile(PlayerPrefs.file);
            Application.targetFrameRate = -1;
            Application.hostPlatform = null;
            RenderSettings.skybox = null;
            RenderSettings.ambientLight = default(Color);
            GUI.skin = null;
        }

        /// <summary>The player settings' product name and version, as Application reports them.</summary>
        public static void SetApplication(string productName, string version)
        {
            Application.productName = productName;
            Application.version = version;
        }

        /// <summary>The platform the player runs on, as Application.platform reports it (a desktop one until set).</summary>
        public static void SetPlatform(RuntimePlatform platform)
        {
            Application.hostPlatform = platform;
        }

        /// <summary>The file PlayerPrefs reads on its next use and writes on Save.</summary>
        public static void SetPrefsFile(string path)
        {
            PlayerPrefs.SetFile(path);
        }
    }
}
