/*
 * Shows the canvas and its hit blocker while the camera faces the same way as the canvas.
 */
using UnityEngine;

public class HandPocket : MonoBehaviour
{
    [SerializeField] private Camera cam;
    [SerializeField] private Canvas canvas;
    [SerializeField] private GameObject hitBlocker;

    [SerializeField] private float dotEnabler = .7f;
    [SerializeField] private float dotDisabler = .6f;
    
    private void Update()
    {
        var dot = Vector3.Dot(cam.transform.forward, canvas.gameObject.transform.forward);

        var newEnabled = canvas.enabled;
        // Separate on and off thresholds, by default 0.7 and 0.6, keep the canvas from flickering
        // when the dot product sits near a single value.
        if (!canvas.enabled && dot > dotEnabler)
        {
            newEnabled = true;
        } else if (canvas.enabled && dot < dotDisabler)
        {
            newEnabled = false;
        }

        canvas.enabled = newEnabled;
        hitBlocker.SetActive(newEnabled);
    }
}
