/*
 * Runs the scripts of the Executions assembly through the stub host, the way the example does.
 * Each test reloads the scripts and places peds. It then presses the hotkey or controls and runs
 * frames. Finally it checks the peds, the camera, the pickups and the call log. Host.Load clears
 * the world and the pressed controls but not the scripts' static state, so the constructor resets
 * Main.isPerformingExecution first. A control passed to Frames is held for the first frame only,
 * because Host.Frame clears Game.Pressed after every frame.
 */
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using Xunit;

namespace Executions.Tests
{
    /// <summary>
    /// The scripts as the host loads them, driven the way the example drives them.
    /// </summary>
    public class HoldUpTests
    {
        /// <summary>
        /// The held-up ped may play any of these dictionary/name pairs, in the form the stub's
        /// TASK_PLAY_ANIM stores them.
        /// </summary>
        static readonly string[] SurrenderClips =
        {
            "mp_am_hold_up/guard_handsup_loop", "missprologueig_2/idle_inside_cuboard_malehostage01",
            "missprologueig_2/idle_inside_cuboard_malehostage02", "mp_missheist_countrybank@lift_hands/lift_hands_in_air_loop",
            "random@mugging3/handsup_standing_base", "random@mugging2/ortega_stand_loop_ort",
        };
        /// <summary>
        /// The first camera spot for a player at the origin facing +Y is 1.25 m right, 1.5 m behind
        /// and 0.5 m up; PlayerLeft mirrors it in X.
        /// </summary>
        static readonly Vector3 PlayerRight = new Vector3(1.25f, -1.5f, 0.5f);
        static readonly Vector3 PlayerLeft = new Vector3(-1.25f, -1.5f, 0.5f);
        /// <summary>
        /// 2000 / 50 = 40 frames, the time one speech line takes in the stub.
        /// </summary>
        static readonly int SpeechFrames = Host.SpeechLength / Host.FrameLength;

        public HoldUpTests()
        {
            Main.isPerformingExecution = false;
            Host.Load(typeof(Main).Assembly);
        }

        static Ped Player => Game.Player.Character;

        #region Helpers
        static void Frames(int count, GTA.Control? pressed = null)
        {
            if (pressed != null) Game.Pressed.Add(pressed.Value);
            for (int i = 0; i < count; i++) Host.Frame();
        }

        /// <summary>
        /// A hold-up of a ped 3 m ahead, the player then turned back to heading 0.
        /// </summary>
        static Ped StartHoldUp()
        {
            // The ped stands 3 m ahead of the player, who is at the origin facing heading 0 (+Y).
            Ped ped = Host.PlacePed(new Vector3(0f, 3f, 0f));
            Host.KeyDown(Keys.J);
            // The hold-up may turn the player to 90 or 330 degrees; turning back to heading 0
            // keeps the camera spots checked later fixed.
            Player.Heading = 0f;
            // Clearing the log lets later counts see only the calls from the frames a test runs.
            Host.Log.Clear();
            return ped;
        }

        static void AssertNear(Vector3 expected, Vector3 actual)
        {
            // A 1 cm tolerance absorbs the float error from the heading trigonometry.
            Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"expected {expected}, was {actual}");
        }
        #endregion

        #region Start
        [Fact]
        public void HotkeyHoldsUpTheNearbyPed()
        {
            Ped ped = Host.PlacePed(new Vector3(1f, 3f, 0f));
            ped.Armed = true;

            Host.KeyDown(Keys.J);

            Assert.True(Main.isPerformingExecution);
            // The ped is moved 2 m along the player's forward vector and 1 m down, not kept at (1,
            // 3, 0).
            AssertNear(new Vector3(0f, 2f, -1f), ped.Position);
            // 180 degrees faces -Y, back toward the player.
            Assert.Equal(180f, ped.Heading, 1);
            Assert.True(ped.BlockPermanentEvents);
            Assert.Equal(1, ped.Health);
            Assert.False(ped.Armed);
            Assert.Contains(ped.Clip, SurrenderClips);
            Assert.True(ped.Speaking);
            Assert.Equal("GUN_COOL", ped.Speech);
            Camera camera = World.RenderingCamera;
            AssertNear(PlayerRight, camera.Position);
            Assert.Same(ped, camera.Target);
            // CameraShake.Hand with amplitude 1, in the form the stub prints it.
            Assert.Equal("Hand 1", camera.Shaking);
            // Each aiming pose with the heading that turns its aim onto the ped.
            float heading = Player.Clip == "reaction@points@/loop_90_r" ? 90f : Player.Clip == "random@mugging2/ig_1_guy_stickup_loop" ? 330f : 0f;
            Assert.Contains(Player.Clip, new[] { "guard_reactions/1hand_aiming_cycle", "reaction@points@/loop_90_r", "reaction@points@/loop_0", "random@mugging2/ig_1_guy_stickup_loop" });
            Assert.Equal(heading, Player.Heading, 1);
        }

