/*
 * Shows frames per second by counting Update calls and writing the count once more than a second
 * has passed.
 */
using TMPro;
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    [SerializeField] private TMP_Text counterText;
    private int count;
    private float time;

    private void Start()
    {
        time = Time.time + 1;
    }

    // Update is called once per frame
    void Update()
    {
        count++;
        if (time < Time.time)
        {
            counterText.text = "FPS: " + count;
            time = Time.time + 1;
            // The count restarts here, so each shown value covers one window of just over a
            // second.
            count = 0;
        }
    }
}
