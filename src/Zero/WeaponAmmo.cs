/*
 * Keeps an optional count text and bullet model in step with the ammo count by raising
 * OnAmmoChange after each add, remove and StartDestroy, and at Awake and Start.
 */
using HurricaneVR.Framework.Weapons;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Zero
{
    public class WeaponAmmo : HVRAmmo
    {
        public UnityEvent OnAmmoChange;

        [SerializeField]
        private TMP_Text ammoCountText;

        [SerializeField]
        private GameObject bulletModel;

        protected override void Awake()
        {

            // Subscribed before base.Awake so the invoke right after it already refreshes the
            // display.
            OnAmmoChange.AddListener(AmmoChanged);

            base.Awake();
            OnAmmoChange?.Invoke();
        }

        private void AmmoChanged()
        {
            if(ammoCountText)
            {
                ammoCountText.text = CurrentCount.ToString();
            }

            if(bulletModel)
            {
                // The model shows only while at least one round remains.
                bulletModel.SetActive(CurrentCount > 0);
            }
        }

        public override void AddBullet()
        {
            base.AddBullet();
            OnAmmoChange?.Invoke();
        }

        public override bool CanAddBullet()
        {
            return base.CanAddBullet();
        }

        public override bool TryAddBullet()
        {
            return base.TryAddBullet();
        }

        public override void RemoveBullet()
        {
            base.RemoveBullet();
            OnAmmoChange?.Invoke();
        }

        public override void StartDestroy()
        {
            base.StartDestroy();
            OnAmmoChange?.Invoke();
        }

        protected override void Start()
        {
            base.Start();
            // Refreshes again after base.Start, so the display matches the count at that point.
            OnAmmoChange?.Invoke();
        }
    }
}
