/*
 * Tests NavMeshAgent-based control over the built level through simulated mouse clicks seen by the
 * top-down camera. ClickToMove walks the agent, crosses an off-mesh link up the step and heads for
 * the nearest Box when the click is cut off. DuplicateCharacter hands control to copies at two
 * spawners, and NavMeshController steps onto and off Shadow blocks. Agents stand with their feet
 * at the given point, so positions are checked at floor height y 0 or step top y 1.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class NavMeshTests : LevelTest
{
    /// <summary>
    /// The Player tag is what FindGameObjectsWithTag counts in the duplicate test.
    /// </summary>
    static GameObject Agent(string name, Vector3 feet)
    {
        var go = new GameObject(name) { tag = "Player" };
        go.transform.position = feet;
        go.AddComponent<NavMeshAgent>();
        return go;
    }

    /// <summary>
    /// Press and release fall on separate frames, so the script sees a press followed by a release
    /// at the same screen point.
    /// </summary>
    static void Click(Vector3 world)
    {
        Engine.SetMouse(Camera.main.WorldToScreenPoint(world), true);
        Engine.Step();
        Engine.SetMouse(Input.mousePosition, false);
        Engine.Step();
    }

    [Fact]
    public void AClickWalksThereCrossesTheLinkUpTheStepAndAPartialPathGoesToTheNearestBox()
    {
        BuildLevel();
        TopCamera();
        GameObject agent = Agent("Player", new Vector3(6.5f, 0, 6.5f));
        agent.AddComponent<ClickToMove>().mask = Mask("Floor");
        Engine.Step();

        Click(new Vector3(6.5f, 0, 1.5f));
        Run(2);
        // Five units south are covered within 2 s.
        Near(new Vector3(6.5f, 0, 1.5f), agent.transform.position);
        Click(new Vector3(9, 0, 9));
        // Records whether the agent was on the off-mesh link in any of the 180 frames.
        bool linked = false;
        for (int frame = 0; frame < 180; frame++)
        {
            Engine.Step();
            linked |= agent.GetComponent<NavMeshAgent>().isOnOffMeshLink;
        }
        // After 3 s the agent stands on the step top at y 1 and has left the link.
        Near(new Vector3(9, 1, 9), agent.transform.position);
        Assert.True(linked);
        Assert.False(agent.GetComponent<NavMeshAgent>().isOnOffMeshLink);
        Click(new Vector3(9, 0, 6.5f));
        Run(2);
        Near(new Vector3(9, 0, 6.5f), agent.transform.position);
        Assert.False(agent.GetComponent<NavMeshAgent>().isOnOffMeshLink);

        // This carving obstacle lies on the straight line from the agent at z 6.5 to the click at
        // z 1.5.
        Block("Shade", new Vector3(9, 2, 5), new Vector3(2, 4, 1), "Default").AddComponent<NavMeshObstacle>().carving = true;
        Block("Far Box", new Vector3(1.5f, 0.5f, 1.5f), Vector3.one, "Default", "Box");
        Block("Near Box", new Vector3(5.5f, 0.5f, 8.5f), Vector3.one, "Default", "Box");
        Click(new Vector3(9, 0, 1.5f));
        Run(4);
        // From 9, 6.5, the Near Box is about 4.0 away and the Far Box about 9.0, and the agent is
        // expected at the Near Box centre.
        Assert.Equal(5.5f, agent.transform.position.x, 2);
        Assert.Equal(8.5f, agent.transform.position.z, 2);
    }

    [Fact]
    public void ADoubleClickOnThePlayerHandsControlToACopyAtTheNextSpawnerTwoAtMost()
    {
        // Static state outlives each test's objects, so the private lightCount is set to a known 1
        // before the run.
        typeof(DuplicateCharacter).GetField("lightCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1);
        BuildLevel();
        TopCamera();
        GameObject prefab = Agent("Matchstick", Vector3.zero);
        prefab.AddComponent<BoxCollider>();
        prefab.AddComponent<ClickToMove>().mask = Mask("Floor");
        var duplicate = prefab.AddComponent<DuplicateCharacter>();
        duplicate.characterPrefab = prefab;
        duplicate.lightSpawnerPosition = new GameObject("Spawner 1");
        duplicate.lightSpawnerPosition.transform.position = new Vector3(2.5f, 0.5f, 8.5f);
        duplicate.lightSpawner2Position = new GameObject("Spawner 2");
        duplicate.lightSpawner2Position.transform.position = new Vector3(6.5f, 0.5f, 8.5f);
        GameObject first = Object.Instantiate(prefab, new Vector3(1.5f, 0.5f, 1.5f), Quaternion.identity);
        Engine.MarkAsset(prefab);
        Engine.Step();

        GameObject current = first;
        // The zero entry marks the third round, in which no copy is expected.
        foreach (Vector3 spawner in new[] { new Vector3(2.5f, 0.6f, 8.5f), new Vector3(6.5f, 0.6f, 8.5f), Vector3.zero })
        {
            // Two clicks on the current player make the double click.
            Click(current.transform.position);
            Click(current.transform.position);
            GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
            if (spawner == Vector3.zero)
            {
                // The third double click adds none: the first player plus two copies.
                Assert.Equal(3, players.Length);
                break;
            }
            // The old player loses control: its mover, agent and collider are all off.
            Assert.False(current.GetComponent<ClickToMove>().enabled || current.GetComponent<NavMeshAgent>().enabled || current.GetComponent<BoxCollider>().enabled);
            // The last Player found is taken as the newest copy.
            current = players[players.Length - 1];
            Near(spawner, current.transform.position);
            Assert.True(current.GetComponent<ClickToMove>().enabled);
        }
    }

    [Fact]
    public void ANearbyClickOnAShadowStepsOntoItWithoutTheAgentAndANearbyFloorClickStepsOff()
    {
        BuildLevel();
        TopCamera();
        GameObject agent = Agent("Player", new Vector3(6.5f, 0, 6.5f));
        var controller = agent.AddComponent<NavMeshController>();
        // The shadow is 1 unit from the agent, inside the jump distance of 2.
        controller.shadowJumpDistance = 2;
        Block("Shadow", new Vector3(7.5f, 0.25f, 6.5f), new Vector3(1, 0.5f, 1), "Default", "Shadow");
        Engine.Step();

        Click(new Vector3(7.5f, 0, 6.5f));
        Run(2);
        // Stepping onto a shadow turns the agent off and leaves the player on its top at y 0.5.
        Assert.False(agent.GetComponent<NavMeshAgent>().enabled);
        Assert.True(Vector3.Distance(new Vector3(7.5f, 0.5f, 6.5f), agent.transform.position) < 0.1f);
        Click(new Vector3(6.5f, 0, 6.5f));
        // A floor click within range turns the agent back on within the click's two frames.
        Assert.True(agent.GetComponent<NavMeshAgent>().enabled);
        Click(new Vector3(6.5f, 0, 2.5f));
        Run(2);
        Near(new Vector3(6.5f, 0, 2.5f), agent.transform.position);
    }
}
