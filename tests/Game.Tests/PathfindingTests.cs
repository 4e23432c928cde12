/*
 * Asks the grid's Pathfinding component for node paths through the shared test level and checks
 * each path's end node, length and the cells it avoids, both after the first grid build and after
 * new blocks and a RecreateArea rebuild.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PathfindingTests : LevelTest
{
    [Fact]
    public void FindPathGoesAroundTheWallAndFindsNoWayIntoAClosedPen()
    {
        Grid grid = BuildLevel();
        Run(1.1f);
        Pathfinding pathfinding = grid.GetComponent<Pathfinding>();

        List<Node> path = pathfinding.FindPath(new Vector3(1.5f, 0.25f, 1.5f), new Vector3(7.5f, 0.25f, 1.5f));
        Near(new Vector3(7.5f, 0.5f, 1.5f), path.Last().worldPosition);
        Assert.Equal(14, path.Count);
        Assert.DoesNotContain(path, n => n.worldPosition.x == 4.5f && n.worldPosition.z < 7);
        Assert.Contains(path, n => n.worldPosition.x == 4.5f && n.worldPosition.z > 7);

        List<Node> again = pathfinding.FindPath(new Vector3(7.5f, 0.25f, 1.5f), new Vector3(1.5f, 0.25f, 0.5f));
        Near(new Vector3(1.5f, 0.5f, 0.5f), again.Last().worldPosition);
        Assert.Contains(again, n => n.worldPosition.x == 4.5f && n.worldPosition.z > 7);

        // Pen covers x 6 to 7 and z 0 to 4, and PenTop covers x 7 to 10 and z 3 to 4, walling off
        // the target cell at x 7.5, z 1.5. The grid only sees them after RecreateArea, and
        // FindPath is then expected to return an empty list.
        Block("Pen", new Vector3(6.5f, 1, 2), new Vector3(1, 2, 4));
        Block("PenTop", new Vector3(8.5f, 1, 3.5f), new Vector3(3, 2, 1));
        grid.RecreateArea();
        Assert.Empty(pathfinding.FindPath(new Vector3(1.5f, 0.25f, 1.5f), new Vector3(7.5f, 0.25f, 1.5f)));
    }

    [Fact]
    public void TheFirstGridBuildFindsTheInsideOfABlockLyingAlongXUnwalkable()
    {
        Grid grid = BuildLevel();
        // The bar covers x 0 to 3 and z 5 to 6 and is placed before Run, so it is in the first
        // grid build. A path from z 4.5 to z 6.5 must then pass around its end at x 3.5.
        Block("Bar", new Vector3(1.5f, 1, 5.5f), new Vector3(3, 2, 1));
        Run(1.1f);
        List<Node> path = grid.GetComponent<Pathfinding>().FindPath(new Vector3(1.5f, 0.25f, 4.5f), new Vector3(1.5f, 0.25f, 6.5f));
        Near(new Vector3(1.5f, 0.5f, 6.5f), path.Last().worldPosition);
        Assert.Contains(path, n => n.worldPosition.x == 3.5f);
    }
}
