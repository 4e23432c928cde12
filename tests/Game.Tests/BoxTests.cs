/*
 * Tests how boxes are dragged by a TouchController on the top camera. Boxes that slide along x or
 * z use MoveBoxXAndZV2 or MoveBoxXAndZ, and boxes that slide along y use MoveBoxY. Each test first
 * calls BuildDragLevel, which sets the grid's walkable mask and the controller's layer masks and
 * places a player. It then adds boxes with DragBox, SlidingBox or SideYBox and waits 1.1 seconds.
 * After that it sets activateMovement and presses and releases the mouse through Engine.SetMouse,
 * at screen points taken from Camera.main.WorldToScreenPoint. The assertions check where a box
 * follows the drag and snaps on release, which shadow child is shown, which grid cells are
 * blocked, and the axis change at a pivot.
 */
using UnityEngine;
using Xunit;

public class BoxTests : LevelTest
{
    /// <summary>
    /// Set by BuildDragLevel; only the first test reads its nodes, to see which cell the box
    /// blocks.
    /// </summary>
    Grid grid;

    /// <summary>A box on layer Box (walkable, draggable) with its two shadow children under child 0.</summary>
    static GameObject DragBox(string tag, Vector3 position)
    {
        GameObject box = Block(tag, position, Vector3.one, "Box", tag);
        // Shadows becomes the box's first child, with NotHeld at index 0 and Held at index 1, so
        // the tests reach them through GetChild(0).GetChild(0) and GetChild(0).GetChild(1).
        var shadows = new GameObject("Shadows");
        shadows.transform.SetParent(box.transform);
        new GameObject("NotHeld").transform.SetParent(shadows.transform);
        new GameObject("Held").transform.SetParent(shadows.transform);
        return box;
    }

    /// <summary>A box that slides along x within 0.5..3.5, and along z within 5.5..9.5 once it turns at its pivot.</summary>
    static MoveBoxXAndZV2 SlidingBox(Vector3 position, Vector3 pivot)
    {
        var move = DragBox("XZBox", position).AddComponent<MoveBoxXAndZV2>();
        move.moveAlongX = true;
        move.minXPosition = 0.5f;
        move.maxXPosition = 3.5f;
        move.minZPosition = 5.5f;
        move.maxZPosition = 9.5f;
        // The tests pass either a far point, for a box that must never turn, or the box's own
        // position, for one that turns as soon as it is dragged.
        move.pivotPoint = pivot;
        return move;
    }

    void BuildDragLevel()
    {
        grid = BuildLevel();
        grid.walkableMask = Mask("Floor", "Box");
        var touch = TopCamera().gameObject.AddComponent<TouchController>();
        // Box is on both the interactible and walkable masks. Drags go to Box, Floor is given as
        // XZMask and Wall as YMask, which SideYBox relies on.
        touch.interactibleMask = Mask("Floor", "Box");
        touch.dragMask = Mask("Box");
        touch.XZMask = Mask("Floor");
        touch.YMask = Mask("Wall");
        Player(new Vector3(1.5f, 0.5f, 1.5f));
    }

