using Assets.Scripts.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

namespace Assets.Scripts.MapGeneration
{
    /// <summary>
    /// Générateur de salles pré-construites et données par des prefabs.
    /// Génération selon l'algorithme du Depth-First-Search
    /// </summary>
    public class SC_MapGeneratorDFS : MonoBehaviour
    {
        /// <summary>
        /// The letters name the doors: N, E, S, W. Every combination of one or more doors has a
        /// prefab here, and m_roomBill is the four-door boss room.
        /// </summary>
        [Header("Mandatory data (A capital means an opening, ex : Room NS is vertical corridor)")]
        [SerializeField] private SC_Room m_roomE;
        [SerializeField] private SC_Room m_roomES;
        [SerializeField] private SC_Room m_roomESW;
        [SerializeField] private SC_Room m_roomEW;
        [SerializeField] private SC_Room m_roomN;
        [SerializeField] private SC_Room m_roomNE;
        [SerializeField] private SC_Room m_roomNES;
        [SerializeField] private SC_Room m_roomNESW;
        [SerializeField] private SC_Room m_roomNS;
        [SerializeField] private SC_Room m_roomS;
        [SerializeField] private SC_Room m_roomSW;
        [SerializeField] private SC_Room m_roomSWN;
        [SerializeField] private SC_Room m_roomW;
        [SerializeField] private SC_Room m_roomWN;
        [SerializeField] private SC_Room m_roomWNE;
        [SerializeField] private SC_Room m_roomBill;

        [SerializeField] private SC_DisguisedDoor m_tapestryPrefab;


        /// <summary>
        /// The generator refuses even values. StartGame only makes an even length odd when it is
        /// above 3.
        /// </summary>
        [Header("The length of the grid filled with rooms. ODD NUMBERS ONLY")]
        [SerializeField]
        private int m_targetLevelGridLength = 5;

        [Header("At how many rooms created the generation should stop")]
        [SerializeField]
        private int m_maxLevelRooms = 30;

        [Header("The physical size of the prefabs")]
        [SerializeField]
        private float m_roomsSize = 4;

        [Header("How likely a room should be created [0-100]")]
        [SerializeField]
        private int m_roomGenerationChancesPercentage = 20;

        [Header("The length between the center of the room and the tapestries")]
        [SerializeField]
        private float m_tapestryDistanceFromTheCenter = 6;

        [Header("The height of the room to place the tapestries")]
        [SerializeField]
        private float m_tapestryHeight = 3.01f;

        [SerializeField]
        private Vector3 m_tapestryScale = Vector3.one;

        public List<SC_Room> rooms { get; private set; } = new List<SC_Room>();

        /// <summary>
        /// Keys are grid cells (x, y) with 0 &lt;= x, y &lt; grid length. A value of true means a
        /// room is there.
        /// </summary>
        private Dictionary<Vector2, bool> m_roomCells = new Dictionary<Vector2, bool>();

        public bool isReady { get; private set; }

        public int roomsCount { get; private set; }

        private Transform m_roomObjectsParent;
        private Transform m_debugPointsObjectsParent;

        private bool m_finalRoomInstantiated = false;

        private void Awake()
        {
            GameObject go = new GameObject("RoomObjectsRoot");
            m_roomObjectsParent = go.transform;
        }

        public void StartGame(int p_difficulty = 1)
        {
            // These fields are multiplied in place, so calling StartGame twice compounds them. For
            // example, with difficulty 2 twice, 30 rooms becomes 120.
            m_maxLevelRooms *= p_difficulty;
            m_targetLevelGridLength *= p_difficulty;
            // For example, difficulty 2 turns 5 into 10, which becomes 9. The chance also rises by
            // 10 points for each level above 1.
            if (m_targetLevelGridLength % 2 == 0 && m_targetLevelGridLength > 3) { m_targetLevelGridLength--; }
            m_roomGenerationChancesPercentage += 10 * (p_difficulty - 1);

            InitMap();
            // The grid is all false at this point, so nothing is drawn. This only clears the rooms
            // list.
            RenderCells(false);
            Generate();
        }

