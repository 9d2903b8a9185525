/*
 * Hides its renderer when a collider carrying a player controller enters its trigger; Restore
 * shows it again.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
[RequireComponent(typeof(Collider))]
public class SC_DisguisedDoor : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        SC_PlayerController playerController = other.GetComponent<SC_PlayerController>();

        if (playerController != null)
        {
            GetComponent<Renderer>().enabled = false;
        }
    }

    internal void Restore()
    {
        GetComponent<Renderer>().enabled = true;
    }
}
