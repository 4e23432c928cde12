// Does the engine's part for one small level: builds it as its scene would hold it, taps the point
// given as x and z (default 9 9, on the step), runs frames and prints the route the player walked.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

float x = args.Length > 1 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 9;
float z = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 9;
int floor = LayerMask.NameToLayer("Floor");

GameObject Block(string name, Vector3 center, Vector3 size)
{
    var go = new GameObject(name) { layer = floor };
    go.transform.position = center;
    go.AddComponent<BoxCollider>().size = size;
    return go;
}

// A 10 x 10 floor with its top at y 0, a wall 2 high to go around and a step 1 high to climb.
Block("Floor", new Vector3(5, -0.5f, 5), new Vector3(10, 1, 10));
Block("Wall", new Vector3(4.5f, 1, 3.5f), new Vector3(1, 2, 7));
Block("Step", new Vector3(9, 0.5f, 9), new Vector3(2, 1, 2));

var astar = new GameObject("Astar");
astar.transform.position = new Vector3(5, 1.5f, 5);
var grid = astar.AddComponent<Grid>();
grid.walkableMask = 1 << floor;
grid.gridWorldSize = new Vector3(10, 3, 10);
grid.nodeRadius = 0.5f;
astar.AddComponent<Pathfinding>();

var cursor = new GameObject("Cursor");
cursor.AddComponent<Animator>();
cursor.AddComponent<CursorBing>();
Engine.MarkAsset(cursor);

var player = new GameObject("Player") { tag = "Player" };
player.transform.position = new Vector3(1.5f, 0.5f, 1.5f);
player.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
player.AddComponent<Rigidbody>().isKinematic = true;
player.AddComponent<Animator>();
player.AddComponent<AudioSource>();
var controller = player.AddComponent<PlayerController>();
controller.walkableMask = 1 << floor;
controller.cursor = cursor;

var camera = new GameObject("Main Camera") { tag = "MainCamera" };
camera.transform.position = new Vector3(5, 10, 5);
camera.transform.forward = Vector3.down;
camera.AddComponent<Camera>().orthographicSize = 6;
camera.AddComponent<TouchController>().interactibleMask = 1 << floor;

// The grid is built one second after the level starts.
Engine.Step(70);
Vector3 start = player.transform.position;
Vector3 screen = Camera.main.WorldToScreenPoint(new Vector3(x, 0, z));
Engine.SetMouse(screen, true);
Engine.Step();
Engine.SetMouse(screen, false);
Engine.Step();

var route = new List<Vector3> { start };
float stillSince = Time.time;
while (Time.time < 20 && Time.time - stillSince < 1)
{
    Vector3 before = player.transform.position;
    Engine.Step();
    Vector3 now = player.transform.position;
    if (now != before) stillSince = Time.time;
    bool onNode = Mathf.Abs(now.x - Mathf.Round(now.x - 0.5f) - 0.5f) < 1e-4f && Mathf.Abs(now.z - Mathf.Round(now.z - 0.5f) - 0.5f) < 1e-4f;
    if (onNode && now != route[route.Count - 1]) route.Add(now);
}

Vector3 end = player.transform.position;
if (end == start)
{
    System.Console.WriteLine($"Tapped ({x}, {z}): the player stayed at {end}.");
    return;
}
System.Console.WriteLine($"Tapped ({x}, {z}): the player walked {string.Join(" ", route)}");
System.Console.WriteLine($"and ends at {end} after {Time.time:F1} s.");
