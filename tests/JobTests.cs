// One short test a job of shared/jobs.md, through MainScene as the example host builds it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Enemies;
using Assets.Scripts.MapGeneration;
using Assets.Scripts.UI;
using Unity.AI.Navigation;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using static Play;

public class JobTests
{
    /// <summary>
    /// Difficulty 2 is passed, and at that difficulty the grid length reads 9. During the intro
    /// cutscene the canvas is shown, the video image is on and the ambiance is silent.
    /// </summary>
    [Fact]
    public void J01_StartGameRunsTheIntroForItsLengthAndTicksTheScore()
    {
        SC_GameManager l_manager = Start(2);
        var l_video = Canvas<RawImage>("m_videoImage");
        var l_ambiance = Canvas<AudioSource>("m_ambianceAudioSource");
        Assert.True(MainScene.Canvas.activeSelf);
        Assert.True(l_manager.m_isInCutscene && l_video.enabled && !l_ambiance.isPlaying);
        Assert.Equal(9, Get<int>(Map, "m_targetLevelGridLength"));

        // These two checks bracket the end of the intro: the game is still in the cutscene after
        // 7.8 seconds and out of it 0.2 seconds later. By then the video image is hidden and the
        // ambiance has started.
        Seconds(7.8f);
        Assert.True(l_manager.m_isInCutscene);
        Seconds(0.2f);
        Assert.False(l_manager.m_isInCutscene || l_video.enabled);
        Assert.True(l_ambiance.isPlaying);

        // Score is read through reflection from scoreValue. One second after the intro adds
        // exactly 2, and the HUD label matches the new value only after one more frame.
        int l_score = Score;
        Seconds(1);
        Assert.Equal(l_score + 2, Score);
        Engine.Frame();
        Assert.Equal("Score: " + Score, Hud("ScoreText").text);
    }

    /// <summary>
    /// The map needs more than five rooms. Every room must fall in columns 0 to 4 once its position
    /// is divided by c_roomSize and truncated to an int.
    /// </summary>
    [Fact]
    public void J02_GenerationJoinsRoomsOnAnOddGridWithPrefabsByOpenSides()
    {
        Start();
        Assert.True(Map.roomsCount > 5);
        var l_cells = Map.rooms.ToDictionary(r => (X: (int)(r.transform.position.x / MainScene.c_roomSize), Y: (int)(r.transform.position.z / MainScene.c_roomSize)));
        Assert.All(l_cells.Keys, c => Assert.InRange(c.X, 0, 4));
        // Each room's name, with the Room prefix and the clone suffix removed and its letters
        // sorted in NESW order, must list exactly the sides that have a neighbouring cell. For
        // example, neighbours to the north and west give NW, and a prefab named Room WN also gives
        // NW once sorted. Every room carries four disguised doors.
        foreach (var (l_cell, l_room) in l_cells)
        {
            string l_sides = (l_cells.ContainsKey((l_cell.X, l_cell.Y + 1)) ? "N" : "") + (l_cells.ContainsKey((l_cell.X + 1, l_cell.Y)) ? "E" : "")
                + (l_cells.ContainsKey((l_cell.X, l_cell.Y - 1)) ? "S" : "") + (l_cells.ContainsKey((l_cell.X - 1, l_cell.Y)) ? "W" : "");
            string l_name = l_room.name.Replace("Room ", "").Replace("(Clone)", "");
            Assert.Equal(l_sides, string.Concat(l_name.OrderBy(c => "NESW".IndexOf(c))));
            Assert.Equal(4, l_room.GetComponentsInChildren<SC_DisguisedDoor>().Length);
        }
        // This is a flood fill from cell (2, 2) across cells one step apart. In a 5 by 5 grid no
        // shortest path is longer than 24 steps, so 25 passes are enough, and every room must be
        // reached.
        var l_reached = new HashSet<(int X, int Y)> { (2, 2) };
        for (int i = 0; i < 25; i++)
        {
            l_reached.UnionWith(l_cells.Keys.Where(c => l_reached.Any(r => Math.Abs(r.X - c.X) + Math.Abs(r.Y - c.Y) == 1)));
        }
        Assert.Equal(l_cells.Count, l_reached.Count);
        Assert.NotNull(Player);

        // Generate(true) runs inside Log so that its console output can be matched. That run must
        // report its room count and must hold exactly one Bill room.
        string l_log = Log(() => Map.Generate(true));
        Assert.Contains(Map.roomsCount + " rooms created !", l_log);
        Assert.Single(Map.rooms, r => r.name == "Room Bill(Clone)");
    }

