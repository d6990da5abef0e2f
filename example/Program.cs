/*
 * Drives the scripts by hand from the console. It loads them into the stub host, then reads one
 * command per line and passes it on. After each ped, key or frame it prints the calls the scripts
 * logged and the world lines that changed. Print clears the shared Host log after reading it, and
 * a pressed control is only seen by the next tick.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GTA;
using GTA.Math;

namespace Executions.Example
{
    /// <summary>
    /// Plays the script host's part: loads the scripts, then reads typed commands and prints what
    /// the scripts asked of the game and what changed in the world.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The calls from the previous print; if a print repeats them exactly, it shows one summary
        /// line instead.
        /// </summary>
        static List<string> lastCalls = new List<string>();
        /// <summary>
        /// The state lines from the previous print, so only lines that are new or changed get
        /// printed.
        /// </summary>
        static List<string> lastStates = new List<string>();

        static void Main()
        {
            // The host's working folder is where scripts\Executions.ini is found.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Host.Load(Assembly.LoadFrom("Executions.dll"));
            Console.WriteLine("scripts: " + string.Join(", ", Host.Scripts.Select(s => s.GetType().Name)));
            Print("start");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Blank input splits into nothing, so FirstOrDefault gives null and the default
                // case shows the usage text.
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    switch (words.FirstOrDefault())
                    {
                        case "ped":
                            // The invariant culture reads 1.5 with a dot in any locale. Fewer than
                            // three numbers throws IndexOutOfRangeException and shows usage; any
                            // extra numbers are ignored.
                            float[] xyz = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                            Host.PlacePed(new Vector3(xyz[0], xyz[1], xyz[2]));
                            Print(line);
                            break;
                        case "key":
                            // Names match case-insensitively, so "key j" raises Keys.J on every
                            // script at once, without running a frame.
                            Host.KeyDown((Keys)Enum.Parse(typeof(Keys), words[1], true));
                            Print(line);
                            break;
                        case "control":
                            // The control is only queued: the next tick's frame sees it and then
                            // clears it, so nothing is printed here.
                            Game.Pressed.Add((GTA.Control)Enum.Parse(typeof(GTA.Control), words[1], true));
                            break;
                        case "tick":
                            // "tick" alone runs one frame and "tick 3" runs three, each with its
                            // own print; zero or a negative count runs none.
                            for (int i = words.Length > 1 ? int.Parse(words[1]) : 1; i > 0; i--)
                            {
                                Host.Frame();
                                Print($"frame at {Game.Time} ms");
                            }
                            break;
                        default:
                            throw new FormatException();
                    }
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
                {
                    Console.WriteLine("commands: ped X Y Z | key NAME | control NAME | tick [N]");
                }
            }
        }

        #region Output
        /// <summary>
        /// The calls made since the last print, then each ped, pickup and camera line that changed.
        /// </summary>
        static void Print(string heading)
        {
            Console.WriteLine(heading);
            // The count check keeps an empty log from being reported as a repeat of an earlier
            // empty one.
            if (Host.Log.Count > 0 && Host.Log.SequenceEqual(lastCalls))
                Console.WriteLine($"  (the same {Host.Log.Count} calls as before)");
            else
                Host.Log.ForEach(call => Console.WriteLine("  " + call));
            lastCalls = Host.Log.ToList();
            Host.Log.Clear();

            var states = World.Peds.Select(p => p.State)
                .Concat(World.Pickups.Select(p => $"pickup: {p.Description} at {p.Position}"))
                .Append("camera: " + (World.RenderingCamera?.ToString() ?? "gameplay")).ToList();
            states.Except(lastStates).ToList().ForEach(s => Console.WriteLine("  " + s));
            lastStates = states;
        }
        #endregion
    }
}
