/*
 * Controls the break-open action of a shotgun on a ConfigurableJoint, switching between locked
 * closed, locked open and free hinge states. Two-hand grab and release free the hinge and record
 * whether an open or a close is intended; ChangeAngle then watches the reported angle and calls
 * Opened or Closed when the matching threshold is crossed. Opening enables the shell socket and
 * bag and ejects an empty shell. Closing locks the hinge, disables loading, briefly blocks the
 * reload grabbable and marks the gun ready, which the shotgun reads through IsPrepareToShoot.
 */
using System.Collections;
using HurricaneVR.Framework.Core;
using HurricaneVR.Framework.Core.Bags;
using HurricaneVR.Framework.Core.Grabbers;
using HurricaneVR.Framework.Core.Utils;
using HurricaneVR.Framework.Weapons;
using HurricaneVR.Framework.Weapons.Guns;
using UnityEngine;
using Zero;

public class ShotgunReload : MonoBehaviour
{
    [SerializeField]
    private Rigidbody rig;

    [SerializeField]
    private ConfigurableJoint joint;

    [SerializeField]
    private StateReloadShotgun prevState;

    [SerializeField]
    private StateReloadShotgun state;

    [SerializeField]
    private StateLogicShotgun logicState;

    [SerializeField]
    private float maxAngle;

    [SerializeField]
    private GameObject stab;

    [SerializeField]
    private HVRGunSounds sounds;

    /// <summary>
    /// Last converted angle seen by ChangeAngle, visible in the inspector.
    /// </summary>
    [SerializeField]
    private float actualAngle;

    /// <summary>
    /// Seconds after Grab or Release during which ChangeAngle ignores all input.
    /// </summary>
    [SerializeField]
    private float timeToActionFromAngle = 0.2f;

    /// <summary>
    /// Слот патронов.
    /// </summary>
    [SerializeField]
    private HVRMagazineSocket magazineSocket;

    /// <summary>
    /// Сумка.
    /// </summary>
    [SerializeField]
    private HVRGrabbableBag magazineBag;

    /// <summary>
    /// Трансформ для выбрасывания гильзы.
    /// </summary>
    [SerializeField]
    private Transform ejectTransform;

    [SerializeField]
    private float delayToActivateGrab;

    [SerializeField]
    private HVRGrabbable reloadGrabbable;

    [SerializeField]
    private float impulseEject = 50f;

    /// <summary>
    /// Set to true only in Closed; Grab clears it, so the gun cannot fire while the action is being
    /// worked by hand.
    /// </summary>
    private bool isPrepareToShoot;

    /// <summary>
    /// Готово ли оружие к выстрелу
    /// </summary>
    public bool IsPrepareToShoot => isPrepareToShoot;

    private float currentTime;

    private void Start()
    {
        // The serialized joint is replaced by the one on this object; Closed then locks it and
        // sets the initial state.
        joint = GetComponent<ConfigurableJoint>();
        Closed();
    }

    /// <summary>
    /// Взять двумя руками
    /// </summary>
    public void Grab()
    {
        isPrepareToShoot = false;
        prevState = state;
        state = StateReloadShotgun.InHand;
        joint.SetAngularXHighLimit(maxAngle, 0, 0);
        joint.SetAngularXLowLimit(0, 0, 0);

        // The intended transition is the opposite of where the action rests: from Closed it is set
        // to open, from Opened to close, and from any other state the previous intent is kept.
        if (prevState == StateReloadShotgun.Closed)
        {
            sounds.PlaySlideBack();
            logicState = StateLogicShotgun.ToOpen;
        }

        if(prevState == StateReloadShotgun.Opened)
        {
            logicState = StateLogicShotgun.ToClose;
        }
        stab.SetActive(false);

        currentTime = Time.time;
    }

    /// <summary>
    /// Отпустить двумя руками
    /// </summary>
    public void Release()
    {
        prevState = state;
        state = StateReloadShotgun.Free;

        // Closed or Opened here means Release came without a Grab since the last lock, so that
        // position is re-applied; otherwise the hinge stays free for ChangeAngle.
        if (prevState == StateReloadShotgun.Closed || prevState == StateReloadShotgun.Opened)
        {
            if (prevState == StateReloadShotgun.Closed)
            {
                Closed();
            }

            if (prevState == StateReloadShotgun.Opened)
            {
                Opened();
            }
        }
        else
        {
            joint.SetAngularXHighLimit(maxAngle, 0, 0);
            joint.SetAngularXLowLimit(0, 0, 0);
            stab.SetActive(false);
        }

        currentTime = Time.time;
    }

