/*
 * Drives one play session as a scene singleton. StartGame scales spawn rates and the score timer
 * by difficulty and starts map generation. Each OnLevelCreated clears the previous level and
 * places a player, then after one second bakes the NavMesh and spawns enemies, artifacts and
 * possibly an exit. Artifacts come from the prefab list in order, m_artifactsByLevel per level;
 * collecting a level's batch activates the exit, and collecting every prefab lets TryFinishGame
 * start the win. Score rises on a timer and through on-screen bonuses, and setting
 * m_gameNeedsRestart saves it to a JSON file and loads the menu scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Assets.Scripts.Enemies;
using Assets.Scripts.MapGeneration;
using Assets.Scripts.UI;

using TMPro;

using Unity.AI.Navigation;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Core
{
    public class SC_GameManager : MonoBehaviour
    {
        #region Members

        //Etats du jeu
        private bool m_lightsStatus = true;
        /// <summary>
        /// Update polls this every frame; once it is true, the score is saved and the menu scene is
        /// loaded.
        /// </summary>
        public bool m_gameNeedsRestart = false;
        public bool m_isInCutscene = false;

        //Score
        [SerializeField] private int m_scoreTextLengthLimit = 30;
        [SerializeField] private int m_scoreAugmentation = 1;
        /// <summary>
        /// While the lights are off, each timer tick adds m_scoreAugmentation times this value:
        /// with the defaults 1 and 2, each tick adds 2 instead of 1.
        /// </summary>
        [SerializeField] private int m_scoreLightOffAugmentationMultiplicator = 2;
        [SerializeField] private int m_scoreLightOffReward = 200;
        [SerializeField] private int m_scoreNewArtifactReward = 100;
        [SerializeField] private int m_scoreNewLevelReward = 1000;
        [SerializeField] private int m_scoreNewRoomReward = 50;
        [SerializeField] private int m_scoreGameFinishedReward = 5000;
        /// <summary>
        /// StartGame divides this by the difficulty to get the tick interval in seconds, so a
        /// difficulty of 2 gives a tick every 0.5 seconds.
        /// </summary>
        public float delayAmount = 1f; //Increase values every...
        /// <summary>
        /// With the default settings, the first timer tick, which StartGame schedules with no
        /// delay, raises this from -1 to 0.
        /// </summary>
        private int scoreValue = -1;

        [Header("Enemies. It will spawn a number of enemies depending on their rate when reading positionsCount positions")]
        [SerializeField] private int m_targetPossibleSpawnPositionsCount = 4; //Amount of time to process an enemy spawn in a room
        /// <summary>
        /// Both rates are multiplied by the difficulty in StartGame and compared against one shared
        /// random roll per position, as traced in FillLevelWithEnemies.
        /// </summary>
        [SerializeField] private float m_betaSpawnRate = 0.1f;
        [SerializeField] private float m_omegaSpawnRate = 0.3f;
        /// <summary>
        /// These enemies are tracked so that OnLevelCreated can destroy them before the next level
        /// is populated.
        /// </summary>
        private List<SC_Enemy> m_enemiesInstances = new List<SC_Enemy>();

        [Header("Artifacts")]
        [SerializeField] public List<SC_ArtifactInteractable> m_artifactsPrefabs = new List<SC_ArtifactInteractable>();
        /// <summary>
        /// OnLevelCreated clears this list without destroying the objects, because each artifact is
        /// created as a child of its room.
        /// </summary>
        public List<SC_ArtifactInteractable> m_artifactsInstances { get; private set; } = new List<SC_ArtifactInteractable>();
        /// <summary>
        /// OnArtifactObtained checks this list to reject an artifact that has already been
        /// obtained.
        /// </summary>
        private List<SC_EArtifact> m_obtainedArtifacts = new List<SC_EArtifact>();
        /// <summary>
        /// This also sets the exit threshold: the exit activates when the obtained count reaches
        /// this value times (level index + 1).
        /// </summary>
        [SerializeField] private int m_artifactsByLevel = 3; //The amount of artifacts per level!
        /// <summary>
        /// This is -1 until the first OnLevelCreated, which raises it to 0.
        /// </summary>
        private int m_currentLevelIdx = -1;

        [Header("Behaviours & references")]
        [SerializeField] private SC_PlayerController m_playerPrefab = null;
        [SerializeField] private SC_MapGeneratorDFS m_mapGenerator = null;
        public SC_CanvasManager m_canvasManager = null;
        [SerializeField] private NavMeshSurface m_navMesh = null;

        [Header("UI")]
        [SerializeField] private TextMeshProUGUI m_roomText = null;
        private GameObject m_playerInstance = null;

        [Header("Score")]
        [SerializeField] private TextMeshProUGUI scoreText = null;
        [SerializeField] private SC_FadeWhenChangedText m_bonusScoreText = null;
        [SerializeField] private TextMeshProUGUI m_newPlayerName = null;
        float timerAugmentation = 0f;
        [SerializeField] private SC_Enemy m_alphaPrefab = null;
        [SerializeField] private SC_Enemy m_betaPrefab = null;
        [SerializeField] private SC_Enemy m_omegaPrefab = null;
        /// <summary>
        /// The count also serves as the offset into m_artifactsPrefabs for the next level's batch,
        /// so prefabs are handed out in list order and none is given twice.
        /// </summary>
        private int m_nbArtifactsObtained = 0;

        [Header("Levels")]
        [SerializeField] private SC_ExitInteractable m_exitPrefab = null;
        public SC_ExitInteractable m_exitInstance { get; private set; }
        [HideInInspector]
        public SC_Room m_currentRoom = null;
        private bool m_isLastLevel = false;
        /// <summary>
        /// The first brainwash only relocates the player and hides the doors again; the second one
        /// starts the lose sequence.
        /// </summary>
        private bool m_alreadyBrainwashed = false;

        //Singleton
        private static SC_GameManager _instance;

        #endregion Members

        /// <summary>
        /// A newer manager wins: the existing instance's whole GameObject is destroyed, and the
        /// static reference then points at the manager that awoke most recently.
        /// </summary>
        private void Awake()
        {
            if (_instance != null)
            {
                Destroy(_instance.gameObject);
            }
            _instance = this;
        }

        /// <summary>
        /// With the defaults and a difficulty of 2, the beta rate becomes 0.2, the omega rate 0.6,
        /// and the score ticks every 0.5 seconds.
        /// </summary>
        public void StartGame(int p_difficulty)
        {
            m_canvasManager.gameObject.SetActive(true);
            m_canvasManager.StartIntro();
            m_betaSpawnRate *= p_difficulty;
            m_omegaSpawnRate *= p_difficulty;
            m_mapGenerator.StartGame(p_difficulty);
            // The method is found by its name as a string, so renaming ScoreAugmentation silently
            // stops the timer.
            InvokeRepeating("ScoreAugmentation", 0f, delayAmount / p_difficulty);
        }

        private void Update()
        {
            if (scoreText != null)
            {
                // The text is rewritten every frame, so all score changes show up without any
                // explicit refresh.
                scoreText.text = "Score: " + scoreValue;
            }

            if (m_gameNeedsRestart)
            {
                OnGameEnded();
            }
        }

        /// <summary>
        /// If no manager exists, this creates a bare one on a new GameObject; none of that
        /// manager's serialized references are assigned.
        /// </summary>
        public static SC_GameManager Get()
        {
            if (_instance == null)
            {
                _instance = new GameObject("GameManagerRuntime").AddComponent<SC_GameManager>();
            }
            return _instance;
        }

        /// <summary>
        /// Clears what the previous level spawned, places a new player, advances the level index,
        /// and starts the delayed population of the level.
        /// </summary>
        public void OnLevelCreated()
        {
            foreach (SC_Enemy enemy in m_enemiesInstances)
            {
                Destroy(enemy.gameObject);
            }
            m_enemiesInstances.Clear();
            m_artifactsInstances.Clear();

            //Destroy exit only if existing
            if (m_exitInstance != null)
            {
                Destroy(m_exitInstance.gameObject);
            }

            // The player is placed before CreateEnemies runs, so that enemy placement can skip the
            // room flagged as containing the player.
            AddPlayer();

            m_currentLevelIdx++;
            StartCoroutine("CreateEnemies");
        }

        private void AddPlayer()
        {
            //Destroy previous player before adding another one
            if (m_playerInstance != null)
            {
                Destroy(m_playerInstance);
            }

            m_playerInstance = Instantiate(m_playerPrefab.gameObject);
            //We want to add it only on chosen rooms, not in corridors
            m_playerInstance.transform.position = m_mapGenerator.rooms[UnityEngine.Random.Range(0, m_mapGenerator.rooms.Count)].GetRandomLocation();
            //The room has pivots on the marble floor, we need to translate up to be above it
            m_playerInstance.transform.Translate(Vector3.up);
        }

        private IEnumerator CreateEnemies()
        {
            // Population waits one second, then the NavMesh is baked over the generated geometry
            // before any enemy is instantiated.
            yield return new WaitForSeconds(1f);

            m_navMesh.BuildNavMesh();

            FillLevelWithEnemies();
            FillLevelWithArtifacts();
            if (!m_isLastLevel)
            {
                AddExit();
            }
        }

        private void FillLevelWithEnemies()
        {
            //Test for each room in the level...
            for (int i = 0; i < m_mapGenerator.rooms.Count - 2; ++i) //Skip last 2 rooms : 1 for end and 1 for artifact disguised in the exit
            {
                SC_Room room = m_mapGenerator.rooms[i];
                if (!room.m_containsPlayer) //No enemy at the player's room !
                {
                    //Generate n positions for this room
                    Stack<Vector3> generatedPositions = new Stack<Vector3>();
                    // Rooms with too few spawn children are skipped, so the sampling below never
                    // needs more positions than the room offers.
                    if (room.m_parentOfPossibleLocations.transform.childCount < m_targetPossibleSpawnPositionsCount)
                    {
                        Debug.LogWarning(string.Format("[GAMEMANAGER] Can't create enemies in {0} because it has less than {1} spawn locations", room.name, m_targetPossibleSpawnPositionsCount));
                        continue;
                    }
                    for (int j = 0; j < m_targetPossibleSpawnPositionsCount; ++j)
                    {
                        //Choose one random pos
                        int safeCounter = 0;
                        Vector3 chosenLocation;
                        do
                        {
                            chosenLocation = room.GetRandomLocation();
                            ++safeCounter;
                        }
                        while (generatedPositions.Contains(chosenLocation) && safeCounter < 99); //Don't generate twice at the same location, max 99 check

                        //Add it
                        generatedPositions.Push(chosenLocation);
                    }

                    //Test afterwards
                    do
                    {
                        // Exactly m_targetPossibleSpawnPositionsCount positions were pushed, and
                        // the pop comes before the count check, so that setting must be at least
                        // 1.
                        Vector3 chosenLocation = generatedPositions.Pop();

                        float rand = UnityEngine.Random.Range(0f, 1f);
                        bool atLeastOneEnemy = false;

                        // Example with beta 0.1 and omega 0.3: a roll below 0.1 spawns a beta and
                        // blocks the omega check, a roll from 0.1 up to 0.3 spawns an omega, and
                        // any higher roll spawns nothing. Each position therefore gets at most one
                        // enemy.
                        if (rand < m_betaSpawnRate && !atLeastOneEnemy)
                        {
                            InstantiateEnemyInRoom(m_betaPrefab, room, chosenLocation);
                            atLeastOneEnemy = true;
                        }
                       
                        if (rand < m_omegaSpawnRate && !atLeastOneEnemy)
                        {
                            InstantiateEnemyInRoom(m_omegaPrefab, room, chosenLocation);
                        }
                    }
                    while (generatedPositions.Count > 0);
                }
            }

            //Add alpha always at the end
            InstantiateEnemyInRoom(m_alphaPrefab, m_mapGenerator.rooms[m_mapGenerator.rooms.Count - 1], m_mapGenerator.rooms[m_mapGenerator.rooms.Count - 1].GetRandomLocation());
        }

        private void InstantiateEnemyInRoom(SC_Enemy p_enemyPrefab, SC_Room p_room, Vector3 p_location)
        {
            // The enemy is registered in m_enemiesInstances so that the next OnLevelCreated
            // destroys it.
            SC_Enemy enemy = Instantiate(p_enemyPrefab.gameObject).GetComponent<SC_Enemy>();
            enemy.transform.position = p_location;
            enemy.m_currentRoom = p_room;
            m_enemiesInstances.Add(enemy);
        }

        private void FillLevelWithArtifacts()
        {
            //Generate N artifacts in distinct rooms
            List<int> roomsToInstantiateItemsIn = new List<int>(); //Store indexes of rooms we want to generate items in. We don't want to put 2 artifacts in a single room
            // Distinct room indexes are drawn at random; if there are fewer rooms than
            // m_artifactsByLevel, the loop gives up after 999 tries and spawns no artifacts.
            int safeCounter = 0;
            while (roomsToInstantiateItemsIn.Count < m_artifactsByLevel)
            {
                ++safeCounter;
                if (safeCounter > 999)
                {
                    Debug.LogError("[GAMEMANAGER] Loop detected ! aborting");
                    return;
                }

                int randomRoomIdx = UnityEngine.Random.Range(0, m_mapGenerator.rooms.Count);
                if (!roomsToInstantiateItemsIn.Contains(randomRoomIdx))
                {
                    roomsToInstantiateItemsIn.Add(randomRoomIdx);
                }
            }
            for (int i = 0; i < roomsToInstantiateItemsIn.Count; ++i)
            {
                SC_Room room = m_mapGenerator.rooms[roomsToInstantiateItemsIn[i]];

                //Test
                if (i + m_nbArtifactsObtained >= m_artifactsPrefabs.Count)
                {
                    break;
                }

                //Instantiate as child of associated room to delete it afterwards
                GameObject instance = Instantiate(m_artifactsPrefabs[i + m_nbArtifactsObtained].gameObject, room.transform);
                instance.transform.position = room.GetRandomLocation();
                instance.GetComponent<SC_ArtifactInteractable>().m_currentRoom = room;
                m_artifactsInstances.Add(instance.GetComponent<SC_ArtifactInteractable>());
            }
        }

        private void AddExit()
        {
            //Test if not last level : no artifacts remaining
            if (m_nbArtifactsObtained + m_artifactsByLevel > m_artifactsPrefabs.Count)
            {
                return;
            }

            //Add it!
            m_exitInstance = Instantiate(m_exitPrefab.gameObject).GetComponent<SC_ExitInteractable>();
            // The exit can be placed in any room of the level, including the rooms that
            // FillLevelWithEnemies skips.
            m_exitInstance.transform.position = GetRandomLevelLocation();
        }

        public void OnRoomEntered(SC_Room p_room, bool p_wasDiscovered)
        {
            m_currentRoom = p_room;
            if (m_roomText)
            {
                m_roomText.text = string.Format("Room : #{0}", p_room.m_id);
            }

            // The new-room bonus is paid only when the room had not been discovered before.
            if (!p_wasDiscovered)
            {
                AddScoreVerbose("New room ", m_scoreNewRoomReward);
            }
        }

        public void OnArtifactObtained(SC_EArtifact p_artifact)
        {
            if (m_obtainedArtifacts.Contains(p_artifact))
            {
                Debug.LogError(string.Format("[GAMEMANAGER] {0} was already obtained !", p_artifact));
                return;
            }

            m_obtainedArtifacts.Add(p_artifact);

            //UI
            if (m_canvasManager != null)
            {
                m_canvasManager.OnNewArtifact(p_artifact);
            }

            AddScoreVerbose("Obtained " + p_artifact, m_scoreNewArtifactReward);
            m_nbArtifactsObtained++;

            // With 3 artifacts per level and level index 1, the exit activates when the count
            // reaches 6. The all-artifacts message shows only when the count is not also a level
            // threshold.
            if (m_nbArtifactsObtained == m_artifactsByLevel * (m_currentLevelIdx + 1))
            {
                m_exitInstance.Activate();

                // This requires an object tagged EXIT_TEXT that carries SC_FadeWhenChangedText.
                GameObject.FindGameObjectWithTag("EXIT_TEXT").GetComponent<SC_FadeWhenChangedText>().SetText("An exit trapdoor has appeared somewhere...");
            }
            else if (m_nbArtifactsObtained == m_artifactsPrefabs.Count)
            {
                GameObject.FindGameObjectWithTag("CIRCLE_TEXT").GetComponent<SC_FadeWhenChangedText>().SetText("You have all the artifacts ! Find the summoning circle to defeat the Alpha !");
            }
        }

        public void SwitchOffLights()
        {
            // The lights can be switched off only once per manager: the bonus is paid once, and
            // from then on ScoreAugmentation uses the multiplier.
            if (!m_lightsStatus) { return; }

            AddScoreVerbose("lights off !", m_scoreLightOffReward);

            m_lightsStatus = false;

            // Every SC_ElectricLight in the scene is switched off, not only the lights in the
            // current room.
            SC_ElectricLight[] lights = FindObjectsOfType(typeof(SC_ElectricLight)) as SC_ElectricLight[];
            foreach (SC_ElectricLight l in lights)
            {
                l.SwitchOff();
            }

            if (m_playerInstance != null) //On peut se retrouver avec un game manager qui reçoit des messages alors que le jeu n'est pas fini de charger (scène)
            {
                m_playerInstance.GetComponent<SC_PlayerController>().SetLampCharge(true);
            }

            //UI
            if (m_canvasManager != null)
            {
                m_canvasManager.OnNewLampStatus(true);
            }
        }

        /// <summary>
        /// Save and change scene to menu!
        /// </summary>
        public void OnGameEnded()
        {
            //Write file datas
            SC_ScoreEntryData data = new SC_ScoreEntryData((m_newPlayerName.text.Trim() == "" || m_newPlayerName.text[0] == '\u200B') ? "NoName" : m_newPlayerName.text, scoreValue);
            string json = JsonUtility.ToJson(data);

            // Each game writes its own file in the persistent data folder, named from the month,
            // day, hour, minute and second.
            string filename = DateTime.Now.ToString("MMddHHmmss");
            using (StreamWriter writer = new StreamWriter(Path.Combine(Application.persistentDataPath, filename + ".json")))
            {
                writer.Write(json);
            }

            //Change scene
            SceneManager.LoadScene("MainScene");
        }

        public void OnBrainwashed()
        {
            if (m_alreadyBrainwashed)
            {
                m_canvasManager.StartLose();
            }
            else
            {
                m_alreadyBrainwashed = true;

                // The player is moved to a random location in any room of the level.
                m_playerInstance.transform.position = GetRandomLevelLocation();

                SC_DisguisedDoor[] doors = FindObjectsOfType(typeof(SC_DisguisedDoor)) as SC_DisguisedDoor[];
                foreach (SC_DisguisedDoor door in doors)
                {
                    door.Restore();
                }
                GameObject.FindGameObjectWithTag("ZAPPED_TEXT").GetComponent<SC_FadeWhenChangedText>().SetText("You've been brainwashed ! The doors are hidden again unitl your next failure...");
                m_canvasManager.StartBrainwash();
            }
        }

        public void OnNewAlphaState(SC_EAlphaState p_state)
        {
            m_canvasManager.OnNewAlphaState(p_state);
        }

        private void ScoreAugmentation()
        {
            if(!m_lightsStatus)
            { 
                // With the lights off and the defaults 1 and 2, each tick adds 2 points.
                AddScore(m_scoreAugmentation * m_scoreLightOffAugmentationMultiplicator);
            }
            else
            {
                AddScore(m_scoreAugmentation);
            }
        }

        /// <summary>
        /// Add a basic value to score
        /// </summary>
        /// <param name="p_bonus"></param>
        private void AddScore(int p_bonus)
        {
            // Unlike AddScoreVerbose, this adds points without any on-screen message.
            scoreValue += p_bonus;
        }

        /// <summary>
        /// Add score and display it on screen
        /// </summary>
        /// <param name="reason"></param>
        /// <param name="p_bonus"></param>
        private void AddScoreVerbose(string reason, int p_bonus)
        {
            //Text
            reason = reason.ToUpper();
            // Remove keeps the first m_scoreTextLengthLimit characters. With the default limit of
            // 30, OBTAINED SHOOTING_STAR (22 characters) is left as is, while a 35-character
            // reason becomes its first 30 characters plus "...".
            if (reason.Length > m_scoreTextLengthLimit)
            {
                reason = reason.Remove(m_scoreTextLengthLimit) + "...";
            }

            if (m_canvasManager != null)
            {
                m_canvasManager.OnNewInformation();
            }

            //Trigger text
            if (m_bonusScoreText != null)
            {
                // SetText restarts the fade on each new bonus, so only the latest bonus message is
                // visible.
                m_bonusScoreText.SetText(string.Format("{0}: {1} pts", reason, p_bonus));
            }

            //Add
            scoreValue += p_bonus;
        }

        //---------UTILS--------
        public SC_PlayerController GetPlayer()
        {
            // Callers get null whenever no level has placed a player yet, so they have to handle
            // that case.
            if (m_playerInstance == null)
            {
                Debug.LogWarning("[GAMEMANAGER] No player yet !");
                return null;
            }

            return m_playerInstance.GetComponent<SC_PlayerController>();
        }

        public Vector3 GetRandomLevelLocation()
        {
            if (m_mapGenerator == null)
            {
                Debug.LogError("[GAMEMANAGER] No map creator yet !");
                return Vector3.zero;
            }

            // This needs at least one room: with an empty list, the range returns 0 and indexing
            // rooms then throws.
            int randomRoomIdx = UnityEngine.Random.Range(0, m_mapGenerator.rooms.Count);
            return GetRandomRoomLocation(randomRoomIdx);
        }

        /// <summary>
        /// Calling this method will return a random world location inside a room, through and acces with stored indexes in rooms list
        /// </summary>
        /// <param name="p_roomIdx"></param>
        /// <returns></returns>
        public Vector3 GetRandomRoomLocation(int p_roomIdx)
        {
            if (m_mapGenerator == null)
            {
                Debug.LogError("[GAMEMANAGER] No map creator yet !");
                return Vector3.zero;
            }

            // The index is not range-checked here, so callers must pass a valid index into rooms.
            return m_mapGenerator.rooms[p_roomIdx].GetRandomLocation();
        }

        public void NextLevel()
        {
            // The level index has not been advanced yet at this point, so with index 0 the message
            // reads LEVEL 1 REACHED.
            AddScoreVerbose("level " + (m_currentLevelIdx + 1) + " reached", m_scoreNewLevelReward);
            m_canvasManager.StartNewLevel();
            // The flag is true when the next batch would run past the prefab list, which is the
            // same test AddExit uses: with 10 prefabs, 3 per level and 9 obtained, it is true.
            m_mapGenerator.Generate(m_nbArtifactsObtained + m_artifactsByLevel > m_artifactsPrefabs.Count);
        }

        public void TryFinishGame()
        {
            // The finish bonus is added silently through AddScore, so no bonus message is shown
            // for it.
            if(m_nbArtifactsObtained == m_artifactsPrefabs.Count)
            {
                m_canvasManager.StartWin();
                AddScore(m_scoreGameFinishedReward);
            }
        }
    }
}
