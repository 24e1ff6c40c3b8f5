/*
 * When Process is called, this object is destroyed after timeToDestroy seconds. On any
 * destruction, the prefab, if set, spawns at the override transform or else at this object's own
 * position.
 */
using UnityEngine;

public class DestroyMe : MonoBehaviour
{
    [SerializeField] private float timeToDestroy;
    [SerializeField] private GameObject prefab;
    [SerializeField] private Transform overridePrefabPosition;

    private void OnDestroy()
    {
        if (!prefab)
        {
            return;
        }

        Transform pos = transform;
        if (overridePrefabPosition)
        {
            pos = overridePrefabPosition;
        }

        Instantiate(prefab, pos.position, Quaternion.identity);
    }

    public void Process()
    {
        Destroy(gameObject, timeToDestroy);
    }
}
