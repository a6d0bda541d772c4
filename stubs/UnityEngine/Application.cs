// Stand-in for the game engine: the application's version, language, frame rate, links and quitting.
using System;
using System.Globalization;

namespace UnityEngine
{
    public enum SystemLanguage { Czech = 7, English = 10, Russian = 30 }

    public static class Application
    {
        public static bool isQuitting;
        public static int targetFrameRate { get; set; } = -1;
        public static string version => "1.0";

        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "ru": return SystemLanguage.Russian;
                    case "cs": return SystemLanguage.Czech;
                    default: return SystemLanguage.English;
                }
            }
        }

        /// <summary>
        /// Prints the link to standard output instead of opening it in a browser as the engine
        /// does.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        public static void Quit() { isQuitting = true; }
    }
}
