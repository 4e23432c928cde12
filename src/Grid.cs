/*
 * Builds a 3D grid of nodes over a box centred on this object and marks each node walkable using
 * short raycasts against walkableMask. It also answers the lookups a path search needs: the node
 * under a world point, a node's neighbours and the total node count. Start only computes the cell
 * counts and schedules Create one second later, so grid stays null until then and
 * NodeFromWorldPoint, GetNeighbors and RecreateArea need Create to have run. RecreateArea reruns
 * the walkability test on the existing nodes, and the two gizmo setters only record nodes for
 * OnDrawGizmos to highlight.
 */
using UnityEngine;
using System.Collections.Generic;

public class Grid : MonoBehaviour {
    //Each node is a region

    public LayerMask walkableMask;
    /// <summary>
    /// Full size of the box in world units; x and z are split into cells of nodeDiameter, y into
    /// layers one unit tall.
    /// </summary>
    public Vector3 gridWorldSize;
    public float nodeRadius;
    Node[,,] grid;

    float nodeDiameter;
    int gridSizeX, gridSizeY, gridSizeZ;

    RaycastHit hit;
    RaycastHit hit2;

    Node startPosition;
    Node targetPosition;
    // Use this for initialization
    void Start () {
        nodeDiameter = nodeRadius * 2;
        gridSizeX = Mathf.RoundToInt(gridWorldSize.x / nodeDiameter);
        // Layers are one unit tall regardless of nodeRadius; for example gridWorldSize (20, 4, 20)
        // with nodeRadius 0.5 gives 20 by 4 by 20 nodes.
        gridSizeY = Mathf.RoundToInt(gridWorldSize.y / 1f);
        gridSizeZ = Mathf.RoundToInt(gridWorldSize.z / nodeDiameter);
        Invoke("Create", 1.0f);
        
    }

    public void RecreateArea() {
        Node start = NodeFromWorldPoint(transform.position);
        // Integer division, so a size of 20 gives 10 and a size of 5 gives 2; the loops span
        // offsets from minus to plus that radius around the node at this object's position.
        int xRadius = (int)Mathf.Ceil(gridSizeX / 2);
        int yRadius = (int)Mathf.Ceil(gridSizeY / 2);
        int zRadius = (int)Mathf.Ceil(gridSizeZ / 2);
        for (int x = -xRadius; x <= xRadius; x++) {
            for (int y = -yRadius; y <= yRadius; y++) {
                for (int z = -zRadius; z <= zRadius; z++) {
                    int checkX = start.gridx + x;
                    int checkY = start.gridy + y;
                    int checkZ = start.gridz + z;
                    // Offsets that fall outside the grid are skipped, so the scan is clipped at
                    // the edges.
                    if (checkX >= 0 && checkX < gridSizeX && checkY >= 0 && checkY < gridSizeY && checkZ >= 0 && checkZ < gridSizeZ) {
                        Vector3 pos = grid[checkX, checkY, checkZ].worldPosition;
                        // Same test as Create, chained with short-circuit &&; the point comparison
                        // has to stay before the two side rays, because those rays overwrite hit
                        // and hit2 with their own results.
                        grid[checkX, checkY, checkZ].walkable = (Physics.Raycast(pos, Vector3.down, out hit, 1, walkableMask)
                                                                && Physics.Raycast(pos + Vector3.up, Vector3.down, out hit2, 2, walkableMask)
                                                                && hit.point == hit2.point
                                                                && !Physics.Raycast(pos + Vector3.forward, Vector3.back, out hit, 1, walkableMask)
                                                                && !Physics.Raycast(pos + Vector3.right, Vector3.left, out hit2, 1, walkableMask));
                    }
                }
            }
        }
    }

