// Stand-in for the Unity engine's player loop (not Unity's code): the host that a test or the
// example drives to run a scene built in code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Plays the engine's part: one Step is one frame of the loop over the live objects.</summary>
    public static class Host
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly List<(Object target, float time)> pendingDestroys = new();
        private static readonly List<Coroutine> coroutines = new();

        /// <summary>The live objects of the scene.</summary>
        public static List<GameObject> Objects { get; } = new();

        /// <summary>What Gizmos and Debug drew during the last Step.</summary>
        public static List<Drawing> Drawings { get; } = new();

        internal static int Frame { get; private set; }

        /// <summary>An empty scene at time 0.</summary>
        public static void Reset()
        {
            Objects.Clear();
            pendingDestroys.Clear();
            coroutines.Clear();
            Drawings.Clear();
            Frame = 0;
            Time.time = 0;
            Time.deltaTime = 0;
            Gizmos.color = new Color(1, 1, 1);
        }

        public static void Step(float deltaTime)
        {
            Frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Drawings.Clear();

            // Awake waits for this first pass of a Step, unlike Unity, which calls it inside
            // AddComponent or Instantiate; OnEnable is never sent here, where Unity sends it after
            // Awake to each enabled behaviour.
            Run(component => !component.awoken, component =>
            {
                component.awoken = true;
                Send(component, "Awake");
            });
            Run(component => component.awoken && !component.started && Enabled(component), component =>
            {
                component.started = true;
                Send(component, "Start");
            });
            // No FixedUpdate or physics pass runs in a Step, unlike Unity's loop, so trigger and
            // collision messages arrive only when the caller sends them.
            Run(Updated, component => Send(component, "Update"));
            ResumeCoroutines();
            Run(Updated, component => Send(component, "LateUpdate"));
            // OnDrawGizmos is sent on every Step, where Unity calls it only while the editor draws
            // gizmos.
            Run(component => component.awoken, component => Send(component, "OnDrawGizmos"));

            foreach (var pending in pendingDestroys.Where(pending => pending.time <= Time.time).ToList())
            {
                pendingDestroys.Remove(pending);
                DestroyNow(pending.target);
            }
        }

        /// <summary>Sets a serialized field, private ones included, as the inspector does.</summary>
        public static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);

        public static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);

        /// <summary>Calls the message method of that name, as Unity finds it, with the argument where it takes one.</summary>
        internal static void Send(Component target, string message, object argument = null)
        {
            var method = FindDeclared(target, type => type.GetMethod(message, Declared));
            if (method != null)
            {
                var arguments = method.GetParameters().Length == 0 ? null : new[] { argument };
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
            }
        }

        /// <summary>What loading a scene does: null serialized lists, arrays and events get empty instances.</summary>
        internal static void Load(Component component)
        {
            for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(Declared))
                {
                    var kind = field.FieldType;
                    var serialized = field.IsPublic || field.IsDefined(typeof(SerializeField));
                    var collection = kind.IsArray || kind.Name.StartsWith("UnityEvent")
                        || kind.IsGenericType && kind.GetGenericTypeDefinition() == typeof(List<>);
                    // Public fields marked NonSerialized also get empty instances here, where
                    // Unity leaves them null.
                    if (serialized && collection && field.GetValue(component) == null)
                    {
                        field.SetValue(component, kind.IsArray ? Array.CreateInstance(kind.GetElementType(), 0) : Activator.CreateInstance(kind));
                    }
                }
            }
        }

        internal static void Destroy(Object target, float delay) => pendingDestroys.Add((target, Time.time + delay));

        internal static Coroutine Start(Coroutine coroutine)
        {
            if (coroutine.Advance())
            {
                coroutines.Add(coroutine);
            }

            return coroutine;
        }

        internal static void Stop(Coroutine coroutine) => coroutines.Remove(coroutine);

        private static bool Enabled(Component component) => component is not Behaviour behaviour || behaviour.enabled;

        private static bool Updated(Component component) => component.started && Enabled(component);

        private static void Run(Func<Component, bool> which, Action<Component> action)
        {
            foreach (var component in Objects.SelectMany(gameObject => gameObject.components).ToList())
            {
                if (component && component.gameObject.activeInHierarchy && which(component))
                {
                    action(component);
                }
            }
        }

        private static void ResumeCoroutines()
        {
            foreach (var coroutine in coroutines.ToList())
            {
                if (!coroutine.owner)
                {
                    coroutines.Remove(coroutine);
                }
                else if (coroutines.Contains(coroutine) && coroutine.owner.gameObject.activeInHierarchy && coroutine.Ready && !coroutine.Advance())
                {
                    coroutines.Remove(coroutine);
                }
            }
        }

        private static void DestroyNow(Object target)
        {
            if (!target)
            {
                return;
            }

            var gameObject = target as GameObject;
            var doomed = gameObject
                ? gameObject.transform.Hierarchy().SelectMany(transform => transform.gameObject.components).ToList()
                : new List<Component> { (Component)target };

            foreach (var component in doomed.Where(component => component.awoken && Enabled(component)))
            {
                Send(component, "OnDisable");
            }

            foreach (var component in doomed.Where(component => component.awoken))
            {
                Send(component, "OnDestroy");
            }

            foreach (var component in doomed)
            {
                component.destroyed = true;
            }

            if (gameObject)
            {
                foreach (var transform in gameObject.transform.Hierarchy().ToList())
                {
                    transform.gameObject.destroyed = true;
                    Objects.Remove(transform.gameObject);
                }

                gameObject.transform.SetParent(null);
            }
        }

        private static FieldInfo Field(object target, string name)
        {
            return FindDeclared(target, type => type.GetField(name, Declared)) ?? throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>The first member that the lookup finds on the target's type or, as Unity looks, on a base type.</summary>
        private static T FindDeclared<T>(object target, Func<Type, T> lookup) where T : MemberInfo
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                if (lookup(type) is { } member)
                {
                    return member;
                }
            }

            return null;
        }
    }

    /// <summary>One line or wire sphere drawn by Gizmos or Debug, with its colour.</summary>
    public record Drawing(string Shape, Vector3 From, Vector3 To, float Radius, Color Color);
}
