/*
 * A game script that, when the configured key is pressed, makes the player invincible, plays an
 * animation and sends a fire particle effect from the right hand through a chain of up to maxPeds
 * nearby hostile peds in turn. getPed picks the nearest ped within radius that is alive, in
 * combat, shooting or required for a mission, and not excluded by relationship group or by the
 * per-episode model lists. flameMovement flies the effect to that ped, sets it on fire and circles
 * it while draining health. Each later search starts from the last target's position, and Wait
 * calls inside the handler pace the whole sequence.
 */
using System;
using System.Windows.Forms;
using GTA;
using GTA.Native;

namespace BlazeWing
{
    public class Wing : Script
    {
        private Keys key;
        /// <summary>
        /// Read once when the script is built. pedModelThreat compares against it, and any episode
        /// other than GTAIV or TLAD falls through to its third list.
        /// </summary>
        private GameEpisode episode = Game.CurrentEpisode;
        private const GameEpisode EP_TLAD = GameEpisode.TLAD;
        private const GameEpisode EP_GTAIV = GameEpisode.GTAIV;
        private int maxPeds;
        private float radius;

        public Wing()
        {
            // Values come from the SETTINGS section of the script's settings, with defaults of L,
            // 3 and 50. RADIUS is read as an integer and stored as a float for World.GetPeds.
            key = this.Settings.GetValueKey("KEYPRESS", "SETTINGS", Keys.L);
            maxPeds = this.Settings.GetValueInteger("MAXPEDS", "SETTINGS", 3);
            radius = this.Settings.GetValueInteger("RADIUS", "SETTINGS", 50);
            this.KeyDown += pKeyDown;

        }

        /// <summary>
        /// circleX and circleY give a point on a circle of radius 0.5 around the origin. For
        /// example, an angle of PI/2 gives roughly (0, 0.5).
        /// </summary>
        private double circleX(double angle)
        {
            return Math.Cos(angle) * 0.5;
        }

        private double circleY(double angle)
        {
            return Math.Sin(angle) * 0.5;
        }

        /// <summary>
        /// Only the listed groups are spared; every other relationship group counts as a threat.
        /// </summary>
        private bool pedThreat(RelationshipGroup pedGroup)
        {
            switch (pedGroup)
            {
                case RelationshipGroup.Player:
                case RelationshipGroup.Civillian_Male:
                case RelationshipGroup.Civillian_Female:
                case RelationshipGroup.Medic:
                case RelationshipGroup.Fireman:
                case RelationshipGroup.Bum:
                case RelationshipGroup.Prostitute:
                case RelationshipGroup.Special:
                    return false; //dont hurt
                default:
                    return true; //hurt him!
            }
        }

        /// <summary>
        /// The model hash is cast to uint so it can match listed values above int.MaxValue, such as
        /// 2302238665. Each episode has its own exclusion list, and any model not in that list is a
        /// threat.
        /// </summary>
        private bool pedModelThreat(Ped ped)
        {
            bool threat = true; //present a threat

            uint model = (uint)ped.Model.Hash;

            if (episode == EP_GTAIV) //if Episode is GTA IV
            {
                // Only in the GTAIV branch, a ped whose current room name contains this marker is
                // excluded before its model is checked.
                if (ped.CurrentRoom.ToString().Contains("R_A8F0856F_"))
                    return false;

                switch (model)
                {
                    case 558221221:
                    case 735211577:
                    case 1169442297:
                    case 1445589009:
                    case 1487004273:
                    case 1495769888:
                    case 1500493064:
                    case 1690783035:
                    case 1794146792:
                    case 2302238665:
                    case 3019935309:
                    case 3254679890:
                    case 3383459612:
                    case 3521216458:
                    case 3677703193:
                        threat = false; //do not present threat/hurt
                        break;
                    default:
                        threat = true; //hurt him!
                        break;
                }
            }
            else if (episode == EP_TLAD) //elseif Episode is TLAD
            {
                switch (model)
                {
                    case 170756246:
                    case 349841464:
                    case 422524045:
                    case 454735664:
                    case 693982133:
                    case 717510247:
                    case 767450539:
                    case 870892404:
                    case 965080042:
                    case 1215631816:
                    case 1409362172:
                    case 1613899343:
                    case 1686719296:
                    case 1706970202:
                    case 1728056212:
                    case 1825562762:
                    case 1914397972:
                    case 1917871822:
                    case 2156528113:
                    case 2687923072:
                    case 3346030785:
                    case 3567004438:
                    case 3843248439:
                    case 4055673113:
                    case 4221176784:
                        threat = false; //do not present threat/hurt
                        break;
                    default:
                        threat = true; //hurt him!
                        break;
                }

            }
            else //elseif Episode is The Ballad of Gay Tony
            {
                switch (model)
                {
                    case 653404222:
                    case 1370299619:
                    case 1905515841:
                    case 2014087898:
                    case 3846796161:
                    case 3937314702:
                    case 4020398429:
                        threat = false; //do not present threat/hurt
                        break;
                    default:
                        threat = true; //hurt him!
                        break;
                }
            }
            return threat;
        }