    void Create() {
        grid = new Node[gridSizeX, gridSizeY, gridSizeZ];
        // Half a cell on x and z, and half of the one-unit layer on y.
        Vector3 bottomLeft = transform.position - Vector3.right * gridWorldSize.x / 2 - Vector3.up * gridWorldSize.y / 2 - Vector3.forward * gridWorldSize.z / 2 + new Vector3(nodeRadius, .5f, nodeRadius);
        for (int x = 0; x < gridSizeX; ++x)
            for (int y = 0; y < gridSizeY; ++y)
                for (int z = 0; z < gridSizeZ; ++z) {
                    Vector3 worldPoint = bottomLeft + Vector3.right * (x * nodeDiameter) + Vector3.up * (y * 1f) + Vector3.forward * (z * nodeDiameter);
                    bool walk = false;
                    // A node is walkable when floor lies within one unit below its centre, the
                    // first hit from one unit above is that same floor point so nothing sits over
                    // the node, and no walkableMask collider lies within one unit on its +z or +x
                    // side.
                    if (Physics.Raycast(worldPoint, Vector3.down, out hit, 1, walkableMask)
                        && Physics.Raycast(worldPoint + Vector3.up, Vector3.down, out hit2, 2, walkableMask)
                        && !Physics.Raycast(worldPoint + Vector3.forward, Vector3.back, 1, walkableMask)
                        && !Physics.Raycast(worldPoint + Vector3.right, Vector3.left, 1, walkableMask)) {
                        walk = hit.point == hit2.point;
                    }
                    grid[x, y , z] = new Node(walk, worldPoint, x, y ,z);
                }
    }

    public int MaxGridSize() {
        return gridSizeX * gridSizeY * gridSizeZ;
    }

    /// <summary>
    /// Maps a world point to the nearest node relative to this object's position; for example width
    /// 20 with 20 cells and local x 3.2 gives (3.2 + 10) / 20 = 0.66, then round(19 * 0.66) = 13.
    /// </summary>
    public Node NodeFromWorldPoint(Vector3 worldPosition) {
        worldPosition -= transform.position;
        

        float percentX = (worldPosition.x + gridWorldSize.x / 2) / gridWorldSize.x;
        float percentY = (worldPosition.y + gridWorldSize.y / 2) / gridWorldSize.y;
        float percentZ = (worldPosition.z + gridWorldSize.z / 2) / gridWorldSize.z;
        
        // Clamping sends points outside the box to the nearest edge node instead of indexing out
        // of range.
        percentX = Mathf.Clamp01(percentX);
        percentY = Mathf.Clamp01(percentY);
        percentZ = Mathf.Clamp01(percentZ);

        int x = Mathf.RoundToInt((gridSizeX - 1) * percentX);
        int y = Mathf.RoundToInt((gridSizeY - 1) * percentY);
        int z = Mathf.RoundToInt((gridSizeZ - 1) * percentZ);


        return grid[x, y, z];
    }

    public void setStartPositionForGizmo(Node node) {
        startPosition = node;
    }

    public void setTargetPositionForGizmo(Node node) {
        targetPosition = node;
    }

    /// <summary>
    /// Returns up to 16 nodes: the 8 horizontal neighbours in the same layer plus the 4 straight
    /// horizontal steps into the layer above and the 4 into the layer below.
    /// </summary>
    public List<Node> GetNeighbors(Node node) {
        List<Node> neighbors = new List<Node>();
        for (int x = -1; x <= 1; ++x) {
            for (int y = -1; y <= 1; ++y) {
                for (int z = -1; z <= 1; ++z) {
                    // Skips the node itself and straight up or down moves.
                    if (x == 0 && z == 0)
                        continue;
                    // Skips moves that change x, y and z together.
                    if (x != 0 && z != 0 && y != 0)
                        continue;

                    int checkX = node.gridx + x;
                    int checkY = node.gridy + y;
                    int checkZ = node.gridz + z;

                    if (checkX >= 0 && checkX < gridSizeX && checkY >= 0 && checkY < gridSizeY && checkZ >= 0 && checkZ < gridSizeZ) {
                        neighbors.Add(grid[checkX, checkY, checkZ]);
                    }

                }
            }
        }

        return neighbors;
    }
    
    /// <summary>
    /// Draws the box outline, then walkable nodes in blue and the last start and target nodes in
    /// red, each cube shrunk by 0.1 so neighbours stay distinct.
    /// </summary>
    void OnDrawGizmos() {
        Gizmos.DrawWireCube(transform.position, gridWorldSize);
        if (grid != null) {
            Gizmos.color = Color.blue;
            foreach (Node n in grid) {
                if(n.walkable)
                Gizmos.DrawCube(n.worldPosition, Vector3.one * (nodeDiameter - .1f));
            }
            Gizmos.color = Color.red;
            if(startPosition != null)
            Gizmos.DrawCube(startPosition.worldPosition, Vector3.one * (nodeDiameter - .1f));
            if(targetPosition != null)
            Gizmos.DrawCube(targetPosition.worldPosition, Vector3.one * (nodeDiameter - .1f));
        }
        
    }
}
