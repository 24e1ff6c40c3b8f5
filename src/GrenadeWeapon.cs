/*
 * Runs a timed grenade. When the activator reports the pin pulled, a button glow fades in and out
 * with a sound, and the next hand release starts the fuse. During the fuse an animation curve
 * drives the glow and retriggers the sound on each peak. Afterwards an effect is spawned, and
 * after a short delay each damage handler in a swept sphere whose line back to the grenade first
 * meets a listed collider is damaged. The grenade then destroys itself.
 */
using System.Collections;
using FMOD.Studio;
using FMODUnity;
using HurricaneVR.Framework.Components;
using HurricaneVR.Framework.Core;
using HurricaneVR.Framework.Core.Grabbers;
using HurricaneVR.Framework.Weapons;
using UnityEngine;

public class GrenadeWeapon : MonoBehaviour
{
    [SerializeField]
    private LayerMask mask;

    [SerializeField]
    private float radius;

    [SerializeField]
    private float delayToExplosion;

    [Header("Grenade")]
    [SerializeField]
    private float delayToDamage = 0.2f;

    [SerializeField]
    private float upDistance = 1f;

    [SerializeField]
    private HVRDamageProvider damageProvider;

    /// <summary>
    /// Colliders that the return ray from a hit must strike first for that hit to deal damage.
    /// </summary>
    [SerializeField]
    private System.Collections.Generic.List<Collider> toCheckColliders;

    [Header("Sound")]
    [SerializeField]
    private EventReference soundRef;

    [SerializeField]
    private AnimationCurve soundCurve;

    private EventInstance soundInstance;

    [Header("Setup")]
    [SerializeField]
    private HVRGrabbable grabbable;

    [SerializeField]
    private GrenadeActivator activator;

    [SerializeField]
    private GameObject explosionFx;

    [SerializeField]
    private HVRGunSounds sounds;

    [SerializeField]
    private Renderer buttonRender;

    [SerializeField]
    private Material buttonMaterial;

    /// <summary>
    /// Distance along the return direction by which the line-of-sight ray starts away from the hit
    /// point.
    /// </summary>
    [SerializeField]
    private float offset;

    [SerializeField]
    private Color emissionColor;

    [SerializeField]
    private bool isDebug;

    /// <summary>
    /// Set when the pin is pulled and cleared once the fuse starts, so only the first hand release
    /// after activation arms the fuse.
    /// </summary>
    private bool isReady;
    private static readonly int emissionColorId = Shader.PropertyToID("_EmissionColor");


    private void Start()
    {
        soundInstance = RuntimeManager.CreateInstance(soundRef);
        RuntimeManager.AttachInstanceToGameObject(soundInstance, gameObject.transform);
        // Renderer.material returns a per-renderer instance, so emission changes affect only this
        // grenade's button.
        buttonMaterial = buttonRender.material;

        activator.OnReady += OnReady;
        grabbable.HandReleased.AddListener(Release);
    }

    private void OnDestroy()
    {
        activator.OnReady -= OnReady;
        grabbable.HandReleased.RemoveListener(Release);
        soundInstance.stop(STOP_MODE.IMMEDIATE);
        soundInstance.release();
    }

    private void Release(HVRGrabberBase arg0, HVRGrabbable hvrGrabbable)
    {
        if(!isReady)
        {
            return;
        }

        // isReady is set at the start of Ready, so releasing while the glow is still fading
        // already starts the fuse.
        OnActivator();
        isReady = false;
    }

    private void OnReady()
    {
        sounds.PlaySlideForward();
        StartCoroutine(Ready());
    }

    private IEnumerator Ready()
    {
        // Unsubscribes so a later OnReady cannot start the glow again.
        activator.OnReady -= OnReady;
        isReady = true;
        soundInstance.stop(STOP_MODE.IMMEDIATE);
        soundInstance.start();

        float t = 0;
        bool inverse = false;
        // Fades emission up to full over about one second, then back down; the loop ends once t
        // is back at zero.
        while (!inverse || t > 0)
        {
            if (!inverse)
            {
                t += Time.deltaTime;
            }
            if (inverse)
            {
                t -= Time.deltaTime;
            }

            if (t >= 1)
            {
                t = 1;
                inverse = true;
            }

            t = Mathf.Clamp01(t);
            Color color = emissionColor * t;
            buttonMaterial.SetVector(emissionColorId, color);

            yield return null;
        }

        // Stops the sound that started with the glow; the instance stays alive for the fuse.
        soundInstance.stop(STOP_MODE.IMMEDIATE);
    }

