// Test helpers: build MainScene through the example host, start a run as the menu does, and play
// frames of the engine stand-in.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Core;
using Assets.Scripts.Enemies;
using Assets.Scripts.MapGeneration;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.AI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    static Play()
    {
        MainScene.Register();
        Application.persistentDataPath = Directory.CreateTempSubdirectory("saves").FullName;
    }

    public static SC_GameManager Start(int p_difficulty = 1, string p_name = "Tester", bool p_enemies = true)
    {
        typeof(SC_GeneratorInteractable).GetField("m_canBlink", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
        Engine.LoadScene("MainScene");
        MainScene.PlayerName.text = p_name;
        if (!p_enemies) MainScene.GameManager.Set("m_betaSpawnRate", 0f).Set("m_omegaSpawnRate", 0f);
        MainScene.GameManager.StartGame(p_difficulty);
        return MainScene.GameManager;
    }

    /// <summary>A level past its intro, with its enemies removed before they wake.</summary>
    public static SC_GameManager Ready(string p_name = "Tester")
    {
        SC_GameManager l_manager = Start(1, p_name, false);
        Seconds(1.1f);
        foreach (SC_Enemy l_enemy in Object.FindObjectsOfType(typeof(SC_Enemy))) Object.Destroy(l_enemy.gameObject);
        Seconds(7);
        return l_manager;
    }

    public static void Seconds(float p_seconds, params KeyCode[] p_keys) => Engine.Frames((int)Math.Round(p_seconds / Time.deltaTime), p_keys);

    public static void Press(KeyCode p_key)
    {
        Engine.Frame(p_key);
        Engine.Frame();
    }

    public static T Get<T>(object p_target, string p_name)
    {
        for (Type l_type = p_target.GetType(); ; l_type = l_type.BaseType)
        {
            const BindingFlags c_flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            FieldInfo l_field = l_type.GetField(p_name, c_flags);
            if (l_field != null) return (T)l_field.GetValue(p_target);
            PropertyInfo l_property = l_type.GetProperty(p_name, c_flags);
            if (l_property != null) return (T)l_property.GetValue(p_target);
        }
    }

    public static SC_GameManager Manager => MainScene.GameManager;
    public static int Score => Get<int>(Manager, "scoreValue");
    public static SC_PlayerController Player => Manager.GetPlayer();
    public static SC_MapGeneratorDFS Map => Get<SC_MapGeneratorDFS>(Manager, "m_mapGenerator");
    public static TextMeshProUGUI Hud(string p_name) => MainScene.Hud.First(t => t.name == p_name);
    public static T Canvas<T>(string p_field) => Get<T>(Manager.m_canvasManager, p_field);

    /// <summary>Puts the player there, standing on the floor, as if walked to, and lets the triggers run.</summary>
    public static void Put(Vector3 p_position)
    {
        Player.transform.position = new Vector3(p_position.x, 1, p_position.z);
        Engine.Frame();
    }

    /// <summary>
    /// An enemy of that prefab in the player's room at that offset, once awake; its agent is then
    /// stopped and it faces +z, so that the test places the player.
    /// </summary>
    public static T Spawn<T>(string p_prefab, Vector3 p_offset) where T : SC_Enemy
    {
        SC_Room l_room = Manager.m_currentRoom;
        var l_enemy = (T)Object.Instantiate(Get<SC_Enemy>(Manager, p_prefab));
        l_enemy.transform.position = l_room.transform.position + p_offset;
        l_enemy.m_currentRoom = l_room;
        Seconds(1.1f);
        l_enemy.GetComponent<NavMeshAgent>().enabled = false;
        l_enemy.transform.position = l_room.transform.position + p_offset;
        l_enemy.transform.rotation = Quaternion.identity;
        return l_enemy;
    }

    /// <summary>A wall on the COVER layer, 2 wide along x.</summary>
    public static void Cover(Vector3 p_position)
    {
        var l_cover = new GameObject("Cover") { layer = LayerMask.NameToLayer("COVER") };
        l_cover.transform.position = p_position;
        l_cover.AddComponent<BoxCollider>().size = new Vector3(2, 2, 0.2f);
    }

    public static Vector3 Room => Manager.m_currentRoom.transform.position;

    public static string Log(Action p_action)
    {
        TextWriter l_out = Console.Out;
        var l_log = new StringWriter();
        Console.SetOut(l_log);
        try { p_action(); }
        finally { Console.SetOut(l_out); }
        return l_log.ToString();
    }
}
