/*
 * Tests three components that end in sound or removal: AudioDropRigidBody playing one FMOD
 * instance from collisions, DestroyMe removing objects after a delay and spawning a prefab clone,
 * and DestroyedInstance spawning a timed effect when its damage handler dies. Collisions arrive as
 * OnCollisionEnter messages, and spawned objects are found by their (Clone) names in the host's
 * object list.
 */
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using HurricaneVR.Framework.Components;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DropAndDestroyTests : SceneTest
    {
        /// <summary>
        /// Finds every object named like an instantiated copy of the named object.
        /// </summary>
        private static GameObject[] Clones(string name) => Host.Objects.Where(o => o.name == name + "(Clone)").ToArray();

        [Fact]
        public void DropPlaysOneInstanceLouderWithImpactSpeed()
        {
            var drop = Add<AudioDropRigidBody>();
            drop.clip = new EventReference { Path = "event:/Drop" };
            Host.Step(Frame);
            var description = Host.Get<EventDescription>(drop, "eventDescription").State;
            // The event's sample data is loaded after the first frame, and the end of the test
            // checks that it is unloaded once the object is destroyed.
            Assert.True(description.SampleDataLoaded);
            EventState Sound() => Host.Get<EventInstance>(drop, "instance").State;
            // Sends a collision whose relative velocity points down at the given speed, with one
            // contact at (1,0,0).
            void Hit(float speed) => drop.gameObject.SendMessage("OnCollisionEnter", new Collision(new Vector3(0, -speed, 0), new ContactPoint(new Vector3(1, 0, 0))));

            // At speed 0.4 no instance exists yet. At 2.5 one is created, placed at the contact
            // point, attached to the body and played at volume 0.25.
            Hit(0.4f);
            Assert.Null(Sound());

            Hit(2.5f);
            var sound = Sound();
            Assert.Equal((true, 1, 0.25f), (sound.Playing, sound.Starts, sound.Volume));
            Assert.True(sound.Position == new Vector3(1, 0, 0));
            Assert.Same(drop.transform, sound.AttachedTo);

            // A harder hit at 6 reuses the same instance, starting it a second time at volume 1.
            Hit(6);
            Assert.Same(sound, Sound());
            Assert.Equal((2, 1f), (sound.Starts, sound.Volume));

            Object.Destroy(drop.gameObject);
            Host.Step(Frame);
            Assert.False(description.SampleDataLoaded);
        }

        [Fact]
        public void ProcessDestroysLaterAndSpawnsThePrefabWhereSet()
        {
            var prefab = new GameObject("Spark");
            var plain = Add<DestroyMe>();
            var moved = Add<DestroyMe>();
            var empty = Add<DestroyMe>();
            var spot = new GameObject("Spot").transform;
            plain.transform.position = new Vector3(1, 2, 3);
            spot.position = new Vector3(4, 5, 6);
            foreach (var me in new[] { plain, moved, empty })
            {
                // All three wait 0.5 s, and empty has no prefab, so only two clones may appear.
                Set(me, ("timeToDestroy", 0.5f), ("prefab", me == empty ? null : prefab));
            }

            // moved spawns its clone at spot's position instead of its own.
            Host.Set(moved, "overridePrefabPosition", spot);
            Host.Step(Frame);
            plain.Process();
            moved.Process();
            empty.Process();

            // Halfway through, nothing is gone and nothing is spawned. At 0.5 s all three are
            // gone, and clones stand at plain's (1,2,3) and spot's (4,5,6).
            Run(0.25f);
            Assert.True(plain && moved && empty);
            Assert.Empty(Clones("Spark"));
            Run(0.25f);
            Assert.False(plain || moved || empty);
            var positions = Clones("Spark").Select(o => o.transform.position).ToArray();
            Assert.Equal(2, positions.Length);
            Assert.Contains(positions, p => p == new Vector3(1, 2, 3));
            Assert.Contains(positions, p => p == new Vector3(4, 5, 6));
        }

        [Fact]
        public void DamageToZeroLifeSpawnsTheEffectForItsTime()
        {
            var fx = new GameObject("Fx");
            var provider = Add<HVRDamageProvider>();
            provider.Damage = 60;
            // Each target sits at a z equal to its life, so both targets here stand at (0,0,100).
            DestroyedInstance Target(float life)
            {
                var handler = Add<HVRDamageHandler>();
                handler.Life = life;
                handler.transform.position = new Vector3(0, 0, life);
                var instance = handler.gameObject.AddComponent<DestroyedInstance>();
                instance.prefab = fx;
                instance.timerToDestroyPrefab = 1;
                return instance;
            }

            var dying = Target(100);
            var living = Target(100);
            Host.Step(Frame);
            // With 60 damage against 100 life, the first hit leaves 40 and the target lives; the
            // second exceeds the 40 that is left.
            dying.handler.HandleDamageProvider(provider, Vector3.zero, Vector3.forward);
            Host.Step(Frame);
            Assert.True(dying);
            dying.handler.HandleDamageProvider(provider, Vector3.zero, Vector3.forward);
            // Destroying living directly, not through damage, must spawn no effect, so only one Fx
            // clone is expected.
            Object.Destroy(living.gameObject);
            Host.Step(Frame);

            Assert.False(dying || living);
            var effect = Assert.Single(Clones("Fx"));
            Assert.True(effect.transform.position == new Vector3(0, 0, 100));
            // The effect, with timerToDestroyPrefab 1, still exists at 0.875 s and is gone at 1 s.
            Run(0.875f);
            Assert.True(effect);
            Run(0.125f);
            Assert.False(effect);
        }
    }
}
