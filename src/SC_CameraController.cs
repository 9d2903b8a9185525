/*
 * Keeps the latest camera controller reachable through a static accessor and places the camera
 * above a given room at a fixed height, then shifts it by an offset.
 */
using Assets.Scripts.MapGeneration;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class SC_CameraController : MonoBehaviour
{
    private static SC_CameraController m_instance;

    [SerializeField] private float m_height = 4f;
    [SerializeField] private Vector3 m_offset = Vector3.zero;

    private GameObject m_target;


    void Awake()
    {
        // A newer instance wins: the older one's whole GameObject is destroyed.
        if (m_instance != null)
            Destroy(m_instance.gameObject);
        m_instance = this;
    }

    public static SC_CameraController Get()
    {
        return m_instance;
    }

    private void Update()
    {
    }

    public void SetTarget(GameObject p_target)
    {
        m_target = p_target;
    }

    public void SetRoom(SC_Room p_room)
    {
        transform.position = new Vector3(p_room.transform.position.x, m_height, p_room.transform.position.z);
        // Translate works in the camera's local space, so the offset follows its rotation.
        transform.Translate(m_offset);
    }
}