    private void OnActivator()
    {
        StartCoroutine(WaitAndExplosion());
    }

    private IEnumerator WaitAndExplosion()
    {
        float t = 0;
        bool soundActivate = false;
        while (t <= delayToExplosion)
        {
            t += Time.deltaTime;
            // The curve is sampled in seconds since the fuse began, so its time axis runs from 0
            // to delayToExplosion.
            var soundValue = soundCurve.Evaluate(t);

            // Hysteresis: the sound restarts when the curve rises above 0.9 and re-arms only after
            // it falls below 0.8, so each peak plays once. Example: peaks of 1 at 0.5 s and 1.0 s
            // with a dip to 0.2 between them give two plays.
            if (soundValue > 0.9f && !soundActivate)
            {
                soundActivate = true;
                soundInstance.stop(STOP_MODE.IMMEDIATE);
                soundInstance.start();
            }
            else if (soundValue < 0.8 & soundActivate)
            {
                soundActivate = false;
            }

            Color color = emissionColor * soundValue;
            buttonMaterial.SetVector(emissionColorId, color);
            yield return null;

        }
        soundInstance.stop(STOP_MODE.IMMEDIATE);
        soundInstance.release();

        // Explosion waits delayToDamage before dealing damage, while the effect below appears at
        // once and is removed after two seconds.
        StartCoroutine(Explosion());

        var ps = Instantiate(explosionFx, transform.position, Quaternion.identity);
        Destroy(ps, 2f);
    }

    private IEnumerator Explosion()
    {
        yield return new WaitForSeconds(delayToDamage);

        // Sweeps a sphere of the given radius upward by upDistance; the extension replaces the
        // zero hit points of colliders already inside the sphere with their closest point.
        var hits = PhysicsExtension.SphereCastAll(transform.position, radius, Vector3.up, upDistance, mask, QueryTriggerInteraction.Ignore);
        foreach (var item in hits)
        {
            var damageHandler = item.collider.GetComponent<HVRDamageHandlerBase>();
            if (!damageHandler)
            {
                continue;
            }

            // Direction from the hit point toward the grenade centre. The ray starts offset along
            // it and must first hit one of toCheckColliders; otherwise something blocks the path
            // and the hit is skipped.
            var direct = (transform.position - item.point).normalized;
            Ray r = new Ray(item.point + direct * offset, direct);

            // The range is unlimited, so a hit is skipped only when the ray meets nothing at all
            // on the mask.
            if(!Physics.Raycast(r, out RaycastHit hit, float.PositiveInfinity, mask, QueryTriggerInteraction.Ignore))
            {
                continue;
            }

            if(!toCheckColliders.Contains(hit.collider))
            {
                continue;
            }

            // Both calls receive the sweep hit, not the line-of-sight hit, together with the
            // direction toward the grenade.
            damageHandler.HandleRayCastHit(damageProvider, item);
            damageHandler.HandleDamageProvider(damageProvider, item.point, direct.normalized);
        }

        // Destroying the grenade also runs OnDestroy, which unsubscribes and stops the sound.
        Destroy(gameObject);
    }

    private void OnDrawGizmos()
    {
        if (!isDebug)
        {
            return;
        }

        // Visualises the same query as Explosion: a wire sphere for the radius, yellow spheres at
        // damageable hit points, a line where the path reaches a listed collider, and a red sphere
        // where something else blocks it.
        Color lastColor = Gizmos.color;
        Gizmos.DrawWireSphere(transform.position, radius);

        var hits = PhysicsExtension.SphereCastAll(transform.position, radius, Vector3.up, upDistance, mask, QueryTriggerInteraction.Ignore);
        foreach (var item in hits)
        {
            var damageHandler = item.collider.GetComponent<HVRDamageHandlerBase>();
            if (!damageHandler)
            {
                continue;
            }

            var direct = (transform.position - item.point).normalized;
            Ray r = new Ray(item.point + direct * offset, direct);
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(item.point, 0.05f);

            if (!Physics.Raycast(r, out RaycastHit hit, float.PositiveInfinity, mask, QueryTriggerInteraction.Ignore))
            {
                continue;
            }


            if (toCheckColliders.Contains(hit.collider))
            {
                Debug.DrawLine(item.point, hit.point);
                continue;
            }

            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(hit.point, 0.05f);
            Debug.DrawLine(item.point, hit.point);
        }
        Gizmos.color = lastColor;
    }
}