    /// <summary>
    /// The beta rate is raised after StartGame and still applies, because no enemy exists until a
    /// second has passed. The navmesh must be built by then.
    /// </summary>
    [Fact]
    public void J03_PopulationPlacesPlayerEnemiesArtifactsAndExit()
    {
        SC_GameManager l_manager = Start();
        l_manager.Set("m_betaSpawnRate", 1f);
        Engine.Frame();
        SC_Room l_playerRoom = Map.rooms.Single(r => r.m_containsPlayer);
        Assert.Empty(Object.FindObjectsOfType(typeof(SC_Enemy)));
        Seconds(1);

        Assert.NotNull(Object.FindAnyObjectByType<NavMeshSurface>().navMeshData);
        var l_enemies = Object.FindObjectsOfType(typeof(SC_Enemy)).Cast<SC_Enemy>().ToList();
        // Betas go to every room except the last two and the player's room, four betas per room.
        // For example, with 8 rooms and the player in the first, rooms 2 to 6 qualify and 20 betas
        // are expected. The last room holds the single alpha, and no omega appears when the beta
        // rate is 1.
        var l_eligible = Map.rooms.Take(Map.rooms.Count - 2).Where(r => r != l_playerRoom).ToList();
        Assert.Equal(4 * l_eligible.Count, l_enemies.Count(e => e is SC_BetaEnemy));
        Assert.All(l_enemies.Where(e => e is SC_BetaEnemy), e => Assert.Contains(e.m_currentRoom, l_eligible));
        Assert.Equal(Map.rooms.Last(), Assert.Single(l_enemies.OfType<SC_AlphaEnemy>()).m_currentRoom);
        Assert.DoesNotContain(l_enemies, e => e is SC_OmegaEnemy);

        // The artifacts come in the order GLASSES, QUESTION_MARK, ICE_BAG, each in its own room.
        // The exit starts with its renderer hidden and m_isEnabled false.
        Assert.Equal(new[] { SC_EArtifact.GLASSES, SC_EArtifact.QUESTION_MARK, SC_EArtifact.ICE_BAG }, l_manager.m_artifactsInstances.Select(a => Get<SC_EArtifact>(a, "m_artifact")));
        Assert.Equal(3, l_manager.m_artifactsInstances.Select(a => a.m_currentRoom).Distinct().Count());
        SC_ExitInteractable l_exit = l_manager.m_exitInstance;
        Engine.Frame();
        Assert.False(l_exit.GetComponent<Renderer>().enabled || Get<bool>(l_exit, "m_isEnabled"));

        // Regenerating destroys the old player, the exit and the enemies, which Unity's null
        // comparison then reports, and creates a new player.
        SC_PlayerController l_oldPlayer = Player;
        Map.Generate();
        Engine.Frame();
        Assert.True(l_oldPlayer == null && l_exit == null && l_enemies.All(e => e == null));
        Assert.NotNull(Player);
    }

