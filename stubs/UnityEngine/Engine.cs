// A stand-in for the Unity engine, not the engine: the frame loop that the host steps, the
// registry of scene objects, messages found by name, coroutines, and the static services
// (time, input, cursor, preferences, application, editor drawing).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>
    /// The host's side: a builder for each level name, and Step, which runs one frame of 1/60 s.
    /// </summary>
    public static class Engine
    {
        public static Dictionary<string, Action> levels = new Dictionary<string, Action>();
        public static bool quit;

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public double resumeAt;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static Dictionary<Type, List<Component>> byType = new Dictionary<Type, List<Component>>();
        internal static List<Routine> routines = new List<Routine>();
        internal static List<(Object target, double at)> removals = new List<(Object, double)>();
        internal static int frame;
        internal static int levelFrame;
        internal static double now => frame / 60.0;
        internal static string levelToLoad;
        static GameObject underMouse;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static void Step()
        {
            frame++;
            if (levelToLoad != null)
            {
                Load();
            }

            Motion();
            Mouse();

            // Step sends only Start, Update and the mouse and visibility messages; it sends no
            // FixedUpdate or LateUpdate, which Unity also calls each frame.
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour behaviour = behaviours[i];
                if (!behaviour.started && Runs(behaviour))
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.ToList())
            {
                if (behaviour.started && Runs(behaviour))
                {
                    Call(behaviour, "Update");
                }
            }

            foreach (Routine routine in routines.ToList())
            {
                if (now + 1e-9 >= routine.resumeAt && routines.Remove(routine) && Runs(routine.owner, true))
                {
                    Resume(routine);
                }
            }

            Visibility();
            Removals();
            Input.EndFrame();
        }

        static void Load()
        {
            foreach (GameObject o in objects.ToList())
            {
                Remove(o);
            }
            objects.Clear();
            behaviours.Clear();
            byType.Clear();
            routines.Clear();
            removals.Clear();
            underMouse = null;
            levelFrame = frame;
            Application.loadedLevelName = levelToLoad;
            string name = levelToLoad;
            levelToLoad = null;
            // An unregistered name throws KeyNotFoundException after the scene has already been
            // cleared, whereas Unity logs an error and keeps the loaded scene.
            levels[name]();
        }

        // Rigidbodies move by their velocity but stop short of a box; agents walk straight to
        // their destination, through walls.
        static void Motion()
        {
            // Motion adds no gravity, unlike a default Unity Rigidbody, so bodies move only by the
            // velocity the scripts set.
            foreach (Rigidbody body in Live<Rigidbody>())
            {
                Vector3 step = body.velocity * Time.deltaTime;
                if (Physics.Cast(body.transform.position, step, out RaycastHit hit, step.magnitude, -1, body.gameObject))
                {
                    body.transform.position = hit.point - step.normalized * 0.01f;
                    float into = Vector3.Dot(body.velocity, hit.normal);
                    if (into < 0)
                    {
                        body.velocity -= hit.normal * into;
                    }
                }
                else
                {
                    body.transform.position += step;
                }
            }
            foreach (UnityEngine.AI.NavMeshAgent agent in Live<UnityEngine.AI.NavMeshAgent>().Where(a => a.enabled))
            {
                Vector3 way = agent.destination - agent.transform.position;
                float reach = agent.speed * Time.deltaTime;
                Vector3 step = way.magnitude <= reach ? way : way.normalized * reach;
                agent.transform.position += step;
                agent.velocity = step / Time.deltaTime;
                if (step.x != 0 || step.z != 0)
                {
                    agent.transform.rotation = Quaternion.Euler(new Vector3(0, MathF.Atan2(step.x, step.z) * Mathf.Rad2Deg, 0));
                }
            }
        }

        // The cursor sits at the screen's centre: the object under it is the nearest one hit
        // along the first active camera's forward.
        static void Mouse()
        {
            Camera camera = Live<Camera>().FirstOrDefault(c => c.enabled);
            GameObject over = null;
            if (camera && Physics.Raycast(camera.transform.position, camera.transform.forward, out RaycastHit hit, Mathf.Infinity))
            {
                over = hit.transform.gameObject;
            }
            if (over != underMouse)
            {
                Send(underMouse, "OnMouseExit");
                Send(over, "OnMouseEnter");
                underMouse = over;
            }
            Send(over, "OnMouseOver");
        }

        // A renderer is seen while active, in front of an active camera, within 45° of its
        // forward and 1000 units.
        static void Visibility()
        {
            List<Camera> cameras = Live<Camera>().Where(c => c.enabled).ToList();
            foreach (Renderer renderer in All<Renderer>().Where(r => r.gameObject.inScene).ToList())
            {
                bool seen = renderer.gameObject.activeInHierarchy && cameras.Any(c =>
                {
                    Vector3 to = renderer.transform.position - c.transform.position;
                    return to.magnitude <= 1000 && Vector3.Dot(to.normalized, c.transform.forward) >= MathF.Cos(45 * Mathf.Deg2Rad);
                });
                if (seen != renderer.seen)
                {
                    renderer.seen = seen;
                    Send(renderer.gameObject, seen ? "OnBecameVisible" : "OnBecameInvisible");
                }
            }
        }

        static void Removals()
        {
            List<(Object target, double at)> due = removals.Where(r => now + 1e-9 >= r.at).ToList();
            if (due.Count == 0)
            {
                return;
            }
            removals.RemoveAll(r => now + 1e-9 >= r.at);
            foreach ((Object target, double at) in due)
            {
                Remove((GameObject)target);
            }
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            foreach (List<Component> list in byType.Values)
            {
                list.RemoveAll(c => c.destroyed);
            }
        }

        // Removing an object removes its children.
        static void Remove(GameObject o)
        {
            if (o.destroyed)
            {
                return;
            }
            foreach (Transform child in o.transform.children.ToList())
            {
                Remove(child.gameObject);
            }
            // Removal sends neither OnDisable nor OnDestroy, both of which Unity calls on
            // destroyed scripts.
            o.transform.parentTransform?.children.Remove(o.transform);
            o.destroyed = true;
            foreach (Component c in o.components)
            {
                c.destroyed = true;
            }
        }

        internal static void Register(GameObject o, Component component)
        {
            component.gameObject = o;
            o.components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                behaviour.started = false;
                behaviours.Add(behaviour);
            }
            if (!byType.TryGetValue(component.GetType(), out List<Component> list))
            {
                byType[component.GetType()] = list = new List<Component>();
            }
            list.Add(component);
        }

        internal static GameObject CopyTree(GameObject original, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, layer = original.layer, active = original.active };
            Transform from = original.transform, to = copy.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.givenEuler = from.givenEuler;
            to.localScale = from.localScale;
            copies[original] = copy;
            copies[from] = to;
            foreach (Component component in original.components.Skip(1))
            {
                Component made = (Component)component.Copy();
                Register(copy, made);
                copies[component] = made;
            }
            foreach (Transform child in from.children)
            {
                Transform childCopy = CopyTree(child.gameObject, copies).transform;
                childCopy.parentTransform = to;
                to.children.Add(childCopy);
            }
            return copy;
        }

        static IEnumerable<T> All<T>() => byType.Where(e => typeof(T).IsAssignableFrom(e.Key)).SelectMany(e => e.Value).Cast<T>();

        // Components on active scene objects, in the order added.
        internal static IEnumerable<T> Live<T>() where T : Object => All<T>().Where(c => c is Component k && k.gameObject.inScene && k.gameObject.activeInHierarchy);

        static bool Runs(MonoBehaviour behaviour, bool anyState = false) => !behaviour.destroyed && (anyState || behaviour.enabled) && behaviour.gameObject.inScene && behaviour.gameObject.activeInHierarchy;

        internal static void Resume(Routine routine)
        {
            if (routine.steps.MoveNext())
            {
                routine.resumeAt = now + (routine.steps.Current is WaitForSeconds wait ? wait.seconds : 1e-6);
                routines.Add(routine);
            }
        }

        // To the scripts of an object that have had Start.
        static void Send(GameObject o, string message)
        {
            if (o)
            {
                foreach (MonoBehaviour behaviour in o.components.OfType<MonoBehaviour>().Where(b => b.started).ToList())
                {
                    Call(behaviour, message);
                }
            }
        }

        // Messages are found by name, public or not.
        internal static void Call(Behaviour behaviour, string message)
        {
            if (!messages.TryGetValue((behaviour.GetType(), message), out MethodInfo method))
            {
                // Only parameterless methods are found. A Start that returns IEnumerator is
                // invoked, but its body never runs, whereas Unity runs such a Start as a
                // coroutine.
                messages[(behaviour.GetType(), message)] = method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            }
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60, unlike Unity, where deltaTime is the measured time of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60;
        public static float timeSinceLevelLoad => (float)((Engine.frame - Engine.levelFrame) / 60.0);
    }

    public enum KeyCode
    {
        W, A, S, D, F, Space, LeftShift, LeftControl, Escape, Mouse0, Mouse1
    }

    /// <summary>
    /// The host holds and releases keys, and sets the mouse axes and wheel for one frame.
    /// </summary>
    public static class Input
    {
        public static Vector2 mouseScrollDelta;
        public static Vector2 mouseMovement;
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> wentDown = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => wentDown.Contains(key);
        /// <summary>
        /// Any other axis gives 0, including "Horizontal" and "Vertical", which Unity sets up by
        /// default; Unity throws for an axis it has no setup for.
        /// </summary>
        public static float GetAxis(string axis) => axis == "Mouse X" ? mouseMovement.x : axis == "Mouse Y" ? mouseMovement.y : 0;

        public static void Hold(KeyCode key)
        {
            if (held.Add(key))
            {
                wentDown.Add(key);
            }
        }

        public static void Release(KeyCode key)
        {
            held.Remove(key);
        }

        internal static void EndFrame()
        {
            wentDown.Clear();
            mouseScrollDelta = new Vector2(0, 0);
            mouseMovement = new Vector2(0, 0);
        }
    }

    public enum CursorLockMode
    {
        None, Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    /// <summary>
    /// Kept in a plain text file of key=value lines: PLAYERPREFS_PATH, else playerprefs.txt in
    /// the working directory. Read at first use, written on each SetInt.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;

        static string path => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.txt";

        static Dictionary<string, int> Values => values ??= File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out int value) ? value : defaultValue;

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
        }

        // Drops what was read, so that the next use reads the file again.
        public static void Forget()
        {
            values = null;
        }
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static string loadedLevelName = "";

        // The level loads at the start of the next frame.
        public static void LoadLevel(string name)
        {
            Engine.levelToLoad = name;
        }

        public static void Quit()
        {
            Engine.quit = true;
        }
    }

    // Editor drawing: does nothing here.
    public static class Debug
    {
        public static void DrawRay(Vector3 start, Vector3 direction, Color color, float duration = 0)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}