        /// <summary>
        /// A ped qualifies if any one of the three flags is set, so idle peds are never targeted.
        /// </summary>
        private bool combatStatus(Ped ped)
        {
            return ped.isInCombat || ped.isShooting || ped.isRequiredForMission ;
        }

        /// <summary>
        /// Scans the peds within radius of currPos and keeps the closest one that passes every
        /// filter. It returns Player.Character when none pass, and pKeyDown checks for that.
        /// </summary>
        private Ped getPed(Vector3 currPos)
        {
            double smallestDist = 0;
            double distance = 0;
            Ped returnPed = Player.Character;
            foreach (Ped p in World.GetPeds(currPos, radius))
            {
                if (Game.Exists(p) && !p.isDead && combatStatus(p) && pedThreat(p.RelationshipGroup) && pedModelThreat(p))
                {
                    distance = p.Position.DistanceTo(currPos);
                    // A smallestDist of 0 means no candidate has been found yet. For distances of
                    // 12, 7 and 9, the first sets 12, then 7 replaces it and 9 is ignored.
                    if (smallestDist == 0 || distance < smallestDist) //first iteration
                    {
                        smallestDist = distance;
                        returnPed = p;
                    }
                }
            }
            return returnPed;
        }

        /// <summary>
        /// Runs in two phases: 25 straight steps toward the position the ped had when the call
        /// began, then 51 steps circling the ped's current position. The path is aimed once at the
        /// start, so a ped that moves is only followed during the circling phase.
        /// </summary>
        private void flameMovement(int partID, Ped ped, Vector3 currPos)
        {
            //OUTWARD TRAVEL TO PED----------
            double stepLength = ped.Position.DistanceTo(currPos) / 25;

            double cx = currPos.X;
            double cy = currPos.Y;
            double cz = currPos.Z;

            double distx = ped.Position.X - cx;
            double disty = ped.Position.Y - cy;
            double distz = ped.Position.Z - cz;
            // dist equals stepLength * 25, so each increment is one twenty-fifth of the offset.
            // For a ped 10 units away, stepLength is 0.4, and after 25 steps the effect reaches
            // the ped's starting point.
            double dist = Math.Sqrt(distx * distx + disty * disty + distz * distz);

            double incr1 = stepLength * (distx / dist);
            double incr2 = stepLength * (disty / dist);
            double incr3 = stepLength * (distz / dist);

            double circleAngle = 0;
            double circleCoordX, circleCoordY, circleCoordZ;

            for (int i = 0; i < 25; i++)
            {
                cx += incr1;
                cy += incr2;
                cz += incr3;
                Function.Call("UPDATE_PTFX_OFFSETS", partID, cx, cy, cz, 0, -90.0, 0);
                // Only the last step (i = 24) sets the fire, so the ped ignites just as the flame
                // arrives.
                if (Game.Exists(ped) && i > 23) {
                    ped.isOnFire = true; }
                Wait(25);
            }

            //CIRCULAR TRAVEL AROUND PED---------
            for (int i = 0; i <= 50; i++)
            {
                // Each step adds 15 degrees, so 51 steps cover 765 degrees, a little over two full
                // turns.
                circleAngle += 15 * Math.PI / 180;
                circleCoordX = circleX(circleAngle);
                circleCoordY = circleY(circleAngle);
                // This value is not a height. The effect stays at ped.Position.Z, and the value is
                // passed in the first rotation slot, where the straight phase passed 0.
                circleCoordZ = -circleCoordX / circleCoordY;
                if (Game.Exists(ped))
                {
                    // Across 51 steps this takes up to 408 health, and no damage is dealt once the
                    // ped no longer exists.
                    ped.Health -= 8;
                    Function.Call("UPDATE_PTFX_OFFSETS", partID, ped.Position.X + circleCoordX, ped.Position.Y + circleCoordY,
                        ped.Position.Z, circleCoordZ, -90.0, 0);
                    Wait(25);
                }
            }

            // The fire is removed after circling, so the ped burns only from arrival until the end
            // of the circling phase.
            if (Game.Exists(ped) && ped.isOnFire)
            {
                ped.isOnFire = false;
            }
        }

