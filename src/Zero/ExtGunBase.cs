/*
 * Extends the gun base with optional particle muzzle smoke that keeps looping while shots follow
 * closely and winds down after a pause. It also hands the raycast hit to any damage handler on the
 * GameObject passed to OnHit, and exposes Shoot publicly.
 */
using System.Collections;
using HurricaneVR.Framework.Components;
using HurricaneVR.Framework.Weapons.Guns;
using UnityEngine;

namespace Zero
{
    public class ExtGunBase : HVRGunBase
    {

        [SerializeField]
        private bool smokeIsParticles;

        /// <summary>
        /// Cached only when smokeIsParticles is set; otherwise it stays null.
        /// </summary>
        private ParticleSystem smokeParticles;

        private Coroutine smokeToDisable;

        protected override void Awake()
        {
            base.Awake();
            if (smokeIsParticles)
            {
                smokeParticles = MuzzleSmoke.GetComponent<ParticleSystem>();
            }
        }

        protected override void OnHit(GameObject bullet, RaycastHit hit, Vector3 direction)
        {
            base.OnHit(bullet, hit, direction);
            // The base handling runs first; the damage handler then gets the raw raycast hit along
            // with this gun's DamageProvider.
            if (bullet.GetComponent<HVRDamageHandlerBase>())
            {
                bullet.GetComponent<HVRDamageHandlerBase>().HandleRayCastHit(DamageProvider, hit);
            }
        }

        private void OnDisable()
        {
            if(smokeIsParticles)
            {
                MuzzleSmoke.SetActive(false);
            }
            smokeToDisable = null;
        }

        public void CallShoot()
        {
            Shoot();
        }

        protected override void Smoke()
        {
            if(smokeIsParticles)
            {
                MuzzleSmoke.SetActive(true);
                smokeParticles.Play();
                var main = smokeParticles.main;
                main.loop = true;

                // Each shot restarts the timer, so the smoke keeps looping as long as shots come
                // less than 1.1 times Cooldown apart.
                if(smokeToDisable != null)
                {
                    StopCoroutine(smokeToDisable);
                }

                smokeToDisable = StartCoroutine(SmokeDisable());

                return;
            }

            base.Smoke();
        }

        private IEnumerator SmokeDisable()
        {
            // Example: a Cooldown of 0.5 waits 0.55 s. Looping then stops so the current particles
            // can finish, and the object is hidden after MuzzleSmokeTime more.
            yield return new WaitForSeconds(Cooldown + Cooldown * 0.1f);

            var main = smokeParticles.main;
            main.loop = false;

            yield return new WaitForSeconds(MuzzleSmokeTime);
            MuzzleSmoke.SetActive(false);
            smokeToDisable = null;
        }
    }
}
