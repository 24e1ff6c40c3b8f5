/*
 * Checks ExtGunBase shots, the hits they deliver to damage handlers, muzzle smoke timing and the
 * WeaponAmmo display. Helpers build guns and targets, private fields are set by name, and the
 * scene is stepped before shooting. A gun at (x,0,0) hits spheres of radius 0.5 at z=5, so x alone
 * picks which target is hit.
 */
using HurricaneVR.Framework.Components;
using HurricaneVR.Framework.Weapons;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Zero;

namespace Tests
{
    public class GunTests : SceneTest
    {
        /// <summary>
        /// Builds a gun with the given rounds, 10 damage per shot, the given cooldown, and an
        /// inactive smoke object holding a particle system; smokeIsParticles chooses the particle
        /// smoke path.
        /// </summary>
        private static ExtGunBase Gun(int rounds, float cooldown, bool smokeIsParticles = false)
        {
            var gun = Add<ExtGunBase>();
            gun.Ammo = gun.gameObject.AddComponent<HVRAmmo>();
            Host.Set(gun.Ammo, "currentCount", rounds);
            gun.DamageProvider = gun.gameObject.AddComponent<HVRDamageProvider>();
            gun.DamageProvider.Damage = 10;
            gun.Cooldown = cooldown;
            gun.MuzzleSmoke = new GameObject("Smoke");
            gun.MuzzleSmoke.AddComponent<ParticleSystem>();
            gun.MuzzleSmoke.SetActive(false);
            Host.Set(gun, "smokeIsParticles", smokeIsParticles);
            return gun;
        }

        /// <summary>
        /// Places a sphere collider of the default radius 0.5 at the position, with a handler of
        /// type T on the same object.
        /// </summary>
        private static T Target<T>(Vector3 position) where T : HVRDamageHandlerBase, new()
        {
            var target = Add<SphereCollider>();
            target.transform.position = position;
            return target.gameObject.AddComponent<T>();
        }

        /// <summary>
        /// Reads the handler's private onDamage event so listeners can be added to it.
        /// </summary>
        private static UnityEvent<HVRDamageProvider, RaycastHit> OnDamage(DamageHandler handler)
        {
            return Host.Get<UnityEvent<HVRDamageProvider, RaycastHit>>(handler, "onDamage");
        }

        [Fact]
        public void ShotsAtTheTutorialTargetSetHitOrDeathUntilItIsDead()
        {
            var tree = Add<CollisionTutorialTargetTree>();
            var variables = tree.gameObject.AddComponent<BehaviourTreeOwner>().behaviour.blackboard.variables;
            variables["Hit"] = new Variable();
            variables["Death"] = new Variable();
            // Both blackboard variables start false so that each shot's effect can be read.
            variables["Hit"].SetValueBoxed(false);
            variables["Death"].SetValueBoxed(false);
            var head = Target<DamageHandler>(new Vector3(0, 0, 5));
            var body = Target<DamageHandler>(new Vector3(2, 0, 5));
            OnDamage(head).AddListener(tree.OnHit);
            OnDamage(body).AddListener(tree.OnHit);
            Set(tree, ("treeOwner", tree.GetComponent<BehaviourTreeOwner>()),
                ("head", new Collider[] { head.GetComponent<Collider>() }),
                ("body", new Collider[] { body.GetComponent<Collider>() }), ("nameVariableHit", "Hit"),
                ("nameVariableDeath", "Death"));
            var gun = Gun(3, 0);
            Host.Step(Frame);

            void ShootFrom(float x)
            {
                gun.transform.position = new Vector3(x, 0, 0);
                gun.CallShoot();
            }

            // From x=2 the shot hits body and sets Hit. From x=0 it hits head and sets Death,
            // leaving the reset Hit false. After death, a body hit sets nothing.
            ShootFrom(2);
            Assert.Equal((true, false), ((bool)variables["Hit"].value, (bool)variables["Death"].value));
            variables["Hit"].SetValueBoxed(false);
            ShootFrom(0);
            Assert.Equal((false, true), ((bool)variables["Hit"].value, (bool)variables["Death"].value));
            ShootFrom(2);
            Assert.False((bool)variables["Hit"].value);
        }

