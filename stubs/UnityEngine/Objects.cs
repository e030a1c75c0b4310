// A stand-in for the Unity engine, not the engine: scene objects, components, transforms and
// behaviours, with only the members that the scripts, the host and the tests call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        internal Object Copy() => (Object)MemberwiseClone();

        // Copies the original with its children and components; references into the original
        // point at their copies.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            // Only a GameObject can be copied here, because a component passed as original fails
            // this cast; Unity instead clones the component's whole object and returns the
            // matching component.
            GameObject copy = Engine.CopyTree((GameObject)(Object)original, copies);
            foreach (Object made in copies.Values.ToList())
            {
                for (System.Type type = made.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(made) is Object value && copies.TryGetValue(value, out Object mapped))
                        {
                            field.SetValue(made, mapped);
                        }
                    }
                }
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return (T)(Object)copy;
        }

        // Removes the object at the end of the frame in which t seconds have passed.
        public static void Destroy(Object obj, float t = 0)
        {
            Engine.removals.Add((obj, Engine.now + t));
        }

        public static T FindObjectOfType<T>() where T : Object => Engine.Live<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live<T>().ToArray();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        // Set by the host before components are added: an asset outside the scene.
        public bool prefab;
        internal bool active = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool inScene => !destroyed && !transform.root.gameObject.prefab;

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            // Turning an object off calls no OnDisable here, while Unity calls it on each enabled
            // behaviour that leaves the active hierarchy.
            if (!was && activeInHierarchy && inScene)
            {
                foreach (Behaviour behaviour in GetComponentsInChildren<Behaviour>().Where(b => b.enabled))
                {
                    Engine.Call(behaviour, "OnEnable");
                }
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Engine.Register(this, component);
            if (component is Behaviour behaviour && activeInHierarchy && inScene)
            {
                Engine.Call(behaviour, "OnEnable");
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Itself first, then its children.
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>
        /// Inactive children are searched too here, while Unity's GetComponentsInChildren skips
        /// inactive objects unless asked to include them.
        /// </summary>
        internal IEnumerable<T> GetComponentsInChildren<T>() => components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>()));

        /// <summary>
        /// A tag that is not defined gives an empty array here, where Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag && o.inScene && o.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                bool was = isEnabled;
                isEnabled = value;
                // Disabling calls no OnDisable here, unlike Unity.
                if (value && !was && gameObject.activeInHierarchy && gameObject.inScene)
                {
                    Engine.Call(this, "OnEnable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        // Runs the routine at once up to its first yield.
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(new Engine.Routine { owner = this, steps = routine });
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 localPosition;
        internal Quaternion localRotation = Quaternion.identity;
        // The Euler angles as given, read back unchanged.
        internal Vector3? givenEuler;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            // The parents' scale is not applied here, while Unity scales localPosition by it.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : parent.rotation.Inverse * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set
            {
                localRotation = parent == null ? value : parent.rotation.Inverse * value;
                givenEuler = null;
            }
        }

        public Vector3 localEulerAngles
        {
            // The angles come back exactly as they were set, so -10 stays -10; Unity derives them
            // from the rotation and would give 350.
            get => givenEuler ?? localRotation.eulerAngles;
            set
            {
                localRotation = Quaternion.Euler(value);
                givenEuler = value;
            }
        }

        public Vector3 eulerAngles
        {
            get => parent == null ? localEulerAngles : rotation.eulerAngles;
            set
            {
                if (parent == null)
                {
                    localEulerAngles = value;
                }
                else
                {
                    rotation = Quaternion.Euler(value);
                }
            }
        }

        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public Vector3 right => rotation * new Vector3(1, 0, 0);
        public Vector3 up => rotation * Vector3.up;
        public Transform root => parent == null ? this : parent.root;

        // Keeps the world position and rotation.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position);
        }

        // Points forward at the target with no roll.
        public void LookAt(Vector3 target)
        {
            Vector3 d = (target - position).normalized;
            if (d != Vector3.zero)
            {
                rotation = Quaternion.Euler(new Vector3(-System.MathF.Asin(d.y) * Mathf.Rad2Deg, System.MathF.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0));
            }
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public Vector3 InverseTransformDirection(Vector3 direction) => rotation.Inverse * direction;
    }
}
