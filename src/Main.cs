/*
 * Runs an armed hold-up of a nearby ped. Pressing the configured key while armed takes the closest
 * living human on foot within 4 units, pins it in front of the player with one health and a
 * surrender animation, and switches to a scripted camera. While the static flag is set, each tick
 * draws button prompts and handles one input: shoot the head, taunt through Conversate, cycle the
 * camera, or let the ped flee. The player's or victim's death ends it too. Each way out destroys
 * the camera and clears the flag, which HideHUD also reads.
 */
using System;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;

namespace Executions
{
    public class Main : Script
    {
        /// <summary>
        /// Reassigned on every accepted key press, even when the candidate is then rejected; it is
        /// only relied on while the hold-up flag is true.
        /// </summary>
        Ped victim;
        /// <summary>
        /// Public and static so HideHUD can hide the HUD for the whole hold-up.
        /// </summary>
        public static bool isPerformingExecution = false;
        /// <summary>
        /// Camera angle index 0-3 used by SwitchExecutionCamera; reset to 0 on dispose so each
        /// hold-up starts on the right-shoulder view.
        /// </summary>
        int currentExecutionCam = 0;
        /// <summary>
        /// Null whenever no hold-up camera exists; create, switch and dispose all check this before
        /// acting.
        /// </summary>
        Camera executionCam;
        Scaleform executionInstructionalButtons;

        Random rand = new Random();

        public Main()
        {
            // Loaded once here and redrawn every tick during a hold-up.
            executionInstructionalButtons = new Scaleform("instructional_buttons");

            Tick += OnTick;
            KeyDown += OnKeyDown;
        }

