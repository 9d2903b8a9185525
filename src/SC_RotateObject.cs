/*
 * Spins its object around one chosen local axis at m_speed degrees per second; at the default 0.5,
 * a full turn takes 720 seconds.
 */
using UnityEngine;

public class SC_RotateObject : MonoBehaviour
{
    [SerializeField] private ERotateAxis m_axis;
    [SerializeField] private float m_speed = 0.5f;

    private void Update()
    {
        switch (m_axis)
        {
            case ERotateAxis.X:
                transform.Rotate(new Vector3(m_speed * Time.deltaTime, 0, 0));
                break;

            case ERotateAxis.Y:
                transform.Rotate(new Vector3(0, m_speed * Time.deltaTime, 0));
                break;

            case ERotateAxis.Z:
                transform.Rotate(new Vector3(0, 0, m_speed * Time.deltaTime));
                break;

        }
    }
}