        private void InitMap()
        {
            isReady = false;
            // Suppression de tout ce qui existe déjà comme prefabs générés
            if (m_roomObjectsParent != null)
            {
                // Destroy is deferred to the end of the frame. Old rooms still exist while the new
                // ones are instantiated in the same frame.
                foreach (Transform child in m_roomObjectsParent.transform)
                {
                    Destroy(child.gameObject);
                }
            }
            // Cells from a larger earlier grid are not removed. Only cells inside the current
            // length are reset to false.
            roomsCount = 0;
            // initialisation de la map de jeu
            for (int j = 0; j < m_targetLevelGridLength; j++)
            {
                for (int k = 0; k < m_targetLevelGridLength; k++)
                {
                    m_roomCells[new Vector2(j, k)] = false;
                }
            }
        }

        public void Generate(bool p_finalLevel = false)
        {
            InitMap();
            // Forcer l'aléatoire
            // Reseeding from the clock ticks gives a different map on each run and on each retry.
            // The cast to int keeps only the low 32 bits.
            Random.InitState((int)DateTime.Now.Ticks);

            // Le DFS fonctionne mieux avec des nombres impairs pour le nombre de cases en paramètres
            if (m_targetLevelGridLength % 2 == 0)
            {
                Debug.LogError("odd numbers only !");
                return;
            }

            // initialisation de la pile
            Stack<Vector2> stackCells = new Stack<Vector2>();

            // initialisation de la première case au centre
            int l_targetLevelHalfLength = (int)(m_targetLevelGridLength * 0.5f);
            m_roomCells[new Vector2(l_targetLevelHalfLength, l_targetLevelHalfLength)] = true;
            roomsCount++;
            stackCells.Push(new Vector2(l_targetLevelHalfLength + 1, l_targetLevelHalfLength));
            stackCells.Push(new Vector2(l_targetLevelHalfLength, l_targetLevelHalfLength + 1));
            stackCells.Push(new Vector2(l_targetLevelHalfLength - 1, l_targetLevelHalfLength));
            stackCells.Push(new Vector2(l_targetLevelHalfLength, l_targetLevelHalfLength - 1));

            while (stackCells.Count > 0)
            {
                Vector2 currentCell = stackCells.Pop();
                // Every popped cell becomes a room even if the roll fails. The roll only decides
                // whether its neighbours are explored, so rooms can appear that are only partly
                // reached this way.
                m_roomCells[currentCell] = true;
                roomsCount++;
                // Chances de générer une pièce.
                // Si on crée, les pièces adjacentes sont supposées explorées, sinon, on arrête.
                if (Random.Range(0, 100) < m_roomGenerationChancesPercentage && roomsCount < m_maxLevelRooms)
                {
                    List<Vector2> l_orderedNeighbours = new List<Vector2>()
                    {
                        new Vector2(currentCell.x + 1, currentCell.y),
                        new Vector2(currentCell.x, currentCell.y + 1),
                        new Vector2(currentCell.x - 1, currentCell.y),
                        new Vector2(currentCell.x, currentCell.y - 1),
                    };

                    // Ajouter les nouvelles cases
                    foreach (Vector2 neighbour in l_orderedNeighbours)
                    {
                        // Cells already on the stack or already rooms are skipped, so each room is
                        // counted once.
                        if (!stackCells.Contains(neighbour) && neighbour.x >= 0 && neighbour.x < m_targetLevelGridLength && neighbour.y >= 0 && neighbour.y < m_targetLevelGridLength && !m_roomCells[neighbour])
                        {
                            stackCells.Push(neighbour);
                        }
                    }
                }
            }
            // Générer les prefabs selon la grille
            RenderCells(p_finalLevel);
            // Rerolls small maps, and rerolls final levels until a four-door cell has held the
            // boss room. The previous attempt's rooms are destroyed by InitMap at the start of the
            // retry.
            if (roomsCount <= 5 || (p_finalLevel && !m_finalRoomInstantiated))
            {
                Debug.Log("[MAPGENERATOR] Bad generation, starting again...");
                m_finalRoomInstantiated = false;
                // Retries recurse with no limit, so a setting that can never pass would never
                // return.
                Generate(p_finalLevel);
            }
            else
            {
                print(string.Format("{0} rooms created !", roomsCount));
                isReady = true;
                SC_GameManager.Get().OnLevelCreated();
                SC_MiniMapManager.Get().OnLevelCreated(rooms, m_targetLevelGridLength, m_roomsSize);
            }
        }

