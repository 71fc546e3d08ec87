using System;
using UnityEngine;

/// <summary>
/// The start: builds the scene "logo" and goes on as the game does, reading one command a line
/// (see Commands.Help) until the input ends or the game quits.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Console.WriteLine(Commands.Help);
        Commands.Start(Environment.TickCount);
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var output = Commands.Run(line);
            if (output.Length > 0) Console.WriteLine(output);
        }
    }
}
