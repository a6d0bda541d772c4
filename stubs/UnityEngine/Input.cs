// Stand-in for the game engine: keys pressed, set by the start for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        // GetKeyDown(key) is true during the next frame only.
        public static void SetKeyDown(KeyCode key) { down.Add(key); }

        // Called by EngineLoop.Frame at the end of each frame.
        public static void ClearFrame() { down.Clear(); }
    }
}
