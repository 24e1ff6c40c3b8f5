// Stand-in for HurricaneVR's grabbing (not HurricaneVR's code), written from this project's
// callers: grabbables, grabbers (a hand or a socket) and the joint limit helpers.
using System.Collections.Generic;
using HurricaneVR.Framework.Core.Grabbers;
using UnityEngine;
using UnityEngine.Events;

namespace HurricaneVR.Framework.Core
{
    /// <summary>A disabled one can't be grabbed.</summary>
    public class HVRGrabbable : MonoBehaviour
    {
        public UnityEvent<HVRGrabberBase, HVRGrabbable> Grabbed;
        public UnityEvent<HVRGrabberBase, HVRGrabbable> Released;
        public UnityEvent<HVRGrabberBase, HVRGrabbable> HandReleased;
        public List<HVRGrabbable> LinkedGrabbables;

        internal HVRGrabberBase grabber;

        public void ForceRelease()
        {
            if (grabber)
            {
                grabber.ForceRelease();
            }
        }
    }
}

namespace HurricaneVR.Framework.Core.Grabbers
{
    public class HVRGrabberBase : MonoBehaviour
    {
        public UnityEvent<HVRGrabberBase, HVRGrabbable> Grabbed;
        public UnityEvent<HVRGrabberBase, HVRGrabbable> Released;

        public HVRGrabbable GrabbedTarget { get; private set; }

        /// <summary>Host: the player's hand or a socket taking a grabbable; refused while either is disabled.</summary>
        public bool TryGrab(HVRGrabbable grabbable)
        {
            if (!enabled || !grabbable.enabled || GrabbedTarget)
            {
                return false;
            }

            GrabbedTarget = grabbable;
            grabbable.grabber = this;
            Grabbed.Invoke(this, grabbable);
            grabbable.Grabbed.Invoke(this, grabbable);
            return true;
        }

        public void ForceRelease()
        {
            var grabbable = GrabbedTarget;
            if (!grabbable)
            {
                return;
            }

            GrabbedTarget = null;
            grabbable.grabber = null;
            Released.Invoke(this, grabbable);
            OnReleased(grabbable);
        }

        protected virtual void OnReleased(HVRGrabbable grabbable) => grabbable.Released.Invoke(this, grabbable);
    }

    /// <summary>The player's hand: its releases also raise the grabbable's HandReleased.</summary>
    public class HVRHandGrabber : HVRGrabberBase
    {
        protected override void OnReleased(HVRGrabbable grabbable)
        {
            base.OnReleased(grabbable);
            grabbable.HandReleased.Invoke(this, grabbable);
        }
    }
}

namespace HurricaneVR.Framework.Core.Bags
{
    /// <summary>
    /// Empty in this stub; HurricaneVR's bag gathers the grabbables within reach of its grabber.
    /// </summary>
    public class HVRGrabbableBag : MonoBehaviour
    {
    }
}

namespace HurricaneVR.Framework.Core.Utils
{
    public static class HVRJointExtensions
    {
        public static void SetAngularXHighLimit(this ConfigurableJoint joint, float limit, float bounciness, float contactDistance)
        {
            joint.highAngularXLimit = new SoftJointLimit { limit = limit, bounciness = bounciness, contactDistance = contactDistance };
        }

        public static void SetAngularXLowLimit(this ConfigurableJoint joint, float limit, float bounciness, float contactDistance)
        {
            joint.lowAngularXLimit = new SoftJointLimit { limit = limit, bounciness = bounciness, contactDistance = contactDistance };
        }
    }
}
