// Stand-in for Unity's Application and its enums (not the engine): a desktop player (or the platform the host names) that is always playing;
// product name and version come from the host; OpenURL records and prints the URL; Quit asks the host loop to end.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsPlayer,
        IPhonePlayer,
        LinuxPlayer,
        tvOS
    }

    public enum SystemLanguage
    {
        Chinese,
        English,
        French,
        German,
        Indonesian,
        Italian,
        Japanese,
        Korean,
        Portuguese,
        Russian,
        Spanish,
        Turkish,
        ChineseSimplified
    }

    public static class Application
    {
        /// <summary>The platform the host names, else the desktop player of the system this runs on.</summary>
        public static RuntimePlatform platform
        {
            get
            {
                if (hostPlatform.HasValue) return hostPlatform.Value;
                if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
                return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        internal static RuntimePlatform? hostPlatform;

        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string productName { get; internal set; } = "";
        public static string version { get; internal set; } = "";

        public static void OpenURL(string url)
        {
            UnityHost.OpenedUrls.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            UnityHost.QuitRequested = true;
        }
    }
}
