/*
 * Base for components that find interactables through trigger contacts. Each enter or exit of a
 * collider carrying SC_Interactable is forwarded to the subclass's abstract handlers, and
 * colliders without one are ignored.
 */
using UnityEngine;

namespace Assets.Scripts.Core
{
    [RequireComponent(typeof(Collider))]
    public abstract class SC_Interactor : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            // Only the collider's own GameObject is searched, not its parents or children.
            SC_Interactable interactable = other.GetComponent<SC_Interactable>();

            if (interactable != null)
            {
                OnInteractableEnter(interactable);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            SC_Interactable interactable = other.GetComponent<SC_Interactable>();

            if (interactable != null)
            {
                OnInteractableExit(interactable);
            }
        }

        public abstract void OnInteractableEnter(SC_Interactable p_interactable);
        public abstract void OnInteractableExit(SC_Interactable p_interactable);
    }
}
