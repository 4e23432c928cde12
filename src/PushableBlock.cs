/*
 * Keeps the block from overlapping shadowMask geometry on its -x side and, once the block settles
 * after moving, has the Grid recompute walkability.
 */
using UnityEngine;

public class PushableBlock : MonoBehaviour {

    public LayerMask shadowMask;
    public float RadiusToEdge;
    RaycastHit nowNegativeX;
    Vector3 preNegativeX;

    Vector3 lastPosForRepath;
    Vector3 previousPos;
    float intervalCheck;
    Grid grid;
    // Use this for initialization
    void Start () {
	    preNegativeX = Vector3.zero;
        lastPosForRepath = transform.position;
        previousPos = transform.position;
        intervalCheck = Time.time + 0.5f;
        // Takes the Grid from the Pathfinding component on the object named Astar; that reference
        // is assigned in Pathfinding's Awake.
        grid = GameObject.Find("Astar").GetComponent<Pathfinding>().grid;
    }
	
	// Update is called once per frame
	void FixedUpdate () {
	    if(Physics.Raycast(transform.position, Vector3.left, out nowNegativeX, 3, shadowMask)) {
            Debug.DrawRay(transform.position, Vector3.left, Color.red, 1);
            // With RadiusToEdge 0.5 and a hit 0.3 to the left, x rises by 0.25, leaving the edge
            // 0.05 from the surface.
            if(nowNegativeX.point.x - transform.position.x >= -RadiusToEdge) {
                float newX = transform.position.x + RadiusToEdge + (nowNegativeX.point.x - transform.position.x) + .05f;
                transform.position = new Vector3(newX, transform.position.y, transform.position.z);
            }
            preNegativeX = nowNegativeX.point;
        }
	}

    void Update() {
        if(Time.time > intervalCheck) {
            // Checked first 0.5 s after Start and then once a second; a rebuild needs the block to
            // have moved over one unit since the last rebuild and to be where it was at the
            // previous check.
            if (Vector3.Distance(transform.position, lastPosForRepath) > 1 && previousPos == transform.position) {
                grid.RecreateArea();
                lastPosForRepath = transform.position;
                grid.RecreateArea();
            }
            previousPos = transform.position;
            intervalCheck = Time.time + 1;
        }
    }
}
