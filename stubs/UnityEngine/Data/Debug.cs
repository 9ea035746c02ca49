// Stand-in for Unity's Debug (not the engine): prints each message to the console and keeps it in UnityHost.Log,
// warnings and errors with a "Warning: " / "Error: " prefix.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }

        static void Write(string prefix, object message)
        {
            string line = prefix + (message == null ? "Null" : message.ToString());
            lock (UnityHost.Log)
            {
                UnityHost.Log.Add(line);
            }
            Console.WriteLine(line);
        }
    }
}
