/*
 * A player-side interactor that keeps one focused interactable, shows the interact prompt while it
 * has focus and turns E key presses and releases into calls on it. Entering a trigger replaces the
 * focus with the newest interactable, and only leaving that same one clears it. The prompt is a
 * TextMeshPro text found by the INTERACT_TEXT tag, shown or hidden by setting its alpha.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Core
{
    public class SC_PlayerInteractor : SC_Interactor
    {
        private SC_Interactable m_interactableCollided;
        
        [SerializeField] private bool m_debug = true;

        void Start()
        {
            HideText();
        }

        public override void OnInteractableEnter(SC_Interactable p_interactable)
        {
            ShowText();
            m_interactableCollided = p_interactable;

            if (m_debug) print($"[PLAYER_INTERACTOR] Gained focus on {p_interactable.name}");
        }

        public override void OnInteractableExit(SC_Interactable p_interactable)
        {
            // Only leaving the held interactable clears the focus.
            if (m_interactableCollided == p_interactable)
            {
                HideText();
                if (m_debug) print($"[PLAYER_INTERACTOR] Lost focus on {p_interactable.name}");
                m_interactableCollided = null;
            }
        }
        
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.E))
            {
                if (m_interactableCollided != null)
                {
                    m_interactableCollided.OnInteractPressed();
                    HideText();
                }
            }
            
            if (Input.GetKeyUp(KeyCode.E))
            {
                // When a press destroys the interactable, as the artifact does, Unity's overloaded
                // null check treats the destroyed reference as null, so no release is sent to it.
                if (m_interactableCollided != null)
                {
                    m_interactableCollided.OnInteractReleased();
                    HideText();
                }
            }
        }

        void HideText()
        {
            // The tagged object is looked up on every call, including from Start, so the scene
            // must contain an INTERACT_TEXT object with a TextMeshProUGUI.
            GameObject.FindGameObjectWithTag("INTERACT_TEXT").GetComponent<TextMeshProUGUI>().alpha = 0f;
        }
        
        void ShowText()
        {
            GameObject.FindGameObjectWithTag("INTERACT_TEXT").GetComponent<TextMeshProUGUI>().alpha = 1f;
        }
    }
}
