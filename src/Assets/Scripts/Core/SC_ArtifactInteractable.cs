/*
 * A pickup that, when the player presses interact on it, reports its serialized artifact value to
 * the game manager and then destroys its own GameObject. Hover and release do nothing.
 */
using Assets.Scripts.MapGeneration;
using UnityEngine;

namespace Assets.Scripts.Core
{
    public class SC_ArtifactInteractable : SC_Interactable
    {
        public SC_Room m_currentRoom;

        [SerializeField] private SC_EArtifact m_artifact;

        public override void OnHoverEnter()
        {
        }

        public override void OnHoverExit()
        {
        }

        public override void OnInteractPressed()
        {
            print($"[ARTIFACT] {m_artifact} interacted !");
            
            SC_GameManager.Get().OnArtifactObtained(m_artifact);

            // Destroy comes after the report, so the game manager is told before the pickup is
            // removed later in the frame.
            Destroy(gameObject);
        }

        public override void OnInteractReleased()
        {
        }
    }
}
