// Stand-in for the game's script host (v2 API): natives, answered from the stand-in's small world
// and logged with their arguments.
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA.Native
{
    public enum Hash : ulong
    {
        IS_AMBIENT_SPEECH_PLAYING = 0x9072C8B49907BFAD,
        HIDE_HUD_AND_RADAR_THIS_FRAME = 0x719FF505F097FD20,
        GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING = 0x0499D7B09FC9B407,
        DRAW_SCALEFORM_MOVIE_FULLSCREEN = 0x0DF606929C105BE1,
        SET_PED_SHOOTS_AT_COORD = 0x96A05E4FB321B1BA,
        IS_PED_ARMED = 0x475768A975D5AD17,
        REQUEST_ANIM_DICT = 0xD3BD40951412FEF6,
        HAS_ANIM_DICT_LOADED = 0xD031A9162D01088C,
        TASK_PLAY_ANIM = 0xEA47FE3719165B94,
        STOP_CURRENT_PLAYING_AMBIENT_SPEECH = 0xB8BEC0CA6F0EDB0F,
        SET_AUDIO_FLAG = 0xB9EFD5C25018725A,
        _PLAY_AMBIENT_SPEECH1 = 0x8E04FEDD28D42462,
        GET_HEADING_FROM_VECTOR_2D = 0x2FFB6B224F4B2926,
    }

    public class InputArgument
    {
        internal readonly object Value;

        InputArgument(object value)
        {
            Value = value;
        }

        public static implicit operator InputArgument(bool value) => new InputArgument(value);
        public static implicit operator InputArgument(int value) => new InputArgument(value);
        public static implicit operator InputArgument(float value) => new InputArgument(value);
        public static implicit operator InputArgument(string value) => new InputArgument(value);
        public static implicit operator InputArgument(Ped value) => new InputArgument(value);
    }

    public static class Function
    {
        static readonly HashSet<string> loadedAnimDicts = new HashSet<string>();

        public static void Call(Hash hash, params InputArgument[] arguments)
        {
            Invoke(hash, arguments);
        }

        public static T Call<T>(Hash hash, params InputArgument[] arguments)
        {
            return (T)Invoke(hash, arguments);
        }

        #region World
        static object Invoke(Hash hash, InputArgument[] arguments)
        {
            object[] a = arguments.Select(x => x.Value).ToArray();
            Host.Record(hash.ToString(), a);
            Ped ped = a.Length > 0 ? a[0] as Ped : null;
            switch (hash)
            {
                case Hash.IS_AMBIENT_SPEECH_PLAYING:
                    return ped.Speaking;
                case Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING:
                    return "~INPUT_" + (Control)(int)a[1] + "~";
                case Hash.SET_PED_SHOOTS_AT_COORD:
                    // A ped whose head is at the point is hit.
                    var point = new Vector3((float)a[1], (float)a[2], (float)a[3]);
                    ped.Activity = "shoot at " + point;
                    foreach (Ped hit in World.Peds.Where(p => p != ped && Vector3.Distance(p.GetBoneCoord(Bone.SKEL_Head), point) < 0.25f))
                    {
                        // Each such ped loses 100 health at once, floored at 0; in the game the
                        // ped fires its weapon and the bullet does the damage.
                        hit.Health = System.Math.Max(0, hit.Health - 100);
                    }
                    return null;
                case Hash.IS_PED_ARMED:
                    return ped.Armed;
                case Hash.REQUEST_ANIM_DICT:
                    // The dictionary counts as loaded at once, so HAS_ANIM_DICT_LOADED is true
                    // right after the request; the game loads it over later frames.
                    loadedAnimDicts.Add((string)a[0]);
                    return null;
                case Hash.HAS_ANIM_DICT_LOADED:
                    return loadedAnimDicts.Contains((string)a[0]);
                case Hash.TASK_PLAY_ANIM:
                    ped.Clip = a[1] + "/" + a[2];
                    return null;
                case Hash.STOP_CURRENT_PLAYING_AMBIENT_SPEECH:
                    ped.SpeechEnd = 0;
                    return null;
                case Hash._PLAY_AMBIENT_SPEECH1:
                    ped.Speech = (string)a[1];
                    // Every line lasts SpeechLength (2000 ms) whatever is said; in the game the
                    // length depends on the line.
                    ped.SpeechEnd = Game.Time + Host.SpeechLength;
                    return null;
                case Hash.GET_HEADING_FROM_VECTOR_2D:
                    return (float)((System.Math.Atan2(-(float)a[0], (float)a[1]) * 180 / System.Math.PI + 360) % 360);
                default:
                    // Drawing and audio flags: logged only.
                    return null;
            }
        }
        #endregion
    }
}
