/*
 * Shows game events on the HUD. Collected artifacts become randomly tilted checkmarks with a count
 * out of 10, and lamp and alpha state changes recolour a text and an image. Each of these updates
 * ends in OnNewInformation, which plays a one-second slice of a pencil sound from a random start.
 * Each video method assigns a clip and starts Release. For the clip's length, Release makes the
 * player invincible, stops the ambiance and flags a cutscene, then restores all of it; for a win
 * or a loss it also asks the game manager for a restart.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Enemies;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Cette classe est chargée de recevoir les informations du Core et de les afficher à l'écran.
    /// </summary>
    public class SC_CanvasManager : MonoBehaviour
    {
        /// <summary>
        /// Maps each artifact value to the UI transform that holds its checkmark; OnNewArtifact
        /// takes the first matching entry, so any later entry for the same artifact is never
        /// reached.
        /// </summary>
        [Header("Prefabs")]
        [SerializeField]
        List<SC_EArtifactTransformSet> m_artifactsTransforms = new List<SC_EArtifactTransformSet>();

        [SerializeField]
        private GameObject m_checkmarkPrefab;

        /// <summary>
        /// One entry per reported artifact; its Count is the collected number shown in the text.
        /// </summary>
        List<GameObject> m_checkMarks = new List<GameObject>();

        [Header("Components")]
        [SerializeField]
        private AudioSource m_audioSourcePencilSound;

        /// <summary>
        /// Seconds that StopSound waits before stopping the pencil sound; this value is not exposed
        /// in the Inspector.
        /// </summary>
        private float m_soundPlayTime = 1;

        [Header("Texts")]
        [SerializeField]
        private TextMeshProUGUI m_nbArtifactsText;
        [SerializeField]
        private TextMeshProUGUI m_lampStatusText;

        [Header("Colors")]
        [SerializeField] private Color m_BESRedColor;
        [SerializeField] private Color m_commandsHintYellowColor;

        [Header("Videos")]
        [SerializeField]
        private RawImage m_videoImage;

        [SerializeField]
        private VideoPlayer m_videoPlayer;

        [SerializeField]
        private VideoClip m_introClip;

        [SerializeField]
        private VideoClip m_newLevelClip;

        [SerializeField]
        private VideoClip m_brainwashClip;

        [SerializeField]
        private VideoClip m_loseClip;

        [SerializeField]
        private VideoClip m_winClip;

        [Header("Sound")]
        [SerializeField]
        private AudioSource m_ambianceAudioSource;

        [Header("BILL")]
        [SerializeField]
        private Image m_billStatusImage;

        [SerializeField]
        private Color m_billAsleepColor;

        [SerializeField]
        private Color m_billAwokenColor;

        [SerializeField]
        private Color m_billAngryColor;

        /// <summary>
        /// Sets the starting HUD text, which differs from the text that OnNewLampStatus(false)
        /// shows for an empty lamp.
        /// </summary>
        private void Start()
        {
            UpdateNbArtifacts();
            m_lampStatusText.text = "MY UV LAMP IS EMPTY !";
            OnNewInformation();
        }

        private void UpdateNbArtifacts()
        {
            // The count is shown against a fixed total, so three checkmarks give "3/10"; the same
            // artifact reported twice adds two checkmarks.
            m_nbArtifactsText.text = string.Format("{0}/10", m_checkMarks.Count);
        }

        public void OnNewArtifact(SC_EArtifact p_artifact)
        {
            // Find returns null when no entry matches, which leads to the error log below instead
            // of a checkmark.
            SC_EArtifactTransformSet t = m_artifactsTransforms.Find(l_e => l_e.artifactName == p_artifact);
            if (t != null)
            {
                m_checkMarks.Add(GameObject.Instantiate(m_checkmarkPrefab, t.transform));
                // Each new checkmark gets its own random tilt of up to 20 degrees either way on
                // every axis.
                m_checkMarks[m_checkMarks.Count - 1].transform.rotation = Quaternion.Euler(new Vector3(Random.Range(-20f, 20f), Random.Range(-20f, 20f), Random.Range(-20f, 20f)));
                UpdateNbArtifacts();
                OnNewInformation();
            }
            else
            {
                Debug.LogError(string.Format("[CANVAS] No match for {0} ! Check Inspector !", p_artifact));
            }
        }

        public void OnNewInformation()
        {
            if (m_audioSourcePencilSound != null)
            {
                // A random start within the first 45 seconds makes successive updates sound
                // different.
                m_audioSourcePencilSound.time = Random.Range(0f, 45f);
                m_audioSourcePencilSound.Play();
                // Each call starts its own StopSound, and the earliest pending one stops playback;
                // calls at 0 s and 0.5 s both end at 1 s.
                StartCoroutine(StopSound());
            }
        }

        /// <summary>
        /// Changer la couleur de la lampe UV
        /// </summary>
        /// <param name="p_isCharged"></param>
        public void OnNewLampStatus(bool p_isCharged)
        {
            if (p_isCharged)
            {
                m_lampStatusText.text = "TAB : READ THE MAP";
                m_lampStatusText.color = m_commandsHintYellowColor;
                // Rééajuster la taille du texte
                m_lampStatusText.fontSize = 40f;
            }
            else
            {
                m_lampStatusText.text = "EMPTY !\nCHECK FOR FUSES !";
                m_lampStatusText.color = m_BESRedColor;
                m_lampStatusText.fontSize = 30f;
            }
            OnNewInformation();
        }

        public void OnNewAlphaState(SC_EAlphaState p_newState)
        {
            switch (p_newState)
            {
                case SC_EAlphaState.ASLEEP:
                    m_billStatusImage.color = m_billAsleepColor;
                    break;
                case SC_EAlphaState.AWOKEN:
                    m_billStatusImage.color = m_billAwokenColor;
                    break;
                case SC_EAlphaState.ANGRY:
                    m_billStatusImage.color = m_billAngryColor;
                    break;
                // Any state not listed above falls back to the asleep colour.
                default:
                    m_billStatusImage.color = m_billAsleepColor;
                    break;
            }
            OnNewInformation();
        }

        IEnumerator StopSound()
        {
            yield return new WaitForSeconds(m_soundPlayTime);
            m_audioSourcePencilSound?.Stop();
        }

        #region Videos
        public void StartIntro()
        {
            print("start intro");
            // Release runs synchronously up to its first wait, so the cutscene flags are already
            // set when the clip is assigned on the next line.
            StartCoroutine(Release(m_introClip.length));
            m_videoPlayer.clip = m_introClip;
        }

        /// <summary>
        /// Attend la fin de la vidéo, remet les valeurs d'origine
        /// </summary>
        /// <param name="p_length"></param>
        /// <param name="p_restartRequired"></param>
        /// <returns></returns>
        private IEnumerator Release(double p_length, bool p_restartRequired = false)
        {
            print(string.Format("[VIDEOPLAYER] Playing video during {0} seconds ! Restart ? {1}", p_length, p_restartRequired));
            // The player is looked up once here; the invincibility is undone at the end only if a
            // player existed when the video started.
            var l_player = SC_GameManager.Get().GetPlayer();
            if (l_player != null)
            {
                SC_GameManager.Get().GetPlayer().m_isInvincible = true;
            }
            m_ambianceAudioSource.Stop();
            SC_GameManager.Get().m_isInCutscene = true;
            m_videoImage.enabled = true;
            print("video enabled : " + m_videoImage.enabled);
            // WaitForSeconds counts scaled time, so a changed Time.timeScale changes how long the
            // cutscene state lasts.
            yield return new WaitForSeconds((float)p_length);
            m_videoImage.enabled = false;
            print("then video enabled : " + m_videoImage.enabled);
            m_videoPlayer.clip = null;
            SC_GameManager.Get().m_isInCutscene = false;
            m_ambianceAudioSource.Play();
            if (l_player != null)
            {
                SC_GameManager.Get().GetPlayer().m_isInvincible = false;
            }
            // Only StartWin and StartLose pass true, so only they flag the game manager for a
            // restart.
            if (p_restartRequired)
                SC_GameManager.Get().m_gameNeedsRestart = true;
        }

        private IEnumerator MuteSound(float p_timeMuted)
        {
            // Mutes audio track 0 for the given seconds, then sets it to volume 1 whatever its
            // earlier volume was.
            m_videoPlayer.SetDirectAudioVolume(0, 0);
            yield return new WaitForSeconds(p_timeMuted);
            m_videoPlayer.SetDirectAudioVolume(0, 1);
        }

        public void StartNewLevel()
        {
            StartCoroutine(Release(m_newLevelClip.length));
            m_videoPlayer.clip = m_newLevelClip;
        }

        public void StartBrainwash()
        {
            StartCoroutine(Release(m_brainwashClip.length));
            // Silences the brainwash clip for its first 2.5 seconds.
            StartCoroutine(MuteSound(2.5f));
            m_videoPlayer.clip = m_brainwashClip;
        }

        public void StartWin()
        {
            StartCoroutine(Release(m_winClip.length, true));
            m_videoPlayer.clip = m_winClip;
        }

        public void StartLose()
        {
            StartCoroutine(Release(m_loseClip.length, true));
            m_videoPlayer.clip = m_loseClip;
        }
        #endregion
    }
    /// <summary>
    /// One Inspector row of m_artifactsTransforms, linking an artifact value to the UI transform
    /// that holds its checkmark.
    /// </summary>
    [System.Serializable]
    public class SC_EArtifactTransformSet
    {
        public Transform transform;
        public SC_EArtifact artifactName;
    }
}
