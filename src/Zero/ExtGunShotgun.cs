/*
 * Makes a shotgun fire several spread pellets per shot, use the shotgun magazine as ammo and fire
 * only while the break action is closed. It also ejects a visible chambered casing when the
 * cocking handle ejects.
 */
using HurricaneVR.Framework.Weapons;
using UnityEngine;

namespace Zero
{
    public class ExtGunShotgun : ExtGunBase
    {
        protected override void Awake()
        {
            base.Awake();

            // Replaces whatever ammo the base set with the shotgun magazine on this object.
            Ammo = GetComponent<HVRShotgunMagazine>();
        }

         protected override bool CanFire()
        {
            return base.CanFire() && shotgunReload.IsPrepareToShoot;
        }


        [Header("Shotgun Settings")]
        public int NumberOfPellets = 5;

        public float ShotRadius = 0.05f;

        [SerializeField]
        private ShotgunReload shotgunReload;

        protected override void OnFire(Vector3 direction)
        {
            for (int i = 0; i < NumberOfPellets; i++)
            {
                // The 2D offset lies in the local XY plane, so after TransformDirection it is
                // perpendicular to local forward. With a unit direction and ShotRadius 0.05, the
                // spread reaches about 2.9 degrees.
                var circle = Random.insideUnitCircle * ShotRadius;

                var pelletDirection = direction + transform.TransformDirection(circle);
                FireBullet(pelletDirection);
            }
        }

        protected override void OnCockingHandleEjected()
        {
            base.OnCockingHandleEjected();

            if (ChamberedCasing && ChamberedCasing.activeSelf)
            {
                EjectCasing();
            }
        }
    }
}
