// Stand-in for HurricaneVR's weapons (not HurricaneVR's code), written from this project's
// callers: gun sounds, ammo, the magazine socket, the cocking handle and the gun itself.
using System.Collections;
using System.Collections.Generic;
using HurricaneVR.Framework.Components;
using HurricaneVR.Framework.Core.Grabbers;
using UnityEngine;
using UnityEngine.Events;

namespace HurricaneVR.Framework.Weapons
{
    /// <summary>Keeps the names of the sounds it played, in order; nothing is heard.</summary>
    public class HVRGunSounds : MonoBehaviour
    {
        public List<string> Played;

        public void PlaySlideBack() => Played.Add(nameof(PlaySlideBack));

        public void PlaySlideForward() => Played.Add(nameof(PlaySlideForward));

        public void PlayLoadMagazine() => Played.Add(nameof(PlayLoadMagazine));

        public void PlayUnloadMagazine() => Played.Add(nameof(PlayUnloadMagazine));
    }

    public class HVRAmmo : MonoBehaviour
    {
        public int MaxCount = 1;

        [SerializeField]
        private int currentCount;

        public virtual int CurrentCount => currentCount;

        public bool IsEmpty => CurrentCount <= 0;

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        public virtual void AddBullet() => currentCount++;

        public virtual bool CanAddBullet() => currentCount < MaxCount;

        public virtual bool TryAddBullet()
        {
            if (!CanAddBullet())
            {
                return false;
            }

            AddBullet();
            return true;
        }

        public virtual void RemoveBullet()
        {
            if (currentCount > 0)
            {
                currentCount--;
            }
        }

        /// <summary>Empties the ammo and removes its object.</summary>
        public virtual void StartDestroy()
        {
            currentCount = 0;
            Destroy(gameObject);
        }
    }

    /// <summary>A socket that holds a magazine or shell.</summary>
    public class HVRMagazineSocket : HVRGrabberBase
    {
    }

    /// <summary>The shotgun's ammo: its round is that of the shell its socket holds.</summary>
    public class HVRShotgunMagazine : HVRAmmo
    {
        public HVRMagazineSocket MagazineSocket;

        private HVRAmmo Shell => MagazineSocket.GrabbedTarget ? MagazineSocket.GrabbedTarget.GetComponent<HVRAmmo>() : null;

        public override int CurrentCount => Shell ? Shell.CurrentCount : 0;

        public override void RemoveBullet()
        {
            if (Shell)
            {
                Shell.RemoveBullet();
            }
        }
    }
}

namespace HurricaneVR.Framework.Weapons.Guns
{
    /// <summary>The host raises EjectReached as a full pull would.</summary>
    public class HVRCockingHandle : MonoBehaviour
    {
        public UnityEvent EjectReached;
    }

    public class HVRGunBase : MonoBehaviour
    {
        public HVRAmmo Ammo;
        public HVRDamageProvider DamageProvider;
        public HVRCockingHandle CockingHandle;
        public GameObject MuzzleSmoke;
        public float MuzzleSmokeTime = 1f;
        public float Cooldown = 0.1f;
        public GameObject ChamberedCasing;

        /// <summary>Host: what a fired bullet is copied from; a new empty object where none is set.</summary>
        public GameObject BulletPrefab;

        private float nextShotTime;

        protected virtual void Awake()
        {
            if (CockingHandle)
            {
                CockingHandle.EjectReached.AddListener(OnCockingHandleEjected);
            }
        }

        /// <summary>
        /// Fires along the gun's forward when it can, spends a round, smokes and leaves the spent
        /// casing in the chamber.
        /// </summary>
        protected void Shoot()
        {
            if (!CanFire())
            {
                return;
            }

            nextShotTime = Time.time + Cooldown;
            OnFire(transform.forward);
            Ammo.RemoveBullet();
            Smoke();
            if (ChamberedCasing)
            {
                ChamberedCasing.SetActive(true);
            }
        }

        protected virtual bool CanFire() => Ammo && !Ammo.IsEmpty && Time.time >= nextShotTime;

        protected virtual void OnFire(Vector3 direction) => FireBullet(direction);

        /// <summary>Raycasts from the gun; a hit gets a bullet object that is gone after the frame.</summary>
        protected void FireBullet(Vector3 direction)
        {
            if (!Physics.Raycast(new Ray(transform.position, direction), out var hit, Mathf.Infinity, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
            {
                return;
            }

            var bullet = BulletPrefab ? Instantiate(BulletPrefab, hit.point, Quaternion.identity) : new GameObject("Bullet");
            OnHit(bullet, hit, direction);
            Destroy(bullet);
        }

        /// <summary>Hands the hit and the damage to the struck collider's damage handler.</summary>
        protected virtual void OnHit(GameObject bullet, RaycastHit hit, Vector3 direction)
        {
            var handler = hit.collider.GetComponent<HVRDamageHandlerBase>();
            if (handler)
            {
                handler.HandleRayCastHit(DamageProvider, hit);
                handler.HandleDamageProvider(DamageProvider, hit.point, direction);
            }
        }

        /// <summary>Shows the muzzle smoke for MuzzleSmokeTime seconds.</summary>
        protected virtual void Smoke()
        {
            if (MuzzleSmoke)
            {
                MuzzleSmoke.SetActive(true);
                StartCoroutine(HideSmoke());
            }
        }

        protected virtual void OnCockingHandleEjected()
        {
        }

        protected void EjectCasing() => ChamberedCasing.SetActive(false);

        private IEnumerator HideSmoke()
        {
            yield return new WaitForSeconds(MuzzleSmokeTime);
            MuzzleSmoke.SetActive(false);
        }
    }
}
