using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using GTA;
using Xunit;
using static GTA.RelationshipGroup;

namespace BlazeWing.Tests
{
    // Each test does the host's part: peds put in the stand-in world, new Wing(), a key raised through KeyDown.
    // The world and the game are shared, so the tests of this one class run one at a time.
    public class WingTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this empties the shared static ped list
        /// and resets the episode that a test may have changed.
        /// </summary>
        public WingTests()
        {
            World.Peds.Clear();
            Game.CurrentEpisode = GameEpisode.GTAIV;
        }

        private static Ped Put(RelationshipGroup group, float x, int model = 1, bool fighting = true, int health = 200, string room = "")
        {
            Ped ped = new Ped { RelationshipGroup = group, Model = new Model { Hash = model }, Position = new Vector3(x, 0, 0), Health = health, isInCombat = fighting, CurrentRoom = room };
            World.Peds.Add(ped);
            return ped;
        }

        // What the game's screen shows while the script handles the key.
        private static string Press(Wing wing, Keys key)
        {
            StringWriter screen = new StringWriter();
            Console.SetOut(screen);
            wing.PressKey(key);
            return screen.ToString();
        }

        [Fact]
        public async Task KeyBurnsTheNearestHostilePedsOneAfterAnotherAndGivesThePlayerBack()
        {
            Ped[] peds = { Put(Cop, 5), Put(Criminal, 10), Put(Cop, 15), Put(Cop, 20) };
            Wing wing = new Wing();
            Ped player = wing.Player.Character;
            bool sawFire = false, sawInvincible = false;
            // The key runs on another task so this loop can poll every 10 ms for the fire and
            // invincibility that last only while the handler is still running.
            Task<string> press = Task.Run(() => Press(wing, Keys.L));
            while (!press.IsCompleted)
            {
                sawFire |= peds.Any(p => p.isOnFire);
                sawInvincible |= player.Invincible && player.PreventRagdoll;
                Thread.Sleep(10);
            }
            string screen = await press;
            Assert.True(sawFire && sawInvincible);
            // The ped at 20 keeps its 200 health, while the three nearer ones, Cop and Criminal
            // alike, each end at -208.
            Assert.Equal(new[] { -208, -208, -208, 200 }, peds.Select(p => p.Health));
            Assert.False(player.Invincible || player.PreventRagdoll || peds.Any(p => p.isOnFire));
            Assert.StartsWith("Blaze Wing Activated.", screen);
            Assert.EndsWith("Blaze Wing has ended.", screen.Trim());
        }

        [Fact]
        public void NoHostileFightingPedInTheRadiusHarmsNobody()
        {
            Ped far = Put(Cop, 60);
            Wing wing = new Wing();
            string screen = Press(wing, Keys.L);
            Assert.Contains("No hostile targets in area.", screen);
            Assert.Equal(200, far.Health);
            Assert.False(wing.Player.Character.Invincible || wing.Player.Character.PreventRagdoll);
            Assert.EndsWith("Blaze Wing has ended.", screen.Trim());
        }

        [Fact]
        public void SettingsChangeTheKeyTheMostTargetsAndTheRadius()
        {
            string ini = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Blaze_Wing.ini");
            string shipped = File.ReadAllText(ini);
            File.WriteAllText(ini, "[SETTINGS]\nKEYPRESS=K\nMAXPEDS=1\nRADIUS=10\n");
            Wing wing;
            // Settings are read from the ini in the Script constructor, so the file can be put
            // back as soon as the Wing exists, and finally puts it back even if the constructor
            // throws.
            try { wing = new Wing(); }
            finally { File.WriteAllText(ini, shipped); }
            Ped outside = Put(Cop, 20);
            // The Cop at 20 lies outside RADIUS=10, so this press leaves its health at 200.
            Press(wing, Keys.K);
            Ped nearest = Put(Cop, 5), next = Put(Cop, 8);
            // With KEYPRESS=K, L writes nothing at all; the next K press, with MAXPEDS=1, burns
            // only the ped at 5 and leaves the one at 8.
            Assert.Equal("", Press(wing, Keys.L));
            Press(wing, Keys.K);
            Assert.Equal(new[] { 200, -208, 200 }, new[] { outside.Health, nearest.Health, next.Health });
        }

        [Theory]
        [InlineData(GameEpisode.GTAIV, 1169442297)]
        [InlineData(GameEpisode.TLAD, 170756246)]
        [InlineData(GameEpisode.TBoGT, 653404222)]
        public void SparedPedsAreLeftAlone(GameEpisode episode, int sparedModel)
        {
            Game.CurrentEpisode = episode;
            // Every group but Cop and Criminal is put at distance 5, and each later Cop is spared
            // by one thing only: the episode's model, not fighting, zero health or, in GTAIV, the
            // room.
            foreach (RelationshipGroup group in new[] { RelationshipGroup.Player, Civillian_Male, Civillian_Female, Medic, Fireman, Bum, Prostitute, Special })
                Put(group, 5);
            Put(Cop, 5, sparedModel);
            Put(Cop, 5, fighting: false);
            Put(Cop, 5, health: 0);
            if (episode == GameEpisode.GTAIV)
                Put(Cop, 5, room: "R_A8F0856F_");
            int[] before = World.Peds.Select(p => p.Health).ToArray();
            Assert.Contains("No hostile targets in area.", Press(new Wing(), Keys.L));
            Assert.Equal(before, World.Peds.Select(p => p.Health));
        }
    }
}
