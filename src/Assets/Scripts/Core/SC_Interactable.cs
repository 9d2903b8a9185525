/*
 * Base for objects the player can hover and use. The required Collider lets interactors' triggers
 * detect it.
 */
using UnityEngine;

namespace Assets.Scripts.Core
{
    [RequireComponent(typeof(Collider))]
    public abstract class SC_Interactable : MonoBehaviour
    {
        public abstract void OnInteractPressed();
        public abstract void OnInteractReleased();
        public abstract void OnHoverEnter();
        public abstract void OnHoverExit();
    }
}
