/*
 * Drives a DoorFrame through a DoorZone by sending trigger messages to the zone and stepping the
 * scene. Each test then reads the animator's played state and normalized time, the labels and
 * start count of the door's FMOD instance, and the play counts of the particle systems. The
 * constructor assigns the door's private fields by name and steps one frame before any test runs.
 */
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DoorTests : SceneTest
    {
        private readonly DoorFrame door;
        private readonly Animator animator;
        private readonly ParticleSystem particles;
        private readonly ParticleSystem destroyedParticles;
        private readonly GameObject zone;

        public DoorTests()
        {
            zone = new GameObject("Zone");
            door = Add<DoorFrame>();
            animator = door.gameObject.AddComponent<Animator>();
            particles = Add<ParticleSystem>();
            destroyedParticles = Add<ParticleSystem>();
            // The destroyed system stays first in the door's particle list, and the first test
            // expects its play count to stay 0 while the live system plays.
            Object.Destroy(destroyedParticles.gameObject);
            // With timeScale 0.5 a full swing takes two seconds, so each Run(1) below moves
            // NormalizedTime by 0.5.
            Set(door, ("animator", animator), ("doorClip", new EventReference { Path = "event:/Door" }),
                ("paramName", "Door"), ("labelToOpening", "Opening"), ("labelToFinish", "Finish"),
                ("timeScale", 0.5f), ("particles", new List<ParticleSystem> { destroyedParticles, particles }));
            Host.Set(zone.AddComponent<DoorZone>(), "doorFrame", door);
            Host.Step(Frame);
        }

        /// <summary>
        /// Reads the door's private FMOD instance on every access, so each assert sees the current
        /// labels and counts.
        /// </summary>
        private EventState Sound => Host.Get<EventInstance>(door, "eventInstance").State;

        /// <summary>
        /// Adds a sphere collider with the given tag and sends the trigger message to the zone
        /// object, as a contact would.
        /// </summary>
        private void Touch(string message, string tag = "Player")
        {
            var collider = Add<SphereCollider>(tag);
            collider.gameObject.tag = tag;
            zone.SendMessage(message, collider);
        }

        [Fact]
        public void PlayerOpensTheDoorAndClosesItOnLeaving()
        {
            Touch("OnTriggerEnter");
            Assert.Equal("Opening", Sound.Labels["Door"]);
            Assert.Equal((true, 1, 1), (Sound.Playing, Sound.Starts, particles.PlayCount));

            // Entering sets the label to Opening, starts the sound and plays the particles once,
            // and after one second the Open state is halfway.
            Run(1);
            Assert.Equal(Animator.StringToHash("Open"), animator.PlayedState);
            Assert.Equal(0.5f, animator.NormalizedTime);

            // Reaching the end switches the label to Finish and plays the particles a second time;
            // a further second changes nothing.
            Run(1);
            Assert.Equal(1f, animator.NormalizedTime);
            Assert.Equal("Finish", Sound.Labels["Door"]);
            Assert.Equal(2, particles.PlayCount);
            Run(1);
            Assert.Equal(1f, animator.NormalizedTime);
            Assert.Equal(2, particles.PlayCount);

            // Leaving at the open end restarts the sound (Starts 2) under Opening and plays the
            // particles a third time, then runs back to 0 in two seconds.
            Touch("OnTriggerExit");
            Assert.Equal(("Opening", 2, 3), (Sound.Labels["Door"], Sound.Starts, particles.PlayCount));
            Run(1);
            Assert.Equal(0.5f, animator.NormalizedTime);
            Run(1);
            Assert.Equal(0f, animator.NormalizedTime);
            Assert.Equal(("Finish", 4), (Sound.Labels["Door"], particles.PlayCount));
            Assert.Equal(0, destroyedParticles.PlayCount);
        }

        [Fact]
        public void OnlyThePlayerMovesItAndTurningBackKeepsTheSound()
        {
            // An Untagged collider starts neither the animation nor the sound.
            Touch("OnTriggerEnter", "Untagged");
            Run(1);
            Assert.Equal((0f, 0), (animator.NormalizedTime, Sound.Starts));

            Touch("OnTriggerEnter");
            // Opening for 0.5 s reaches 0.25, and leaving runs back from there: 0.25 - 0.125 * 0.5
            // = 0.1875. The sound is neither restarted nor relabelled.
            Run(0.5f);
            Touch("OnTriggerExit");
            Run(0.125f);
            Assert.Equal(0.1875f, animator.NormalizedTime);
            Assert.Equal((true, 1, "Opening"), (Sound.Playing, Sound.Starts, Sound.Labels["Door"]));
        }
    }
}
