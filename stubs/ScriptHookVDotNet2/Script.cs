// Stand-in for the game's script host (v2 API): scripts, their settings file, and the host's own part
// (loading scripts, running frames, the log of what the scripts asked of the game).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GTA.Math;

namespace GTA
{
    public abstract class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;

        /// <summary>
        /// Game time moves on by ms; no other script runs meanwhile here.
        /// </summary>
        public static void Wait(int ms)
        {
            Game.Time += ms;
        }

        public static void Yield()
        {
            Wait(0);
        }

        internal void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);

        internal void RaiseKeyDown(Keys key) => KeyDown?.Invoke(this, new KeyEventArgs(key));
    }

    public class ScriptSettings
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static ScriptSettings Load(string filename)
        {
            var settings = new ScriptSettings();
            string path = filename.Replace('\\', Path.DirectorySeparatorChar);
            if (!File.Exists(path)) return settings;

            string section = "";
            foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2).Trim();
                else if (equals > 0)
                    settings.values[section + "]" + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
            }
            return settings;
        }

        public T GetValue<T>(string section, string name, T defaultvalue)
        {
            if (!values.TryGetValue(section + "]" + name, out string text)) return defaultvalue;
            try
            {
                return typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), text, true) : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                return defaultvalue;
            }
        }
    }

    /// <summary>
    /// The host's own part: what the example and the tests drive.
    /// </summary>
    internal static class Host
    {
        internal const int FrameLength = 50;
        internal const int SpeechLength = 2000;
        /// <summary>
        /// Every native, scaleform and control call, until the reader clears it.
        /// </summary>
        internal static readonly List<string> Log = new List<string>();
        internal static List<Script> Scripts = new List<Script>();

        /// <summary>
        /// A new world, the player at the origin holding a gun, then one instance of every public
        /// Script subclass in the assembly.
        /// </summary>
        internal static void Load(Assembly assembly)
        {
            Game.Pressed.Clear();
            World.Peds.Clear();
            World.Pickups.Clear();
            World.RenderingCamera = null;
            Game.Player = new Player { Character = PlacePed(Vector3.Zero, "player") };
            Game.Player.Character.Armed = true;
            Log.Clear();
            Scripts = assembly.GetTypes().Where(t => t.IsPublic && !t.IsAbstract && t.IsSubclassOf(typeof(Script)))
                .Select(t => (Script)Activator.CreateInstance(t)).ToList();
        }

        internal static Ped PlacePed(Vector3 position, string name = null)
        {
            var ped = new Ped(name ?? "ped " + World.Peds.Count) { Position = position };
            World.Peds.Add(ped);
            return ped;
        }

        /// <summary>
        /// Logs a call as name(arguments), strings in quotes.
        /// </summary>
        internal static void Record(string name, params object[] arguments)
        {
            Log.Add(name + "(" + string.Join(", ", arguments.Select(a => a is string ? "\"" + a + "\"" : Convert.ToString(a, CultureInfo.InvariantCulture))) + ")");
        }

        internal static void KeyDown(Keys key) => Scripts.ForEach(s => s.RaiseKeyDown(key));

        /// <summary>
        /// One frame: the clock moves on, every script ticks, then pressed controls are released.
        /// </summary>
        internal static void Frame()
        {
            Game.Time += FrameLength;
            Scripts.ForEach(s => s.RaiseTick());
            Game.Pressed.Clear();
        }
    }
}
