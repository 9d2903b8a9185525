/*
 * An exit that stays hidden and inert until Activate shows its renderer and child light and plays
 * its sound; after that, interacting sends the game manager to the next level.
 */
using Assets.Scripts.Core;
using UnityEngine;

[RequireComponent(typeof(Renderer))]
[RequireComponent(typeof(AudioSource))]
public class SC_ExitInteractable : SC_Interactable
{
    private bool m_isEnabled;

    private void Start()
    {
        GetComponent<Renderer>().enabled = false;
        GetComponentInChildren<Light>().enabled = false;
    }

    public override void OnHoverEnter()
    {
    }

    public override void OnHoverExit()
    {
    }

    public override void OnInteractPressed()
    {
        // Before Activate, interacting only logs a message.
        if (!m_isEnabled)
        {
            Debug.Log("[EXIT] Artifacts are missing !");
            return;
        }
        SC_GameManager.Get().NextLevel();
    }

    public override void OnInteractReleased()
    {
    }

    public void Activate()
    {
        m_isEnabled = true;
        GetComponent<Renderer>().enabled = true;
        GetComponentInChildren<Light>().enabled = true;
        GetComponent<AudioSource>().Play();
    }
}
