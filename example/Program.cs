// The example: does the engine's part for the game's scripts. It builds the scene, runs frames of
// 1/60 s and feeds the commands typed on standard input (see README.md).
using System;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            Commands.Boot();
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Commands.Execute(line);
            }
        }
    }
}
