// Job J19 of shared/jobs.md: decorations and debug tools, each built as the scene would hold it.
using System.Linq;
using Assets.Scripts.MapGeneration;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Play;

public class DecorationTests
{
    /// <summary>
    /// Registers a scene named Empty whose builder adds nothing, and loads it before creating the
    /// object. Each decoration test therefore starts from that scene rather than from whatever
    /// scene an earlier test left loaded.
    /// </summary>
    private static GameObject Fresh(string p_name)
    {
        SceneManager.Register("Empty", () => { });
        Engine.LoadScene("Empty");
        return new GameObject(p_name);
    }

    /// <summary>
    /// The rotation runs about Y at a speed of 45, so one second of frames should turn the forward
    /// vector 45 degrees. A forward y of 0 to three places shows that the turn stays in the
    /// horizontal plane.
    /// </summary>
    [Fact]
    public void J19_RotateObjectSpinsAboutItsAxis()
    {
        GameObject l_go = Fresh("Artifact");
        l_go.AddComponent<SC_RotateObject>().Set("m_axis", ERotateAxis.Y).Set("m_speed", 45f);
        Seconds(1);
        Assert.Equal(45, Vector3.Angle(Vector3.forward, l_go.transform.forward), 0);
        Assert.Equal(0, l_go.transform.forward.y, 3);
    }

    /// <summary>
    /// The object starts at y 2 with a one-second delay. It must not move during that first second,
    /// must reach 2.5 within 0.01 after the next second, and must be back at 2 after a third.
    /// </summary>
    [Fact]
    public void J19_PingPongBobsAfterItsDelay()
    {
        GameObject l_go = Fresh("Artifact");
        l_go.transform.position = new Vector3(0, 2, 0);
        l_go.AddComponent<SC_YPingPongObject>().Set("m_delay", 1f);
        Seconds(1);
        Assert.Equal(2, l_go.transform.position.y);
        Seconds(1);
        Assert.Equal(2.5f, l_go.transform.position.y, 2);
        Seconds(1);
        Assert.Equal(2, l_go.transform.position.y, 2);
    }

    /// <summary>
    /// Switch alternates the intensity between 0.3 and 1. A Switch made right after SwitchOff lands
    /// on 1 again, and ChangeColor alternates between blue and white.
    /// </summary>
    [Fact]
    public void J19_ElectricLightSwitchesAndChangesColour()
    {
        GameObject l_go = Fresh("Light");
        Light l_light = l_go.AddComponent<Light>();
        SC_ElectricLight l_electric = l_go.AddComponent<SC_ElectricLight>();
        Engine.Frame();
        l_electric.Switch();
        Assert.Equal(0.3f, l_light.intensity);
        l_electric.Switch();
        Assert.Equal(1, l_light.intensity);
        l_electric.SwitchOff();
        l_electric.Switch();
        Assert.Equal(1, l_light.intensity);
        l_electric.ChangeColor();
        Assert.Equal(Color.blue, l_light.color);
        l_electric.ChangeColor();
        Assert.Equal(Color.white, l_light.color);
    }

    /// <summary>
    /// The lamp is a child light of the room that holds the collider and the component. Each Space
    /// frame follows a frame with no keys, as Press does, so the second Space is a fresh press and
    /// turns the colour from blue back to white.
    /// </summary>
    [Fact]
    public void J19_TurnLightOffTogglesBlueOnSpace()
    {
        GameObject l_go = Fresh("Room");
        l_go.AddComponent<BoxCollider>();
        Light l_light = new GameObject("Lamp").AddComponent<Light>();
        l_light.transform.SetParent(l_go.transform);
        l_go.AddComponent<SC_TurnLightOff>();
        Engine.Frame();
        Engine.Frame(KeyCode.Space);
        Assert.Equal(Color.blue, l_light.color);
        Engine.Frame();
        Engine.Frame(KeyCode.Space);
        Assert.Equal(Color.white, l_light.color);
    }

    /// <summary>
    /// The arrows set AnimState as right 3, down 2, left 1 and up 0. Every value differs from the
    /// one before it, so a key that did nothing would fail the check.
    /// </summary>
    [Fact]
    public void J19_AnimationDebugSetsAnimStateFromTheArrows()
    {
        GameObject l_go = Fresh("Hero");
        Animator l_animator = l_go.AddComponent<Animator>();
        l_go.AddComponent<SC_AnimationDebug>();
        Engine.Frame();
        foreach (var (l_key, l_state) in new[] { (KeyCode.RightArrow, 3), (KeyCode.DownArrow, 2), (KeyCode.LeftArrow, 1), (KeyCode.UpArrow, 0) })
        {
            Press(l_key);
            Assert.Equal(l_state, l_animator.GetInteger("AnimState"));
        }
    }

    [Fact]
    public void J19_DebugUtilsDropsItsMarkerAtALevelLocation()
    {
        Ready();
        var l_utils = new GameObject("Debug").AddComponent<SC_DebugUtils>();
        l_utils.m_debugPrefab = new GameObject("Marker");
        Engine.Frame();
        l_utils.PlaceRandomLevelLocation();
        // The marker is read as the first child of the private m_parent. It must sit exactly on
        // one of the possible-location transforms of some room in the generated level.
        Vector3 l_placed = Get<GameObject>(l_utils, "m_parent").transform.GetChild(0).position;
        Assert.Contains(Map.rooms, r => r.m_parentOfPossibleLocations.transform.Cast<Transform>().Any(l => l.position == l_placed));
    }

    /// <summary>
    /// The room is at (24, 0, 36) and the offset is (0, 0, -2). The camera's x and z are the room's
    /// plus the offset, 24 and 34, and its y comes out at 4 over a room at height 0, the same
    /// height J05 sees.
    /// </summary>
    [Fact]
    public void J19_CameraGoesOverTheRoomAtItsHeightPlusItsOffset()
    {
        SC_CameraController l_camera = Fresh("Camera").AddComponent<SC_CameraController>().Set("m_offset", new Vector3(0, 0, -2));
        SC_Room l_room = new GameObject("Room").AddComponent<SC_Room>();
        l_room.transform.position = new Vector3(24, 0, 36);
        l_camera.SetRoom(l_room);
        Assert.Equal(new Vector3(24, 4, 34), l_camera.transform.position);
    }
}
