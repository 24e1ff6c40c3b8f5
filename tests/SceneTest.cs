using System;
using UnityEngine;
using Xunit;

// The engine's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test builds its scene in code from an empty one at time 0.
    /// </summary>
    public abstract class SceneTest
    {
        /// <summary>
        /// A frame time that float sums hold exactly.
        /// </summary>
        protected const float Frame = 1 / 64f;

        protected SceneTest()
        {
            Host.Reset();
        }

        protected static T Add<T>(string name = null) where T : Component, new()
        {
            return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
        }

        /// <summary>Sets serialized fields as the inspector does.</summary>
        protected static void Set(object target, params (string Field, object Value)[] fields)
        {
            foreach (var (field, value) in fields)
            {
                Host.Set(target, field, value);
            }
        }

        protected static void Run(float seconds, float deltaTime = Frame)
        {
            for (var frames = (int)Math.Round(seconds / deltaTime); frames > 0; frames--)
            {
                Host.Step(deltaTime);
            }
        }

        /// <summary>
        /// Steps until the condition holds and returns how many frames that took.
        /// </summary>
        protected static int StepUntil(Func<bool> condition, float deltaTime = Frame)
        {
            var frames = 0;
            while (!condition())
            {
                Assert.True(++frames < 10000, "the condition never held");
                Host.Step(deltaTime);
            }

            return frames;
        }
    }
}
