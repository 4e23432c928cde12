using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Grid-path mover: it follows A* nodes, snaps each node to the ground, pushes it off walls and
/// handles height changes with jump coroutines.
/// </summary>
public class NavigationController : MonoBehaviour
{
    public LayerMask walkableMask;      // Layer to determine if the player has hit the correct layermask
    public LayerMask wallClipMask;      // Layer to determine if we should send the player back from a wall when approached   
    public float PlayerSpeed = 8f;           // Variable to control speed of player
    public float JumpSpeed = 8f;             // Speed the player goes while JUMPING
    public float PlayerHeight = 1f;          // Height of the player
    public float PlayerRadius = 0.5f;        // Radius Player used to avoid wall
    public float DistanceTol = 0.2f;         // Distance player has to be to target to be at target
    public float JumpTol = 0.2f;             // Distance to determine when done with up/down to then do x/y toward target

    private float heightAdjustment;
    private Vector3 moveTarget;         // Target that should be moved to
    private RaycastHit hit;             // Raycast hit to take care of walkable and nonwalkable terrain
    private Rigidbody gravity;
    private state currentState;
    private GameObject belowObject;
    private Vector3 belowObjectPos;
    private Vector3 zeroYVector;
    private float edgeTol;

    private List<Node> path;            // The next path to follow
    private Pathfinding pathing;        // Pathfinding script

    // Create states for what the player is doing to control movement
    private enum state
    {
        /// <summary>
        /// The state machine goes REPATHING -&gt; MOVING -&gt; JUMPING -&gt; MOVING, and ends in
        /// NOTMOVING when the path is empty.
        /// </summary>
        UNINITIALIZED,      // Not Used Probably
        REPATHING,          // Collecting a new target, probably done by setting new path
        MOVING,             // Advancing toward a target
        NOTMOVING,          // Not doing anything
        JUMPING             // Doing the jumping from low to higher, or high to low
    };

    void Start()
    {
        moveTarget = transform.position;        // Set first move target at player position
        currentState = state.NOTMOVING;
        gravity = GetComponent<Rigidbody>();
        zeroYVector = new Vector3(1,0,1);
        edgeTol = PlayerRadius * 0.5f;
        heightAdjustment = 0.5f;
        pathing = GameObject.Find("Astar").GetComponent<Pathfinding>();
    }

    void FixedUpdate()
    {
        // Carries the player along when the platform underneath moves.
        if (belowObject)
        {
            if (belowObject.transform.position != belowObjectPos)
            {
                Vector3 toPlayer = belowObject.transform.position - belowObjectPos;
                Ray ray = new Ray(transform.position + toPlayer, Vector3.down);
                // Only upward platform motion is applied, and only if ground remains below the
                // shifted spot; downward motion is left to gravity.
                if (toPlayer.y > 0 && Physics.Raycast(ray, PlayerHeight, walkableMask))
                {
                    transform.position += toPlayer;
                }
            }
            belowObjectPos = belowObject.transform.position;
        }
    }

	void Update ()
    {
        Ray ray = new Ray(transform.position, Vector3.down);
        // Re-seeds belowObjectPos only when the ground object changes, so FixedUpdate measures the
        // delta from the last known position.
        if(Physics.Raycast(ray, out hit, PlayerHeight, walkableMask) && belowObject != hit.transform.gameObject)
        {
            belowObject = hit.transform.gameObject;
            belowObjectPos = belowObject.transform.position;
        }
        // RepathingState to Moving
        if (currentState == state.REPATHING)
        {
            if (path != null && path.Count > 0)
            {
                NextPathTarget();            
            }
            else
                currentState = state.NOTMOVING;
        }

        // Moving State Toward Target
        if (currentState == state.MOVING)
        {
            if (Vector3.Distance(transform.position, moveTarget) > DistanceTol)
            {
                MoveToTarget();
            }
            else        // Reached the target, so do the next location in path
            {
                if (path != null && path.Count > 0)
                {
                    NextPathTarget();
                }
                else
                    currentState = state.NOTMOVING;
            }
        }
    }

    // Called externally to set a path, will repath the player toward new path
    public void SetPath(List<Node> newPath)
    {
        path = newPath;
        // While jumping, the new path is stored but the jump coroutine finishes first and resumes
        // in MOVING.
        if(currentState != state.JUMPING)
            currentState = state.REPATHING;
    }

    public void SetPlayerTargetByVector(Vector3 target)
    {
        // Raises the target 0.25 so the pathfinder query starts above the ground surface.
        target += Vector3.up * 0.25f;
        // Do pathfinding here to get a path to next target
        path = 
            pathing.GetComponent<Pathfinding>().FindPath(transform.position, target);
        // An empty result leaves the current state untouched, though path is already replaced.
        if (path.Count != 0)
        {
            SetPath(path);
        }
    }

