/*
 * Writes text to the Unity log only for levels below the threshold (3: levels 0–2).
 */
using UnityEngine;

public class Logger
{
    public static int level = 3;

    public static void Log(int _level, string text)
    {
        if (_level < level)
        {
            Debug.Log(text);
        }
    }
}
