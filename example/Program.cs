using System;
using UnityEngine;

// The start: builds the scene, then runs one typed command a line until quit or end of input.
public static class Program
{
    public static void Main()
    {
        Scene.Build();
        EngineLoop.Run(0.5f);
        string line;
        while (!Application.isQuitting && (line = Console.ReadLine()) != null)
        {
            string output = Commands.Run(line);
            if (output != "")
            {
                Console.WriteLine(output);
            }
        }
    }
}
