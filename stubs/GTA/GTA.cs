// Stand-in for GTA IV and its script host ScriptHookDotNet, which can't be had here: only the members that
// Blaze Wing calls. The host's bookkeeping is done for real; the game's screen and renderer are the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace GTA
{
    public enum GameEpisode { GTAIV, TLAD, TBoGT }

    public enum RelationshipGroup { Player, Civillian_Male, Civillian_Female, Medic, Fireman, Bum, Prostitute, Special, Cop, Criminal }

    public enum Bone { Right_Hand }

    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public float DistanceTo(Vector3 other)
        {
            return (float)Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y) + (Z - other.Z) * (Z - other.Z));
        }
    }

    public struct Model { public int Hash; }

    public class AnimationSet
    {
        public string Name;

        public AnimationSet(string name) { Name = name; }
    }

    public class Animation
    {
        public void Play(AnimationSet set, string name, float speed)
        {
            Console.WriteLine("Animation " + set.Name + " " + name);
        }
    }

    public class Ped
    {
        public Model Model;
        public string CurrentRoom = "";
        public RelationshipGroup RelationshipGroup;
        public Vector3 Position;
        public int Health;
        public bool isInCombat, isShooting, isRequiredForMission, isOnFire, Invincible, PreventRagdoll;
        public Animation Animation = new Animation();

        public bool isDead { get { return Health <= 0; } }

        public bool isInVehicle() { return false; } // the stand-in world has no vehicles

        /// <summary>
        /// Gives the ped's own position for any bone in this stub, unlike ScriptHookDotNet, where
        /// it gives that bone's place in the world.
        /// </summary>
        public Vector3 GetBonePosition(Bone bone) { return Position; }
    }

    public class Player { public Ped Character = new Ped(); }

    public static class World
    {
        // The peds that the host puts in the world.
        public static List<Ped> Peds = new List<Ped>();

        public static Ped[] GetPeds(Vector3 position, float radius)
        {
            return Peds.Where(p => p.Position.DistanceTo(position) <= radius).ToArray();
        }
    }

    public static class Game
    {
        public static GameEpisode CurrentEpisode;

        /// <summary>
        /// Here a ped exists only while it is in World.Peds, whereas ScriptHookDotNet asks the game
        /// whether the ped is still there.
        /// </summary>
        public static bool Exists(Ped ped) { return World.Peds.Contains(ped); }

        public static void DisplayText(string text) { Console.WriteLine(text); }
    }

    public class KeyEventArgs : EventArgs
    {
        public Keys Key { get; private set; }

        public KeyEventArgs(Keys key) { Key = key; }
    }

    // The script's ini file: [SECTION] headers and NAME=VALUE lines.
    public class SettingsFile
    {
        private Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public SettingsFile(string path)
        {
            string section = "";
            foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                string[] pair = line.Trim().Split(new[] { '=' }, 2);
                if (pair[0].StartsWith("["))
                    section = pair[0].Trim('[', ']');
                else if (pair.Length == 2)
                    values[section + "/" + pair[0].Trim()] = pair[1].Trim();
            }
        }

        private string GetValue(string name, string category)
        {
            string value;
            values.TryGetValue(category + "/" + name, out value);
            return value;
        }

        public Keys GetValueKey(string name, string category, Keys defaultValue)
        {
            Keys key;
            return Enum.TryParse(GetValue(name, category), true, out key) ? key : defaultValue;
        }

        public int GetValueInteger(string name, string category, int defaultValue)
        {
            int value;
            return int.TryParse(GetValue(name, category), out value) ? value : defaultValue;
        }
    }

    public abstract class Script
    {
        public SettingsFile Settings { get; private set; }
        public Player Player = new Player();
        public event EventHandler<KeyEventArgs> KeyDown;

        protected Script()
        {
            Settings = new SettingsFile(Path.ChangeExtension(new Uri(GetType().Assembly.CodeBase).LocalPath, ".ini"));
        }

        // How the host hands the script a key that the player pressed.
        public void PressKey(Keys key)
        {
            if (KeyDown != null)
                KeyDown(this, new KeyEventArgs(key));
        }

        public void Wait(int ms) { Thread.Sleep(ms); }
    }
}

namespace GTA.Native
{
    public static class Function
    {
        private static int lastEffect;

        public static void Call(string name, params object[] args)
        {
            Call<int>(name, args);
        }

        // Writes the native's call on the console; START_PTFX hands out a new effect id.
        public static T Call<T>(string name, params object[] args)
        {
            Console.WriteLine(name + " " + string.Join(" ", args));
            return (T)(object)(name == "START_PTFX" ? ++lastEffect : 0);
        }
    }
}
