// The rules and error paths that the jobs rest on and that the job tests don't cross, grouped.
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Enemies;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

public class RuleTests
{
    [Fact]
    public void Levels_TheLastBatchGivesAFinalLevelWithBillAndNoExit()
    {
        SC_GameManager l_manager = Ready();
        SC_ArtifactInteractable l_first = l_manager.m_artifactsInstances[0];
        // Obtaining GLASSES a second time logs already obtained and leaves the count at 1/10.
        l_manager.OnArtifactObtained(SC_EArtifact.GLASSES);
        Assert.Contains("already obtained", Log(() => l_manager.OnArtifactObtained(SC_EArtifact.GLASSES)));
        Assert.Equal("1/10", Hud("ArtifactCount").text);

        // These loops obtain the values at indices 1 to 8, so together with GLASSES only the value
        // after index 8 is left. The next level then holds the Bill room, has no exit and offers
        // HEART as its only artifact.
        foreach (SC_EArtifact l_artifact in Enum.GetValues<SC_EArtifact>().Skip(1).Take(5)) l_manager.OnArtifactObtained(l_artifact);
        foreach (SC_EArtifact l_artifact in Enum.GetValues<SC_EArtifact>().Skip(6).Take(3)) l_manager.OnArtifactObtained(l_artifact);
        l_manager.NextLevel();
        Seconds(1.1f);
        Assert.Contains(Map.rooms, r => r.name == "Room Bill(Clone)");
        Assert.True(l_manager.m_exitInstance == null);
        Assert.Equal(SC_EArtifact.HEART, Get<SC_EArtifact>(Assert.Single(l_manager.m_artifactsInstances), "m_artifact"));
    }

    [Fact]
    public void Spawns_AnOmegaWhereTheRollMissesTheBetaRate()
    {
        // Start sets both spawn rates to 0, and then only the omega rate is raised to 1. Every
        // enemy but one must then be an omega.
        Start(1, "Tester", false).Set("m_omegaSpawnRate", 1f);
        Seconds(1.1f);
        var l_enemies = Object.FindObjectsOfType(typeof(SC_Enemy)).Cast<SC_Enemy>().ToList();
        Assert.Equal(l_enemies.Count - 1, l_enemies.Count(e => e is SC_OmegaEnemy));
    }

    /// <summary>
    /// While wandering, the omega must ignore three players: one crouching 3 ahead of it, one in
    /// front of it while its m_currentRoom is another room, and one standing 10 ahead.
    /// </summary>
    [Fact]
    public void Sight_IsLimitedToTheRoomTheRangeAndAStandingPlayerWhileWandering()
    {
        Ready();
        var l_enemy = Spawn<SC_OmegaEnemy>("m_omegaPrefab", new Vector3(0, 0, 2));
        Put(Room + new Vector3(0, 0, 5));
        Seconds(1.2f, KeyCode.LeftShift, KeyCode.RightArrow);
        Assert.Equal(SC_EEnemyState.WANDERING, l_enemy.m_state);

        l_enemy.m_currentRoom = Map.rooms.First(r => r != l_enemy.m_currentRoom);
        Put(Room + new Vector3(0, 0, 5));
        Seconds(1.2f);
        Assert.Equal(SC_EEnemyState.WANDERING, l_enemy.m_state);

        l_enemy.m_currentRoom = Manager.m_currentRoom;
        l_enemy.transform.position = Room + new Vector3(0, 0, -5);
        Seconds(1.2f);
        Assert.Equal(SC_EEnemyState.WANDERING, l_enemy.m_state);
    }

    /// <summary>
    /// A player standing still 1.5 behind the omega goes unnoticed. Running behind it alerts it,
    /// and the alert still holds at 8.9 seconds but has lapsed 1.2 seconds later. A player
    /// crouching and moving behind the cover keeps it alerted for 3.5 seconds, and the alert lapses
    /// by 5.1 seconds, about half the first delay.
    /// </summary>
    [Fact]
    public void Alerted_FallsBackToWanderingAfterItsDelayHalvedWhenCrouching()
    {
        Ready();
        var l_enemy = Spawn<SC_OmegaEnemy>("m_omegaPrefab", new Vector3(0, 0, 2));
        Put(Room + new Vector3(0, 0, 0.5f));
        Seconds(1.1f);
        Assert.Equal(SC_EEnemyState.WANDERING, l_enemy.m_state);

        Put(Room + new Vector3(0, 0, -3));
        Seconds(1, KeyCode.LeftControl, KeyCode.RightArrow);
        Assert.Equal(SC_EEnemyState.ALERTED, l_enemy.m_state);
        Seconds(8.9f);
        Assert.Equal(SC_EEnemyState.ALERTED, l_enemy.m_state);
        Seconds(1.2f);
        Assert.Equal(SC_EEnemyState.WANDERING, l_enemy.m_state);

        Put(Room + new Vector3(0, 0, 5));
        Seconds(1);
        Assert.Equal(SC_EEnemyState.CHASING, l_enemy.m_state);
        Cover(Room + new Vector3(0, 1, 3.5f));
        Seconds(1, KeyCode.LeftShift, KeyCode.LeftArrow);
        Assert.Equal(SC_EEnemyState.ALERTED, l_enemy.m_state);
        Seconds(3.5f);
        Assert.Equal(SC_EEnemyState.ALERTED, l_enemy.m_state);
        Seconds(1.6f);
        Assert.Equal(SC_EEnemyState.WANDERING, l_enemy.m_state);
    }

    /// <summary>
    /// Contact while the player is invincible leaves the player unstunned. Calling Stun directly
    /// afterwards does stun.
    /// </summary>
    [Fact]
    public void Attacks_AreSkippedWhileThePlayerIsInvincible()
    {
        Ready();
        Spawn<SC_OmegaEnemy>("m_omegaPrefab", new Vector3(0, 0, 2));
        Player.m_isInvincible = true;
        Put(Room + new Vector3(0, 0, 5));
        Seconds(1);
        Put(Room + new Vector3(0, 0, 3));
        Assert.False(Player.m_isStuned);
        Player.m_isInvincible = false;
        Player.Stun();
        Assert.True(Player.m_isStuned);
    }

    /// <summary>
    /// The menu name Alice reaches the save, which is written after the lose cutscene into a fresh
    /// folder. The file name is ten digits followed by .json.
    /// </summary>
    [Fact]
    public void Save_KeepsTheNameTypedInTheMenu()
    {
        SC_GameManager l_manager = Ready("Alice");
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        l_manager.m_canvasManager.StartLose();
        Seconds(5.6f);
        string l_save = Assert.Single(Directory.GetFiles(Application.persistentDataPath));
        Assert.StartsWith(@"{""name"":""Alice""", File.ReadAllText(l_save));
        Assert.Matches(@"^\d{10}\.json$", Path.GetFileName(l_save));
    }
}
