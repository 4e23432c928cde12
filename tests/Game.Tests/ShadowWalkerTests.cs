/*
 * Builds a level with a box and a shadow block plus a player driven by a NavMeshAgent and a
 * BasicNavigationController, then simulates clicks as downward raycasts. The tests check where the
 * player ends up after walking, jumping onto the box, crossing the shadow, being stopped by glass,
 * riding the moving box, being moved off a wall and jumping down.
 */
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class ShadowWalkerTests : LevelTest
{
    GameObject player;
    BasicNavigationController walker;

    void BuildShadowLevel()
    {
        BuildLevel();
        // The box top is at y 1 over z 6 to 7 and the shadow top at y 1 over z 7 to 9, so together
        // they form one raised strip.
        Block("Box", new Vector3(2.5f, 0.5f, 6.5f), Vector3.one, "Box", "Box");
        Block("Shadow", new Vector3(2.5f, 0.5f, 8), new Vector3(1, 1, 2), "Shadow", "Shadow");
        new GameObject("GhostPlayer").AddComponent<NavMeshAgent>();
        player = new GameObject("Player");
        player.transform.position = new Vector3(1.5f, 0, 1.5f);
        player.AddComponent<NavMeshAgent>().height = 1;
        walker = player.AddComponent<BasicNavigationController>();
        walker.shadowMask = Mask("Box", "Shadow");
        walker.floorMask = Mask("Floor", "Box", "Shadow");
        walker.glassMask = Mask("Glass");
        Engine.Step();
    }

    /// <summary>What a click from straight above the point hits.</summary>
    static RaycastHit Hit(float x, float z)
    {
        // Casting from y 20 hits the topmost collider under the point. On a miss, hit is left at
        // its default value.
        Physics.Raycast(new Vector3(x, 20, z), Vector3.down, out RaycastHit hit);
        return hit;
    }

    void Go(float x, float z, float seconds)
    {
        walker.SetPlayerTarget(Hit(x, z));
        Run(seconds);
    }

    [Fact]
    public void TheWalkerJumpsOntoABoxMovesOverAShadowStopsAtGlassAndJumpsDown()
    {
        BuildShadowLevel();
        Go(1.5f, 5.5f, 2);
        Near(new Vector3(1.5f, 0, 5.5f), player.transform.position);
        Go(2.5f, 6.5f, 2);
        Near(new Vector3(2.5f, 1.5f, 6.5f), player.transform.position);
        // While the player is on the box, its NavMeshAgent is expected to be disabled.
        Assert.False(player.GetComponent<NavMeshAgent>().enabled);
        Go(2.5f, 8.4f, 2);
        Assert.True(Vector3.Distance(new Vector3(2.5f, 1.5f, 8.4f), player.transform.position) < 0.1f);

        // The pane spans z 7.35 to 7.45 across the strip, so the walk back toward the box must
        // stop on the shadow side.
        Block("Pane", new Vector3(2.5f, 1.5f, 7.4f), new Vector3(1, 1, 0.1f), "Glass");
        Go(2.5f, 6.5f, 2);
        Assert.True(player.transform.position.z > 7.5f);

        Go(2.5f, 9.5f, 3);
        Near(new Vector3(2.5f, 0.5f, 9.5f), player.transform.position);
    }

    [Fact]
    public void AFarFloorClickFromABoxJumpsTowardItAndWalksOnAndTheWalkerRidesItsBoxAndKeepsOffWalls()
    {
        BuildShadowLevel();
        Go(1.5f, 5.5f, 2);
        Go(2.5f, 6.5f, 2);
        GameObject box = GameObject.Find("Box");
        // Ten steps of 0.05 move the box 0.5 in x, so a rider starting at x 2.5 should end at x 3.
        for (int frame = 0; frame < 10; frame++)
        {
            box.transform.position += new Vector3(0.05f, 0, 0);
            Engine.Step();
        }
        Engine.Step();
        Assert.Equal(3, player.transform.position.x, 2);

        // A click on distant floor from the box should end at floor height with the agent enabled
        // again.
        Go(8.5f, 7.5f, 4);
        Near(new Vector3(8.5f, 0, 7.5f), player.transform.position);
        Assert.True(player.GetComponent<NavMeshAgent>().enabled);

        player.GetComponent<NavMeshAgent>().enabled = false;
        // With the agent off, the player placed at x 5.2 is expected to be moved to x 5.5 within
        // 0.1 s.
        player.transform.position = new Vector3(5.2f, 0.5f, 5.5f);
        Run(0.1f);
        Assert.Equal(5.5f, player.transform.position.x, 3);
    }

    [Fact]
    public void TheWalkerNextToAWallWalksStraightAwayFromIt()
    {
        BuildShadowLevel();
        player.transform.position = new Vector3(5.3f, 0, 3.5f);
        Go(7.3f, 3.5f, 2);
        Near(new Vector3(7.3f, 0, 3.5f), player.transform.position);
    }
}
