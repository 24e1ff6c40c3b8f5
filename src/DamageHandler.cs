/*
 * Forwards every raycast hit reported to this damage handler to the listeners wired in the
 * inspector, passing the damage provider and hit unchanged.
 */
using UnityEngine;
using UnityEngine.Events;
using HurricaneVR.Framework.Components;

public class DamageHandler : HVRDamageHandlerBase
{
    [SerializeField] private UnityEvent<HVRDamageProvider, RaycastHit> onDamage;
    public override void HandleRayCastHit(HVRDamageProvider damageProvider, RaycastHit hit)
    {
        onDamage?.Invoke(damageProvider, hit);
    }
}
