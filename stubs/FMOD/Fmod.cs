// Stand-in for the FMOD Studio sound engine and its Unity integration (not FMOD's code): handles
// to events that keep what they were told, for a run to read. No sound is played.
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMOD
{
    public struct ATTRIBUTES_3D
    {
        public Vector3 position;
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    /// <summary>What an event description or instance was told.</summary>
    public class EventState
    {
        public bool SampleDataLoaded { get; internal set; }
        public bool Playing { get; internal set; }
        public int Starts { get; internal set; }
        public float Volume { get; internal set; } = 1;
        public Vector3 Position { get; internal set; }
        public Transform AttachedTo { get; internal set; }
        public bool Released { get; internal set; }
        public Dictionary<string, string> Labels { get; } = new();
    }

    /// <summary>A handle to an event's description; a default one is not valid.</summary>
    public struct EventDescription
    {
        internal EventDescription(EventState state) => State = state;

        public EventState State { get; }

        public bool isValid() => State != null;

        public void loadSampleData() => State.SampleDataLoaded = true;

        public void unloadSampleData() => State.SampleDataLoaded = false;

        public void createInstance(out EventInstance instance)
        {
            instance = isValid() ? new EventInstance(new EventState()) : default;
        }
    }

    /// <summary>A handle; a default or released one is not valid and ignores every call.</summary>
    public struct EventInstance
    {
        internal EventInstance(EventState state) => State = state;

        public EventState State { get; }

        public bool isValid() => State is { Released: false };

        public void start() => Tell(state =>
        {
            state.Playing = true;
            state.Starts++;
        });

        /// <summary>
        /// The mode is ignored here, so playback stops at once even with ALLOWFADEOUT, which in
        /// FMOD lets the event fade out first.
        /// </summary>
        public void stop(STOP_MODE mode) => Tell(state => state.Playing = false);

        public void release() => Tell(state => state.Released = true);

        public void setVolume(float volume) => Tell(state => state.Volume = volume);

        public void set3DAttributes(ATTRIBUTES_3D attributes) => Tell(state => state.Position = attributes.position);

        public void setParameterByNameWithLabel(string name, string label, bool ignoreseekspeed = false) => Tell(state => state.Labels[name] = label);

        private void Tell(System.Action<EventState> change)
        {
            if (isValid())
            {
                change(State);
            }
        }
    }
}

namespace FMODUnity
{
    public struct EventReference
    {
        public string Path;
    }

    public static class RuntimeManager
    {
        /// <summary>
        /// This stub returns a new, valid description for any reference, even an unset path. The
        /// FMOD Unity integration instead looks the event up and throws EventNotFoundException when
        /// it cannot find it.
        /// </summary>
        public static EventDescription GetEventDescription(EventReference eventReference)
        {
            return new EventDescription(new EventState());
        }

        public static EventInstance CreateInstance(EventReference eventReference)
        {
            GetEventDescription(eventReference).createInstance(out var instance);
            return instance;
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform)
        {
            if (instance.isValid())
            {
                instance.State.AttachedTo = transform;
            }
        }
    }

    public static class RuntimeUtils
    {
        public static FMOD.ATTRIBUTES_3D To3DAttributes(Vector3 position)
        {
            return new FMOD.ATTRIBUTES_3D { position = position };
        }
    }
}