    [Fact]
    public void AnUnlockedBoxFollowsTheDragAlongItsAxisAndSnapsToTheHalfGrid()
    {
        BuildDragLevel();
        MoveBoxXAndZV2 move = SlidingBox(new Vector3(1.5f, 0.5f, 8.5f), new Vector3(-10, 0, -10));
        GameObject box = move.gameObject;
        Run(1.1f);
        move.activateMovement = true;
        // After the 1.1 seconds have run, the box's start cell is blocked.
        Assert.False(grid.NodeFromWorldPoint(new Vector3(1.5f, 0.5f, 8.5f)).walkable);

        // The press starts on the box's own screen point. The second point's z of 9.5 has no
        // effect because the box moves along x only, so z is expected to stay 8.5.
        Vector3 screen = Camera.main.WorldToScreenPoint(box.transform.position);
        Engine.SetMouse(screen, true);
        Run(0.2f);
        Engine.SetMouse(Camera.main.WorldToScreenPoint(new Vector3(3.2f, 0, 9.5f)), true);
        Run(1);
        // While the box is held, Held (index 1) is shown and NotHeld (index 0) is hidden; after
        // release NotHeld shows again.
        Assert.True(box.transform.GetChild(0).GetChild(1).gameObject.activeSelf);
        Assert.False(box.transform.GetChild(0).GetChild(0).gameObject.activeSelf);
        // During the hold, x follows the drag point of 3.2 only loosely, anywhere in 2.8..3.2, and
        // is not yet snapped.
        Assert.InRange(box.transform.position.x, 2.8f, 3.2f);
        Assert.Equal(8.5f, box.transform.position.z);

        Engine.SetMouse(Camera.main.WorldToScreenPoint(new Vector3(3.2f, 0, 9.5f)), false);
        Run(3);
        // On release x goes to 3.5, the nearest value of the form n + 0.5 to 3.2 and also the max.
        // The old cell at x 1.5 turns walkable and the new one is blocked.
        Near(new Vector3(3.5f, 0.5f, 8.5f), box.transform.position);
        Assert.True(box.transform.GetChild(0).GetChild(0).gameObject.activeSelf);
        Assert.True(grid.NodeFromWorldPoint(new Vector3(1.5f, 0.5f, 8.5f)).walkable);
        Assert.False(grid.NodeFromWorldPoint(new Vector3(3.5f, 0.5f, 8.5f)).walkable);
    }

    /// <summary>Holds the mouse over each world point in turn for that long, then releases it.</summary>
    static void Drag(float seconds, params Vector3[] points)
    {
        foreach (Vector3 point in points)
        {
            Engine.SetMouse(Camera.main.WorldToScreenPoint(point), true);
            Run(seconds);
        }
        // The release happens at Input.mousePosition, which is the last point held, and the single
        // Step runs one frame with the button up.
        Engine.SetMouse(Input.mousePosition, false);
        Engine.Step();
    }

    [Fact]
    public void ALockedBoxStaysAndAtItsPivotABoxTurnsToTheAxisOfTheDrag()
    {
        BuildDragLevel();
        MoveBoxXAndZV2 move = SlidingBox(new Vector3(2.5f, 0.5f, 8.5f), new Vector3(2.5f, 0.5f, 8.5f));
        GameObject box = move.gameObject;
        Run(1.1f);
        // activateMovement is still false, so this drag to x 3.3 is expected to leave the box
        // where it was.
        Drag(0.5f, box.transform.position, new Vector3(3.3f, 0, 8.5f));
        Run(1);
        Near(new Vector3(2.5f, 0.5f, 8.5f), box.transform.position);

        move.activateMovement = true;
        // The box sits on its pivot, so a drag toward -z turns it onto the z axis, and the last
        // point 6.6 ends as 6.5 after release.
        Drag(0.5f, box.transform.position, new Vector3(2.5f, 0, 7.9f), new Vector3(2.5f, 0, 6.6f));
        Run(3);
        Near(new Vector3(2.5f, 0.5f, 6.5f), box.transform.position);
        Assert.True(move.moveAlongZ && !move.moveAlongX);
    }

    /// <summary>Turns the camera to look along +z at a Wall backdrop and adds a Y box there that moves within 0.5..2.5.</summary>
    static MoveBoxY SideYBox()
    {
        // From z -10 looking along +z, screen up is world y. The backdrop puts a Wall surface
        // behind the box at z 10.5, and Wall is the layer BuildDragLevel passes as YMask.
        Camera.main.transform.position = new Vector3(5, 1, -10);
        Camera.main.transform.forward = Vector3.forward;
        Block("Backdrop", new Vector3(5, 2, 10.5f), new Vector3(20, 10, 1), "Wall");
        var moveY = DragBox("YBox", new Vector3(6.5f, 0.5f, 5.5f)).AddComponent<MoveBoxY>();
        moveY.minYPosition = 0.5f;
        moveY.maxYPosition = 2.5f;
        return moveY;
    }