        [Fact]
        public void ParticleSmokeLoopsWhileFiringAndFadesAfterTheLastShot()
        {
            var target = Target<HVRDamageHandler>(new Vector3(0, 0, 5));
            var gun = Gun(2, 0.5f, true);
            gun.MuzzleSmokeTime = 1;
            gun.BulletPrefab = new GameObject("Bullet");
            var bulletHits = 0;
            OnDamage(gun.BulletPrefab.AddComponent<DamageHandler>()).AddListener((provider, hit) => bulletHits++);
            var smoke = gun.MuzzleSmoke.GetComponent<ParticleSystem>();
            Host.Step(Frame);

            gun.CallShoot();
            // One shot takes target life from 100 to 90 and raises one onDamage on the bullet
            // prefab's handler, and the smoke starts looping.
            Assert.Equal((90f, 1, 1), (target.Life, bulletHits, gun.Ammo.CurrentCount));
            Assert.True(gun.MuzzleSmoke.activeSelf && smoke.isPlaying && smoke.main.loop);
            // At 0.25 s the 0.5 cooldown rejects the shot, keeping 1 round. At 0.5 s the last
            // round fires: life 80, two hits, ammo 0.
            Run(0.25f);
            gun.CallShoot();
            Assert.Equal(1, gun.Ammo.CurrentCount);
            Run(0.25f);
            gun.CallShoot();
            Assert.Equal((80f, 2, 0), (target.Life, bulletHits, gun.Ammo.CurrentCount));

            // With MuzzleSmokeTime 1, looping stops between 0.5 and 0.5625 s after the last shot
            // while the object stays active; within a further second the object is turned off.
            Run(0.5f);
            Assert.True(smoke.main.loop);
            Run(0.0625f);
            Assert.False(smoke.main.loop);
            Assert.True(gun.MuzzleSmoke.activeSelf);
            Run(1);
            Assert.False(gun.MuzzleSmoke.activeSelf);

            // With no rounds left, the shot deals no damage.
            gun.CallShoot();
            Assert.Equal(80f, target.Life);
        }

        [Fact]
        public void DisablingHidesTheSmokeAndPlainSmokeIsTheBaseOne()
        {
            var particleGun = Gun(1, 0.5f, true);
            var plainGun = Gun(1, 0.5f);
            plainGun.MuzzleSmokeTime = 1;
            Host.Step(Frame);

            particleGun.CallShoot();
            // Disabling the particle gun right after firing hides its smoke at once.
            particleGun.enabled = false;
            Assert.False(particleGun.MuzzleSmoke.activeSelf);

            // The plain gun shows its smoke object without playing the particles and hides it
            // after its MuzzleSmokeTime of 1 s.
            plainGun.CallShoot();
            Assert.True(plainGun.MuzzleSmoke.activeSelf);
            Assert.False(plainGun.MuzzleSmoke.GetComponent<ParticleSystem>().isPlaying);
            Run(1);
            Assert.False(plainGun.MuzzleSmoke.activeSelf);
        }

        [Fact]
        public void AmmoDisplayFollowsTheCount()
        {
            var ammo = Add<WeaponAmmo>();
            var text = Add<TMP_Text>();
            var model = new GameObject("Bullet");
            ammo.MaxCount = 2;
            // With MaxCount 2 and one round, the text shows the count, and the bullet model is
            // visible only while the count is above zero.
            Set(ammo, ("currentCount", 1), ("ammoCountText", text), ("bulletModel", model));
            Host.Step(Frame);
            Assert.Equal(("1", true), (text.text, model.activeSelf));

            ammo.RemoveBullet();
            Assert.Equal(("0", false), (text.text, model.activeSelf));
            // TryAddBullet succeeds below MaxCount and fails at it; StartDestroy empties the count
            // and hides the model.
            Assert.True(ammo.TryAddBullet());
            Assert.Equal(("1", true), (text.text, model.activeSelf));
            ammo.AddBullet();
            Assert.False(ammo.TryAddBullet());
            Assert.Equal("2", text.text);
            ammo.StartDestroy();
            Assert.Equal(("0", false), (text.text, model.activeSelf));
        }
    }
}
