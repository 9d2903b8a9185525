/*
 * An enemy type whose attack stuns the player and which does nothing extra on state changes.
 */
using Assets.Scripts.Core;
using UnityEngine;

namespace Assets.Scripts.Enemies
{
    public class SC_OmegaEnemy : SC_Enemy
    {
        protected override void OnAttack()
        {
            SC_GameManager.Get().GetPlayer().Stun();
        }

        protected override void OnNewState(SC_EEnemyState p_newState)
        {
            
        }
    }
}
