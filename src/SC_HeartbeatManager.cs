/*
 * Plays a looping heartbeat whose pitch rises as the tracked alpha enemy comes closer, recomputed
 * once per second. The source is disabled during cutscenes and stopped while no enemy is set.
 * SetAlphaInstance supplies the enemy and starts playback.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Enemies;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SC_HeartbeatManager : MonoBehaviour
{
    [SerializeField] private int m_maxDistance = 80;

    private float m_alarm = 999;
    private SC_AlphaEnemy m_alphaInstance;
    private float m_timer;

    void Start()
    {
        GetComponent<AudioSource>().loop = true;
        GetComponent<AudioSource>().playOnAwake = true;
        // UpdateValues is called by name, right away and then every second.
        InvokeRepeating("UpdateValues", 0, 1f);
    }

    private void Update()
    {
        GetComponent<AudioSource>().enabled = !SC_GameManager.Get().m_isInCutscene;
        // Unity's null check also catches a destroyed enemy, so the sound stops each frame once it
        // is gone.
        if (m_alphaInstance == null)
        {
            GetComponent<AudioSource>().Stop();
            return;
        }
        m_timer += Time.deltaTime;
    }

    private void UpdateValues()
    {
        if (m_alphaInstance == null)
        {
            Debug.LogWarning("[HEARTBEAT] No enemy yet !");
            return;
        }
        float distance = Vector3.Distance(transform.position, m_alphaInstance.transform.position);
        // Beyond m_maxDistance the pitch goes back to 1.
        if (distance > m_maxDistance)
        {
            GetComponent<AudioSource>().pitch = 1;
            return;
        }
        // Closeness, m_maxDistance minus distance, is passed with an input range of 0 to
        // m_maxDistance and an output range of 0 to 3; at the default 80, an enemy 20 away gives a
        // closeness of 60.
        GetComponent<AudioSource>().pitch = SC_ZalnerioExtension.Map(m_maxDistance - distance, 0, m_maxDistance, 0, 3);
    }

    public void SetAlphaInstance(SC_AlphaEnemy p_alphaInstance)
    {
        m_alphaInstance = p_alphaInstance;
        GetComponent<AudioSource>().Play();
    }
}
