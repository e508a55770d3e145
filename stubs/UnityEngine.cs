// Stand-in for Unity's engine (UnityEngine), which can't run here: objects and components, the
// player loop, coroutines, input, a flat ground and a sphere's physics. Only what src/, example/
// and tests/ call; Host is the stand-in-only entry through which the host part runs frames.
using System.Collections;
using System.Reflection;
using Num = System.Numerics;

namespace UnityEngine
{
    public class Object
    {
        public static void Destroy(GameObject gameObject)
        {
            // Destruction happens at once, with OnDestroy running inside this call, whereas
            // Unity's Object.Destroy waits until the end of the current frame.
            Host.Destroy(gameObject);
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class GameObject : Object
    {
        public string name;
        public int layer;
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            // Before the first Step a new behaviour is only registered and stays asleep; Unity in
            // play mode runs Awake inside AddComponent, before the caller can set its fields.
            Host.Added(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (var component in components.ToArray())
            {
                // A matching method with no parameter throws here, where Unity calls it and drops
                // the argument; with no receiver nothing happens, while Unity's SendMessage by
                // default logs an error.
                component.GetType().GetMethod(methodName, Host.Flags)?.Invoke(component, new[] { value });
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// The object itself first, then its children depth-first.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            var found = GetComponent<T>();
            foreach (var child in transform.children)
            {
                if (found != null) break;
                found = child.GetComponentInChildren<T>();
            }
            return found;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new();
        Num.Quaternion _localRotation = Num.Quaternion.Identity;

        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + Rotated(localPosition, parent.Rotation);
            set => localPosition = parent == null ? value : Rotated(value - parent.position, Num.Quaternion.Inverse(parent.Rotation));
        }

        Num.Quaternion Rotation
        {
            get => parent == null ? _localRotation : parent.Rotation * _localRotation;
            set => _localRotation = parent == null ? value : Num.Quaternion.Inverse(parent.Rotation) * value;
        }

        /// <summary>
        /// Degrees 0..360 in Unity's order: z, then x, then y.
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                var q = Rotation;
                var x = MathF.Asin(Math.Clamp(2 * (q.W * q.X - q.Y * q.Z), -1, 1));
                var y = MathF.Atan2(2 * (q.W * q.Y + q.X * q.Z), 1 - 2 * (q.X * q.X + q.Y * q.Y));
                var z = MathF.Atan2(2 * (q.W * q.Z + q.X * q.Y), 1 - 2 * (q.X * q.X + q.Z * q.Z));
                return new Vector3(Degrees(x), Degrees(y), Degrees(z));
            }
            set => Rotation = Euler(value);
        }

        public Vector3 forward => Rotated(new Vector3(0, 0, 1), Rotation);
        public Vector3 right => Rotated(new Vector3(1, 0, 0), Rotation);

        public Vector3 up
        {
            get => Rotated(Vector3.up, Rotation);
            set
            {
                // Turns world up onto the value; a zero or upright value leaves the object level.
                var axis = Num.Vector3.Cross(Num.Vector3.UnitY, value.normalized);
                var sine = axis.Length();
                Rotation = sine < 1e-6f ? Num.Quaternion.Identity
                    : Num.Quaternion.CreateFromAxisAngle(axis / sine, MathF.Atan2(sine, value.normalized.y));
            }
        }

        public void SetParent(Transform newParent)
        {
            // Keeps the world pose, as Unity does by default.
            var worldPosition = position;
            var worldRotation = Rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = worldPosition;
            Rotation = worldRotation;
        }

        public void Rotate(float x, float y, float z)
        {
            _localRotation *= Euler(new Vector3(x, y, z));
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Rotated(direction, Num.Quaternion.Inverse(Rotation));
        }

        static Num.Quaternion Euler(Vector3 degrees)
        {
            const float radians = MathF.PI / 180;
            return Num.Quaternion.CreateFromYawPitchRoll(degrees.y * radians, degrees.x * radians, degrees.z * radians);
        }

        static float Degrees(float radians)
        {
            var degrees = radians * 180 / MathF.PI;
            return degrees < 0 ? degrees + 360 : degrees;
        }

        static Vector3 Rotated(Vector3 v, Num.Quaternion rotation)
        {
            return Num.Vector3.Transform(v, rotation);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started, destroyed;

        public void StartCoroutine(IEnumerator routine)
        {
            Host.Run(new Host.Routine { owner = this, steps = routine });
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity;
        public float linearDamping;
        public float mass = 1;

        public Vector3 position => transform.position;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            // The velocity changes at once, while Unity holds added forces until its next physics
            // step.
            linearVelocity += mode == ForceMode.Impulse ? force / mass : force * Time.fixedDeltaTime;
        }
    }

    public enum ForceMode
    {
        Acceleration,
        Impulse,
    }

    public class SphereCollider : Component
    {
        public float radius = 0.5f;
    }

    /// <summary>
    /// Only whether the trail is drawn; there is no renderer here.
    /// </summary>
    public class TrailRenderer : Component
    {
        public bool emitting;
    }

    public class Collision
    {
        public Collision(GameObject other)
        {
            gameObject = other;
        }

        public GameObject gameObject { get; }
    }

    public struct RaycastHit
    {
        public Vector3 normal;
    }

    /// <summary>
    /// The world is one flat ground at y = 0 on layer 0.
    /// </summary>
    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return Raycast(origin, direction, out _, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            var down = -direction.normalized.y;
            var reached = (layerMask & 1) != 0 && down > 0 && origin.y >= 0 && origin.y / down <= maxDistance;
            hit = new RaycastHit { normal = reached ? Vector3.up : Vector3.zero };
            return reached;
        }
    }