    // Called when the next target to move to is done so player will move to a new target
    private void NextPathTarget()
    {
        // Get the next target
        Node nextNode = path[0];
        // Nodes are consumed from the front, so path shrinks to empty and ends the walk.
        path.RemoveAt(0);
        moveTarget = nextNode.worldPosition;
        // Probes 2 units down from 1 above the node; a miss leaves hit from an earlier cast, so
        // the y value may be stale.
        Physics.Raycast(moveTarget + Vector3.up, Vector3.down, out hit, 2f, walkableMask);
        // Targets stand 0.5 above the ground, matching the player's centre height.
        moveTarget = new Vector3(moveTarget.x, hit.point.y + 0.5f, moveTarget.z);
        // Only x and z of the wall offset are applied; height stays from the ground probe.
        Vector3 wallOffset = ClipWallPrevent(moveTarget);
        moveTarget = new Vector3(moveTarget.x + wallOffset.x, moveTarget.y, moveTarget.z + wallOffset.z);
        if (currentState != state.JUMPING)
            currentState = state.MOVING;
    }

    // Shoot rays out to prevent the player from moving into a wall 
    private Vector3 ClipWallPrevent(Vector3 target)
    {
        // Returns an offset that pushes the target away from nearby walls on wallClipMask.
        Vector3 changeVector = Vector3.zero;                            // Vector that we use for returning the change
        RaycastHit hit;                                                 // Raycast to check for wall clipping
        // Rays used to make sure we are not too close to walls
        Ray rayRight = new Ray(target, Vector3.right);                  // East
        Ray rayLeft = new Ray(target, Vector3.left);                    // West
        Ray rayForward = new Ray(target, Vector3.forward);              // North
        Ray rayBack = new Ray(target, Vector3.back);                    // South
        Ray rayRightForward = new Ray(target, (Vector3.right + Vector3.forward).normalized);    // Northeast
        Ray rayRightBack = new Ray(target, (Vector3.right + Vector3.back).normalized);          // Southeast
        Ray rayLeftForward = new Ray(target, (Vector3.left + Vector3.forward).normalized);      // Northwest
        Ray rayLeftBack = new Ray(target, (Vector3.left + Vector3.back).normalized);            // Southwest

        // Wall hit at 0.3 with radius 0.5 and edgeTol 0.25 gives a shift of 0.75-0.3 = 0.45 away
        // from the wall.
        if (Physics.Raycast(rayRight, out hit, PlayerRadius, wallClipMask))         // Next Point close to right wall
            changeVector.x = changeVector.x - (PlayerRadius + edgeTol - Mathf.Abs(hit.point.x - target.x));
        else if (Physics.Raycast(rayLeft, out hit, PlayerRadius, wallClipMask))     // Next Point close to left wall
            changeVector.x = changeVector.x + (PlayerRadius + edgeTol - Mathf.Abs(hit.point.x - target.x));
        // Diagonals are tried only when neither the forward nor the back ray hits, and they use
        // half the clearance.
        if (Physics.Raycast(rayForward, out hit, PlayerRadius, wallClipMask))      // Next Point close to top wall
            changeVector.z = changeVector.z - (PlayerRadius + edgeTol - Mathf.Abs(hit.point.z - target.z));
        else if (Physics.Raycast(rayBack, out hit, PlayerRadius, wallClipMask))      // Next Point close to bottom wall
            changeVector.z = changeVector.z + (PlayerRadius + edgeTol - Mathf.Abs(hit.point.z - target.z));

        else if (Physics.Raycast(rayRightForward, out hit, PlayerRadius, wallClipMask))           // Next Point close to northeast wall
        {
            changeVector.x = changeVector.x - (0.5f * (PlayerRadius + edgeTol) - Mathf.Abs(hit.point.x - target.x));
            changeVector.z = changeVector.z - (0.5f * (PlayerRadius + edgeTol) - Mathf.Abs(hit.point.z - target.z));
        }
        else if (Physics.Raycast(rayRightBack, out hit, PlayerRadius, wallClipMask))     // Next Point close to southeast wall
        {
            changeVector.x = changeVector.x - (0.5f * (PlayerRadius + edgeTol) - Mathf.Abs(hit.point.x - target.x));
            changeVector.z = changeVector.z + (0.5f * (PlayerRadius + edgeTol) - Mathf.Abs(hit.point.z - target.z));
        }
        else if (Physics.Raycast(rayLeftForward, out hit, PlayerRadius, wallClipMask))      // Next Point close to northwest wall
        {
            changeVector.x = changeVector.x + (0.5f * (PlayerRadius + edgeTol) - Mathf.Abs(hit.point.x - target.x));
            changeVector.z = changeVector.z - (0.5f * (PlayerRadius + edgeTol) - Mathf.Abs(hit.point.z - target.z));
        }
        else if (Physics.Raycast(rayLeftBack, out hit, PlayerRadius, wallClipMask))     // Next Point close to southwest wall
        {
            changeVector.x = changeVector.x + (0.5f * (PlayerRadius + edgeTol) - Mathf.Abs(hit.point.x - target.x));
            changeVector.z = changeVector.z + (0.5f * (PlayerRadius + edgeTol) - Mathf.Abs(hit.point.z - target.z));
        }
        return changeVector;
    }