        private void RenderCells(bool p_finalLevel)
        {
            // Réinitialiser la liste de rooms
            rooms.Clear();
            // Examiner chaque case pour instancier le prefab de salle correspondant, en fonction des cases voisines (N,S,E,W)
            for (int x = 0; x < m_targetLevelGridLength; x++)
            {
                for (int y = 0; y < m_targetLevelGridLength; y++)
                {
                    // Every cell of the current length is read, so InitMap must have filled them
                    // all first.
                    if (m_roomCells[new Vector2(x, y)])
                    {
                        GameObject l_go = Instantiate(GetRoomPrefabFromCoords(new Vector2(x, y), p_finalLevel), m_roomObjectsParent);
                        // Translate moves in the room's local space. The offset assumes the prefab
                        // has no rotation; for example, cell (2,3) at size 4 sits at (8,0,12).
                        l_go.transform.Translate(new Vector3(x * m_roomsSize, 0, y * m_roomsSize));
                        CreateTapestriesFromRoom(l_go);
                        rooms.Add(l_go.GetComponent<SC_Room>());
                    }
                }
            }
        }

        void CreateTapestriesFromRoom(GameObject p_newGO)
        {
            // Instancier les tapisseries
            GameObject tapestryNorthGo = Instantiate(m_tapestryPrefab, p_newGO.transform).gameObject;
            tapestryNorthGo.name = "TapestryNorth";
            tapestryNorthGo.transform.Translate(new Vector3(0, m_tapestryHeight, m_tapestryDistanceFromTheCenter));
            tapestryNorthGo.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
            tapestryNorthGo.transform.localScale = m_tapestryScale;

            GameObject tapestryEastGo = Instantiate(m_tapestryPrefab, p_newGO.transform).gameObject;
            tapestryEastGo.name = "TapestryEast";
            tapestryEastGo.transform.Translate(new Vector3(m_tapestryDistanceFromTheCenter, m_tapestryHeight, 0));
            tapestryEastGo.transform.rotation = Quaternion.Euler(new Vector3(0, 270, 0));
            tapestryEastGo.transform.localScale = m_tapestryScale;

            GameObject tapestrySouthGo = Instantiate(m_tapestryPrefab, p_newGO.transform).gameObject;
            tapestrySouthGo.name = "TapestrySouth";
            tapestrySouthGo.transform.Translate(new Vector3(0, m_tapestryHeight, -m_tapestryDistanceFromTheCenter));
            tapestrySouthGo.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
            tapestrySouthGo.transform.localScale = m_tapestryScale;

            GameObject tapestryWestGo = Instantiate(m_tapestryPrefab, p_newGO.transform).gameObject;
            tapestryWestGo.name = "TapestryWest";
            tapestryWestGo.transform.Translate(new Vector3(-m_tapestryDistanceFromTheCenter, m_tapestryHeight, 0));
            tapestryWestGo.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
            tapestryWestGo.transform.localScale = m_tapestryScale;
        }

