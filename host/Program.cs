using System;
using UnityEngine;

namespace GameHost
{
    /// <summary>
    /// The start: opens the boot scene, then runs each typed line as a command until `quit`,
    /// the end of the input, or the game asking to quit. Closing quits the application, as
    /// closing its window does.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Host.Start();
            string line;
            while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Host.Execute(line);
            }
            if (!EngineLoop.QuitRequested) Application.Quit();
        }
    }
}
