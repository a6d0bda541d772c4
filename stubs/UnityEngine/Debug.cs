// Stand-in for the game engine: log messages go to standard error (none when DEBUG_LOG is "0").
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string prefix, object message)
        {
            if (Environment.GetEnvironmentVariable("DEBUG_LOG") != "0")
                Console.Error.WriteLine(prefix + message);
        }

        public static void Log(object message) { Write("", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        // Written even when DEBUG_LOG is "0".
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }
}
