using System;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Resets the engine before each test and builds what a level holds, as its scene would.</summary>
public abstract class LevelTest
{
    protected LevelTest() => Engine.Reset();

    protected static int Mask(params string[] layers) => LayerMask.GetMask(layers);

    /// <summary>Runs frames of 1/60 s for that much game time.</summary>
    protected static void Run(float seconds) => Engine.Step((int)Math.Ceiling(seconds * 60 - 1e-3));

    protected static GameObject Block(string name, Vector3 center, Vector3 size, string layer = "Floor", string tag = "Untagged", bool trigger = false)
    {
        var go = new GameObject(name) { tag = tag, layer = LayerMask.NameToLayer(layer) };
        go.transform.position = center;
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return go;
    }

    /// <summary>
    /// A 10 x 10 floor with its top at y 0 on layer Floor, a wall 2 high on x 4..5 from z 0 to 7, a
    /// step 1 high on x 8..10, z 8..10, and Astar (Grid, Pathfinding) over it with cells one unit wide.
    /// </summary>
    protected static Grid BuildLevel()
    {
        Block("Floor", new Vector3(5, -0.5f, 5), new Vector3(10, 1, 10));
        Block("Wall", new Vector3(4.5f, 1, 3.5f), new Vector3(1, 2, 7));
        Block("Step", new Vector3(9, 0.5f, 9), new Vector3(2, 1, 2));
        var astar = new GameObject("Astar");
        astar.transform.position = new Vector3(5, 1.5f, 5);
        var grid = astar.AddComponent<Grid>();
        grid.walkableMask = Mask("Floor");
        grid.gridWorldSize = new Vector3(10, 3, 10);
        grid.nodeRadius = 0.5f;
        astar.AddComponent<Pathfinding>();
        return grid;
    }

    protected static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
}
