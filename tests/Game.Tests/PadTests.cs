/*
 * Tests ActivateBlocksAndLights on a trigger pad, reached once by a box and once by the player.
 * BuildPad builds the level, a player, an XZ box with its Shadows children, a light path, radial
 * and directional light objects, and the pad wired to switch them. It then runs 1.1 s so every
 * script has started. Entry unlocks the box, shows the path and swaps the lights; leaving undoes
 * it.
 */
using UnityEngine;
using Xunit;

public class PadTests : LevelTest
{
    /// <summary>
    /// Shared by BuildPad and the test body; xUnit makes a new instance for each test, so nothing
    /// carries over.
    /// </summary>
    GameObject pad, xzBox, lightPath, radial, directional;
    PlayerController player;

    void BuildPad()
    {
        BuildLevel();
        player = Player(new Vector3(1.5f, 0.5f, 1.5f));
        player.dockingSound = new AudioClip();

        xzBox = new GameObject("XZBox");
        var shadows = new GameObject("Shadows");
        shadows.transform.SetParent(xzBox.transform);
        new GameObject("NotHeld").transform.SetParent(shadows.transform);
        new GameObject("Held").transform.SetParent(shadows.transform);
        xzBox.AddComponent<MoveBoxXAndZV2>();
        lightPath = new GameObject("LightPath");
        // The light path and radial light start off and the directional light starts on, so
        // entering the pad flips all three.
        lightPath.SetActive(false);
        radial = new GameObject("Radial");
        radial.AddComponent<RadialSource>();
        radial.SetActive(false);
        directional = GameObject.CreatePrimitive(PrimitiveType.Cube);
        directional.transform.position = new Vector3(-5, 0.5f, -5);
        directional.AddComponent<DirectionalSource>();

        // The pad is 0.6 high with its top at y 0.6, so a unit box or the player at y 0.5 overlaps
        // it.
        pad = Block("Pad", new Vector3(1.5f, 0.3f, 6.5f), new Vector3(1, 0.6f, 1), "Default", trigger: true);
        pad.AddComponent<AudioSource>();
        pad.AddComponent<Animator>();
        var lights = pad.AddComponent<ActivateBlocksAndLights>();
        lights.movableBoxesXZ = new[] { xzBox };
        // An empty array is given rather than leaving the field unset.
        lights.movableBoxesY = new GameObject[0];
        lights.lightPath = new[] { lightPath };
        lights.lightsToActivateOnEnter = new[] { radial };
        lights.lightsToDeactivateOnEnter = new[] { directional };
        lights.lightsToActivateOnExit = new[] { directional };
        lights.lightsToDeactivateOnExit = new[] { radial };
        Run(1.1f);
    }

    [Fact]
    public void ABoxOnThePadUnlocksTheBoxAndSwitchesTheLightsAndLeavingUndoesIt()
    {
        BuildPad();
        // The player walks away from the pad, so only the box can set it off.
        player.SetPlayerTargetByVector(new Vector3(2.5f, 0, 1.5f));
        var box = Block("Box", new Vector3(5.5f, 0.5f, 5.5f), Vector3.one * 0.8f, "Default", "Box");
        // Trigger events need a rigidbody on one side, and the pad has none, so the box gets a
        // kinematic one.
        box.AddComponent<Rigidbody>().isKinematic = true;
        Run(0.5f);

        // Teleporting the box onto the pad switches everything within 0.2 s.
        box.transform.position = new Vector3(1.5f, 0.5f, 6.5f);
        Run(0.2f);
        Assert.True(xzBox.GetComponent<MoveBoxXAndZV2>().activateMovement);
        Assert.True(lightPath.activeSelf);
        Assert.True(radial.activeSelf);
        Assert.False(directional.activeSelf);

        // Moving the box off reverses each switch within 0.2 s.
        box.transform.position = new Vector3(5.5f, 0.5f, 5.5f);
        Run(0.2f);
        Assert.False(xzBox.GetComponent<MoveBoxXAndZV2>().activateMovement);
        Assert.False(lightPath.activeSelf);
        Assert.False(radial.activeSelf);
        Assert.True(directional.activeSelf);
    }

    [Fact]
    public void ThePlayerDocksOnThePadAndANewPathUndocksHim()
    {
        BuildPad();
        Animator padAnimator = pad.GetComponent<Animator>();
        player.SetPlayerTargetByVector(new Vector3(1.5f, 0, 6.5f));
        Run(3);
        // After 3 s the player sits on the pad centre and the pad has locked, with docking sound,
        // dock_bool and the light path on.
        Near(new Vector3(1.5f, 0.5f, 6.5f), player.transform.position);
        Assert.Contains("lock", padAnimator.triggers);
        Assert.Contains(player.dockingSound, player.GetComponent<AudioSource>().oneShots);
        Assert.True(player.GetComponent<Animator>().GetBool("dock_bool"));
        Assert.True(lightPath.activeSelf);

        // A new path undocks within 0.5 s: the pad unlocks and the light path turns off.
        player.SetPlayerTargetByVector(new Vector3(1.5f, 0, 1.5f));
        Run(0.5f);
        Assert.Contains("unlock", padAnimator.triggers);
        Assert.False(lightPath.activeSelf);
        Run(3);
        // After 3 s more, the player is back at the start with dock_bool cleared.
        Near(new Vector3(1.5f, 0.5f, 1.5f), player.transform.position);
        Assert.False(player.GetComponent<Animator>().GetBool("dock_bool"));
    }
}
