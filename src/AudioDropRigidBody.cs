/*
 * Plays an FMOD event when this body collides, at a volume set by impact speed. Awake loads the
 * event's sample data, collisions share one instance that is created on first use and attached to
 * this transform, and OnDestroy unloads the data and releases that instance.
 */
using FMOD;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class AudioDropRigidBody : MonoBehaviour
{
    [SerializeField]
    public EventReference clip;

    private EventInstance instance;
    private EventDescription eventDescription;

    private void Awake()
    {
        eventDescription = RuntimeManager.GetEventDescription(clip);
        eventDescription.loadSampleData();
    }

    private void OnDestroy()
    {
        if (eventDescription.isValid())
        {
            eventDescription.unloadSampleData();
        }

        // A drop still sounding plays out; FMOD frees the instance once it ends.
        instance.release();
    }

    private void OnCollisionEnter(Collision other)
    {
        // Full volume is reached at a relative speed of 5, since 25 is 5 squared; a speed of 2
        // gives 4 / 25 = 0.16.
        float dropVolume = Mathf.Clamp01(other.relativeVelocity.sqrMagnitude / 25f);

        // Impacts slower than 0.5 (0.25 / 25 = 0.01) make no sound.
        if (dropVolume < .01f)
        {
            return;
        }

        Vector3 pos = other.contacts[0].point;

        if (!instance.isValid())
        {
            eventDescription.createInstance(out instance);
            RuntimeManager.AttachInstanceToGameObject(instance, transform);
        }

        instance.set3DAttributes(RuntimeUtils.To3DAttributes(pos));
        instance.setVolume(dropVolume);
        instance.start();
    }
}
