/*
 * Tracks whether the player is inside this room's trigger collider and tells the game and camera
 * managers when the player enters. Start gives each room a sequential id from a counter shared by
 * all rooms and caches one camera for every room. It then polls every two seconds, so a room that
 * still holds the player but is not the game manager's current room announces itself again.
 * GetRandomLocation picks a spawn point among the child transforms of a locations parent, creating
 * that parent when it is missing.
 */
using Assets.Scripts.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.MapGeneration
{
    [RequireComponent(typeof(Collider))]
    public class SC_Room : MonoBehaviour
    {
        public bool m_containsPlayer;

        public bool m_discovered;

        /// <summary>
        /// Shared by all rooms and only ever incremented here, so ids keep growing across
        /// regenerated levels.
        /// </summary>
        private static int m_roomCount = 0;

        public int m_id { get; private set; } = -1;

        private static Camera m_mainCamera;

        public GameObject m_parentOfPossibleLocations;

        private void Start()
        {
            if (m_mainCamera == null)
            {
                m_mainCamera = GameObject.FindAnyObjectByType<Camera>();
                if (m_mainCamera == null)
                {
                    Debug.LogError("[ROOM] No camera found !");
                }
                else
                {
                    print("[ROOM] Successfuly set camera");
                }
            }
            // Ids follow the order in which Start runs, so three rooms starting in turn get 0, 1
            // and 2; before Start, m_id stays -1.
            m_id = m_roomCount;
            m_roomCount++;
            InvokeRepeating("KeepCameraFocused", 0f, 2f);
        }

        /// <summary>
        /// Evite aux autres objets d'avoir suivi le player mais aussi de ne pas se mettre à jour.
        /// </summary>
        private void KeepCameraFocused()
        {
            // Covers a case where the trigger entry did not make this the current room; here
            // OnRoomEntered gets m_discovered, which is already true after a trigger entry.
            if (m_containsPlayer && SC_GameManager.Get().m_currentRoom != this)
            {
                SC_GameManager.Get().OnRoomEntered(this, m_discovered);
                SC_CameraController.Get().SetRoom(this);
            }
        }

        public Vector3 GetRandomLocation()
        {
            if (m_parentOfPossibleLocations == null)
            {
                Debug.LogWarning("[ROOM] No parent of locations ! Creating one...");
                m_parentOfPossibleLocations = new GameObject("AddAParentLocationsPLEASE");
                m_parentOfPossibleLocations.transform.parent = this.transform;
                m_parentOfPossibleLocations.transform.localPosition = Vector3.zero;
            }
            List<Transform> l_locations = m_parentOfPossibleLocations.transform.GetChildren();
            // Without child locations the parent itself is the location.
            if (l_locations.Count == 0) return m_parentOfPossibleLocations.transform.position;
            // Random.Range with int bounds excludes the maximum, so any index from 0 to Count-1
            // can be chosen.
            return l_locations[Random.Range(0, l_locations.Count)].position;
        }

        public void OnTriggerEnter(Collider other)
        {
            if (other.GetComponent<SC_PlayerController>() != null)
            {
                m_containsPlayer = true;
                SC_GameManager.Get().OnRoomEntered(this, m_discovered);
                // Set after the call, so OnRoomEntered sees false on the first visit and true on
                // every later one.
                m_discovered = true;
                SC_CameraController.Get().SetRoom(this);
            }
        }

        public void OnTriggerExit(Collider other)
        {
            if (other.GetComponent<SC_PlayerController>() != null)
            {
                m_containsPlayer = false;
            }
        }
    }
}
