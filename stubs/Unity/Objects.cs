// Stand-in for the Unity engine's objects (not Unity's code): game objects, components,
// behaviours, transforms and coroutines, run by Host.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>False for null and for destroyed objects.</summary>
        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;

        /// <summary>A copy named "…(Clone)" with copies of the original's components, awoken at the next Step.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag, layer = original.layer };
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var component in original.components.Skip(1).Where(component => component))
            {
                copy.Attach(component.Copy());
            }

            return copy;
        }

        /// <summary>Destroys the object at the end of the first Step that is t seconds or more from now.</summary>
        public static void Destroy(Object obj, float t = 0) => Host.Destroy(obj, t);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            Attach(new Transform());
            Host.Objects.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf { get; private set; } = true;

        internal bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        /// <summary>Host: adds a component as a loaded scene holds it; its Awake waits for the next Step.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            Attach(component);
            Host.Load(component);
            return component;
        }

        public T GetComponent<T>() => components.Where(component => component).OfType<T>().FirstOrDefault();

        /// <summary>Calls the method of that name on every component; the host hands contacts over this way.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var component in components.ToList())
            {
                Host.Send(component, methodName, value);
            }
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool CompareTag(string tag) => gameObject.tag == tag;

        internal Component Copy()
        {
            var copy = (Component)MemberwiseClone();
            copy.awoken = false;
            copy.started = false;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        /// <summary>Turning it off sends OnDisable.</summary>
        public bool enabled
        {
            get => isEnabled;
            set
            {
                var wasEnabled = isEnabled;
                isEnabled = value;
                if (wasEnabled && !value && awoken && gameObject.activeInHierarchy)
                {
                    Host.Send(this, "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine to its first yield at once; Host resumes it each Step after.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Host.Start(new Coroutine(this, routine));

        public void StopCoroutine(Coroutine routine) => Host.Stop(routine);
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        private int resumeFrame;
        private float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready => Host.Frame >= resumeFrame && Time.time >= resumeTime;

        /// <summary>Runs to the next yield: null waits a frame, WaitForSeconds that long.</summary>
        internal bool Advance()
        {
            if (!routine.MoveNext())
            {
                return false;
            }

            resumeFrame = Host.Frame + 1;
            resumeTime = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            return true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>Position and rotation, local to the parent; scale is not kept.</summary>
    public class Transform : Component
    {
        private readonly List<Transform> children = new();
        private Quaternion localRotation = Quaternion.identity;

        public Vector3 localPosition { get; set; }

        public Transform parent { get; private set; }

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent is null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent is null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        /// <summary>Host: moves the transform under another, keeping its place in the world.</summary>
        public void SetParent(Transform newParent)
        {
            var (worldPosition, worldRotation) = (position, rotation);
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }

        internal IEnumerable<Transform> Hierarchy() => children.SelectMany(child => child.Hierarchy()).Prepend(this);
    }
}