    /// <summary>
    /// Закрыть
    /// </summary>
    public void Closed()
    {
        prevState = state;
        state = StateReloadShotgun.Closed;
        // Zero high and low limits pin the hinge shut.
        joint.SetAngularXHighLimit(0, 0, 0);
        joint.SetAngularXLowLimit(0, 0, 0);
        stab.SetActive(true);
        isPrepareToShoot = true;

        SetEnableMagazineSlot(false);
        // Disables the reload grabbable for delayToActivateGrab seconds after each close.
        StartCoroutine(DelayReloadGrab());

        logicState = StateLogicShotgun.None;
    }

    /// <summary>
    /// Открыть
    /// </summary>
    public void Opened()
    {
        prevState = state;
        state = StateReloadShotgun.Opened;
        joint.SetAngularXHighLimit(maxAngle, 0, 0);
        // Limits of maxAngle minus 0.1 up to maxAngle hold the action open with almost no play.
        joint.SetAngularXLowLimit(maxAngle - 0.1f, 0, 0);
        stab.SetActive(false);

        SetEnableMagazineSlot(true);

        if (magazineSocket.GrabbedTarget)
        {
            var ammo = magazineSocket.GrabbedTarget.GetComponent<WeaponAmmo>();
            // Only a shell whose count is empty is thrown out; a loaded shell stays in the socket.
            if (ammo && ammo.IsEmpty)
            {
                magazineSocket.ForceRelease();
                Rigidbody ammoRig = ammo.GetComponent<Rigidbody>();
                if (ammoRig)
                {
                    // The default force mode applies impulseEject as a force over one physics
                    // step, along ejectTransform.forward.
                    ammoRig.AddForce(ejectTransform.forward * impulseEject);
                }
            }

        }
        logicState = StateLogicShotgun.None;
    }

    public void ChangeAngle(float angle, float b)
    {
        if (currentTime + timeToActionFromAngle > Time.time)
        {
            return;
        }

        // Converts the reported angle to 360 minus the value, with 360 wrapped to 0. Example: 350
        // gives 10, 0 gives 0 and 270 gives 90.
        angle = 360 - angle;

        if (angle >= 360)
        {
            angle = angle - 360;
        }

        actualAngle = angle;

        // The thresholds are fixed degrees, independent of maxAngle: below 10 closes when a close
        // is intended and above 80 opens when an open is intended, but only while the action is in
        // hand or free.
        if (angle < 10 && logicState == StateLogicShotgun.ToClose)
        {
            switch (state)
            {
                case StateReloadShotgun.InHand:
                case StateReloadShotgun.Free:
                    {
                        sounds.PlaySlideForward();
                        Closed();
                        return;
                    }
                // A locked state ignores the angle.
                default:
                    {
                        return;

                    }
            }
        }

        if (angle > 80 && logicState == StateLogicShotgun.ToOpen)
        {
            switch (state)
            {
                case StateReloadShotgun.InHand:
                case StateReloadShotgun.Free:
                    {
                        sounds.PlaySlideBack();
                        Opened();
                        return;
                    }
                default:
                    {
                        return;

                    }
            }
        }
    }

    /// <summary>
    /// Toggles the socket and bag together; unload, when given, is toggled the same way.
    /// </summary>
    public void SetEnableMagazineSlot(bool isEnable, HVRGrabbable unload = null)
    {
        magazineSocket.enabled = isEnable;
        magazineBag.enabled = isEnable;

        if (unload)
        {
            unload.enabled = isEnable;
        }
    }

    /// <summary>
    /// Loading into a closed action is ignored. Otherwise the slot is closed off and a close by
    /// angle is armed, without resetting the grab time.
    /// </summary>
    public void LoadMagazine()
    {
        if (state == StateReloadShotgun.Closed)
        {
            return;
        }
        SetEnableMagazineSlot(false);

        prevState = state;
        state = StateReloadShotgun.Free;
        logicState = StateLogicShotgun.ToClose;
        joint.SetAngularXHighLimit(maxAngle, 0, 0);
        joint.SetAngularXLowLimit(0, 0, 0);
        stab.SetActive(false);
        sounds.PlayLoadMagazine();
    }

    /// <summary>
    /// Re-enables the slot and the given grabbable, then plays the unload sound.
    /// </summary>
    public void UnloadMagazine(HVRGrabberBase grabbableBase, HVRGrabbable unload)
    {
        SetEnableMagazineSlot(true, unload);
        sounds.PlayUnloadMagazine();
    }

    private IEnumerator DelayReloadGrab()
    {
        reloadGrabbable.enabled = false;
        yield return new WaitForSeconds(delayToActivateGrab);
        reloadGrabbable.enabled = true;
    }
}

/// <summary>
/// Where the action rests: locked closed, locked open, held by two hands, or free to swing.
/// </summary>
public enum StateReloadShotgun
{
    Closed,
    Opened,
    InHand,
    Free
}

/// <summary>
/// Which transition ChangeAngle may perform next.
/// </summary>
public enum StateLogicShotgun
{
    None,
    ToOpen,
    ToClose
}
