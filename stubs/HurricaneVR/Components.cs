// Stand-in for HurricaneVR's damage components (not HurricaneVR's code), written from this
// project's callers.
using UnityEngine;

namespace HurricaneVR.Framework.Components
{
    public class HVRDamageProvider : MonoBehaviour
    {
        public float Damage = 25f;
    }

    public class HVRDamageHandlerBase : MonoBehaviour
    {
        public virtual void HandleRayCastHit(HVRDamageProvider damageProvider, RaycastHit hit)
        {
        }

        public virtual void HandleDamageProvider(HVRDamageProvider damageProvider, Vector3 hitPoint, Vector3 direction)
        {
        }
    }

    /// <summary>Loses the provider's Damage from its Life and destroys its object at zero.</summary>
    public class HVRDamageHandler : HVRDamageHandlerBase
    {
        public float Life = 100f;

        public override void HandleDamageProvider(HVRDamageProvider damageProvider, Vector3 hitPoint, Vector3 direction)
        {
            Life -= damageProvider.Damage;
            if (Life <= 0)
            {
                Destroy(gameObject);
            }
        }
    }
}