    [Fact]
    public void BoxesReleasedAgainstTheirLowerLimitOnAnEvenHalfUnitStayThere()
    {
        BuildDragLevel();
        MoveBoxXAndZV2 move = SlidingBox(new Vector3(0.5f, 0.5f, 8.5f), new Vector3(-10, 0, -10));
        Run(1.1f);
        move.activateMovement = true;
        // The drag point x 0.1 is below minXPosition 0.5, so the box is expected to stay at 0.5,
        // which is already a half-unit value.
        Drag(0.5f, move.transform.position, new Vector3(0.1f, 0, 8.5f));
        Run(2);
        Near(new Vector3(0.5f, 0.5f, 8.5f), move.transform.position);

        MoveBoxY moveY = SideYBox();
        Engine.Step();
        moveY.activateMovement = true;
        // Likewise y -0.5 is below minYPosition 0.5, and the box is expected to stay at 0.5.
        Drag(0.5f, moveY.transform.position, new Vector3(6.5f, -0.5f, 5.5f));
        Run(2);
        Near(new Vector3(6.5f, 0.5f, 5.5f), moveY.transform.position);
    }

    [Fact]
    public void AYBoxFollowsTheDragUpAndTheFirstXZBoxFollowsInWholeUnitsSnappingZOnRelease()
    {
        BuildDragLevel();
        MoveBoxY moveY = SideYBox();
        GameObject yBox = moveY.gameObject, camera = Camera.main.gameObject;
        Run(1.1f);
        moveY.activateMovement = true;
        // The drag point y 2.2 ends as 2.5 after release, which is both the max and the nearest
        // half-unit value.
        Drag(1, yBox.transform.position, new Vector3(6.5f, 2.2f, 5.5f));
        Run(3);
        Near(new Vector3(6.5f, 2.5f, 5.5f), yBox.transform.position);

        camera.transform.position = new Vector3(5, 10, 5);
        camera.transform.forward = Vector3.down;
        // This box is made by Block, not DragBox, so it has no shadow children, and it uses
        // MoveBoxXAndZ rather than the V2 class.
        GameObject xzBox = Block("XZBox", new Vector3(1.5f, 0.5f, 8.5f), Vector3.one, "Box", "XZBox");
        var moveZ = xzBox.AddComponent<MoveBoxXAndZ>();
        moveZ.moveAlongZ = true;
        moveZ.minZPosition = 5.5f;
        moveZ.maxZPosition = 9.5f;
        moveZ.pivotPoint = new Vector3(-10, 0, -10);
        Engine.Step();
        moveZ.activateMovement = true;
        Engine.SetMouse(Camera.main.WorldToScreenPoint(xzBox.transform.position), true);
        Engine.Step();
        Engine.SetMouse(Camera.main.WorldToScreenPoint(new Vector3(1.5f, 0, 7.3f)), true);
        Run(0.1f);
        // Mid-drag the box takes the whole unit nearest the drag point, so 7.3 gives 7; this is
        // not an offset from its start at 8.5. Release then snaps z to 7.5.
        Near(new Vector3(1.5f, 0.5f, 7), xzBox.transform.position);
        Engine.SetMouse(Input.mousePosition, false);
        Engine.Step();
        Near(new Vector3(1.5f, 0.5f, 7.5f), xzBox.transform.position);

        moveZ.moveAlongZ = false;
        moveZ.moveAlongX = true;
        moveZ.maxXPosition = 3.5f;
        Drag(0.1f, xzBox.transform.position, new Vector3(3.2f, 0, 8.3f));
        // Along x the drag point 3.2 gives 3. That whole value stays after Drag's release, because
        // only z is snapped on release.
        Near(new Vector3(3, 0.5f, 7.5f), xzBox.transform.position);
    }
}