    [Fact]
    public void J04_MovementModesSetSpeedSoundAndAnimation()
    {
        SC_GameManager l_manager = Ready();
        SC_PlayerController l_player = Player;
        var l_sound = l_player.GetComponent<AudioSource>();
        var l_animator = l_player.GetComponent<Animator>();
        // Check starts again from the room centre and holds the keys for one second. It expects
        // the mode, that mode's integer as AnimState, the footstep pitch, and a gain in z equal to
        // the speed in units per second.
        void Check(KeyCode[] p_keys, EMovementMode p_mode, float p_speed, float p_pitch)
        {
            Put(Room);
            Seconds(1, p_keys);
            Assert.Equal(p_mode, l_player.m_movementMode);
            Assert.Equal((int)p_mode, l_animator.GetInteger("AnimState"));
            Assert.Equal(p_pitch, l_sound.pitch);
            Assert.Equal(p_speed, l_player.transform.position.z - Room.z, 2);
        }
        Check(new[] { KeyCode.UpArrow }, EMovementMode.WALKING, 1.4f, 0.56f);
        Assert.Equal("walk", l_sound.clip.name);
        // W works like the up arrow. Shift held together with Control gives crouching rather than
        // running.
        Check(new[] { KeyCode.W, KeyCode.LeftControl }, EMovementMode.RUNNING, 3.5f, 1);
        Check(new[] { KeyCode.UpArrow, KeyCode.LeftControl, KeyCode.LeftShift }, EMovementMode.CROUCHING, 0.8f, 0.61f);
        Check(new KeyCode[0], EMovementMode.IDLE, 0, 1);
        Assert.Null(l_sound.clip);

        // During a cutscene the arrow key leaves the player idle. A stunned player reports STUNNED
        // and does not move.
        l_manager.m_isInCutscene = true;
        Check(new[] { KeyCode.UpArrow }, EMovementMode.IDLE, 0, 1);
        l_manager.m_isInCutscene = false;
        l_player.m_isStuned = true;
        Check(new[] { KeyCode.UpArrow }, EMovementMode.STUNNED, 0, 1);

        // After a fall below y -60, one frame puts the player back within 6 units of some room's
        // position.
        l_player.transform.position = new Vector3(0, -60, 0);
        Engine.Frame();
        Assert.Contains(Map.rooms, r => Vector3.Distance(r.transform.position, l_player.transform.position) < 6);
    }

