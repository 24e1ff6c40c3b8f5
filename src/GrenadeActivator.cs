/*
 * Drives the grenade's pull-pin, a grabbable body on a hinge joint whose limits are narrowed while
 * it is held and restored on release. When the cocking handle reaches eject, Activate detaches the
 * pin from the master grabbable, drops it from the hand, destroys this object and raises OnReady.
 * Each frame the joint's connected anchor follows the object's local x movement, while y and z
 * stay at the values read in Start.
 */
using System;
using UnityEngine;
using HurricaneVR.Framework.Core;
using HurricaneVR.Framework.Weapons.Guns;

public class GrenadeActivator : MonoBehaviour
{
    [SerializeField]
    private HVRGrabbable grabbable;

    [SerializeField]
    private HVRGrabbable masterGrabbable;

    [SerializeField]
    private HingeJoint joint;

    [SerializeField]
    private Rigidbody rig;

    [SerializeField]
    private HVRCockingHandle cockingHandle;

    [SerializeField]
    private Vector3 anchor;

    /// <summary>
    /// Guards Activate so OnReady fires at most once, even if EjectReached is raised again before
    /// the destroy takes effect.
    /// </summary>
    private bool isActivated = false;
    private Vector3 offsetAnchor;

    #region Остальное
    private float minJointLimit;
    private float maxJointLimit;
    #endregion

    private void Start()
    {
        grabbable.Grabbed.AddListener(Grab);
        grabbable.Released.AddListener(Release);
        cockingHandle.EjectReached.AddListener(Activate);

        var limit = joint.limits;
        minJointLimit = limit.min;
        maxJointLimit = limit.max;

        // The serialized anchor is overwritten with the joint's value, and auto-configure is
        // turned off so the anchor set here and in Update is kept.
        anchor = joint.connectedAnchor;
        joint.autoConfigureConnectedAnchor = false;
        joint.connectedAnchor = anchor;
        // Example: with anchor.x 0.1 and local x 0 the offset is 0.1; at local x 0.05, Update sets
        // the anchor x to 0.15.
        offsetAnchor = anchor - transform.localPosition;
    }

    private void OnDestroy()
    {
        grabbable.Grabbed.RemoveListener(Grab);
        grabbable.Released.RemoveListener(Release);
        cockingHandle.EjectReached.RemoveListener(Activate);

    }

    private void Grab(HurricaneVR.Framework.Core.Grabbers.HVRGrabberBase arg0, HVRGrabbable arg1)
    {
        var limit = joint.limits;
        limit.min = 0f;
        // Narrows the hinge to between 0 and 0.01 so the held pin barely swings; Release restores
        // the range read in Start.
        limit.max = 0.01f;

        joint.limits = limit;
        rig.useGravity = false;
    }

    private void Release(HurricaneVR.Framework.Core.Grabbers.HVRGrabberBase arg0, HVRGrabbable arg1)
    {
        var limit = joint.limits;
        limit.min = minJointLimit;
        limit.max = maxJointLimit;

        joint.limits = limit;
        rig.useGravity = true;
    }

    public event Action OnReady = () => { };

    public void Activate()
    {
        if (isActivated)
        {
            return;
        }

        isActivated = true;

        masterGrabbable.LinkedGrabbables.Remove(grabbable);
        grabbable.ForceRelease();
        // Destroy is deferred to the end of the frame, so the OnReady call below still runs.
        Destroy(gameObject);

        OnReady?.Invoke();

    }

    private void Update()
    {
        var pos = joint.connectedAnchor;
        pos.x = transform.localPosition.x + offsetAnchor.x;
        pos.y = anchor.y;
        pos.z = anchor.z;

        joint.connectedAnchor = pos;
    }
}
