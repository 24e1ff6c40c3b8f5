/*
 * Builds a grenade at (0,1,0) with a pin on a hinge, a cocking handle, a hand, and spheres on the
 * line y=1: an open target at x=2, a target at x=-2 behind a wall at x=-1, and one high above at
 * (0,5,0). The tests grab and release through the hand, fire the handle's EjectReached event and
 * step the scene. They then read the pin's joint and body, the beep instance, the button's
 * emission, the spawned blast and the targets' life. Private fields are set by name before the
 * first frame.
 */
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using HurricaneVR.Framework.Components;
using HurricaneVR.Framework.Core;
using HurricaneVR.Framework.Core.Grabbers;
using HurricaneVR.Framework.Weapons;
using HurricaneVR.Framework.Weapons.Guns;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class GrenadeTests : SceneTest
    {
        private readonly GrenadeWeapon grenade;
        private readonly GrenadeActivator pin;
        private readonly HVRGrabbable body;
        private readonly HingeJoint hinge;
        private readonly HVRCockingHandle handle;
        private readonly HVRHandGrabber hand;
        private readonly HVRDamageHandler open;
        private readonly HVRDamageHandler walled;

        public GrenadeTests()
        {
            grenade = Add<GrenadeWeapon>();
            grenade.transform.position = new Vector3(0, 1, 0);
            body = grenade.gameObject.AddComponent<HVRGrabbable>();
            pin = Add<GrenadeActivator>();
            hinge = pin.gameObject.AddComponent<HingeJoint>();
            // These are the hinge limits that grabbing the pin replaces and releasing restores;
            // the anchor is later shifted by the pin's local x.
            hinge.limits = new JointLimits { min = -10, max = 30 };
            hinge.connectedAnchor = new Vector3(0.1f, 0.2f, 0.3f);
            handle = Add<HVRCockingHandle>();
            hand = Add<HVRHandGrabber>();
            body.LinkedGrabbables.Add(pin.gameObject.AddComponent<HVRGrabbable>());
            Set(pin, ("grabbable", pin.GetComponent<HVRGrabbable>()), ("masterGrabbable", body), ("joint", hinge),
                ("rig", pin.gameObject.AddComponent<Rigidbody>()), ("cockingHandle", handle));

            var provider = Add<HVRDamageProvider>();
            provider.Damage = 40;
            // The sound curve rises and falls twice over unit time: 0 at 0, 1 at 0.25, 0 at 0.5, 1
            // at 0.75 and 0 at 1.
            var curve = new AnimationCurve(new(0, 0), new(0.25f, 1), new(0.5f, 0), new(0.75f, 1), new(1, 0));
            // A mask of -1 lets every layer through; the blast radius is 3, the delay one second,
            // and the provider deals 40.
            Set(grenade, ("mask", (LayerMask)(-1)), ("radius", 3f), ("delayToExplosion", 1f),
                ("damageProvider", provider),
                ("toCheckColliders", new List<Collider> { Sphere(grenade.gameObject, 0, 0.1f) }),
                ("soundCurve", curve), ("grabbable", body), ("activator", pin),
                ("explosionFx", new GameObject("Boom")), ("sounds", Add<HVRGunSounds>()),
                ("buttonRender", Add<Renderer>()), ("offset", 0.01f), ("emissionColor", Color.red));

            // Only open has a free line to the grenade; walled sits behind the wall at x=-1, whose
            // radius 0.3 spans x from -1.3 to -0.7.
            open = Sphere(new GameObject("Open"), 2, 0.5f).gameObject.AddComponent<HVRDamageHandler>();
            walled = Sphere(new GameObject("Walled"), -2, 0.5f).gameObject.AddComponent<HVRDamageHandler>();
            Sphere(new GameObject("Wall"), -1, 0.3f);
            // Above lies outside radius 3 from (0,1,0), so only the upward sweep reaches it.
            Sphere(new GameObject("Above"), 0, 0.5f).transform.position = new Vector3(0, 5, 0);
            Host.Step(Frame);
        }

        /// <summary>
        /// Puts a sphere collider of the given radius on the object and places the object at
        /// (x,1,0).
        /// </summary>
        private static SphereCollider Sphere(GameObject gameObject, float x, float radius)
        {
            var sphere = gameObject.AddComponent<SphereCollider>();
            sphere.transform.position = new Vector3(x, 1, 0);
            sphere.radius = radius;
            return sphere;
        }

        private EventState Beep => Host.Get<EventInstance>(grenade, "soundInstance").State;

        /// <summary>
        /// The red channel of the emission on the button's material, which the blinking drives
        /// between 0 and 1.
        /// </summary>
        private float Emission => Host.Get<Renderer>(grenade, "buttonRender").material.GetVector(Shader.PropertyToID("_EmissionColor")).x;

        [Fact]
        public void PinHoldsTheHingeWhileGrabbedAndPullsOnce()
        {
            Assert.True(hand.TryGrab(pin.GetComponent<HVRGrabbable>()));
            // Holding the pin narrows the hinge to 0..0.01, matching the offset of 0.01, and turns
            // off gravity on its body; release restores -10..30 and gravity.
            Assert.Equal((0f, 0.01f, false), (hinge.limits.min, hinge.limits.max, pin.GetComponent<Rigidbody>().useGravity));
            hand.ForceRelease();
            Assert.Equal((-10f, 30f, true), (hinge.limits.min, hinge.limits.max, pin.GetComponent<Rigidbody>().useGravity));

            pin.transform.localPosition = new Vector3(0.5f, 7, 7);
            Host.Step(Frame);
            // Only the local x moves the anchor: 0.1 + 0.5 = 0.6, while the y and z of 7 leave it
            // unchanged.
            Assert.True(hinge.connectedAnchor == new Vector3(0.6f, 0.2f, 0.3f));

            var ready = 0;
            pin.OnReady += () => ready++;
            hand.TryGrab(pin.GetComponent<HVRGrabbable>());
            // Two EjectReached calls count as one pull. After it, the pin leaves the body's linked
            // list, drops out of the hand and is destroyed.
            handle.EjectReached.Invoke();
            handle.EjectReached.Invoke();
            Host.Step(Frame);
            Assert.Equal(1, ready);
            Assert.Empty(body.LinkedGrabbables);
            Assert.Null(hand.GrabbedTarget);
            Assert.False(pin);
        }

        [Fact]
        public void ReleasedAfterThePinTheGrenadeBlastsWhatItSees()
        {
            var sounds = Host.Get<HVRGunSounds>(grenade, "sounds");
            // Here a grab, a release and a second grab come before the pull, which plays the
            // slide-forward sound and starts the beep.
            hand.TryGrab(body);
            hand.ForceRelease();
            hand.TryGrab(body);
            handle.EjectReached.Invoke();
            Assert.Equal(new[] { "PlaySlideForward" }, sounds.Played);
            Assert.Equal((true, 1), (Beep.Playing, Beep.Starts));
            // Over 160 frames the emission blinks up to 1 and ends at 0 with the beep stopped.
            var blink = Enumerable.Range(0, 160).Select(_ =>
            {
                Host.Step(Frame);
                return Emission;
            }).ToList();
            Assert.Equal((1f, 0f, false), (blink.Max(), blink.Last(), Beep.Playing));

            // Release, grab and release again, then one second: by then the beep has started three
            // times. A frame later it is released, and the Boom clone stands at the grenade.
            hand.ForceRelease();
            hand.TryGrab(body);
            hand.ForceRelease();
            Run(1);
            Assert.Equal(3, Beep.Starts);
            Host.Step(Frame);
            Assert.True(Beep.Released);
            var boom = Assert.Single(Host.Objects, o => o.name == "Boom(Clone)");
            Assert.True(boom.transform.position == grenade.transform.position);

            // Damage lands only after 0.1875 s plus one frame. Open loses 40 (100 to 60), the wall
            // keeps walled at 100, and the grenade is gone.
            Run(0.1875f);
            Assert.Equal((100f, 100f), (open.Life, walled.Life));
            Run(Frame);
            Assert.Equal((60f, 100f), (open.Life, walled.Life));
            Assert.False(grenade);
            // Two seconds later the Boom clone is gone too.
            Run(2);
            Assert.False(boom);
        }

        [Fact]
        public void SphereCastGivesOverlappingCollidersTheirClosestPoint()
        {
            // Sweeping radius 3 upward by 1 from (0,1,0) hits five colliders. Four overlap at the
            // start (the grenade's own, open, walled and wall), and Above is met at distance 4 -
            // (0.5 + 3) = 0.5, at the point (0,4.5,0).
            var hits = PhysicsExtension.SphereCastAll(new Vector3(0, 1, 0), 3, Vector3.up, 1, -1, QueryTriggerInteraction.Ignore);
            Assert.Equal(5, hits.Length);
            // The physics stub gives overlapped hits a zero point, so open's (1.5,1,0), its
            // surface point nearest the origin, is filled in by PhysicsExtension.
            Assert.True(hits.Single(hit => hit.collider == open.GetComponent<Collider>()).point == new Vector3(1.5f, 1, 0));
            Assert.True(hits.Single(hit => hit.collider.name == "Above").point == new Vector3(0, 4.5f, 0));
        }

        [Fact]
        public void DebugViewMarksCandidatesAndBlockedOnesOnlyWhenOn()
        {
            // No wire spheres are drawn until isDebug is set.
            Assert.DoesNotContain(Host.Drawings, drawing => drawing.Shape == "WireSphere");
            Host.Set(grenade, "isDebug", true);
            Host.Step(Frame);
            var spheres = Host.Drawings.Where(drawing => drawing.Shape == "WireSphere").ToList();
            // The first wire sphere has the blast radius. Two spheres are yellow, and the single
            // red one starts at x=-1.3, the side of the wall facing walled.
            Assert.Equal(3f, spheres[0].Radius);
            Assert.Equal(2, spheres.Count(sphere => sphere.Color.Equals(Color.yellow)));
            Assert.True(spheres.Single(sphere => sphere.Color.Equals(Color.red)).From == new Vector3(-1.3f, 1, 0));
        }
    }
}