        /// <summary>
        /// These flags stay set for the whole attack and are cleared at the end of pKeyDown.
        /// </summary>
        private void invincible()
        {
            Player.Character.Invincible = true;
            Player.Character.PreventRagdoll = true;
        }

        private void playAnim()
        {
            if (!Player.Character.isInVehicle())
            {
                AnimationSet flameAnimSet = new AnimationSet("BHSkills");
                string flameAnimName = "blaze_wing";
                Player.Character.Animation.Play(flameAnimSet, flameAnimName, 1f);
                // Pauses so the flame starts after the animation has run. When the player is in a
                // vehicle there is no animation and no pause.
                Wait(966);
            }
        }

        public void pKeyDown(System.Object sender, GTA.KeyEventArgs e)
        {
            if (e.Key == key)
            {
                Game.DisplayText("Blaze Wing Activated.");
                invincible();
                playAnim();

                Ped nextPed;

                Vector3 origin = Player.Character.GetBonePosition(Bone.Right_Hand);
                // The effect starts at the right hand. Its ID is passed to every flameMovement
                // call and is stopped once all targets are done.
                int flameID = Function.Call<int>("START_PTFX", "ambient_fire_generic", origin.X, origin.Y, origin.Z, 0, -90.0, 0, 5.0);

                for (int i = 0; i < maxPeds; i++) //max peds times
                {
                    nextPed = getPed(origin);
                    // Player.Character is getPed's marker for finding no qualifying ped.
                    if (nextPed == Player.Character) //if no peds from getPed
                    {
                        i = maxPeds + 1; //go to STOP_PTFX, etc.
                        Game.DisplayText("No hostile targets in area.");
                        continue;
                    }
                    else
                    {
                        if (Game.Exists(nextPed))
                        {
                            flameMovement(flameID, nextPed, origin);
                        }
                        if (Game.Exists(nextPed))
                        {
                            // The next search is centred on this target. If it survives and still
                            // qualifies, it can be chosen again, because getPed keeps no record of
                            // earlier targets.
                            origin = nextPed.Position;
                        }
                    }
                }

                // Waits one second before stopping the effect, then two more seconds before
                // removing invincibility and ragdoll protection.
                Wait(1000);
                Function.Call("STOP_PTFX", flameID); //particle effects should be over by now
                Wait(2000);
                Player.Character.Invincible = false;
                Player.Character.PreventRagdoll = false;
                Game.DisplayText("Blaze Wing has ended.");
            }
        }
    }
}
