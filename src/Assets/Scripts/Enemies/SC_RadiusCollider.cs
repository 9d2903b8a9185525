/*
 * Trigger spheres attached to an enemy that track whether the player is inside and pass this on to
 * the enemy. The base class flags player entry and exit, and while the player stays inside it
 * repeats the enter callback every m_checkPlayerPresenceRepeat seconds. SC_DetectionRadius
 * forwards entries only for a running player, while SC_AttackRadius forwards both events directly.
 * Both are built in code by their Create factories.
 */
using Assets.Scripts.Core;
using UnityEngine;

namespace Assets.Scripts.Enemies
{
    public abstract class SC_RadiusCollider : MonoBehaviour
    {
        public SC_Enemy m_parentInstance;
        public bool m_containsPlayer;

        [SerializeField] protected float m_checkPlayerPresenceRepeat = 1.0f;

        private void Start()
        {
            // Starts at once and repeats. Create does not change the interval, so the instances it
            // builds use the 1 second default.
            InvokeRepeating("StillInRadiusRepeating", 0, m_checkPlayerPresenceRepeat);
        }

        private void OnTriggerEnter(Collider other)
        {
            // Only objects with SC_PlayerController count, and nothing happens until a parent
            // enemy is set.
            if (other.TryGetComponent(out SC_PlayerController player_controller))
            {
                if (m_parentInstance != null)
                {
                    if (!m_containsPlayer)
                    {
                        m_containsPlayer = true;
                    }
                    OnEnterCollision();
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.TryGetComponent(out SC_PlayerController player_controller))
            {
                if (m_parentInstance != null)
                {

                    if (m_containsPlayer)
                    {
                        m_containsPlayer = false;
                    }
                    OnExitCollision();
                }
            }
        }

        /// <summary>
        /// Re-sending the enter callback lets a player who starts running inside the detection
        /// sphere still alert the enemy, and rechecks attack entry at every interval.
        /// </summary>
        protected void StillInRadiusRepeating()
        {
            if (m_containsPlayer)
            {
                OnEnterCollision();
            }
        }
        protected abstract void OnEnterCollision();

        protected abstract void OnExitCollision();
    }


    public class SC_DetectionRadius : SC_RadiusCollider
    {
        public static SC_DetectionRadius Create(float p_radius, SC_Enemy p_parentInstance)
        {
            SC_DetectionRadius script = new GameObject("DetectionRadius").AddComponent<SC_DetectionRadius>();
            script.m_parentInstance = p_parentInstance;

            // Parented without keeping its world position and placed at the enemy's origin, so the
            // sphere moves with the enemy and its radius scales with the enemy's transform.
            script.transform.SetParent(script.m_parentInstance.transform, false);
            script.transform.localPosition = Vector3.zero;
            
            SphereCollider collider = script.gameObject.AddComponent<SphereCollider>();
            collider.center = Vector3.zero;
            collider.radius = p_radius;
            // As a trigger, the sphere blocks nothing and only raises enter and exit events.
            collider.isTrigger = true;

            return script;
        }

        protected override void OnEnterCollision()
        {
            SC_PlayerController player = SC_GameManager.Get().GetPlayer();
            

            if (player != null)
            {
                // Walking or crouching players inside the sphere are ignored here, though sight
                // checks still apply to them.
                if (player.m_movementMode == EMovementMode.RUNNING)
                    m_parentInstance.OnEnterDetectionRadius();
            }
        }

        protected override void OnExitCollision()
        {
            // Exits are forwarded whatever the movement mode, so a chase drops to ALERTED.
            m_parentInstance.OnExitDetectionRadius();
        }
    }

    public class SC_AttackRadius : SC_RadiusCollider
    {
        public static SC_AttackRadius Create(float p_radius, SC_Enemy p_parentInstance)
        {
            SC_AttackRadius script = new GameObject("AttackRadius").AddComponent<SC_AttackRadius>();
            script.m_parentInstance = p_parentInstance;
            
            script.transform.SetParent(script.m_parentInstance.transform, false);
            script.transform.localPosition = Vector3.zero;

            SphereCollider l_collider = script.gameObject.AddComponent<SphereCollider>();
            l_collider.center = Vector3.zero;
            l_collider.radius = p_radius;
            l_collider.isTrigger = true;

            return script;
        }

        protected override void OnEnterCollision()
        {
            // Every entry is forwarded, repeats included, and the enemy decides whether to attack.
            m_parentInstance.OnEnterAttackRadius();
        }

        protected override void OnExitCollision()
        {
            m_parentInstance.OnExitAttackRadius();
        }
    }
}
