/*
 * Passes trigger entries and exits of colliders tagged Player to the linked DoorFrame, which opens
 * or closes the door.
 */
using UnityEngine;

public class DoorZone : MonoBehaviour
{
    [SerializeField] private DoorFrame doorFrame;
    
    private void OnTriggerEnter(Collider collision)
    {
        if (!collision.CompareTag("Player")) return;
        
        doorFrame.Enter();
    }

    private void OnTriggerExit(Collider collision)
    {
        if (!collision.CompareTag("Player")) return;
        
        doorFrame.Exit();
    }
}
