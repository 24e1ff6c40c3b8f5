/*
 * On destruction, spawns the prefab at this position only when the HVRDamageHandler's Life is zero
 * or below, then removes that copy after timerToDestroyPrefab seconds.
 */
using HurricaneVR.Framework.Components;
using UnityEngine;

public class DestroyedInstance : MonoBehaviour
{
    public HVRDamageHandler handler;
    public GameObject prefab;

    public float timerToDestroyPrefab;

    private void Awake()
    {
        // This replaces any handler assigned in the inspector with the one on this GameObject.
        handler = GetComponent<HVRDamageHandler>();
    }

    private void OnDestroy()
    {
        if (!handler)
        {
            return;
        }

        if (handler.Life > 0)
        {
            return;
        }

        Destroy(Instantiate(prefab, transform.position, Quaternion.identity), timerToDestroyPrefab);
    }
}
