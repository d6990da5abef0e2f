/*
 * Plays a two-line exchange between two peds. Start makes the first ped speak at once and stores
 * the reply. Each tick then waits for that speech to stop before the second ped answers.
 */
using System;
using GTA;
using GTA.Native;

namespace Executions
{
    public class Conversate : Script
    {
        static bool doConversate = false;
        static Ped statementPed;
        static Ped replyPed;
        static string replySpeech;

        public Conversate()
        {
            Tick += OnTick;
        }

        #region Events
        void OnTick(object sender, EventArgs e)
        {
            if (doConversate)
            {
                if (!Function.Call<bool>(Hash.IS_AMBIENT_SPEECH_PLAYING, statementPed))
                {
                    Utilities.PlayAmbientSpeech(replyPed, replySpeech, true);
                    doConversate = false;
                }
            }
        }
        #endregion

        public static void Start(Ped ped1, Ped ped2, string ped1Statement, string ped2Reply)
        {
            // A call while a reply is still pending is dropped, so the stored peds and reply line
            // are never overwritten mid-exchange.
            if (doConversate) return;

            statementPed = ped1;
            replyPed = ped2;
            replySpeech = ped2Reply;

            // ped1 responds first
            Utilities.PlayAmbientSpeech(statementPed, ped1Statement, true);

            doConversate = true;
        }
    }
}
