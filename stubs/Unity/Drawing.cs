// Stand-in for the Unity engine's drawing and UI (not Unity's code): plain components that keep
// what they were told, for a run to read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        /// <summary>Host: the state and normalized time it was last told to play.</summary>
        public int PlayedState { get; private set; }

        public float NormalizedTime { get; private set; }

        public static int StringToHash(string name) => name.GetHashCode();

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            PlayedState = stateNameHash;
            NormalizedTime = normalizedTime;
        }
    }

    public class ParticleSystem : Component
    {
        private bool looping;

        public bool isPlaying { get; private set; }

        /// <summary>Host: how often Play was called.</summary>
        public int PlayCount { get; private set; }

        public MainModule main => new(this);

        public void Play()
        {
            isPlaying = true;
            PlayCount++;
        }

        public void Stop() => isPlaying = false;

        /// <summary>Writes through to its system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) => this.system = system;

            public bool loop
            {
                get => system.looping;
                set => system.looping = value;
            }
        }
    }

    public class Material
    {
        private readonly Dictionary<int, Vector4> vectors;

        public Material(Material source = null) => vectors = source == null ? new() : new(source.vectors);

        public void SetVector(int nameID, Vector4 value) => vectors[nameID] = value;

        public Vector4 GetVector(int nameID) => vectors.GetValueOrDefault(nameID);
    }

    public class Renderer : Component
    {
        private Material instance;

        public Material sharedMaterial { get; set; }

        /// <summary>A copy of the shared material, made for this renderer on first use.</summary>
        public Material material => instance ??= new Material(sharedMaterial);
    }

    public static class Shader
    {
        public static int PropertyToID(string name) => name.GetHashCode();
    }

    public class Camera : Behaviour
    {
    }

    public class Canvas : Behaviour
    {
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = new(1, 1, 1);

        public static void DrawWireSphere(Vector3 center, float radius)
        {
            Host.Drawings.Add(new Drawing("WireSphere", center, center, radius, color));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
            Host.Drawings.Add(new Drawing("Line", start, start + dir, 0, color));
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
            Host.Drawings.Add(new Drawing("Line", start, end, 0, new Color(1, 1, 1)));
        }
    }
}
