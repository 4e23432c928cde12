/*
 * Pushes the block back out of shadowMask geometry along one axis chosen by rayDirection and asks
 * the Grid to recompute walkability once the block has come to rest. FixedUpdate casts a single
 * three-unit ray in that direction and, when the hit lies within RadiusToEdge, moves the block so
 * its edge sits 0.05 from the surface. Update compares positions between frames to detect when the
 * block stops. The Grid comes from the Pathfinding component on the object named Astar.
 */
using UnityEngine;

public class PushableBlockV2 : MonoBehaviour {

    public LayerMask shadowMask;
    public float RadiusToEdge;

    /// <summary>
    /// Unitialized has no case in FixedUpdate, so a block left on it is never moved by these rays.
    /// </summary>
    public enum RayDirection { Unitialized, PosX, NegX, PosY, NegY, PosZ, Negz };
    public RayDirection rayDirection;
    /// <summary>
    /// Hit is scratch for the current cast; the per-direction fields keep the last hit in that
    /// direction, and pZ is read again by the PosZ fallback.
    /// </summary>
    RaycastHit Hit;
    RaycastHit nX;
    RaycastHit pX;
    RaycastHit nY;
    RaycastHit pY;
    RaycastHit nZ;
    RaycastHit pZ;

    Vector3 lastPosForRepath;
    Vector3 previousPos;
    float intervalCheck;
    Grid grid;

    bool hasMoved;

    public int radiusForGrid = 3;
    // Use this for initialization
    void Start() {
        lastPosForRepath = transform.position;
        previousPos = transform.position;
        grid = GameObject.Find("Astar").GetComponent<Pathfinding>().grid;
        hasMoved = false;
    }

    // Update is called once per frame
    void FixedUpdate() {
        switch (rayDirection) {
            case RayDirection.NegX:
                if (Physics.Raycast(transform.position, Vector3.left, out Hit, 3, shadowMask)) {
                    Debug.DrawRay(transform.position, Vector3.left, Color.red, 1);
                    if (Hit.point.x - transform.position.x >= -RadiusToEdge) {
                        float newX = transform.position.x + RadiusToEdge + (Hit.point.x - transform.position.x) + .05f;
                        transform.position = new Vector3(newX, transform.position.y, transform.position.z);
                    }
                    nX = Hit;
                }
                break;
            case RayDirection.PosX:
                if (Physics.Raycast(transform.position, Vector3.right, out Hit, 3, shadowMask)) {
                    Debug.DrawRay(transform.position, Vector3.right, Color.red, 1);
                    // Mirrors NegX. With a radius of 0.5 and a hit 0.3 toward +x, x falls by 0.25,
                    // leaving the edge 0.05 from the surface.
                    if (Hit.point.x - transform.position.x <= RadiusToEdge) {
                        float newX = transform.position.x - RadiusToEdge + (Hit.point.x - transform.position.x) - .05f;
                        transform.position = new Vector3(newX, transform.position.y, transform.position.z);
                    }
                    pX = Hit;
                }
                break;
            case RayDirection.NegY:
                // Keeps the block above a floor: with radius 0.5 and a floor 0.4 below the centre,
                // y rises by 0.15.
                if (Physics.Raycast(transform.position, Vector3.down, out Hit, 3, shadowMask)) {
                    Debug.DrawRay(transform.position, Vector3.down, Color.red, 1);
                    if (Hit.point.y - transform.position.y >= -RadiusToEdge) {
                        float newY = transform.position.y + RadiusToEdge + (Hit.point.y - transform.position.y) + .05f;
                        transform.position = new Vector3(transform.position.x, newY, transform.position.z);
                    }
                    nY = Hit;
                }
                break;
            case RayDirection.PosY:
                if (Physics.Raycast(transform.position, Vector3.up, out Hit, 3, shadowMask)) {
                    Debug.DrawRay(transform.position, Vector3.up, Color.red, 1);
                    if (Hit.point.y - transform.position.y <= RadiusToEdge) {
                        float newY = transform.position.y - RadiusToEdge + (Hit.point.y - transform.position.y) - .05f;
                        transform.position = new Vector3(transform.position.x, newY, transform.position.z);
                    }
                    pY = Hit;
                }
                break;
            case RayDirection.Negz:
                if (Physics.Raycast(transform.position, Vector3.back, out Hit, 3, shadowMask)) {
                    Debug.DrawRay(transform.position, Vector3.back, Color.red, 1);
                    if (Hit.point.z - transform.position.z >= -RadiusToEdge) {
                        float newZ = transform.position.z + RadiusToEdge + (Hit.point.z - transform.position.z) + .05f;
                        transform.position = new Vector3(transform.position.x, transform.position.y, newZ);
                    }
                    nX = Hit;
                }
                break;
            case RayDirection.PosZ:
                if (Physics.Raycast(transform.position, Vector3.forward, out Hit, 3, shadowMask)) {
                    Debug.DrawRay(transform.position, Vector3.forward, Color.red, 1);
                    if (Hit.point.z - transform.position.z <= RadiusToEdge) {
                        // Mirrors Negz, as PosX mirrors NegX.
                        float newZ = transform.position.z - RadiusToEdge + (Hit.point.z - transform.position.z) - .05f;
                        transform.position = new Vector3(transform.position.x, transform.position.y, newZ);
                    }
                    pZ = Hit;
                } else if(pZ.transform != null){
                    if (Physics.Raycast(transform.position, Vector3.back, out Hit, 3, shadowMask) && pZ.transform.gameObject == Hit.transform.gameObject){
                        
                        float newZ = Hit.point.z - 1 - RadiusToEdge - .05f;
                        transform.position = new Vector3(transform.position.x, transform.position.y, newZ);
                        pZ = Hit;
                    }

                }
                break;
        }

    }

    void Update() {
        
        // hasMoved turns true on the first frame the position differs from the previous frame and
        // stays true afterwards.
        if (hasMoved == false && transform.position != previousPos) {
            hasMoved = true;
            lastPosForRepath = transform.position;
        }
        // From then on, every frame whose position matches the previous frame's rebuilds the area
        // around the Grid's centre.
        if (hasMoved == true && transform.position == previousPos) {
            grid.RecreateArea();
            grid.RecreateArea();
        }

        previousPos = transform.position;
    }
}
