/*
 * Covers small helper scripts. These are CharacterMovement reading input axes, ElevatorTrigger
 * parenting the player while ForceGridUpdate rebuilds the A* grid, and the ForceGravity, Rotator,
 * ReverseNormals, SortingLayer and SingleUnityLayer behaviours. Each test builds bare objects,
 * runs fixed 1/60 s frames and checks positions, flags and values.
 */
using UnityEngine;
using Xunit;

public class HelperTests : LevelTest
{
    [Fact]
    public void TheAxesMoveTheCharacterAQuarterTurnedAndItJumpsAndLandsOnTheFloor()
    {
        Block("Floor", new Vector3(5, -0.5f, 5), new Vector3(10, 1, 10));
        var character = new GameObject("Character");
        character.transform.position = new Vector3(5, 1, 5);
        character.AddComponent<CharacterMovement>();
        Engine.SetAxis("Horizontal", 1);
        Run(0.5f);
        Engine.SetAxis("Horizontal", 0);
        Engine.SetAxis("Vertical", 1);
        Run(0.25f);
        Engine.SetAxis("Vertical", 0);
        Run(0.1f);
        // From the 5,5 start, z 7 and x 4 fit Horizontal moving +z for 0.5 s and Vertical moving
        // -x for 0.25 s, both at 4 units a second.
        Assert.Equal(7, character.transform.position.z, 1);
        Assert.Equal(4, character.transform.position.x, 1);
        // The 0.1 s with no input lets the controller settle onto the floor.
        Assert.True(character.GetComponent<CharacterController>().isGrounded);

        Engine.SetAxis("Jump", 1);
        Run(0.05f);
        Engine.SetAxis("Jump", 0);
        Run(0.2f);
        // A single 0.05 s press of Jump lifts the character more than a unit within 0.25 s.
        Assert.True(character.transform.position.y > 2);
        Run(1);
        // A CharacterController defaults to height 2, so resting on the floor top at y 0 puts the
        // transform at y 1.
        Assert.Equal(1, character.transform.position.y, 3);
    }

    [Fact]
    public void ThePlayerRidesTheElevatorAndAnEntryRebuildsTheGridAQuarterSecondLater()
    {
        Grid grid = BuildLevel();
        var elevator = Block("Elevator", new Vector3(1.5f, 0.5f, 8.5f), Vector3.one, "Default", trigger: true);
        elevator.AddComponent<ElevatorTrigger>();
        elevator.AddComponent<ForceGridUpdate>();
        var player = Block("Player", new Vector3(1.5f, 0.5f, 5.5f), Vector3.one * 0.5f, "Default", "Player");
        player.AddComponent<Rigidbody>().isKinematic = true;
        Run(1.1f);

        // The crate appears after the grid was built, so its cell stays walkable until a rebuild.
        Block("Crate", new Vector3(2.5f, 0.5f, 2.5f), Vector3.one);
        player.transform.position = new Vector3(1.5f, 0.5f, 8.5f);
        Run(0.1f);
        Assert.Equal(elevator.transform, player.transform.parent);
        // 0.1 s after the entry the cell is still walkable, and by 0.3 s it is blocked, so the
        // rebuild comes about a quarter second after entry.
        Assert.True(grid.NodeFromWorldPoint(new Vector3(2.5f, 0.5f, 2.5f)).walkable);
        Run(0.2f);
        Assert.False(grid.NodeFromWorldPoint(new Vector3(2.5f, 0.5f, 2.5f)).walkable);

        elevator.transform.position += Vector3.up * 2;
        // Once parented, the player moves with the elevator: 2 units up puts it at y 2.5.
        Near(new Vector3(1.5f, 2.5f, 8.5f), player.transform.position);
        player.transform.position = new Vector3(1.5f, 2.5f, 5.5f);
        Run(0.1f);
        // Leaving the trigger volume clears the parent.
        Assert.Null(player.transform.parent);
    }

    [Fact]
    public void BodiesNeverSleepAndArePushedDownAndObjectsSpinFlipAndSortAsTold()
    {
        var body = new GameObject("Body");
        var rigidbody = body.AddComponent<Rigidbody>();
        rigidbody.useGravity = false;
        body.AddComponent<ForceGravity>();
        var spinner = new GameObject("Spinner").AddComponent<Rotator>();
        spinner.rotateSpeed = 90;
        GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        int[] triangles = cube.GetComponent<MeshFilter>().sharedMesh.triangles;
        Vector3 normal = cube.GetComponent<MeshFilter>().sharedMesh.normals[0];
        cube.AddComponent<ReverseNormals>();
        cube.AddComponent<SortingLayer>();
        Run(1);

        // A negative sleep threshold keeps the body from ever sleeping.
        Assert.True(rigidbody.sleepThreshold < 0);
        // ForceGravity pulls the body down even though useGravity is off.
        Assert.True(rigidbody.velocity.y < 0 && body.transform.position.y < 0);
        // At 90 degrees a second, one second turns forward from +z to +x.
        Near(Vector3.right, spinner.transform.forward);
        Mesh mesh = cube.GetComponent<MeshFilter>().mesh;
        Near(-normal, mesh.normals[0]);
        // The first triangle has its first two indices swapped, which reverses its winding.
        Assert.Equal(new[] { triangles[1], triangles[0], triangles[2] }, mesh.triangles[..3]);
        Assert.Equal("Particles", cube.GetComponent<MeshRenderer>().sortingLayerName);

        var layer = new SingleUnityLayer(5);
        // The mask is 1 shifted by the layer index: 1 << 5 is 32 and 1 << 9 is 512.
        Assert.Equal(32, layer.Mask);
        layer.Set(0);
        layer.Set(40);
        // Calls with 0 and 40 are expected to leave index 5 in place.
        Assert.Equal(5, layer.LayerIndex);
        layer.Set(9);
        Assert.Equal(512, layer.Mask);
    }
}
