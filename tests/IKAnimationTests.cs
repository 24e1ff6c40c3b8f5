/*
 * Drives IKAnimation with two feet set 0.2 either side of the body and checks when and where each
 * foot steps as the body moves. Steps trigger at a distance of 0.25 and last 0.25 seconds, and the
 * timing list of 0 and 0.5 staggers the two feet.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class IKAnimationTests : SceneTest
    {
        private readonly IKAnimation body;
        private readonly Transform left;
        private readonly Transform right;

        public IKAnimationTests()
        {
            body = Add<IKAnimation>("Body");
            left = new GameObject("Left").transform;
            right = new GameObject("Right").transform;
            left.SetParent(body.transform);
            right.SetParent(body.transform);
            left.localPosition = new Vector3(-0.2f, 0, 0);
            right.localPosition = new Vector3(0.2f, 0, 0);
            Set(body, ("distanceToStep", 0.25f), ("timeAnimation", 0.25f),
                ("targets", new List<IKTarget> { new() { IK = left }, new() { IK = right } }),
                ("timing", new List<float> { 0, 0.5f }));
            // One frame runs before any test moves the body, so both feet start from their rest
            // positions at z = 0.
            Host.Step(Frame);
        }

        [Fact]
        public void FeetStepOneAfterTheOtherToLandAheadAlongTheTravel()
        {
            body.transform.position = new Vector3(0, 0, 1);

            // After 0.5 seconds only the left foot has landed, 0.25 past the body's new z of 1, so
            // one step length ahead along the travel; the right foot is still at its start.
            Run(0.5f);
            Assert.True(left.position == new Vector3(-0.2f, 0, 1.25f));
            Assert.True(right.position == new Vector3(0.2f, 0, 0));

            Run(3);
            Assert.True(left.position == new Vector3(-0.2f, 0, 1.25f));
            Assert.True(right.position == new Vector3(0.2f, 0, 1.25f));
        }

        [Fact]
        public void FeetStayPlantedWhileTheBodyMovesLessThanAStep()
        {
            // 0.2 is below distanceToStep of 0.25, so neither foot moves however long the test
            // runs.
            body.transform.position = new Vector3(0, 0, 0.2f);

            Run(3);
            Assert.True(left.position == new Vector3(-0.2f, 0, 0));
            Assert.True(right.position == new Vector3(0.2f, 0, 0));
        }
    }
}
