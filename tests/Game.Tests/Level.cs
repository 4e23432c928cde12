using System;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Resets the engine before each test and builds what a level holds, as its scene would.</summary>
public abstract class LevelTest : System.IDisposable
{
    /// <summary>No script threw or logged an error.</summary>
    public void Dispose() => Assert.Empty(Engine.Errors);

    /// <summary>Each test is a new run: the engine is reset, and so is the game's save flag.</summary>
    protected LevelTest()
    {
        Engine.Reset();
        SaveState.exists = false;
    }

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

    /// <summary>The Player as a level holds it: PlayerController, animator, audio, collider, kinematic body.</summary>
    protected static PlayerController Player(Vector3 position)
    {
        var p = new GameObject("Player") { tag = "Player" };
        p.transform.position = position;
        p.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
        p.AddComponent<Rigidbody>().isKinematic = true;
        p.AddComponent<Animator>();
        p.AddComponent<AudioSource>();
        var player = p.AddComponent<PlayerController>();
        player.walkableMask = Mask("Floor");
        return player;
    }

    /// <summary>An orthographic main camera looking straight down on the level.</summary>
    protected static Camera TopCamera()
    {
        var go = new GameObject("Main Camera") { tag = "MainCamera" };
        go.transform.position = new Vector3(5, 10, 5);
        go.transform.forward = Vector3.down;
        var camera = go.AddComponent<Camera>();
        camera.orthographicSize = 6;
        return camera;
    }

    /// <summary>The mouse pressed over a world point for that long, then released.</summary>
    protected static void Press(Vector3 world, float seconds)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        Engine.SetMouse(screen, true);
        Run(seconds);
        Engine.SetMouse(screen, false);
        Engine.Step();
    }

    /// <summary>Equal within the engine's 1e-5, as Vector3 == is.</summary>
    protected static void Near(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, $"Expected {expected}, got {actual}");

    protected static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
}
