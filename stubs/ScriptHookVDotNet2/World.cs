// Stand-in for the game's script host (v2 API): a plain, small world of the player and placed peds,
// a game clock, cameras, pickups and scaleform movies. It is not the game.
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    #region Values
    public enum Control
    {
        NextCamera = 0,
        Attack = 24,
        Context = 51,
        PhoneCancel = 177,
    }

    public enum Bone
    {
        SKEL_Head = 0x796E,
    }

    public enum CameraShake
    {
        Hand = 0,
    }

    public enum PickupType : uint
    {
        MoneyCase = 3463437675,
    }

    public struct Model
    {
        public Model(string name)
        {
            Name = name;
        }

        internal string Name { get; }
    }
    #endregion

    #region Game
    public static class Game
    {
        /// <summary>
        /// Game time in ms; frames and Script.Wait move it on.
        /// </summary>
        internal static int Time;
        /// <summary>
        /// Controls the player pressed for the next frame.
        /// </summary>
        internal static readonly HashSet<Control> Pressed = new HashSet<Control>();

        public static Player Player { get; internal set; }

        /// <summary>
        /// Only logged here: unlike in the game, the control is not disabled.
        /// </summary>
        public static void DisableControlThisFrame(int index, Control control)
        {
            Host.Record(nameof(DisableControlThisFrame), index, control);
        }

        /// <summary>
        /// Ignores the index and is true for any control in Pressed, which Host.Frame clears after
        /// each frame.
        /// </summary>
        public static bool IsControlJustPressed(int index, Control control) => Pressed.Contains(control);
    }

    public class Player
    {
        public Ped Character { get; internal set; }
    }
    #endregion

    #region Entities
    public abstract class Entity
    {
        float heading;

        public Vector3 Position { get; set; }
        /// <summary>
        /// Degrees in [0, 360): 0 faces +Y, 90 faces -X.
        /// </summary>
        public float Heading
        {
            get { return heading; }
            set { heading = (value % 360f + 360f) % 360f; }
        }
        public Vector3 ForwardVector => new Vector3(-Sin(), Cos(), 0f);
        public Vector3 RightVector => new Vector3(Cos(), Sin(), 0f);
        public Vector3 UpVector => new Vector3(0f, 0f, 1f);
        public int Health { get; set; } = 200;
        public bool IsAlive => Health > 0;

        /// <summary>
        /// Always true here, whereas the game gives false once an entity is deleted.
        /// </summary>
        public bool Exists() => true;

        float Sin() => (float)System.Math.Sin(heading * System.Math.PI / 180);

        float Cos() => (float)System.Math.Cos(heading * System.Math.PI / 180);
    }

    public class Ped : Entity
    {
        internal readonly string Name;
        internal bool Armed;
        internal bool InVehicle;
        internal string Clip;
        internal string Activity;
        internal string Speech;
        internal int SpeechEnd;

        internal Ped(string name)
        {
            Name = name;
            Task = new Tasks(this);
            Weapons = new WeaponCollection(this);
        }

        public Tasks Task { get; }
        public WeaponCollection Weapons { get; }
        public bool BlockPermanentEvents { get; set; }
        public bool IsHuman { get; internal set; } = true;

        public bool IsInVehicle() => InVehicle;

        /// <summary>
        /// The head is the one bone here, 0.6 m above the ped's position.
        /// </summary>
        public Vector3 GetBoneCoord(Bone boneID) => Position + UpVector * 0.6f;

        internal bool Speaking => Game.Time < SpeechEnd;

        internal string State => $"{Name}: at {Position}, heading {Heading:0.#}, health {Health}, clip {Clip ?? "none"}, speech {(Speaking ? Speech : "none")}, task {Activity ?? "none"}";

        public override string ToString() => Name;
    }

    public class Prop : Entity
    {
        internal string Description;
    }

    public class Tasks
    {
        readonly Ped owner;

        internal Tasks(Ped owner)
        {
            this.owner = owner;
        }

        public void ClearAll()
        {
            owner.Clip = owner.Activity = null;
        }

        public void ClearAllImmediately() => ClearAll();

        public void ReactAndFlee(Ped ped)
        {
            owner.Activity = "flee from " + ped;
        }
    }

    public class WeaponCollection
    {
        readonly Ped owner;

        internal WeaponCollection(Ped owner)
        {
            this.owner = owner;
        }

        public void Drop()
        {
            owner.Armed = false;
        }
    }
    #endregion

    #region World
    public static class World
    {
        internal static readonly List<Ped> Peds = new List<Ped>();
        internal static readonly List<Prop> Pickups = new List<Prop>();

        public static Camera RenderingCamera { get; set; }

        /// <summary>
        /// Every ped within radius of ped, but ped itself, in the order they were placed.
        /// </summary>
        public static Ped[] GetNearbyPeds(Ped ped, float radius) => Peds.Where(p => p != ped && Vector3.Distance(p.Position, ped.Position) <= radius).ToArray();

        public static Prop CreateAmbientPickup(PickupType type, Vector3 position, Model model, int value)
        {
            var pickup = new Prop { Position = position, Description = $"{type} {model.Name} worth {value}" };
            Pickups.Add(pickup);
            return pickup;
        }

        /// <summary>
        /// Rotation and field of view are ignored and only the position is kept; the game creates
        /// the camera with all three.
        /// </summary>
        public static Camera CreateCamera(Vector3 position, Vector3 rotation, float fov) => new Camera { Position = position };
    }

    public class Camera
    {
        internal Entity Target;
        internal string Shaking;
        internal bool Destroyed;

        public Vector3 Position { get; set; }

        public void PointAt(Entity target)
        {
            Target = target;
        }

        public void Shake(CameraShake shakeType, float amplitude)
        {
            Shaking = $"{shakeType} {amplitude}";
        }

        public void Destroy()
        {
            Destroyed = true;
        }

        public override string ToString() => $"scripted at {Position}, aimed at {Target}, shaking {Shaking}";
    }

    public class Scaleform
    {
        static int handles;
        readonly string id;

        public Scaleform(string scaleformID)
        {
            id = scaleformID;
            // Handles come from a counter starting at 1 and no movie is loaded, unlike the game,
            // which requests the movie and supplies its handle.
            Handle = ++handles;
        }

        public int Handle { get; }

        public void CallFunction(string function, params object[] arguments)
        {
            // Only logged as id.function(arguments); nothing is drawn.
            Host.Record(id + "." + function, arguments);
        }
    }
    #endregion
}
