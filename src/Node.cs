/*
 * Holds one grid cell's walkability, position and indices plus the A* bookkeeping (costs, parent
 * link, heap slot) that each path search writes into it.
 */
using UnityEngine;
using System;

public class Node : IHeapItem<Node> {

    public bool walkable;
    public Vector3 worldPosition;
    public int gCost;
    public int hCost;
    public int gridx;
    public int gridy;
    public int gridz;
    public Node parent;
    int heapIndex;

    public Node(bool isWalkable, Vector3 wPosition, int x, int y, int z) {
        walkable = isWalkable;
        worldPosition = wPosition;
        gridx = x;
        gridy = y;
        gridz = z;
    }

    public int fCost {
        get {
            return gCost + hCost;
        }
    }
    public int HeapIndex {
        get {
            return heapIndex;
        }
        set {
            heapIndex = value;
        }
    }

    /// <summary>
    /// Negated, so a lower fCost compares as greater, with ties broken by lower hCost; for example
    /// fCost 30 against 40 returns 1.
    /// </summary>
    public int CompareTo(Node nodeToCompare) {
        int compare = fCost.CompareTo(nodeToCompare.fCost);
        if(compare == 0) {
            compare = hCost.CompareTo(nodeToCompare.hCost);
        }
        return -compare;
    }
}
