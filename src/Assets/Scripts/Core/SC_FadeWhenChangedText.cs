/*
 * Shows a message on the attached TextMeshPro label at full opacity, holds it, then fades it to
 * transparent. The label starts empty. Each SetText call stops any fade still running, so every
 * new message restarts the hold and the fade from the beginning.
 */
using System.Collections;

using TMPro;

using UnityEngine;

namespace Assets.Scripts.Core
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class SC_FadeWhenChangedText : MonoBehaviour
    {
        private Coroutine m_coroutine;
        [SerializeField] private float m_startFadeSpeed = 3f;
        [SerializeField] private float m_fadeSpeed = 2f;

        private void Start()
        {
            GetComponent<TextMeshProUGUI>().text = "";
        }

        public void SetText(string text)
        {
            //Stop the previous fade if it is still running
            if (m_coroutine != null)
            {
                StopCoroutine(m_coroutine);
            }

            GetComponent<TextMeshProUGUI>().text = text;
            // Keeping the handle lets the next SetText stop this fade before the text is replaced.
            m_coroutine = StartCoroutine("FadeCoroutine");
        }

        private IEnumerator FadeCoroutine()
        {
            //Wait for player to read
            GetComponent<TextMeshProUGUI>().alpha = 1f;
            // m_startFadeSpeed is used as a hold time in seconds, not as a speed: with the default
            // 3, the text stays fully opaque for 3 seconds.
            yield return new WaitForSeconds(m_startFadeSpeed);

            //Lower alpha
            float l_time = 0f;
            float l_startValue = GetComponent<TextMeshProUGUI>().alpha;
            while (l_time < m_fadeSpeed)
            {
                // The lerp factor climbs from 0 toward 1 over m_fadeSpeed seconds; with the
                // default 2, alpha is about 0.5 after one second of fading.
                GetComponent<TextMeshProUGUI>().alpha = Mathf.Lerp(l_startValue, 0f, l_time / m_fadeSpeed);
                l_time += Time.deltaTime;

                yield return null;
            }
            // The loop ends before the factor reaches 1, so alpha is set to exactly zero here.
            GetComponent<TextMeshProUGUI>().alpha = 0;
        }
    }
}