    // Function for moving the player toward the current target
    private void MoveToTarget()
    {
        // Direction is recomputed every frame so platform carry or wall offsets don't accumulate
        // error.
        Vector3 toTarget = moveTarget - transform.position;             // Reset direction each frame incase maintain node caused direction to change slightly
        Vector3 move = toTarget.normalized * Time.deltaTime * PlayerSpeed;      // Get a small x and z direction to move toward with normal movement
        // A height gap under 0.9 counts as flat walking; anything larger triggers a jump.
        if (Mathf.Abs(moveTarget.y - transform.position.y) < 0.9f)               // Moving same direction
        {
            // If this frame's step would overshoot the horizontal target, snap to it instead and
            // take the next node.
            if (Vector3.Distance(transform.position, transform.position + move) < Vector3.Distance(transform.position, new Vector3(moveTarget.x, transform.position.y, moveTarget.z)))
            {
                transform.position = transform.position + move;
            }
            else
            {
                transform.position = moveTarget;
                currentState = state.REPATHING;                 // Done moving to target, pick up the next one
            }
        }
        else if (moveTarget.y > transform.position.y)     // Next move toward target goes higher
        {
            currentState = state.JUMPING;
            // Gravity stays off for the whole jump so the Rigidbody doesn't fight the scripted
            // motion; both coroutines turn it back on.
            gravity.useGravity = false;                 // Don't do gravity when jumping up
            // Go to jump up code
            StartCoroutine(JumpUp(moveTarget));
        }
        else if (moveTarget.y < transform.position.y)     // Next move toward target goes lower
        {
            currentState = state.JUMPING;
            gravity.useGravity = false;                 // Don't do gravity when jumping down      
            // Go to jump down code
            StartCoroutine(JumpDown(moveTarget));
        }
    }

    // Coroutine used for when moving up in height
    private IEnumerator JumpUp(Vector3 target)
    {
        Vector3 toTarget = target - transform.position;

        // First change the y to the target y
        // Then move toward the x and z target

        bool yturn = true;                              // Used to make sure y is at target before moving toward x and z
        // Rises straight up first, then moves horizontally, so the player clears the ledge edge
        // before stepping over it.
        while (yturn || Mathf.Abs(toTarget.x) > JumpTol || Mathf.Abs(toTarget.z) > JumpTol)
        {
            if (yturn)
            {
                if(toTarget.y > JumpTol)
                {
                    transform.position = transform.position + new Vector3(0, JumpSpeed * Time.deltaTime, 0);
                }
                else
                {
                    // Snaps exactly to the target height to remove any overshoot within JumpTol.
                    transform.position = new Vector3(transform.position.x, target.y, transform.position.z);
                    yturn = false;
                }
            }
            else
            {   // Doing for x and z
                float tempx = (JumpSpeed * Time.deltaTime);
                float tempz = (JumpSpeed * Time.deltaTime);
                if (toTarget.x < 0)
                    tempx *= -1;
                if (toTarget.z < 0)
                    tempz *= -1;
                // Within tolerance, an axis takes its exact remaining distance, which avoids
                // oscillating around the target.
                if (Mathf.Abs(toTarget.x) <= JumpTol)
                    tempx = toTarget.x;
                if (Mathf.Abs(toTarget.z) <= JumpTol)
                    tempz = toTarget.z;
                transform.position = transform.position + new Vector3((tempx), 0, (tempz));
            }
            toTarget = target - transform.position;
            yield return null;
        }
        currentState = state.MOVING;
        gravity.useGravity = true;
    }

    private IEnumerator JumpDown(Vector3 target)
    {
        Vector3 toTarget = target - transform.position;

        // Going down, the player steps off horizontally first and then descends, the mirror of
        // JumpUp.
        while (Mathf.Abs(toTarget.x) > JumpTol || Mathf.Abs(toTarget.z) > JumpTol)     // Doing this for x and z
        {
            float tempx = JumpSpeed * Time.deltaTime;
            float tempz = JumpSpeed * Time.deltaTime;
            if (toTarget.x < 0)
                tempx *= -1;
            if (toTarget.z < 0)
                tempz *= -1;
            if (Mathf.Abs(toTarget.x) <= JumpTol)
                tempx = toTarget.x;
            if (Mathf.Abs(toTarget.z) <= JumpTol)
                tempz = toTarget.z;

            transform.position = transform.position + new Vector3(tempx, 0, tempz);
            toTarget = target - transform.position;
            yield return null;
        }
        while (Mathf.Abs(toTarget.y) > JumpTol)
        {
            // Descent stops within JumpTol without snapping; gravity then settles the remaining
            // gap.
            transform.position = transform.position + new Vector3(0, -JumpSpeed * Time.deltaTime, 0);
            toTarget = target - transform.position;
            yield return null;
        }

        currentState = state.MOVING;
        gravity.useGravity = true;
    }
}
