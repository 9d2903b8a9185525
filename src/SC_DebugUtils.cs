/*
 * Spawns a debug marker prefab at a random level location from the game manager, parenting every
 * marker under one root object created at start.
 */
using Assets.Scripts.Core;
using UnityEngine;

public class SC_DebugUtils : MonoBehaviour
{
    public GameObject m_debugPrefab;
    private GameObject m_parent;

    private void Start()
    {
        m_parent = new GameObject("DebugRoot");
        m_parent.transform.position = Vector3.zero;
        m_parent.transform.rotation = Quaternion.identity;
    }

    public void PlaceRandomLevelLocation()
    {
        Vector3 location = SC_GameManager.Get().GetRandomLevelLocation();
        // Relies on Start having created m_parent first.
        GameObject instance = Instantiate(m_debugPrefab, m_parent.transform);
        instance.transform.position = location;
        print("[DEBUG] created at " + instance.transform.position);
    }
}
