/*
 * Shared helpers for the other scripts. One finds the nearest living ped around the player.
 * Extension wrappers call game natives to play an animation, force ambient speech and turn a ped
 * toward a point. TaskPlayAnim can block its caller for up to a second while the dictionary loads.
 */
using System;
using GTA;
using GTA.Math;
using GTA.Native;

namespace Executions
{
    public static class Utilities
    {
        #region Functions
        /// <summary>
        /// Returns the closest alive ped around the player character.
        /// </summary>
        /// <param name="radius"></param>
        /// <returns></returns>
        public static Ped GetClosestAlivePed(float radius)
        {
            Ped closest = null;
            foreach (Ped ped in World.GetNearbyPeds(Game.Player.Character, radius))
            {
                // Keeps the first living ped found and replaces it only with a strictly nearer
                // one, so ties keep the earlier ped. If none qualifies, null is returned.
                if (ped != null && ped.Exists() && ped.IsAlive && (closest == null || Vector3.Distance(ped.Position, Game.Player.Character.Position) < Vector3.Distance(closest.Position, Game.Player.Character.Position)))
                {
                    closest = ped;
                }
            }
            return closest;
        }
        #endregion Functions

        #region Wrappers
        public static void TaskPlayAnim(this Ped ped, string animDict, string animFile, int animFlag, int duration)
        {
            Function.Call(Hash.REQUEST_ANIM_DICT, animDict);

            // Polls once per script yield for up to 1000 ms. If the dictionary never loads, it
            // returns without starting the animation and raises no error.
            DateTime timeout = DateTime.Now + TimeSpan.FromMilliseconds(1000);
            while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, animDict))
            {
                Script.Yield();
                if (DateTime.Now >= timeout)
                {
                    return;
                }
            }

            Function.Call(Hash.TASK_PLAY_ANIM, ped, animDict, animFile, 8f, -4f, duration, animFlag, 0f, false, false, false);
        }

        public static void PlayAmbientSpeech(this Ped ped, string speechFile, bool immediately)
        {
            // With immediately set, any line the ped is already saying is cut off so the new one
            // starts right away.
            if (immediately)
            {
                Function.Call(Hash.STOP_CURRENT_PLAYING_AMBIENT_SPEECH, ped);
            }

            Function.Call(Hash.SET_AUDIO_FLAG, "IsDirectorModeActive", 1);
            Function.Call(Hash._PLAY_AMBIENT_SPEECH1, ped, speechFile, "SPEECH_PARAMS_FORCE");
            Function.Call(Hash.SET_AUDIO_FLAG, "IsDirectorModeActive", 0);
        }

        /// <summary>
        /// Changes the heading of the current entity in the direction of the position given.
        /// </summary>
        /// <param name="ped"></param>
        /// <param name="pos"></param>
        public static void FacePositionHeading(this Ped ped, Vector3 pos)
        {
            // Uses only the X and Y difference, so height is ignored and a target directly above
            // or below gives a zero vector.
            ped.Heading = Function.Call<float>(Hash.GET_HEADING_FROM_VECTOR_2D, pos.X - ped.Position.X, pos.Y - ped.Position.Y);
        }
        #endregion Wrappers
    }
}
