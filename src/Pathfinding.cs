/*
 * Runs an A* search over the Grid on the same object, using the Grid's neighbour lists, a Heap
 * open set and a HashSet closed set, and returns the path as a list of nodes. Costs and parent
 * links live on the shared Node objects, so each search overwrites values left by the previous
 * one. The start and target nodes are also recorded on the Grid for gizmo drawing.
 */
using UnityEngine;
using System.Collections.Generic;
public class Pathfinding : MonoBehaviour {

    public Grid grid;
    void Awake() {
        grid = GetComponent<Grid>();

    }
	public List<Node> FindPath (Vector3 startPos, Vector3 targetPos) {
        Node startPosition = grid.NodeFromWorldPoint(startPos);
        Node targetPosition = grid.NodeFromWorldPoint(targetPos);

        grid.setStartPositionForGizmo(startPosition);
        grid.setTargetPositionForGizmo(targetPosition);

        // An unwalkable target falls back to the node half a unit toward -z and then to the first
        // walkable neighbour of that node; if that fallback node is unwalkable, the search returns
        // an empty list.
        if (!targetPosition.walkable) {
            if (grid.NodeFromWorldPoint(targetPos + Vector3.back * .5f).walkable) {
                targetPosition = grid.NodeFromWorldPoint(targetPos + Vector3.back * .5f);
            } else {
                return new List<Node>();
            }

            foreach(Node n in grid.GetNeighbors(targetPosition)) {
                if (n.walkable) {
                    targetPosition = n;
                    break;
                }
            }
        }      

        // Capacity is the grid's total node count.
        Heap<Node> openSet = new Heap<Node>(grid.MaxGridSize());
        HashSet<Node> closedSet = new HashSet<Node>();
        openSet.Add(startPosition);

        startPosition.gCost = 0;
        startPosition.hCost = 0;


        while (openSet.Count > 0) {
            //with the heap this is O(logn) 
            Node node = openSet.RemoveFirst();

            closedSet.Add(node);

            if(node == targetPosition) {
                return RetracePath(startPosition, targetPosition);
            }

            //Checks if the node in the 27 grid nodes can be reached. If so then do some checks to see if its the one with the least cost
            foreach (Node neighbor in grid.GetNeighbors(node)) {
                if (!neighbor.walkable || closedSet.Contains(neighbor) || HardCorner(node, neighbor)) {
                    continue;
                }

                int dist = node.gCost + GetDistance(node, neighbor);
                // The open-set check matters because gCost values persist from earlier searches: a
                // node not yet in this search's open set takes the new cost even when its stale
                // gCost is lower.
                if (dist < neighbor.gCost || !openSet.Contains(neighbor)) {
                    neighbor.gCost = dist;
                    //0.5 so it works better
                    neighbor.hCost = Mathf.RoundToInt(.5f * GetDistance(neighbor, targetPosition));
                    
                    neighbor.parent = node;

                    if (!openSet.Contains(neighbor)) {
                        openSet.Add(neighbor);
                    } else {
                        openSet.UpdateItem(neighbor);
                    }
                }
            }
        }

        // Reached when the open set empties without reaching the target.
        return new List<Node>();
	}

    //Check diagonal walls to prevent enemies from going through walls. This prevents it
    bool HardCorner(Node Center, Node Corner) {
        // Only moves that change both x and z are diagonal; for those, a walkableMask collider
        // within one unit of the corner node toward the centre, along x or along z, blocks the
        // move.
        if (Center.gridx == Corner.gridx || Center.gridz == Corner.gridz)
            return false;
        Vector3 distance = Center.worldPosition - Corner.worldPosition;
        if (Physics.Raycast(Corner.worldPosition, Vector3.right * distance.x, 1,  grid.walkableMask) || Physics.Raycast(Corner.worldPosition, Vector3.forward * distance.z, 1, grid.walkableMask)) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The returned list runs from the first step to end and excludes start; if start equals end it
    /// is empty.
    /// </summary>
    List<Node> RetracePath(Node start, Node end) {
        //start at the end and go up the parent tree to get the path
        List<Node> path = new List<Node>();
        Node cNode = end;
        while (cNode != start) {
            path.Add(cNode);
            cNode = cNode.parent;
        }   
        path.Reverse();
        return path;
    }

    //Diagonal moves are 1.4 now instead of 10. 
    int GetDistance(Node A, Node B) {
        int distanceX = Mathf.Abs(A.gridx - B.gridx);
        int distanceZ = Mathf.Abs(A.gridz - B.gridz);
        int distanceY = Mathf.Abs(A.gridy - B.gridy);

        // Example: dx 3, dz 1, dy 2 gives 14*1 + 10*2 + 40*2 = 114, so each layer change costs 40.
        if (distanceX > distanceZ)
            return 14 * distanceZ + 10 * (distanceX - distanceZ) + (40 * distanceY);

        return 14 * distanceX + 10 * (distanceZ - distanceX) + (40 * distanceY);
    }
}