        [Theory]
        [InlineData("other key")]
        [InlineData("unarmed")]
        [InlineData("too far")]
        [InlineData("dead")]
        [InlineData("in vehicle")]
        [InlineData("not human")]
        [InlineData("running")]
        public void HotkeyDoesNothingWithoutArmedPlayerAndLivingHumanOnFootNearby(string reason)
        {
            // Each case breaks one condition only; at 4.5 m the ped is beyond the reach that
            // picked up the ped at about 3.16 m in the first test.
            Ped ped = Host.PlacePed(new Vector3(0f, reason == "too far" ? 4.5f : 3f, 0f));
            Player.Armed = reason != "unarmed";
            ped.Health = reason == "dead" ? 0 : 200;
            ped.InVehicle = reason == "in vehicle";
            ped.IsHuman = reason != "not human";
            // With "running", it looks as if a hold-up were already under way.
            Main.isPerformingExecution = reason == "running";

            Host.KeyDown(reason == "other key" ? Keys.K : Keys.J);

            Assert.Equal(reason == "running", Main.isPerformingExecution);
            Assert.Null(World.RenderingCamera);
            Assert.Null(ped.Clip);
            // An unmoved ped shows that the hold-up never started.
            Assert.Equal(reason == "too far" ? 4.5f : 3f, ped.Position.Y);
        }

        [Fact]
        public void HotkeyHoldsUpTheNearestLivingPed()
        {
            Ped farther = Host.PlacePed(new Vector3(0f, 3.5f, 0f));
            Ped nearer = Host.PlacePed(new Vector3(-1f, 1f, 0f));

            // The nearer ped is about 1.41 m away, so a 1 m radius finds no one.
            Assert.Null(Utilities.GetClosestAlivePed(1f));
            Host.KeyDown(Keys.J);

            Assert.Equal(1, nearer.Health);
            Assert.Equal(200, farther.Health);
        }
        #endregion

        #region While running
        [Fact]
        public void HudIsHiddenAndButtonsDrawnOnlyWhileRunning()
        {
            StartHoldUp();

            Frames(2);

            Assert.Equal(2, Host.Log.Count(c => c == "HIDE_HUD_AND_RADAR_THIS_FRAME()"));
            Assert.Equal(2, Host.Log.Count(c => c == "DisableControlThisFrame(0, NextCamera)"));
            Assert.Equal(2, Host.Log.Count(c => c.StartsWith("DRAW_SCALEFORM_MOVIE_FULLSCREEN(")));
            foreach (string label in new[] { "Execute", "Intimidate", "Change Camera", "Cancel" })
            {
                // Record quotes strings, so the label is the last, quoted argument of each slot
                // call.
                Assert.Equal(2, Host.Log.Count(c => c.StartsWith("instructional_buttons.SET_DATA_SLOT(") && c.EndsWith($", \"{label}\")")));
            }

            Frames(1, GTA.Control.PhoneCancel);
            Host.Log.Clear();
            Frames(1);
            // After the Cancel frame, the scripts make no calls at all, so no per-frame drawing
            // keeps running.
            Assert.Empty(Host.Log);
        }

        [Fact]
        public void ExecuteKillsThePedAndEndsTheHoldUp()
        {
            Ped ped = StartHoldUp();
            Camera camera = World.RenderingCamera;

            // Attack wins over a Cancel pressed in the same frame.
            Game.Pressed.Add(GTA.Control.PhoneCancel);
            Frames(1, GTA.Control.Attack);

            // The ped had 1 health left from the start of the hold-up.
            Assert.False(ped.IsAlive);
            Assert.Null(ped.Activity);
            Assert.Null(Player.Clip);
            Assert.Null(Player.Activity);
            Assert.Null(World.RenderingCamera);
            Assert.True(camera.Destroyed);
            Assert.False(Main.isPerformingExecution);
        }