    public static class Time
    {
        internal static double now;

        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime => 0.02f;
        public static float time => (float)now;
    }

    public enum KeyCode
    {
        LeftControl,
    }

    /// <summary>
    /// Held axes, buttons and keys, set by the host part; Down and Up are true in the frame of the change.
    /// </summary>
    public static class Input
    {
        static readonly Dictionary<string, float> _axes = new();
        internal static readonly HashSet<string> held = new(), heldLastFrame = new();

        public static void SetAxis(string axis, float value)
        {
            _axes[axis] = value;
        }

        /// <summary>
        /// Holds or releases a button ("Special1") or a key (its KeyCode name).
        /// </summary>
        public static void Hold(string button, bool down)
        {
            if (down) held.Add(button); else held.Remove(button);
        }

        /// <summary>
        /// The held value comes back at once, while for keys and buttons Unity's GetAxis eases
        /// toward it over several frames by the axis's sensitivity and gravity settings.
        /// </summary>
        public static float GetAxis(string axis) => GetAxisRaw(axis);
        public static float GetAxisRaw(string axis) => _axes.GetValueOrDefault(axis);
        public static bool GetButtonDown(string button) => held.Contains(button) && !heldLastFrame.Contains(button);
        public static bool GetButtonUp(string button) => !held.Contains(button) && heldLastFrame.Contains(button);
        public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
        public static bool GetKeyUp(KeyCode key) => GetButtonUp(key.ToString());