        #region Events
        void OnTick(object sender, EventArgs e)
        {
            // performing execution
            if (isPerformingExecution)
            {
                // Ends the hold-up when the player dies or the victim dies or is gone some other
                // way, so the HUD and the gameplay camera come back.
                if (!Game.Player.Character.IsAlive || !victim.Exists() || !victim.IsAlive)
                {
                    // Returning here skips the prompts and input checks on the tick the hold-up
                    // ends.
                    DisposeExecutionCamera();
                    isPerformingExecution = false;
                    return;
                }

                // Keeps the game's own camera-cycle action from firing while this control is used
                // to switch the hold-up camera.
                Game.DisableControlThisFrame(0, GTA.Control.NextCamera);

                // toggle off mouse buttons (they were toggled false automatically)
                executionInstructionalButtons.CallFunction("CLEAR_ALL");
                executionInstructionalButtons.CallFunction("TOGGLE_MOUSE_BUTTONS", 0);
                executionInstructionalButtons.CallFunction("CREATE_CONTAINER");

                // addButton(control1, control2, text)
                executionInstructionalButtons.CallFunction("SET_DATA_SLOT", 3, Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 2, (int)GTA.Control.Attack, 0), "Execute");
                executionInstructionalButtons.CallFunction("SET_DATA_SLOT", 2, Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 2, (int)GTA.Control.Context, 0), "Intimidate");
                executionInstructionalButtons.CallFunction("SET_DATA_SLOT", 1, Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 2, (int)GTA.Control.NextCamera, 0), "Change Camera");
                executionInstructionalButtons.CallFunction("SET_DATA_SLOT", 0, Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 2, (int)GTA.Control.PhoneCancel, 0), "Cancel");
                executionInstructionalButtons.CallFunction("DRAW_INSTRUCTIONAL_BUTTONS", -1);

                // Drawn fullscreen in white at full alpha; the call must repeat every tick for the
                // prompts to stay on screen.
                Function.Call(Hash.DRAW_SCALEFORM_MOVIE_FULLSCREEN, executionInstructionalButtons.Handle, 255, 255, 255, 255, 0);

                if (Game.IsControlJustPressed(0, GTA.Control.Attack))
                {
                    // kill victim
                    var headPos = victim.GetBoneCoord(Bone.SKEL_Head);
                    // Aims at the head position read at the moment of the press; with the victim's
                    // health set to 1 at capture, a hit kills it.
                    Function.Call(Hash.SET_PED_SHOOTS_AT_COORD, Game.Player.Character, headPos.X, headPos.Y, headPos.Z, true);

                    // wait for death
                    Script.Wait(1000);

                    // clear player tasks
                    Game.Player.Character.Task.ClearAll();

                    // Runs after the one-second wait, which pauses this whole script; the hold-up
                    // ends here even if the victim is still alive.
                    DisposeExecutionCamera();
                    isPerformingExecution = false;
                }
                else if (Game.IsControlJustPressed(0, GTA.Control.Context))
                {
                    // Next(0, 2) gives 0 or 1 for the insult and Next(0, 4) gives 0-3 for the
                    // reply, so draws of 1 and 2 pair GENERIC_INSULT_HIGH with
                    // GENERIC_SHOCKED_MED.
                    int insultPersonalLevel = rand.Next(0, 2);
                    int replyPersonalLevel = rand.Next(0, 4);
                    string insultString = "";
                    string replyString = "";

                    switch (insultPersonalLevel)
                    {
                        case 0: insultString = "GENERIC_INSULT_MED"; break;
                        case 1: insultString = "GENERIC_INSULT_HIGH"; break;
                    }

                    switch (replyPersonalLevel)
                    {
                        case 0: replyString = "GENERIC_FRIGHTENED_MED"; break;
                        case 1: replyString = "GENERIC_FRIGHTENED_HIGH"; break;
                        case 2: replyString = "GENERIC_SHOCKED_MED"; break;
                        case 3: replyString = "GENERIC_SHOCKED_HIGH"; break;
                    }

                    // Conversate ignores this while an earlier taunt's reply is still pending, but
                    // the money roll below still happens.
                    Conversate.Start(Game.Player.Character, victim, insultString, replyString);
                    // Next(1, 5) returns 1-4, so about one taunt in four drops a money case 0.5
                    // units behind the victim holding 1-1000 from Next(1, 1001).
                    int giveMoneyValue = rand.Next(1, 5);
                    if (giveMoneyValue == 1)
                        World.CreateAmbientPickup(PickupType.MoneyCase, (victim.Position + victim.ForwardVector * -0.5f), new Model("prop_cash_pile_01"), rand.Next(1, 1001));
                }
                else if (Game.IsControlJustPressed(0, GTA.Control.NextCamera))
                {
                    SwitchExecutionCamera();
                }
                else if (Game.IsControlJustPressed(0, GTA.Control.PhoneCancel))
                {
                    // cancel and flee
                    Game.Player.Character.Task.ClearAll();
                    // The victim's looping surrender animation must be cleared first, or the flee
                    // task would not take over.
                    victim.Task.ClearAll();
                    victim.Task.ReactAndFlee(Game.Player.Character);
                    Utilities.PlayAmbientSpeech(victim, "GENERIC_THANKS", true);

                    // Lets the thank-you line and flee begin before the camera returns; no input
                    // is read during the wait.
                    Script.Wait(1000);

                    DisposeExecutionCamera();
                    isPerformingExecution = false;
                }
            }
        }

        void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Ignored while a hold-up runs, so the victim cannot be swapped mid-scene.
            if (e.KeyCode == Settings.executionKey && !isPerformingExecution)
            {
                // if player is armed then get closest ped in radius and begin execution
                if (Function.Call<bool>(Hash.IS_PED_ARMED, Game.Player.Character, 4))
                {
                    // The candidate must be within 4 units, alive, on foot and human; otherwise
                    // the press does nothing.
                    victim = Utilities.GetClosestAlivePed(4.0f);
                    if (victim != null && !victim.IsInVehicle() && victim.IsHuman)
                    {
                        // position ped in face of player
                        Vector3 pos = Game.Player.Character.Position + Game.Player.Character.ForwardVector * 2f;
                        // Placed 2 units ahead of the player with Z lowered by 1, so a player at Z
                        // 30.0 puts the victim at Z 29.0.
                        victim.Position = new Vector3(pos.X, pos.Y, pos.Z - 1);
                        Utilities.FacePositionHeading(victim, Game.Player.Character.Position);

                        // stop ped from testosteroning the situation
                        victim.BlockPermanentEvents = true;
                        // One health point means any hit kills, which the Execute branch depends
                        // on.
                        victim.Health = 1;
                        // The immediate clear cancels the ped's current task before the surrender
                        // animation; the weapon drop leaves it unarmed for the hold-up.
                        victim.Task.ClearAllImmediately();
                        victim.Weapons.Drop();

                        // Next(0, 6) picks one of six surrender animations; duration -1 keeps each
                        // looping until the task is cleared.
                        switch (rand.Next(0, 6))
                        {
                            case 0:
                                Utilities.TaskPlayAnim(victim, "mp_am_hold_up", "guard_handsup_loop", 9, -1);
                                break;

                            case 1:
                                Utilities.TaskPlayAnim(victim, "missprologueig_2", "idle_inside_cuboard_malehostage01", 9, -1);
                                break;

                            case 2:
                                Utilities.TaskPlayAnim(victim, "missprologueig_2", "idle_inside_cuboard_malehostage02", 9, -1);
                                break;

                            case 3:
                                Utilities.TaskPlayAnim(victim, "mp_missheist_countrybank@lift_hands", "lift_hands_in_air_loop", 9, -1);
                                break;

                            case 4:
                                Utilities.TaskPlayAnim(victim, "random@mugging3", "handsup_standing_base", 9, -1);
                                break;

                            case 5:
                                Utilities.TaskPlayAnim(victim, "random@mugging2", "ortega_stand_loop_ort", 9, -1);
                                break;
                        }
                        
                        Utilities.PlayAmbientSpeech(victim, "GUN_COOL", true);

                        // Created after the victim is placed, so PointAt aims at its final spot.
                        // It comes before the player's pose, so its offset uses the player's
                        // heading before the turns below.
                        CreateExecutionCamera();
                        // Three poses turn the player toward the victim, and case 3 then turns 30
                        // degrees off. Case 1 instead subtracts 270 from the heading, the same as
                        // adding 90.
                        switch (rand.Next(0, 4))
                        {
                            case 0:
                                Utilities.TaskPlayAnim(Game.Player.Character, "guard_reactions", "1hand_aiming_cycle", 9, -1);
                                Utilities.FacePositionHeading(Game.Player.Character, victim.Position);
                                break;

                            case 1:
                                Utilities.TaskPlayAnim(Game.Player.Character, "reaction@points@", "loop_90_r", 9, -1);
                                Game.Player.Character.Heading -= 270f;
                                break;

                            case 2:
                                Utilities.TaskPlayAnim(Game.Player.Character, "reaction@points@", "loop_0", 9, -1);
                                Utilities.FacePositionHeading(Game.Player.Character, victim.Position);
                                break;

                            case 3:
                                Utilities.TaskPlayAnim(Game.Player.Character, "random@mugging2", "ig_1_guy_stickup_loop", 9, -1);
                                Utilities.FacePositionHeading(Game.Player.Character, victim.Position);
                                Game.Player.Character.Heading -= 30f;
                                break;
                        }
                        
                        // Set last, so the tick handler only starts once the victim, animations
                        // and camera are all in place.
                        isPerformingExecution = true;
                    }
                }
            }
        }
        #endregion Events

        #region Camera Methods
        void CreateExecutionCamera()
        {
            // A call while a camera already exists is ignored, so only one hold-up camera is ever
            // live.
            if (executionCam != null) return;

            // Starts 1.25 units to the player's right, 1.5 back and 0.5 up with a 60-degree field
            // of view, the same spot as index 0 below.
            executionCam = World.CreateCamera(Game.Player.Character.Position + Game.Player.Character.RightVector * 1.25f + Game.Player.Character.ForwardVector * -1.5f + Game.Player.Character.UpVector * 0.5f, Vector3.Zero, 60f);
            executionCam.PointAt(victim);
            executionCam.Shake(CameraShake.Hand, 1f);
            // Rendering through this camera replaces the gameplay view until dispose sets
            // RenderingCamera back to null.
            World.RenderingCamera = executionCam;
        }
        void SwitchExecutionCamera()
        {
            if (executionCam == null) return;

            // Cycles 0,1,2,3,0: from 3 the increment gives 4, which wraps to 0, so the first press
            // after creation moves to index 1.
            currentExecutionCam++;
            if (currentExecutionCam > 3)
            {
                currentExecutionCam = 0;
            }

            // Only the position changes; the PointAt target set at creation is left in place.
            // Player views use the player's current orientation, and victim views sit 1.5 behind
            // the victim and 2 to its side.
            switch (currentExecutionCam)
            {
                // to player right
                case 0: executionCam.Position = Game.Player.Character.Position + Game.Player.Character.RightVector * 1.25f + Game.Player.Character.ForwardVector * -1.5f + Game.Player.Character.UpVector * 0.5f; break;

                // to player left
                case 1: executionCam.Position = Game.Player.Character.Position + Game.Player.Character.RightVector * -1.25f + Game.Player.Character.ForwardVector * -1.5f + Game.Player.Character.UpVector * 0.5f; break;

                // victim right
                case 2: executionCam.Position = victim.Position + victim.ForwardVector * -1.5f + victim.RightVector * 2f; break;

                // victim left
                case 3: executionCam.Position = victim.Position + victim.ForwardVector * -1.5f + victim.RightVector * -2f; break;
            }
        }
        void DisposeExecutionCamera()
        {
            // The early return lets every exit path call this without checking first.
            if (executionCam == null) return;

            // Move back to gameplay camera and cleanup.
            World.RenderingCamera = null;
            currentExecutionCam = 0;
            executionCam.Destroy();
            executionCam = null;
        }
        #endregion Camera Methods
    }
}