        private GameObject GetRoomPrefabFromCoords(Vector2 p_pos, bool p_finalLevel)
        {
            // Edge cells count their outer side as closed, so lookups never leave the grid.
            bool l_roomTop = p_pos.y < m_targetLevelGridLength - 1 && m_roomCells[new Vector2(p_pos.x, p_pos.y + 1)];
            bool l_roomRight = p_pos.x < m_targetLevelGridLength - 1 && m_roomCells[new Vector2(p_pos.x + 1, p_pos.y)];
            bool l_roomBottom = p_pos.y > 0 && m_roomCells[new Vector2(p_pos.x, p_pos.y - 1)];
            bool l_roomLeft = p_pos.x > 0 && m_roomCells[new Vector2(p_pos.x - 1, p_pos.y)];
            if (l_roomRight && !l_roomTop && !l_roomBottom && !l_roomLeft) // pas de voisins en haut, en bas et à gauche
            {
                return m_roomE.gameObject;
            }
            if (l_roomRight && l_roomBottom && !l_roomTop && !l_roomLeft) // pas de voisins à haut et à gauche
            {
                return m_roomES.gameObject;
            }
            if (l_roomRight && l_roomBottom && l_roomLeft && !l_roomTop) // pas de voisins à haut
            {
                return m_roomESW.gameObject;
            }
            if (l_roomRight && !l_roomBottom && l_roomLeft && !l_roomTop) // pas de voisins en haut et en bas
            {
                return m_roomEW.gameObject;
            }
            if (!l_roomRight && !l_roomBottom && !l_roomLeft && l_roomTop) // pas de voisins en bas, à gauche et à droite
            {
                return m_roomN.gameObject;
            }
            if (l_roomRight && !l_roomBottom && !l_roomLeft && l_roomTop) // pas de voisins en bas et à gauche
            {
                return m_roomNE.gameObject;
            }
            if (l_roomRight && l_roomBottom && !l_roomLeft && l_roomTop) // pas de voisins à gauche
            {
                return m_roomNES.gameObject;
            }
            // Only the first four-door cell in scan order, x then y, can become the boss room, and
            // only on a final level.
            if (l_roomRight && l_roomBottom && l_roomLeft && l_roomTop) // voisins sur tous les côtés
            {
                // Prioriser la création d'une pièce spéciale #boss
                if (!m_finalRoomInstantiated && p_finalLevel)
                {
                    print("[MAPGENERATOR] Created final room !");
                    m_finalRoomInstantiated = true;
                    return m_roomBill.gameObject;
                }
                else
                {
                    return m_roomNESW.gameObject;
                }
            }
            if (!l_roomRight && l_roomBottom && !l_roomLeft && l_roomTop) // pas de voisins à droite et à gauche
            {
                return m_roomNS.gameObject;
            }
            if (!l_roomRight && l_roomBottom && !l_roomLeft && !l_roomTop) // pas de voisins à droite et à gauche et à haut
            {
                return m_roomS.gameObject;
            }
            if (!l_roomRight && l_roomBottom && l_roomLeft && !l_roomTop) // pas de voisins à droite et à haut
            {
                return m_roomSW.gameObject;
            }
            if (!l_roomRight && l_roomBottom && l_roomLeft && l_roomTop) // pas de voisins à droite
            {
                return m_roomSWN.gameObject;
            }
            if (!l_roomRight && !l_roomBottom && l_roomLeft && !l_roomTop) // pas de voisins à droite et en bas et en haut
            {
                return m_roomW.gameObject;
            }
            if (!l_roomRight && !l_roomBottom && l_roomLeft && l_roomTop) // pas de voisins à droite et en bas
            {
                return m_roomWN.gameObject;
            }
            if (l_roomRight && !l_roomBottom && l_roomLeft && l_roomTop) // pas de voisins en bas
            {
                return m_roomWNE.gameObject;
            }
            Debug.LogWarning(string.Format("[MAPGENERATOR] Couldn't find a prefab for {0} N:{1}, E:{2}, S:{3}, W:{4}", p_pos, l_roomTop, l_roomRight, l_roomBottom, l_roomLeft));
            // Null is only reached for a room with no neighbours at all, and Instantiate would
            // then fail.
            return null;
        }
    }
}
