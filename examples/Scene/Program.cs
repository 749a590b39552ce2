using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The host's part: builds the scene as the engine would load it, runs frames and takes typed commands.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string values = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "values.json");
        Scene.Build(values);
        Engine.Step();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit")
            {
                break;
            }
            string output = Host.Run(line);
            if (!string.IsNullOrEmpty(output))
            {
                Console.WriteLine(output);
            }
        }
        Engine.Quit();
    }
}
