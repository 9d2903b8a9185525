/*
 * An enemy type that shoots. Its gun model is shown only while chasing or attacking, and an attack
 * plays a gunshot and reports the player as brainwashed to the game manager.
 */
using Assets.Scripts.Core;
using UnityEngine;

namespace Assets.Scripts.Enemies
{
    public class SC_BetaEnemy : SC_Enemy
    {
        [SerializeField] private GameObject m_betaGun;
        [SerializeField] private AudioSource m_gunshotAudio;

        protected override void OnAttack()
        {
            // Playback starts 0.2 seconds into the clip, so the time is set before Play.
            m_gunshotAudio.time = 0.2f;
            print(name + " hit the player");
            m_gunshotAudio.Play();
            SC_GameManager.Get().OnBrainwashed();
        }
        protected override void OnNewState(SC_EEnemyState p_newState)
        {
            switch (p_newState)
            {
                case SC_EEnemyState.WANDERING:
                case SC_EEnemyState.ALERTED:
                    m_betaGun.SetActive(false);
                    break;
                case SC_EEnemyState.CHASING:
                case SC_EEnemyState.ATTACKING:
                    m_betaGun.SetActive(true);
                    break;
            }
        }
    }
}