        [Fact]
        public void IntimidateInsultsThenThePedAnswersAndSometimesDropsMoney()
        {
            Ped ped = StartHoldUp();

            Frames(1, GTA.Control.Context);
            Assert.Contains(Player.Speech, new[] { "GENERIC_INSULT_MED", "GENERIC_INSULT_HIGH" });
            // The ped answers only once the player's 2000 ms line has ended.
            Frames(SpeechFrames);
            Assert.Contains(ped.Speech, new[] { "GENERIC_FRIGHTENED_MED", "GENERIC_FRIGHTENED_HIGH", "GENERIC_SHOCKED_MED", "GENERIC_SHOCKED_HIGH" });

            World.Pickups.Clear();
            // 200 presses, each held for one frame; with 20 to 90 pickups expected, money drops on
            // some answers but not all.
            for (int i = 0; i < 200; i++) Frames(1, GTA.Control.Context);
            Frames(SpeechFrames);

            Assert.InRange(World.Pickups.Count, 20, 90);
            foreach (Prop pickup in World.Pickups)
            {
                // The pickup lands 0.5 m in front of the held-up ped at (0, 2, -1), toward the
                // player.
                AssertNear(new Vector3(0f, 2.5f, -1f), pickup.Position);
                Assert.InRange(int.Parse(pickup.Description.Replace("MoneyCase prop_cash_pile_01 worth ", "")), 1, 1000);
            }
        }

        [Fact]
        public void ChangeCameraCyclesPlayerLeftPedRightPedLeftPlayerRight()
        {
            StartHoldUp();

            // The ped-side spots are the ped's position (0, 2, -1) offset by (-2, 1.5, 0) and then
            // (2, 1.5, 0). After PlayerRight, the cycle is back at its start.
            foreach (Vector3 at in new[] { PlayerLeft, new Vector3(-2f, 3.5f, -1f), new Vector3(2f, 3.5f, -1f), PlayerRight })
            {
                Frames(1, GTA.Control.NextCamera);
                AssertNear(at, World.RenderingCamera.Position);
            }
        }

        [Fact]
        public void NextHoldUpStartsTheCameraCycleAgain()
        {
            StartHoldUp();
            Frames(1, GTA.Control.NextCamera);
            Frames(1, GTA.Control.PhoneCancel);

            // Holds up the same ped again; the last cycle had reached PlayerLeft, but the new one
            // must begin from PlayerRight.
            Host.KeyDown(Keys.J);
            Player.Heading = 0f;
            Frames(1, GTA.Control.NextCamera);

            AssertNear(PlayerLeft, World.RenderingCamera.Position);
        }

        [Fact]
        public void CancelLetsThePedFleeAndEndsTheHoldUpASecondLater()
        {
            Ped ped = StartHoldUp();
            int time = Game.Time;

            Frames(1, GTA.Control.PhoneCancel);

            Assert.Null(ped.Clip);
            Assert.Equal("flee from player", ped.Activity);
            Assert.Equal("GENERIC_THANKS", ped.Speech);
            Assert.Null(Player.Clip);
            // One 50 ms frame plus 1000 ms of game time that the scripts pass within that frame.
            Assert.Equal(time + Host.FrameLength + 1000, Game.Time);
            Assert.Null(World.RenderingCamera);
            Assert.False(Main.isPerformingExecution);
        }
        #endregion

        [Fact]
        public void ConversateRepliesOnlyAfterTheFirstLineAndDropsASecondStart()
        {
            Ped first = Host.PlacePed(new Vector3(5f, 0f, 0f));
            Ped second = Host.PlacePed(new Vector3(6f, 0f, 0f));

            Conversate.Start(first, second, "HELLO", "REPLY");
            Conversate.Start(second, first, "DROPPED", "DROPPED");
            // 39 frames is 1950 ms, so the first line is still playing and the reply waits.
            Frames(SpeechFrames - 1);

            Assert.Equal("HELLO", first.Speech);
            Assert.Null(second.Speech);
            Frames(1);
            // The 40th frame reaches 2000 ms, when the first line ends.
            Assert.Equal("REPLY", second.Speech);
            Assert.Equal("HELLO", first.Speech);
        }
    }
}
