/*
 * Bobs the object between its starting height and m_maxYOffset above it, with easing at both ends,
 * once m_delay seconds have passed; x and z are left untouched.
 */
using UnityEngine;

public class SC_YPingPongObject : MonoBehaviour
{
    [SerializeField] private float m_duration = 2f;  // Durée d'une boucle complète
    [SerializeField] private float m_maxYOffset = 0.5f;  // Décalage maximum vers le haut
    [SerializeField] private float m_delay = 0;

    private float m_startY;
    private float m_maxY;
    private float elapsedTime = 0;
    private float alarm = 0;

    void Start()
    {
        m_startY = transform.position.y;
        m_maxY = m_startY + m_maxYOffset;
    }

    void Update()
    {
        alarm += Time.deltaTime;
        if (alarm > m_delay)
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime > m_duration)
            {
                // Subtracting instead of zeroing keeps the leftover time, so the cycle does not
                // drift.
                elapsedTime -= m_duration;
            }
            float t = elapsedTime / m_duration;
            // PingPong(t * 2, 1) rises from 0 to 1 over the first half of each cycle and falls
            // back over the second; with a duration of 2, at 0.5 seconds t is 0.25, giving 0.5,
            // which SmoothStep keeps at 0.5, so y sits halfway.
            float smoothT = Mathf.SmoothStep(0, 1, Mathf.PingPong(t * 2, 1));
            float newY = Mathf.Lerp(m_startY, m_maxY, smoothT);
            Vector3 newPosition = transform.position;
            newPosition.y = newY;
            transform.position = newPosition;
        }
    }
}
