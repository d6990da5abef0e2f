/*
 * Hides the HUD and radar every tick while Main's hold-up flag is set, since the native applies
 * only to the current frame.
 */
using System;
using GTA;
using GTA.Native;

namespace Executions
{
    public class HideHUD : Script
    {
        public HideHUD()
        {
            Tick += OnTick;
        }

        #region Events
        void OnTick(object sender, EventArgs e)
        {
            if (Main.isPerformingExecution)
            {
                Function.Call(Hash.HIDE_HUD_AND_RADAR_THIS_FRAME);
            }
        }
        #endregion
    }
}
