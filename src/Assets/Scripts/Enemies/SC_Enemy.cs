/*
 * Shared behaviour for enemies: a NavMesh-driven state machine over WANDERING, ALERTED, CHASING
 * and ATTACKING. A sight check each second and two child trigger spheres (detection and attack)
 * push changes through SetState. SetState adjusts light color, speed, repath delay and timers,
 * then lets the subclass react through OnNewState and OnAttack. Update re-targets the agent
 * whenever m_isWaitingForDestination is set, a flag raised by Activate, by state changes and by
 * the repath timer. The current room comes from collisions with room objects, and sounds play at
 * random intervals from per-state clip lists.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.MapGeneration;
using UnityEngine;
using UnityEngine.AI;

namespace Assets.Scripts.Enemies
{
    [RequireComponent(typeof(AudioSource))]
    [RequireComponent(typeof(Collider))]
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(NavMeshAgent))]
    public abstract class SC_Enemy : MonoBehaviour
    {
        [SerializeField] private float m_range = 2.5f;
        /// <summary>
        /// Set in OnCollisionEnter. Sight checks and non-chasing destinations depend on it.
        /// </summary>
        [HideInInspector] public SC_Room m_currentRoom;
        private static Vector3 destination;

        [Header("Path calculation balance")]
        [SerializeField] protected float m_baseUpdateDestinationDelay = 5.0f;
        /// <summary>
        /// Raised to request a new path; Update consumes it once the agent is enabled.
        /// </summary>
        protected bool m_isWaitingForDestination;
        /// <summary>
        /// The working repath delay, derived from the base delay by SetState for each state.
        /// </summary>
        private float m_updateDestinationDelay;
        [SerializeField] private bool m_debug;
        private Coroutine m_destinationCoroutine;

        [Header("Sounds")]
        [SerializeField] private float m_soundDelayMin = 5.0f;
        [Header("Sounds")]
        [SerializeField] private float m_soundDelayMax = 15.0f;
        [SerializeField] public List<AudioClip> m_wanderingSounds = new List<AudioClip>();
        [SerializeField] public List<AudioClip> m_alertedSounds = new List<AudioClip>();
        [SerializeField] public List<AudioClip> m_chasingSounds = new List<AudioClip>();
        /// <summary>
        /// Read each Update. When true a clip plays, and a cooldown then clears the flag for a
        /// random time.
        /// </summary>
        public bool m_canPlaySound = true;
        private Coroutine m_soundCoroutine;

        [Header("Render")]
        [SerializeField] private Color m_wanderingColor = Color.white;
        [SerializeField] private Color m_alertedColor = Color.yellow;
        [SerializeField] private Color m_chasingColor = Color.red;
        [SerializeField] private Light m_fovLight;
        /// <summary>
        /// When false, the enemy can see the player only while its room is the game manager's
        /// current room.
        /// </summary>
        [SerializeField] private bool m_isAllowedToSeeAcrossRooms;

        [Header("Balance")]
        [SerializeField] private float m_baseSpeed   = 3.0f;
        [SerializeField] private float m_detectionRange = 8.0f;
        [SerializeField] private float m_backToWanderingDelay = 10.0f;
        [SerializeField] private int   m_detectionAngle = 50;

        private Coroutine m_detectionCoroutine;
        private Coroutine m_backToWanderingCoroutine;

        /// <summary>
        /// Static, so all enemies share one player reference, which each enemy's Awake overwrites.
        /// </summary>
        protected static SC_PlayerController m_playerInstance;
        /// <summary>
        /// Its integer value is also sent to the animator each frame as AnimState.
        /// </summary>
        public SC_EEnemyState m_state;

        protected NavMeshAgent m_agent;
        [SerializeField] private Animator m_enemyAnimator;

        private void Awake()
        {
            m_updateDestinationDelay = m_baseUpdateDestinationDelay;
            m_agent = GetComponent<NavMeshAgent>();
            // The agent stays disabled until Activate runs a second later, so Update sets no
            // destination before then.
            m_agent.enabled = false;

            StartCoroutine(Activate());

            // Creates child trigger spheres that call back into this enemy's detection and attack
            // handlers.
            SC_DetectionRadius.Create(m_detectionRange, this);
            SC_AttackRadius.Create(m_range, this);

            m_playerInstance = FindAnyObjectByType<SC_PlayerController>();
            // Sight is checked once per second, starting after one second, by method name.
            InvokeRepeating("DetectPlayer", 1.0f, 1.0f);

            // Audio is fully 3D with linear falloff and reaches three times the detection range,
            // which is 24 units with the default 8.
            GetComponent<AudioSource>().maxDistance = m_detectionRange * 3f;
            GetComponent<AudioSource>().spatialBlend = 1f;
            GetComponent<AudioSource>().rolloffMode = AudioRolloffMode.Linear;
            

        }

        private void Update()
        {
            // During cutscenes, sounds, repathing and animator updates all pause.
            if(SC_GameManager.Get().m_isInCutscene)
            {
                return;
            }
            if (m_canPlaySound)
            {
                PlayRandomClip();
            }
            // The request waits until Activate has enabled the agent.
            if (m_isWaitingForDestination && m_agent.enabled)
            {
                Vector3 destinationVector = GetDestinationVector();
                // The destination height is fixed at 0.1 whatever the target's height.
                destinationVector.y = 0.1f;
                m_agent.SetDestination(destinationVector);
                m_isWaitingForDestination = false;

                // Restarting the timer makes the next automatic repath come
                // m_updateDestinationDelay seconds after this one.
                if (m_destinationCoroutine != null) StopCoroutine(m_destinationCoroutine);
                m_destinationCoroutine = StartCoroutine(UpdateDestinationDelay());
            }
            if (m_enemyAnimator != null)
            {
                // The enum's numeric value is passed, so reordering SC_EEnemyState changes what
                // the animator receives.
                m_enemyAnimator.SetInteger("AnimState", (int)m_state);
            }
        }

        /// <summary>
        /// Runs every second. Nothing changes when the enemy has no room, or is in a room other
        /// than the game manager's current one and cross-room sight is off. A wandering enemy never
        /// sees a crouching player.
        /// </summary>
        private void DetectPlayer()
        {
            if (m_currentRoom == null || (!m_isAllowedToSeeAcrossRooms && m_currentRoom != SC_GameManager.Get().m_currentRoom))
            {
                return;
            }

            if(m_state == SC_EEnemyState.WANDERING && m_playerInstance.m_movementMode == EMovementMode.CROUCHING)
            {
                return;
            }
            
            Vector3 targetVector = (m_playerInstance.transform.position - transform.position);
            float playerDistance = Vector3.Distance(transform.position, m_playerInstance.transform.position);
            // This is the angle in degrees (0 to 180) between the direction to the player and the
            // enemy's forward axis. With the default 50, the view cone is 100 degrees wide.
            float detectionAngle = Vector3.Angle(targetVector, transform.forward);
            // The player is hidden if they are beyond m_detectionRange, if a COVER wall is nearer
            // than the player or if they are more than m_detectionAngle degrees off the enemy's
            // forward axis.
            if (playerDistance > m_detectionRange || IsPointCovered(targetVector, playerDistance) || detectionAngle > m_detectionAngle)
            {
                    
                // An unseen player only downgrades CHASING to ALERTED; other states are kept.
                if (m_state == SC_EEnemyState.CHASING)
                {
                    SetState(SC_EEnemyState.ALERTED);
                }
            }
            else
            {
                Debug.DrawRay(transform.position, (m_playerInstance.transform.position - transform.position), Color.magenta);
                
                // Seeing the player switches every state except ATTACKING to CHASING, including
                // WANDERING.
                if (m_state != SC_EEnemyState.ATTACKING)
                {
                    SetState(SC_EEnemyState.CHASING);
                }
                
            }
        }

        /// <summary>
        /// Casts toward the player up to the detection range and reports cover if any hit on the
        /// COVER layer is closer than the player. For example, with the player at 6 units, a cover
        /// hit at 4 returns true and a hit at 7 does not.
        /// </summary>
        private bool IsPointCovered(Vector3 target_direction, float target_distance)
        {
            RaycastHit[] walls = Physics.RaycastAll(transform.position, target_direction, m_detectionRange);
            foreach (RaycastHit ray in walls)
            {
                if (ray.transform.gameObject.layer == LayerMask.NameToLayer("COVER") 
                    && Vector3.Distance(transform.position, ray.point) < target_distance)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Does nothing if the state is unchanged. On a change it rerolls the sound flag, applies
        /// the new state's settings and then calls OnNewState.
        /// </summary>
        private void SetState(SC_EEnemyState p_newState)
        {
            if (m_state != p_newState)
            {
                // The int overload of Random.Range excludes the upper bound, so this picks from 0,
                // 1 and 2, giving a one-in-three chance of a sound on the next Update.
                m_canPlaySound = Random.Range(0, 3) == 0;
                
                m_state = p_newState;

                switch (m_state)
                {
                    case SC_EEnemyState.WANDERING:
                        m_fovLight.color                = m_wanderingColor;
                        m_updateDestinationDelay        = m_baseUpdateDestinationDelay;
                        m_agent.speed                   = m_baseSpeed;
                        break;
                    case SC_EEnemyState.ALERTED:
                        m_fovLight.color                = m_alertedColor;
                        // With the default base of 5 s and speed 3: alerted repaths every 1.25 s
                        // at speed 3.75, chasing every 0.5 s at speed 4.5, and wandering every 5 s
                        // at speed 3.
                        m_updateDestinationDelay        = m_baseUpdateDestinationDelay * 0.25f;
                        m_isWaitingForDestination       = true;

                        // Restarting the timer means each new alert resets the wait before the
                        // enemy returns to wandering.
                        if (m_backToWanderingCoroutine != null) StopCoroutine(m_backToWanderingCoroutine);
                        m_backToWanderingCoroutine      = StartCoroutine(BackToWanderingDelay());
                        m_agent.speed                   = m_baseSpeed * 1.25f;
                        break;
                    case SC_EEnemyState.CHASING:
                        m_fovLight.color                = m_chasingColor;
                        m_isWaitingForDestination       = true;
                        m_updateDestinationDelay        = m_baseUpdateDestinationDelay * 0.1f;
                        m_agent.speed                   = m_baseSpeed * 1.5f;
                        break;
                    case SC_EEnemyState.ATTACKING:
                        print($"[ENEMY] {name} is attacking ! Distance : {Vector3.Distance(transform.position, m_playerInstance.transform.position)}");
                        // ATTACKING leaves speed, light and repath timing as they were. While the
                        // player is invincible or a cutscene runs, the state still becomes
                        // ATTACKING but OnAttack is skipped.
                        if (SC_GameManager.Get().GetPlayer().m_isInvincible || SC_GameManager.Get().m_isInCutscene)
                        {
                            if (m_debug) Debug.LogWarning("[ENEMY] Can't attack for now !");
                        }
                        else
                        {
                            OnAttack();
                        }
                        break;
                }

                OnNewState(m_state);
            }
        }

        /// <summary>
        /// The delay is read when the wait starts, so a later state change affects only the next
        /// wait, unless SetState requests a path directly.
        /// </summary>
        private IEnumerator UpdateDestinationDelay()
        {
            yield return new WaitForSeconds(m_updateDestinationDelay);
            m_isWaitingForDestination = true;
        }

        /// <summary>
        /// Runs once from Awake. After one second it enables the agent and raises the path request
        /// that Update then carries out.
        /// </summary>
        private IEnumerator Activate()
        {
            yield return new WaitForSeconds(1.0f);
            destination = GetDestinationVector();
            m_agent.enabled = true;
            m_isWaitingForDestination = true;
        }

        /// <summary>
        /// Chasing and attacking target the player's current position. Other states pick a random
        /// location in the current room through SC_Room.
        /// </summary>
        public virtual Vector3 GetDestinationVector()
        {
            switch (m_state)
            {
                case SC_EEnemyState.CHASING:
                case SC_EEnemyState.ATTACKING:
                    {
                        return m_playerInstance.transform.position;
                    }
                default:
                    {
                        if (m_currentRoom == null)
                        {
                            Debug.LogError("[ENEMY] Enemy is in no room !");
                            // Without a room the enemy stays where it is.
                            return transform.position;
                        }
                        return m_currentRoom.GetRandomLocation();
                    }
            }
        }

        /// <summary>
        /// The delay is fixed when the timer starts: 10 s by default, or 5 s if the player is
        /// crouching at that moment. The enemy returns to WANDERING only if it is still ALERTED
        /// when the timer ends.
        /// </summary>
        private IEnumerator BackToWanderingDelay()
        {
            float delay = m_playerInstance.m_movementMode == EMovementMode.CROUCHING ? m_backToWanderingDelay * 0.5f : m_backToWanderingDelay;
            if (m_debug) print("[ENEMY] delay until wandering back : " + delay);
            yield return new WaitForSeconds(delay);

            if (m_state == SC_EEnemyState.ALERTED) SetState(SC_EEnemyState.WANDERING);
        }
        

        /// <summary>
        /// Blocks sounds for a random time between the minimum and maximum delays, 5 to 15 s by
        /// default.
        /// </summary>
        private IEnumerator CanPlaySoundAgainCoroutine()
        {
            m_canPlaySound = false;
            yield return new WaitForSeconds(Random.Range(m_soundDelayMin, m_soundDelayMax));
            m_canPlaySound = true;
        }

        /// <summary>
        /// ATTACKING plays nothing but still restarts the cooldown. Stopping the previous cooldown
        /// keeps only one running at a time.
        /// </summary>
        public void PlayRandomClip()
        {
            switch (m_state)
            {
                case SC_EEnemyState.WANDERING:
                    print("wandering sound");
                    PlaySoundInList(m_wanderingSounds);
                    break;
                case SC_EEnemyState.ALERTED:
                    print("alerted sound");
                    PlaySoundInList(m_alertedSounds);
                    break;
                case SC_EEnemyState.CHASING:
                    print("chasing sound");
                    PlaySoundInList(m_chasingSounds);
                    break;             
                default:
                    break;
            }

            if (m_soundCoroutine != null) StopCoroutine(m_soundCoroutine);
            m_soundCoroutine = StartCoroutine(CanPlaySoundAgainCoroutine());
        }

        private void PlaySound(AudioClip p_clip)
        {
            // Stopping first cuts off any clip already playing on this enemy's AudioSource.
            AudioSource source = GetComponent<AudioSource>();
            source.Stop();
            source.clip = p_clip;
            source.Play();
        }

        private void PlaySoundInList(List<AudioClip> p_clips)
        {
            if (p_clips.Count == 0)
            {
                Debug.LogWarning("[ENEMY] No audio clip in this list !");
                return;
            }
            else if (p_clips.Count == 1)
            {
                PlaySound(p_clips[0]);
            }
            else
            {
                // The int overload excludes Count, so every index it returns is valid.
                PlaySound(p_clips[Random.Range(0, p_clips.Count)]);
            }
        }
        
        public void OnCollisionEnter(Collision collision)
        {
            // A room component on the hit object wins. Otherwise children are searched, then
            // parents, and a parent match overrides a child match. Collisions with no room leave
            // m_currentRoom unchanged.
            collision.gameObject.TryGetComponent(out SC_Room room);
            if (room == null)
            {
                room = collision.gameObject.GetComponentInChildren<SC_Room>();
                if (room != null)
                {
                    m_currentRoom = room;
                }
                
                room = collision.gameObject.GetComponentInParent<SC_Room>();
                if (room != null)
                {
                    m_currentRoom = room;
                }

            }
            else {
                    m_currentRoom = room;
                }
        }


        /// <summary>
        /// Only a WANDERING enemy reacts, and only to a running player, by becoming ALERTED.
        /// </summary>
        public void OnEnterDetectionRadius()
        {
            if (m_debug) print("[ENEMY] (" + name + ") Player is in the detection radius !");

            if (m_playerInstance != null)
            {
                if (m_state == SC_EEnemyState.WANDERING && m_playerInstance.m_movementMode == EMovementMode.RUNNING) SetState(SC_EEnemyState.ALERTED);
            }
            else
            {
                Debug.LogError("No player !");
            }
        }

        public void OnExitDetectionRadius()
        {
            if (m_debug) print("[ENEMY] (" + name + ") Player is out of the detection radius !");

            // Lose track of the player
            if (m_state == SC_EEnemyState.CHASING)
            {
                SetState(SC_EEnemyState.ALERTED);               
            }
        }

        public void OnEnterAttackRadius()
        {
            if (m_debug) print("[ENEMY] (" + name + ") Player is in the attack radius !");

            // A WANDERING enemy ignores the attack radius; it must be alerted or chasing first.
            if (m_state == SC_EEnemyState.CHASING || m_state == SC_EEnemyState.ALERTED) SetState(SC_EEnemyState.ATTACKING);
        }

        public void OnExitAttackRadius()
        {
            if (m_debug) print("[ENEMY] (" + name + ") Player is out of the attack radius !");

            // Leaving the attack radius forces WANDERING from any state. The next sight check can
            // set CHASING again if the player is visible.
            SetState(SC_EEnemyState.WANDERING);
        }

        /// <summary>
        /// Subclass hooks: OnNewState runs after every change, and OnAttack runs only when
        /// ATTACKING is entered and the attack is allowed.
        /// </summary>
        protected abstract void OnNewState(SC_EEnemyState p_newState);
        protected abstract void OnAttack();
    }
}
