/*
 * An enemy type that ends the game on attack and recolors its model to match its alert level. Each
 * state change from the base class maps to one of three alpha states. A real change rewrites
 * shader colors on every child renderer from the matching stateColors entry, then reports the new
 * state to the game manager. While chasing it heads for the player; otherwise it picks random
 * spots across the whole level rather than within its room. At Start it registers itself with the
 * heartbeat manager.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;

namespace Assets.Scripts.Enemies
{
    public class SC_AlphaEnemy : SC_Enemy
    {
        [SerializeField] private SC_EAlphaState m_alphaState;
        private Renderer[] alphaParts;

        [SerializeField] private Color m_colorAlphaWhite;
        [SerializeField] private Color m_colorEuclyDianYellow;
        [SerializeField] private Color m_colorNeonBlue;
        [SerializeField] private Color m_colorDarkRed;
        [SerializeField] private Color m_colorDeepBlack;
        [SerializeField] private Color m_colorAsleepExtra;
        [SerializeField] private Color m_colorAwokenExtra;
        [SerializeField] private Color m_colorAngryExtra;

        [SerializeField] private List<SC_AlphaColorData> stateColors = new();

        [SerializeField] private float bloomIntensity = 2.5f;

        public void Start()
        {
            // Renderers are gathered before the first SetAlphaState call, which iterates over
            // them.
            alphaParts = GetComponentsInChildren<Renderer>();
            // The guard in SetAlphaState skips this call if the serialized m_alphaState is already
            // ASLEEP, and then the materials are left as they are.
            SetAlphaState(SC_EAlphaState.ASLEEP);
            // Awake has already copied the base delay into the working delay, so 10 seconds only
            // takes effect at the next SetState: 10 s when wandering, 2.5 s when alerted and 1 s
            // when chasing.
            m_baseUpdateDestinationDelay = 10.0f;
            // Awake set maxDistance to three times the detection range, so this makes it 4.5
            // times; with the default range of 8 that is 36 units.
            GetComponent<AudioSource>().maxDistance *= 1.5f;

            FindAnyObjectByType<SC_HeartbeatManager>().SetAlphaInstance(this);
        }

        protected override void OnAttack()
        {
            SC_GameManager.Get().m_canvasManager.StartLose();
        }

        /// <summary>
        /// Applies only on an actual change, so a repeated state neither touches the materials
        /// again nor notifies the game manager again. Reading .material gives each renderer its own
        /// material instance, so these colors do not change shared assets.
        /// </summary>
        private void SetAlphaState(SC_EAlphaState p_newState)
        {
            if (m_alphaState != p_newState)
            {
                m_alphaState = p_newState;

                SC_AlphaColorData data = stateColors.Find(cell => cell.alphaState == m_alphaState);

                for (int i = 0; i < alphaParts.Length; i++)
                {
                    alphaParts[i].material.SetColor("_Color_hat", GetColorFromAlphaColorEnum(data.hatColor));
                    alphaParts[i].material.SetColor("_Color_pyramid", GetColorFromAlphaColorEnum(data.pyramidColor));
                    // Arms, pupils and grunge are multiplied by bloomIntensity, and bricks by half
                    // of it. With the default 2.5, a color component of 1 becomes 2.5 and 1.25
                    // respectively, while the other slots keep their plain color.
                    alphaParts[i].material.SetColor("_Color_arms", GetColorFromAlphaColorEnum(data.armsColor) * bloomIntensity);
                    alphaParts[i].material.SetColor("_Color_pupil", GetColorFromAlphaColorEnum(data.pupilColor) * bloomIntensity);
                    alphaParts[i].material.SetColor("_Color_eyelid", m_colorDeepBlack);
                    alphaParts[i].material.SetColor("_Color_iris", GetColorFromAlphaColorEnum(data.irisColor));
                    alphaParts[i].material.SetColor("_Color_bowtie", GetColorFromAlphaColorEnum(data.bowtieColor));
                    alphaParts[i].material.SetColor("_Color_brick", GetColorFromAlphaColorEnum(data.bricksColor) * bloomIntensity / 2f);
                    alphaParts[i].material.SetColor("_Color_GrungeMap", GetColorFromAlphaColorEnum(data.grungeColor) * bloomIntensity);

                    Color extraColor = m_alphaState switch
                    {
                        SC_EAlphaState.ASLEEP => m_colorAsleepExtra,
                        SC_EAlphaState.AWOKEN => m_colorAwokenExtra,
                        SC_EAlphaState.ANGRY => m_colorAngryExtra,
                        _ => Color.magenta,
                    };
                    // This second write to _Color_GrungeMap replaces the scaled grunge color set
                    // above, so each part ends with the state's extra color. A state outside the
                    // three gives magenta.
                    alphaParts[i].material.SetColor("_Color_GrungeMap", extraColor);
                }

                // Called once per change, after every renderer has been updated.
                SC_GameManager.Get().OnNewAlphaState(p_newState);
            }
        }

        /// <summary>
        /// Maps a palette enum to the matching serialized color. The _EXTRA entries reuse the
        /// per-state extra colors, and any other value gives magenta.
        /// </summary>
        private Color GetColorFromAlphaColorEnum(SC_EAlphaColors p_value)
        {
            return p_value switch
            {
                SC_EAlphaColors.ALPHA_WHITE => m_colorAlphaWhite,
                SC_EAlphaColors.NEON_BLUE_EXTRA => m_colorAsleepExtra,
                SC_EAlphaColors.NEON_BLUE => m_colorNeonBlue,
                SC_EAlphaColors.DARK_RED_EXTRA => m_colorAngryExtra,
                SC_EAlphaColors.DARK_RED => m_colorDarkRed,
                SC_EAlphaColors.EUCLYDIAN_YELLOW => m_colorEuclyDianYellow,
                SC_EAlphaColors.EUCLYDIAN_YELLOW_EXTRA => m_colorAwokenExtra,
                SC_EAlphaColors.DEEP_BLACK => m_colorDeepBlack,
                _ => Color.magenta,
            };
        }

        protected override void OnNewState(SC_EEnemyState p_newState)
        {
            // ATTACKING falls through to default, so the colors stay those of the state before the
            // attack, which is ANGRY or AWOKEN because attacks start only from CHASING or ALERTED.
            switch (p_newState)
            {
                case SC_EEnemyState.WANDERING:
                    SetAlphaState(SC_EAlphaState.ASLEEP);
                    break;
                case SC_EEnemyState.ALERTED:
                    SetAlphaState(SC_EAlphaState.AWOKEN);
                    break;
                case SC_EEnemyState.CHASING:
                    SetAlphaState(SC_EAlphaState.ANGRY);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unlike the base version, ATTACKING is not treated as chasing here, and non-chasing
        /// targets come from the whole level through the game manager. A missing room is only
        /// logged.
        /// </summary>
        public override Vector3 GetDestinationVector()
        {
            if (m_state == SC_EEnemyState.CHASING)
            {
                return m_playerInstance.transform.position;
            }
            else
            {
                if (m_currentRoom == null)
                {
                    Debug.LogError("[ENEMY] Enemy is in no room !");
                }
            
                return SC_GameManager.Get().GetRandomLevelLocation();
            }
        }
    }
}
