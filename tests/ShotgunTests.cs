/*
 * Builds a break-action shotgun from HurricaneVR components plus ShotgunReload, and drives it
 * through grabbing the barrel, swinging it open by angle, loading a shell through the magazine
 * socket and closing it. Listeners route the barrel's and socket's grab events into ShotgunReload,
 * which sets the joint's angular X limits and toggles the socket, bag and stab object. A second
 * test fires at a sphere to check that shooting needs a closed gun and a live shell, and that
 * reopening afterwards throws the spent shell out.
 */
using HurricaneVR.Framework.Components;
using HurricaneVR.Framework.Core;
using HurricaneVR.Framework.Core.Bags;
using HurricaneVR.Framework.Core.Grabbers;
using HurricaneVR.Framework.Weapons;
using HurricaneVR.Framework.Weapons.Guns;
using TMPro;
using UnityEngine;
using Xunit;
using Zero;

namespace Tests
{
    public class ShotgunTests : SceneTest
    {
        private readonly ShotgunReload reload;
        private readonly ExtGunShotgun gun;
        private readonly ConfigurableJoint joint;
        private readonly HVRGunSounds sounds;
        private readonly GameObject stab;
        private readonly HVRGrabbable barrel;
        private readonly HVRMagazineSocket socket;
        private readonly HVRGrabbableBag bag;
        private readonly HVRHandGrabber hand;
        private readonly WeaponAmmo shell;

        public ShotgunTests()
        {
            stab = new GameObject("Stab");
            gun = Add<ExtGunShotgun>();
            joint = gun.gameObject.AddComponent<ConfigurableJoint>();
            reload = gun.gameObject.AddComponent<ShotgunReload>();
            sounds = gun.gameObject.AddComponent<HVRGunSounds>();
            barrel = Add<HVRGrabbable>();
            socket = Add<HVRMagazineSocket>();
            bag = Add<HVRGrabbableBag>();
            hand = Add<HVRHandGrabber>();
            var eject = new GameObject("Eject").transform;
            // A pitch of -90 turns the eject transform's forward straight up, which is why the
            // ejected shell's velocity comes out along +y.
            eject.rotation = Quaternion.Euler(-90, 0, 0);
            Set(reload, ("maxAngle", 90f), ("stab", stab), ("sounds", sounds), ("magazineSocket", socket),
                ("magazineBag", bag), ("ejectTransform", eject), ("delayToActivateGrab", 0.5f),
                ("reloadGrabbable", barrel));

            barrel.Grabbed.AddListener((grabber, grabbable) => reload.Grab());
            barrel.Released.AddListener((grabber, grabbable) => reload.Release());
            socket.Grabbed.AddListener((grabber, grabbable) => reload.LoadMagazine());
            socket.Released.AddListener(reload.UnloadMagazine);

            gun.gameObject.AddComponent<HVRShotgunMagazine>().MagazineSocket = socket;
            Host.Set(gun, "shotgunReload", reload);
            gun.Cooldown = 0;
            gun.DamageProvider = gun.gameObject.AddComponent<HVRDamageProvider>();
            gun.DamageProvider.Damage = 10;
            gun.ChamberedCasing = new GameObject("Casing");
            gun.ChamberedCasing.SetActive(false);
            gun.CockingHandle = Add<HVRCockingHandle>();

            shell = Add<WeaponAmmo>();
            shell.gameObject.AddComponent<HVRGrabbable>();
            shell.gameObject.AddComponent<Rigidbody>();
            Set(shell, ("currentCount", 1), ("ammoCountText", shell.gameObject.AddComponent<TMP_Text>()),
                ("bulletModel", new GameObject("Round")));
            // Runs 0.5 seconds, matching delayToActivateGrab, before either test starts.
            Run(0.5f);
        }

        /// <summary>
        /// A limit pair of (0, 0) holds the barrel shut, and (0, 90) lets it swing open.
        /// </summary>
        private (float low, float high) Limits => (joint.lowAngularXLimit.limit, joint.highAngularXLimit.limit);

