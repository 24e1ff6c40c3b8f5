/*
 * Drives a door animation and its FMOD sound from Enter and Exit calls. Those calls set the state
 * to Open or Close. Update then moves a normalized time between 0 and 1, scaled by timeScale, and
 * scrubs the Open animation state to it. When time hits either end, the sound parameter gets the
 * finish label, the particles replay and the state returns to Idle. One event instance is created
 * at the door's position in Awake and is stopped and released in OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class DoorFrame : MonoBehaviour
{
    [SerializeField] private Animator animator;
    [SerializeField] private EventReference doorClip;
    [SerializeField] private string paramName;
    [SerializeField] private string labelToOpening;
    [SerializeField] private string labelToFinish;
    [SerializeField] private List<ParticleSystem> particles;

    [SerializeField] private float timeScale = 1;
    
    private readonly int open = Animator.StringToHash("Open");

    private EventInstance eventInstance;

    private enum State
    {
        Idle, Open, Close
    }

    private State state;
    private float time;
    
    private void Awake()
    {
        eventInstance = RuntimeManager.CreateInstance(doorClip);
        eventInstance.set3DAttributes(RuntimeUtils.To3DAttributes(transform.position));
    }

    private void OnDestroy()
    {
        eventInstance.stop(STOP_MODE.IMMEDIATE);
        eventInstance.release();
    }

    private void Update()
    {
        var step = Time.deltaTime * timeScale;
        switch (state)
        {
            case State.Idle:
                // Replaying at the stored time each frame holds the door at its last pose while
                // idle.
                animator.Play(open, 0, time);
                return;
            case State.Open: 
                time += step;
                break;
            case State.Close:
                time -= step;
                break;
        }

        time = Mathf.Clamp01(time);
        animator.Play(open, 0, time);
        
        // With timeScale 1, a full swing from 0 to 1 takes about one second of frames.
        if (time <= 0 || time >= 1)
        {
            if (state != State.Idle)
            {
                eventInstance.setParameterByNameWithLabel(paramName, labelToFinish);
                PlayParticles();
            }

            state = State.Idle;
        }
    }

    public void Enter()
    {
        eventInstance.setParameterByNameWithLabel(paramName, labelToOpening);
        // Only a start from rest restarts the sound and particles; a call during motion just
        // relabels the parameter and reverses direction.
        if (state is State.Idle)
        {
            eventInstance.stop(STOP_MODE.IMMEDIATE);
            eventInstance.start();
            PlayParticles();
        }
        state = State.Open;
    }
    public void Exit()
    {
        eventInstance.setParameterByNameWithLabel(paramName, labelToOpening);
        if (state is State.Idle)
        {
            eventInstance.stop(STOP_MODE.IMMEDIATE);
            eventInstance.start();
            PlayParticles();
        }
        state = State.Close;
    }

    private void PlayParticles()
    {
        foreach (var particle in particles.Where(particle => particle))
        {
            particle.Stop();
            particle.Play();
        }
    }
}