        internal static void Clear()
        {
            _axes.Clear();
            held.Clear();
            heldLastFrame.Clear();
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// Draws nothing; Unity shows the line in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    /// <summary>
    /// The player loop, in Unity's order; the host part calls Step for each frame and Clear for a new scene.
    /// </summary>
    public static class Host
    {
        internal const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public int frame;
            public double at;
        }

        static readonly List<MonoBehaviour> _behaviours = new();
        static readonly List<Rigidbody> _bodies = new();
        static readonly List<Routine> _routines = new();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new();
        static bool _playing;
        static int _frame;
        static double _fixedDebt;

        public static void Clear()
        {
            _behaviours.Clear();
            _bodies.Clear();
            _routines.Clear();
            _playing = false;
            _frame = 0;
            _fixedDebt = 0;
            Time.now = 0;
            Input.Clear();
        }

        public static void Step(float dt)
        {
            // The scene has set its fields by now: wake what it built, as on a scene load.
            _playing = true;
            foreach (var behaviour in _behaviours.ToArray()) Awake(behaviour);
            _frame++;
            Time.now += dt;
            Time.deltaTime = dt;
            Call("Start");
            for (_fixedDebt += dt; _fixedDebt >= Time.fixedDeltaTime - 1e-6; _fixedDebt -= Time.fixedDeltaTime)
            {
                Time.deltaTime = Time.fixedDeltaTime;
                Call("FixedUpdate");
                StepPhysics();
            }
            Time.deltaTime = dt;
            Call("Update");
            foreach (var routine in _routines.ToArray())
            {
                if (_frame >= routine.frame && Time.now >= routine.at) Resume(routine);
            }
            Call("LateUpdate");
            Input.heldLastFrame.Clear();
            Input.heldLastFrame.UnionWith(Input.held);
        }

        internal static void Added(Component component)
        {
            if (component is Rigidbody body) _bodies.Add(body);
            if (component is not MonoBehaviour behaviour) return;
            _behaviours.Add(behaviour);
            // Added during play (an ability's Attach): woken at once.
            if (_playing) Awake(behaviour);
        }

        internal static void Run(Routine routine)
        {
            _routines.Add(routine);
            Resume(routine);
        }

        internal static void Destroy(GameObject gameObject)
        {
            gameObject.transform.SetParent(null);
            Remove(gameObject.transform);
        }

        static void Remove(Transform transform)
        {
            foreach (var component in transform.gameObject.components)
            {
                if (component is MonoBehaviour behaviour && !behaviour.destroyed)
                {
                    if (behaviour.awoken) Invoke(behaviour, "OnDestroy");
                    behaviour.destroyed = true;
                    _behaviours.Remove(behaviour);
                    _routines.RemoveAll(r => r.owner == behaviour);
                }
                if (component is Rigidbody body) _bodies.Remove(body);
            }
            foreach (var child in transform.children) Remove(child);
        }

        static void Resume(Routine routine)
        {
            if (routine.owner.destroyed || !routine.steps.MoveNext())
            {
                _routines.Remove(routine);
                return;
            }
            // Null waits for the next frame; WaitForSeconds for game time.
            routine.frame = _frame + 1;
            routine.at = Time.now + ((routine.steps.Current as WaitForSeconds)?.seconds ?? 0);
        }

        static void Awake(MonoBehaviour behaviour)
        {
            if (behaviour.awoken) return;
            behaviour.awoken = true;
            Invoke(behaviour, "Awake");
        }

        static void Call(string name)
        {
            foreach (var behaviour in _behaviours.ToArray())
            {
                if (behaviour.destroyed) continue;
                // Start comes once before a behaviour's first FixedUpdate or Update.
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Invoke(behaviour, "Start");
                }
                if (name != "Start") Invoke(behaviour, name);
            }
        }

        static void Invoke(MonoBehaviour behaviour, string name)
        {
            var key = (behaviour.GetType(), name);
            if (!_methods.TryGetValue(key, out var method))
            {
                _methods[key] = method = key.Item1.GetMethod(name, Flags, Type.EmptyTypes);
            }
            method?.Invoke(behaviour, null);
        }

        static void StepPhysics()
        {
            foreach (var body in _bodies)
            {
                var dt = Time.fixedDeltaTime;
                // No gravity is added, unlike a Unity rigidbody, which falls by default: velocity
                // changes only through AddForce, this damping and the ground.
                body.linearVelocity *= 1f / (1f + dt * body.linearDamping);
                var next = body.position + body.linearVelocity * dt;
                // The sphere rests on the ground: no deeper than its radius, no falling on.
                var radius = body.GetComponent<SphereCollider>()?.radius ?? 0;
                // The ground at the collider's radius is the only contact; other colliders, such
                // as the obstacle passed to Hit, are not simulated, and no collision messages are
                // sent from here.
                if (next.y < radius)
                {
                    next.y = radius;
                    body.linearVelocity.y = Math.Max(body.linearVelocity.y, 0);
                }
                body.transform.position = next;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public class SelectionBaseAttribute : Attribute
    {
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}
