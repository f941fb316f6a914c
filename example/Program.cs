/*
 * Runs the app from the console. It starts the host with the address TimeServer.Start returns,
 * then reads one command per line and runs each one. The loop ends when input runs out or a
 * command asks to quit. A failing command prints its exception message, and the loop goes on to
 * the next line.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Starts the scene (TimeSync asks the time-server stand-in on this machine) and reads commands:
/// click NAME | down X Y | move X Y | up | back | wait SECONDS | show | quit.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Host.Start(TimeServer.Start());
        string line;
        // The quit flag is tested before each read, so after "quit" the loop ends without waiting
        // for another line. A null from ReadLine, at end of input, also ends it.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            try
            {
                Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + e.Message);
            }
        }
    }

    private static void Run(string[] words)
    {
        // Parsing with the invariant culture means "1.5" works whatever the locale is. A missing
        // word throws an index exception, which Main catches and prints.
        var number = new Func<int, float>(i => float.Parse(words[i], CultureInfo.InvariantCulture));
        // An empty or all-space line maps to "", which does nothing instead of printing the help
        // text.
        switch (words.Length == 0 ? "" : words[0])
        {
            case "click":
                if (!Host.Click(words[1]))
                {
                    Console.WriteLine("No active button " + words[1]);
                }
                break;
            case "down":
            case "move":
                Host.Finger(true, number(1), number(2));
                break;
            case "up":
                // "up" takes no coordinates; it releases at the current Input.mousePosition.
                Host.Finger(false, Input.mousePosition.x, Input.mousePosition.y);
                break;
            case "back":
                Host.Back();
                break;
            case "wait":
                Engine.Run(number(1));
                break;
            case "show":
                Console.Write(Host.Show());
                break;
            case "quit":
                Engine.QuitRequested = true;
                break;
            case "":
                break;
            default:
                Console.WriteLine("Commands: click NAME, down X Y, move X Y, up, back, wait SECONDS, show, quit");
                break;
        }
    }
}