        /// <summary>
        /// Repeats the first test's opening sequence: release, wait, grab the barrel, wait 0.25
        /// seconds, then turn it to 275 degrees.
        /// </summary>
        private void Open()
        {
            hand.ForceRelease();
            Run(0.5f);
            Assert.True(hand.TryGrab(barrel));
            Run(0.25f);
            reload.ChangeAngle(275, 0);
        }

        private bool Load() => socket.TryGrab(shell.GetComponent<HVRGrabbable>());

        [Fact]
        public void BreakActionOpensLoadsAndClosesByItsAngle()
        {
            // At rest the barrel is locked shut, the gun is ready to fire, and nothing can be
            // loaded.
            Assert.Equal((0f, 0f), Limits);
            Assert.True(stab.activeSelf && reload.IsPrepareToShoot);
            Assert.False(socket.enabled || bag.enabled || Load() || barrel.enabled);
            Host.Step(Frame);

            Assert.True(hand.TryGrab(barrel));
            Assert.Equal((0f, 90f), Limits);
            Assert.False(reload.IsPrepareToShoot || stab.activeSelf);
            reload.ChangeAngle(270, 0);
            Assert.False(socket.enabled);
            Run(0.25f);
            reload.ChangeAngle(275, 0);
            // At 275 degrees the low limit rises to 89.9, which pins the barrel near fully open
            // while the socket and bag accept a shell.
            Assert.Equal((89.9f, 90f), Limits);
            Assert.True(socket.enabled && bag.enabled);

            Assert.True(Load());
            // Loading drops the low limit back to 0 so the barrel can close. Closing at 355 locks
            // it again and restores the ready state.
            Assert.Equal((0f, 90f), Limits);
            Assert.False(socket.enabled);
            reload.ChangeAngle(355, 0);
            Assert.Equal((0f, 0f), Limits);
            Assert.True(reload.IsPrepareToShoot && stab.activeSelf);

            Open();
            // Reopening keeps the unfired shell in the socket. Releasing it re-enables the socket
            // and the shell's grabbable.
            Assert.Same(shell.gameObject, socket.GrabbedTarget.gameObject);
            socket.ForceRelease();
            Assert.True(socket.enabled && shell.GetComponent<HVRGrabbable>().enabled);
            // Each grab and open adds two slide-back sounds. These are followed by one load, one
            // slide-forward on closing, and an unload on release.
            Assert.Equal(new[] { "PlaySlideBack", "PlaySlideBack", "PlayLoadMagazine", "PlaySlideForward", "PlaySlideBack", "PlaySlideBack", "PlayUnloadMagazine" }, sounds.Played);
        }

        [Fact]
        public void FiresPelletsOnlyClosedWithALoadedShellThenThrowsTheSpentShellOut()
        {
            var target = Add<SphereCollider>();
            target.radius = 1;
            target.transform.position = new Vector3(0, 0, 10);
            var life = target.gameObject.AddComponent<HVRDamageHandler>();

            Host.Step(Frame);
            gun.CallShoot();
            Open();
            Load();
            // Shooting before opening, and again while open with a shell loaded, does nothing, so
            // the target keeps its 100 life.
            gun.CallShoot();
            Assert.Equal(100f, life.Life);

            reload.ChangeAngle(355, 0);
            gun.CallShoot();
            // The closed, loaded shot takes 50 life off the target, spends the shell's single
            // round and hides its round model. A second shot changes nothing.
            Assert.Equal(50f, life.Life);
            Assert.Equal(("0", false), (shell.GetComponent<TMP_Text>().text, Host.Get<GameObject>(shell, "bulletModel").activeSelf));
            gun.CallShoot();
            Assert.Equal(50f, life.Life);

            Open();
            // Opening after firing clears the socket and throws the spent shell at 50 along the
            // eject transform's upward forward. It also shows the chambered casing until the
            // cocking handle's eject event hides it.
            Assert.Null(socket.GrabbedTarget);
            Assert.True(shell.GetComponent<Rigidbody>().velocity == new Vector3(0, 50, 0));
            Assert.True(gun.ChamberedCasing.activeSelf);
            gun.CockingHandle.EjectReached.Invoke();
            Assert.False(gun.ChamberedCasing.activeSelf);
        }
    }
}
