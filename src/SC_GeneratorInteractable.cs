/*
 * Blinks a light at random intervals until the player interacts with it, which stops the blinking
 * and asks the game manager to switch off the lights.
 */
using Assets.Scripts.Core;
using UnityEngine;

public class SC_GeneratorInteractable : SC_Interactable
{
    [SerializeField] private Light m_light;
    /// <summary>
    /// Static, so the first interaction with any generator turns off blinking on every instance and
    /// makes later interactions return early.
    /// </summary>
    static private bool m_canBlink = true;

    private bool m_enabled;
    private float m_alarm;
    private float m_timer;

    void Start()
    {
        m_alarm = Random.Range(0.1f, 2f);
    }

    private void Update()
    {
        if (!m_canBlink)
        {
            m_light.enabled = false;
            return;
        }
        m_timer += Time.deltaTime;
        if (m_timer > m_alarm)
        {
            m_timer = 0;
            // Each toggle draws a new wait between 0.1 and 2 seconds, so on and off spans vary.
            m_alarm = Random.Range(0.1f, 2f);
            m_enabled = !m_enabled;
            m_light.enabled = m_enabled;
        }
    }

    public override void OnHoverEnter()
    {
    }

    public override void OnHoverExit()
    {
    }

    public override void OnInteractPressed()
    {
        if (!m_canBlink)
        {
            return;
        }
        m_enabled = false;
        m_canBlink = false;
        SC_GameManager.Get().SwitchOffLights();
    }

    public override void OnInteractReleased()
    {
        print("Generator interaction released");
    }
}