    [Fact]
    public void J05_EnteringARoomRewardsOnceAndMovesTheCamera()
    {
        SC_GameManager l_manager = Ready();
        SC_Room l_first = l_manager.m_currentRoom;
        // The next room is the one exactly c_roomSize away from the first, which makes it a direct
        // neighbour.
        SC_Room l_next = Map.rooms.First(r => Vector3.Distance(r.transform.position, l_first.transform.position) == MainScene.c_roomSize);
        Assert.Equal($"Room : #{l_first.m_id}", Hud("RoomText").text);

        int l_score = Score;
        Put(l_next.transform.position);
        // The range of 50 to 51 allows one extra point from the regular score tick landing in the
        // same frame. The other bonus checks use the same margin.
        Assert.InRange(Score - l_score, 50, 51);
        Assert.Equal(l_next, l_manager.m_currentRoom);
        Assert.Equal("NEW ROOM : 50 pts", Hud("BonusScoreText").text);
        Transform l_camera = SC_CameraController.Get().transform;
        // With no offset, the camera moves over the new room at height 4.
        Assert.Equal(new Vector3(l_next.transform.position.x, 4, l_next.transform.position.z), l_camera.position);

        // Going back to the first room and entering the next one again gives no second bonus, only
        // a possible tick.
        Put(l_first.transform.position);
        l_score = Score;
        Put(l_next.transform.position);
        Assert.InRange(Score - l_score, 0, 1);

        // Standing on a tapestry door hides its renderer.
        SC_DisguisedDoor l_tapestry = l_next.GetComponentsInChildren<SC_DisguisedDoor>().First();
        Put(l_tapestry.transform.position);
        Assert.False(l_tapestry.GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void J06_InteractablesAreFocusedAndReachedWithE()
    {
        SC_GameManager l_manager = Ready();
        var l_generator = l_manager.m_currentRoom.GetComponentInChildren<SC_GeneratorInteractable>();
        var l_interactor = Player.GetComponent<SC_PlayerInteractor>();
        // The prompt is shown through InteractText's alpha. It is 0 at the room centre and 1 when
        // the generator is within reach, and the interactor then holds the generator in
        // m_interactableCollided.
        var l_prompt = Hud("InteractText");
        Put(Room);
        Assert.Equal(0, l_prompt.alpha);

        Put(l_generator.transform.position);
        Assert.Equal(1, l_prompt.alpha);
        Assert.Same(l_generator, Get<SC_Interactable>(l_interactor, "m_interactableCollided"));
        // Pressing E logs the release, hides the prompt and sets the manager's m_lightsStatus to
        // false. Returning to the centre clears the focus.
        string l_log = Log(() => Press(KeyCode.E));
        Assert.Contains("Generator interaction released", l_log);
        Assert.Equal(0, l_prompt.alpha);
        Assert.False(Get<bool>(l_manager, "m_lightsStatus"));

        Put(Room);
        Assert.Null(Get<SC_Interactable>(l_interactor, "m_interactableCollided"));
    }

    [Fact]
    public void J07_PickingArtifactsChecksThemAndOpensTheExit()
    {
        SC_GameManager l_manager = Ready();
        // An exit on the same spot as an artifact would take the focus.
        l_manager.m_exitInstance.transform.position = new Vector3(-100, 0, -100);
        // The loop walks a copy of the list, because each pick destroys an artifact that the
        // manager's list refers to.
        var l_artifacts = l_manager.m_artifactsInstances.ToList();
        foreach (SC_ArtifactInteractable l_artifact in l_artifacts)
        {
            Put(l_artifact.transform.position);
            int l_score = Score;
            Press(KeyCode.E);
            // Each pick is worth 100, and the picked artifact is destroyed.
            Assert.InRange(Score - l_score, 100, 101);
            Assert.True(l_artifact == null);
        }
        // After three picks the count reads 3/10 and the third transform set on the canvas gains
        // one child. The exit then appears with its renderer, light and sound, and the exit
        // message is shown.
        Assert.Equal("3/10", Hud("ArtifactCount").text);
        Assert.Equal(1, Canvas<List<SC_EArtifactTransformSet>>("m_artifactsTransforms")[2].transform.childCount);

        SC_ExitInteractable l_exit = l_manager.m_exitInstance;
        Assert.True(l_exit.GetComponent<Renderer>().enabled && l_exit.GetComponentInChildren<Light>().enabled && l_exit.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("An exit trapdoor has appeared somewhere...", Hud("EXIT_TEXT").text);
    }

    [Fact]
    public void J08_TheExitLeadsToTheNextLevelOnceActive()
    {
        SC_GameManager l_manager = Ready();
        SC_Room l_oldRoom = l_manager.m_currentRoom;
        Put(l_manager.m_exitInstance.transform.position);
        // While artifacts are still missing, using the exit only logs that they are missing and
        // starts no cutscene.
        Assert.Contains("[EXIT] Artifacts are missing !", Log(() => Press(KeyCode.E)));
        Assert.False(l_manager.m_isInCutscene);

        // This marks every artifact as obtained directly. Stepping to the centre and back puts the
        // player on the exit again, and a single E frame then pays 1000, shows the level message,
        // plays NewLevel and replaces the old rooms with a new map.
        foreach (SC_ArtifactInteractable l_artifact in l_manager.m_artifactsInstances) l_manager.OnArtifactObtained(Get<SC_EArtifact>(l_artifact, "m_artifact"));
        Put(Room);
        Put(l_manager.m_exitInstance.transform.position);
        int l_score = Score;
        Engine.Frame(KeyCode.E);
        Assert.InRange(Score - l_score, 1000, 1001);
        Assert.Equal("LEVEL 1 REACHED: 1000 pts", Hud("BonusScoreText").text);
        Assert.True(l_manager.m_isInCutscene);
        Assert.Equal("NewLevel", Canvas<VideoPlayer>("m_videoPlayer").clip.name);
        Assert.True(l_oldRoom == null);
        Assert.NotEmpty(Map.rooms);
    }

    [Fact]
    public void J09_TheGeneratorFlickersThenSwitchesTheLightsOffOnce()
    {
        SC_GameManager l_manager = Ready();
        var l_generator = l_manager.m_currentRoom.GetComponentInChildren<SC_GeneratorInteractable>();
        Light l_light = Get<Light>(l_generator, "m_light");
        var l_seen = new HashSet<bool>();
        // Start sets the private static m_canBlink. Over 300 frames the generator light must
        // therefore be seen both on and off.
        for (int i = 0; i < 300; i++)
        {
            Engine.Frame();
            l_seen.Add(l_light.enabled);
        }
        Assert.Equal(2, l_seen.Count);

        Put(l_generator.transform.position);
        int l_score = Score;
        // The first use pays 200 and dims every electric light to 0.3. It also charges the
        // player's lamp, turns the lamp on and shows the map hint.
        Press(KeyCode.E);
        Assert.InRange(Score - l_score, 200, 201);
        Assert.Equal("LIGHTS OFF !: 200 pts", Hud("BonusScoreText").text);
        Assert.All(Object.FindObjectsOfType(typeof(SC_ElectricLight)), l => Assert.Equal(0.3f, ((SC_ElectricLight)l).GetComponent<Light>().intensity));
        Assert.True(Player.m_lampIsCharged && Get<Light>(Player, "m_lamp").enabled);
        Assert.Equal("TAB : READ THE MAP", Hud("LampStatus").text);

        // The score is read after the second use. The check is that the next second adds only the
        // regular 2 and that the generator light stays off.
        Put(Room);
        Put(l_generator.transform.position);
        Press(KeyCode.E);
        l_score = Score;
        Seconds(1);
        Assert.Equal(l_score + 2, Score);
        Assert.False(l_light.enabled);
    }

    [Fact]
    public void J10_TheMinimapHoldsOneMarkerPerRoomShownWithTabAndACharge()
    {
        SC_GameManager l_manager = Ready();
        Transform l_panel = Get<GameObject>(SC_MiniMapManager.Get(), "m_panel").transform;
        // There is one marker per room, placed at the room position divided by c_roomSize. A room
        // at x 2 and z 3 times c_roomSize gives the marker (2, 3, 0).
        Assert.Equal(Map.rooms.Count, l_panel.childCount);
        Assert.All(Map.rooms, r => Assert.Contains(l_panel.Cast<Transform>(), m => m.localPosition == new Vector3(r.transform.position.x / MainScene.c_roomSize, r.transform.position.z / MainScene.c_roomSize, 0)));

        // Before SwitchOffLights runs, Tab leaves the panel hidden. After it, the panel shows only
        // on frames where Tab is held.
        Engine.Frame(KeyCode.Tab);
        Assert.False(l_panel.gameObject.activeSelf);
        l_manager.SwitchOffLights();
        Engine.Frame(KeyCode.Tab);
        Assert.True(l_panel.gameObject.activeSelf);
        Engine.Frame();
        Assert.False(l_panel.gameObject.activeSelf);
    }

    [Fact]
    public void J11_ArrowsPointAtTheArtifactsLeftWhileFIsHeld()
    {
        SC_GameManager l_manager = Ready();
        // The first artifact is destroyed, so holding F shows only two arrows. Measured flat, each
        // arrow points within a degree of one of the remaining artifacts, in list order from index
        // 1.
        Object.Destroy(l_manager.m_artifactsInstances[0].gameObject);
        Put(Room);
        Engine.Frame(KeyCode.F);
        Assert.Equal(2, Player.arrowCanvases.Count);
        for (int i = 0; i < 2; i++)
        {
            Vector3 l_toArtifact = l_manager.m_artifactsInstances[i + 1].transform.position - Player.transform.position;
            l_toArtifact.y = 0;
            Assert.True(Vector3.Angle(l_toArtifact, Player.arrowCanvases[i].transform.forward) < 1);
        }
        // The arrows are copied before the next frame, because releasing F destroys them.
        var l_arrows = Player.arrowCanvases.ToList();
        Engine.Frame();
        Assert.All(l_arrows, a => Assert.True(a == null));
    }

    [Fact]
    public void J12_EnemiesSeeHearAndAttackThePlayer()
    {
        Ready();
        // A second omega is placed at (-100, 0, -100). Spawning the tested omega must log no
        // exception, and the far omega's agent heads for its own spot at y 0.1.
        var l_lost = (SC_Enemy)Object.Instantiate(Get<SC_Enemy>(Manager, "m_omegaPrefab"));
        l_lost.transform.position = new Vector3(-100, 0, -100);
        SC_OmegaEnemy l_enemy = null;
        Assert.DoesNotContain("Exception", Log(() => l_enemy = Spawn<SC_OmegaEnemy>("m_omegaPrefab", new Vector3(0, 0, 2))));
        Assert.Equal(new Vector3(-100, 0.1f, -100), l_lost.GetComponent<NavMeshAgent>().destination);
        // The tested omega's wandering destination matches one of its room's possible locations in
        // x and z.
        Vector3 l_destination = l_enemy.GetComponent<NavMeshAgent>().destination;
        Assert.Contains(l_enemy.m_currentRoom.m_parentOfPossibleLocations.transform.Cast<Transform>(), l => l.position.x == l_destination.x && l.position.z == l_destination.z);
        Light l_fov = Get<Light>(l_enemy, "m_fovLight");

        // The omega stands 2 ahead of the centre, facing +z. Running behind it for a second makes
        // it ALERTED with a yellow light. Standing 3 ahead of it makes it CHASING, with a red
        // light and a speed of 4.5.
        Put(Room + new Vector3(0, 0, -3));
        Seconds(1, KeyCode.LeftControl, KeyCode.RightArrow);
        Assert.Equal(SC_EEnemyState.ALERTED, l_enemy.m_state);
        Assert.Equal(Color.yellow, l_fov.color);

        Put(Room + new Vector3(0, 0, 5));
        Seconds(1);
        Assert.Equal(SC_EEnemyState.CHASING, l_enemy.m_state);
        Assert.Equal(Color.red, l_fov.color);
        Assert.Equal(4.5f, l_enemy.GetComponent<NavMeshAgent>().speed);

        // A cover wall at z 3.5, between the player and the omega, drops the omega back to
        // ALERTED.
        Cover(Room + new Vector3(0, 1, 3.5f));
        Seconds(1);
        Assert.Equal(SC_EEnemyState.ALERTED, l_enemy.m_state);

        // At 1 unit ahead, a single frame is enough for an attack. Stepping behind the omega then
        // returns it to WANDERING with a white light.
        Put(Room + new Vector3(0, 0, 3));
        Assert.Equal(SC_EEnemyState.ATTACKING, l_enemy.m_state);
        Put(Room + new Vector3(0, 0, -3));
        Assert.Equal(SC_EEnemyState.WANDERING, l_enemy.m_state);
        Assert.Equal(Color.white, l_fov.color);
    }

    [Fact]
    public void J13_TheAlphaShowsItsStateAndItsAttackLoses()
    {
        Ready();
        // Builds counts how many times MainScene has been built. The lose cutscene must add one
        // build after 5.6 seconds.
        int l_builds = MainScene.Builds;
        var l_alpha = Spawn<SC_AlphaEnemy>("m_alphaPrefab", new Vector3(0, 0, 2));
        // The hat colour on the first renderer's material and Bill's status image both follow the
        // alpha's state: blue at first, yellow when alerted and red when chasing.
        Material l_hat = l_alpha.GetComponentsInChildren<Renderer>()[0].material;
        Image l_bill = Canvas<Image>("m_billStatusImage");
        Assert.Equal(Color.blue, l_hat.GetColor("_Color_hat"));
        Assert.Equal(Color.blue, l_bill.color);

        Put(Room + new Vector3(0, 0, -3));
        Seconds(1, KeyCode.LeftControl, KeyCode.RightArrow);
        Assert.Equal(Color.yellow, l_hat.GetColor("_Color_hat"));
        Assert.Equal(Color.yellow, l_bill.color);
        Put(Room + new Vector3(0, 0, 5));
        Seconds(1);
        Assert.Equal(Color.red, l_hat.GetColor("_Color_hat"));
        Assert.Equal(Color.red, l_bill.color);

        Put(Room + new Vector3(0, 0, 3));
        Assert.Equal("Lose", Canvas<VideoPlayer>("m_videoPlayer").clip.name);
        Seconds(5.6f);
        Assert.Equal(l_builds + 1, MainScene.Builds);
    }

    [Fact]
    public void J14_TheBetaBrainwashesOnceThenLoses()
    {
        SC_GameManager l_manager = Ready();
        var l_beta = Spawn<SC_BetaEnemy>("m_betaPrefab", new Vector3(0, 0, 2));
        GameObject l_gun = Get<GameObject>(l_beta, "m_betaGun");
        SC_DisguisedDoor l_tapestry = l_manager.m_currentRoom.GetComponentInChildren<SC_DisguisedDoor>();
        // The tapestry is hidden beforehand, so the later check shows that the brainwash turns its
        // renderer back on.
        l_tapestry.GetComponent<Renderer>().enabled = false;
        Assert.False(l_gun.activeSelf);

        Put(Room + new Vector3(0, 0, 5));
        Seconds(1);
        // The gun appears once the beta has chased for a second.
        Assert.True(l_gun.activeSelf);
        Vector3 l_room = Room;
        Put(Room + new Vector3(0, 0, 3));
        // Contact moves the player away from the contact point and shows the brainwash text. It
        // also plays the Brainwash clip, silent at first and at full volume after 2.6 seconds.
        Assert.NotEqual(l_room + new Vector3(0, 1, 3), Player.transform.position);
        Assert.True(l_tapestry.GetComponent<Renderer>().enabled);
        Assert.StartsWith("You've been brainwashed", Hud("ZAPPED_TEXT").text);
        var l_video = Canvas<VideoPlayer>("m_videoPlayer");
        Assert.Equal("Brainwash", l_video.clip.name);
        Assert.Equal(0, l_video.GetDirectAudioVolume(0));
        Seconds(2.6f);
        Assert.Equal(1, l_video.GetDirectAudioVolume(0));
        Seconds(2);

        // A second contact after the brainwash ends in the Lose clip.
        Put(l_room + new Vector3(0, 0, 5));
        Seconds(1);
        Put(l_room + new Vector3(0, 0, 3));
        Assert.Equal("Lose", l_video.clip.name);
    }

    [Fact]
    public void J15_TheOmegaStunsThenThePlayerIsInvincibleForAWhile()
    {
        Ready();
        Spawn<SC_OmegaEnemy>("m_omegaPrefab", new Vector3(0, 0, 2));
        // Contact with the omega stuns the player, shows the stun text and plays the rope sound.
        Put(Room + new Vector3(0, 0, 5));
        Seconds(1);
        Put(Room + new Vector3(0, 0, 3));
        SC_PlayerController l_player = Player;
        Assert.True(l_player.m_isStuned);
        Assert.Equal("Stunned !", Hud("STUNNED_TEXT").text);
        Assert.True(Get<AudioSource>(l_player, "m_ropeAudioSource").isPlaying);

        Vector3 l_position = l_player.transform.position;
        // Holding the left arrow for 2.9 seconds moves nothing. By 3.1 seconds the stun has ended
        // and invincibility has begun, and invincibility ends within 2 seconds after that.
        Seconds(2.9f, KeyCode.LeftArrow);
        Assert.Equal(l_position, l_player.transform.position);
        Assert.Equal(EMovementMode.STUNNED, l_player.m_movementMode);
        Seconds(0.2f);
        Assert.True(!l_player.m_isStuned && l_player.m_isInvincible);
        Seconds(2);
        Assert.False(l_player.m_isInvincible);
    }

    [Fact]
    public void J16_WinningAtTheCircleSavesTheScoreAndReturnsToTheMenu()
    {
        // An empty name is saved as NoName. With every artifact obtained, the next level offers
        // Bill's circle, and using it pays 5000 and plays Win.
        SC_GameManager l_manager = Ready("");
        foreach (SC_EArtifact l_artifact in Enum.GetValues<SC_EArtifact>()) l_manager.OnArtifactObtained(l_artifact);
        Assert.StartsWith("You have all the artifacts", Hud("CIRCLE_TEXT").text);
        l_manager.NextLevel();
        Seconds(3.6f);
        Put(Object.FindAnyObjectByType<SC_BillCircleInteractable>().transform.position);
        int l_score = Score, l_builds = MainScene.Builds;
        Press(KeyCode.E);
        Assert.InRange(Score - l_score, 5000, 5001);
        Assert.Equal("Win", Canvas<VideoPlayer>("m_videoPlayer").clip.name);

        // Saves go to a fresh empty folder, so the single file found there comes from this run.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Seconds(6.3f);
        Assert.Equal(l_builds + 1, MainScene.Builds);
        string l_save = Assert.Single(Directory.GetFiles(Application.persistentDataPath));
        Assert.Matches(@"^\{""name"":""NoName"",""score"":\d+\}$", File.ReadAllText(l_save));
    }

    [Fact]
    public void J17_TheHeartbeatQuickensNearTheAlpha()
    {
        // The heartbeat plays while an alpha exists. Its pitch is 1.5 with the alpha 40 units away
        // and 1 with the alpha 81 units away.
        SC_GameManager l_manager = Ready();
        var l_heartbeat = Player.GetComponentInChildren<SC_HeartbeatManager>();
        var l_sound = l_heartbeat.GetComponent<AudioSource>();
        var l_alpha = Spawn<SC_AlphaEnemy>("m_alphaPrefab", new Vector3(0, 0, 2));
        Assert.True(l_sound.isPlaying);
        l_alpha.transform.position = l_heartbeat.transform.position + new Vector3(40, 0, 0);
        Seconds(1);
        Assert.Equal(1.5f, l_sound.pitch, 3);
        l_alpha.transform.position = l_heartbeat.transform.position + new Vector3(81, 0, 0);
        Seconds(1);
        Assert.Equal(1, l_sound.pitch);

        // A cutscene disables the source within a frame. Removing the alpha stops the sound within
        // 0.1 seconds.
        l_manager.m_isInCutscene = true;
        Engine.Frame();
        Assert.False(l_sound.enabled);
        l_manager.m_isInCutscene = false;
        Object.Destroy(l_alpha.gameObject);
        Seconds(0.1f);
        Assert.False(l_sound.isPlaying);
    }

    [Fact]
    public void J18_HudTextsFadeAndTheLampStatusShows()
    {
        SC_GameManager l_manager = Ready();
        var l_text = Hud("EXIT_TEXT");
        var l_fade = l_text.GetComponent<SC_FadeWhenChangedText>();
        // A new text keeps full alpha for at least 2.9 seconds and is partly faded by 3.9.
        // Replacing it returns it to full alpha at once, and 5.1 seconds later it has faded out.
        l_fade.SetText("first");
        Seconds(2.9f);
        Assert.Equal(1, l_text.alpha);
        Seconds(1);
        Assert.InRange(l_text.alpha, 0.01f, 0.99f);
        l_fade.SetText("second");
        Assert.Equal(1, l_text.alpha);
        Seconds(5.1f);
        Assert.Equal(0, l_text.alpha);

        // An empty lamp shows a red warning at size 30 and plays a pencil sound that lasts under
        // 1.1 seconds. A charged lamp shows the yellow map hint at size 40.
        var l_pencil = Canvas<AudioSource>("m_audioSourcePencilSound");
        l_manager.m_canvasManager.OnNewLampStatus(false);
        Assert.Equal(("EMPTY !\nCHECK FOR FUSES !", Color.red, 30f), (Hud("LampStatus").text, Hud("LampStatus").color, Hud("LampStatus").fontSize));
        Assert.True(l_pencil.isPlaying);
        Seconds(1.1f);
        Assert.False(l_pencil.isPlaying);
        l_manager.m_canvasManager.OnNewLampStatus(true);
        Assert.Equal(("TAB : READ THE MAP", Color.yellow, 40f), (Hud("LampStatus").text, Hud("LampStatus").color, Hud("LampStatus").fontSize));
    }
}
