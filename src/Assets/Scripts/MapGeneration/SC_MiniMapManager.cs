using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;

namespace Assets.Scripts.MapGeneration
{
    /// <summary>
    /// Scene singleton drawing one marker per room of the last level at its grid cell; the map is
    /// shown while Tab is held and the player's UV lamp is charged.
    /// </summary>
    public class SC_MiniMapManager : MonoBehaviour
    {
        private static SC_MiniMapManager m_instance;

        [SerializeField] private GameObject m_panel;
        [SerializeField] private GameObject m_markerPrefab;
        [SerializeField] private float m_mapSize = 300f;

        void Awake()
        {
            m_instance = this;
        }

        public static SC_MiniMapManager Get()
        {
            return m_instance;
        }

        private void Update()
        {
            SC_PlayerController l_player = SC_GameManager.Get().GetPlayer();
            m_panel.SetActive(Input.GetKey(KeyCode.Tab) && l_player != null && l_player.m_lampIsCharged);
        }

        /// <summary>
        /// Clears the old map; the panel is scaled so that a grid of any length fills m_mapSize.
        /// </summary>
        public void OnLevelCreated(List<SC_Room> p_rooms, int p_gridLength, float p_roomsSize)
        {
            foreach (Transform l_oldMarker in m_panel.transform)
            {
                Destroy(l_oldMarker.gameObject);
            }
            m_panel.transform.localScale = Vector3.one * (m_mapSize / p_gridLength);

            foreach (SC_Room l_room in p_rooms)
            {
                GameObject l_marker = Instantiate(m_markerPrefab, m_panel.transform);
                l_marker.transform.localPosition = new Vector3(l_room.transform.position.x / p_roomsSize, l_room.transform.position.z / p_roomsSize, 0);
            }
        }
    }
}
