/*
 * Pairs a room prefab with the orientations it may be placed in.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.MapGeneration
{
    [System.Serializable]
    public class SC_RoomPrefabData
    {
        public SC_Room prefab;
        public List<SC_EOrientation> allowedOrientations;
    }
}
