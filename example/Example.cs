// The host's part: loads Blaze Wing into the stand-in game and hands it the keys read from standard input.
// Usage: Example.exe WORLD [EPISODE], with a ped a line in WORLD: GROUP MODEL X Y Z HEALTH FIGHTING [ROOM]
using System;
using System.IO;
using System.Windows.Forms;
using GTA;
using BlazeWing;

class Example
{
    static void Main(string[] args)
    {
        // EPISODE is optional and defaults to GTAIV; any other name must match a GameEpisode
        // member, or Enum.Parse throws.
        Game.CurrentEpisode = args.Length > 1 ? (GameEpisode)Enum.Parse(typeof(GameEpisode), args[1]) : GameEpisode.GTAIV;
        foreach (string line in File.ReadAllLines(args[0]))
        {
            string[] f = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // MODEL is read unsigned and cast to int, so hashes above int.MaxValue keep their
            // bits; the output casts them back to uint.
            World.Peds.Add(new Ped
            {
                RelationshipGroup = (RelationshipGroup)Enum.Parse(typeof(RelationshipGroup), f[0]),
                Model = new Model { Hash = (int)uint.Parse(f[1]) },
                Position = new Vector3(float.Parse(f[2]), float.Parse(f[3]), float.Parse(f[4])),
                Health = int.Parse(f[5]),
                isInCombat = bool.Parse(f[6]),
                CurrentRoom = f.Length > 7 ? f[7] : ""
            });
        }
        Wing wing = new Wing(); // the player stands at 0 0 0
        string key;
        while ((key = Console.ReadLine()) != null)
        {
            // Key names match Keys members without regard to case, so "l" gives Keys.L.
            wing.PressKey((Keys)Enum.Parse(typeof(Keys), key, true));
            foreach (Ped ped in World.Peds)
                Console.WriteLine(ped.RelationshipGroup + " " + (uint)ped.Model.Hash + ": health " + ped.Health + (ped.isDead ? ", dead" : ""));
        }
    }
}
