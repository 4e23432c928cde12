using UnityEngine;
using UnityEngine.AI; //needed for navmeshagent

public class BasicNavigationController : MonoBehaviour
{
    //shadowMask and floorMask control all of the raycasting that is needed in order
    //to mark and observe the navmesh, shadowmask controlls what layers shadows are on
    //while floor is everything that is needed in order to land on a shadow from the jump up
    public LayerMask shadowMask;
    public LayerMask floorMask;
    public LayerMask glassMask;

    //value used to decide how far the player will jump, can be changed in the editor as well as its associated constant jump speed value
    public float maxJumpDistance = 3.0f;
    public float jumpErrorTol = 0.05f;
    public float jumpSpeed = 1.0f;
    public float XYJumpAdjustment = 0.5f;

    //agent is the regular player agent, ghost agent is a workaround to test pathing after jump up to shadow points
    //paths are set after this test is done first for player and then a ghost path is drawn in order to test things
    //NOTE: since jump up has player agent failing on purpose problems on the agent may arise if this is not handled correctly
    private NavMeshAgent agent;
    private NavMeshAgent ghostAgent;
    private NavMeshPath path;
    private NavMeshPath ghostPath;
    

    //these are used to track state and enable/disable agent appropriatley
    //shadowMove and jumpLink are practically toggles used to enable or disable player agent so it can jump
    private bool onJumpLink;
    private bool onShadow; 
    private bool onBox;
    private bool shadowMove;
    private bool aboveFloor;
    private bool pathRequiresJump;
    private bool pathAfterJump;

    //used for jumping boolean and movement. destAfterJump is used to set the expected player target after jump up is seccessful
    private Vector3 destAfterJump;
    private Vector3 savedMoveTarget;
    private Vector3 moveTarget;

    //used to store shadow box information after walking on them
    private GameObject shadow;
    private GameObject box;

    //this is used for the galileo mechanic, as the box or shadow moves, applies this deltaVector to the gameObject walking on top of it
	private Transform objectUnderAgent;
	private Vector3 oldObjectUnderAgentPos;
    private Vector3 moveAdjustment;

    // Use this for initialization
    void Start() {
        agent = transform.GetComponent<NavMeshAgent>();
        ghostAgent = GameObject.Find("GhostPlayer").GetComponent<NavMeshAgent>();
        path = new NavMeshPath();
        ghostPath = new NavMeshPath();

        onJumpLink = false;
        onShadow = false;
        onBox = false;
        shadowMove = false;
        moveTarget = Vector3.zero;
        savedMoveTarget = Vector3.zero;
        shadow = null;
        box = null;
        aboveFloor = true;
        pathRequiresJump = false;
        pathAfterJump = false;
        destAfterJump = Vector3.zero;
        // The ghost agent is enabled only briefly inside FindPathNearJump to test a route.
        ghostAgent.enabled = false;
		oldObjectUnderAgentPos = transform.position;
		objectUnderAgent = transform;
        moveAdjustment = Vector3.zero;
        
    }

    // Update is called once per frame
    void Update()
    {

        UpdateBools();
        // The agent is switched off for jumps because the jump moves the transform directly,
        // outside the navmesh.
        if (pathRequiresJump && Vector3.Distance(moveTarget, transform.position) <= maxJumpDistance)
        {
            agent.enabled = false;
            // Jumps up when the target is higher, otherwise jumps down; equal heights count as
            // down.
            if (transform.position.y - moveTarget.y < 0)
            {
                JumpUp();
            }
            else
            {
                JumpDown();
            }
        }
        else if (pathAfterJump)
        {
            agent.enabled = true;
            agent.SetDestination(destAfterJump);
            pathAfterJump = false;
            destAfterJump = Vector3.zero;
        }
        else if (shadowMove)
        {
            MoveShadow();
        }
        else
        {
            // Default frame: carry the player along with a moving surface and push it back from
            // nearby walls.
            transform.position = transform.position + moveAdjustment;
        }
    }

    public void SetPlayerTarget(RaycastHit hit)
    {
        if(hit.collider.tag == "Box")
        {
            // Moving between shadows and boxes does not use the agent; MoveShadow steers the
            // player straight there.
            if (onBox || onShadow)
            {
                pathRequiresJump = false;
                shadowMove = true;
                agent.enabled = false;
                moveTarget = hit.point + Vector3.up * 0.5f*agent.height;

            }
            else
            {
                // Casts from one unit above the clicked box point, so a shadow below it within
                // 1.25 units counts.
                Ray down = new Ray(hit.point + Vector3.up, Vector3.down);

                if(Physics.Raycast(down, 2.25f, shadowMask.value))
                {
                    pathRequiresJump = true;
                    shadowMove = false;
                    agent.enabled = true;
                    agent.SetDestination(hit.point);
                    // Aims at the top of the clicked object plus one agent height; the jump starts
                    // once the agent is within maxJumpDistance.
                    moveTarget = new Vector3(hit.point.x, hit.transform.position.y, hit.point.z);
                    moveTarget = moveTarget + Vector3.up*agent.height;

                }
                

                

            }
        }
        else if(hit.collider.tag == "Shadow")
        {
            if (onShadow || onBox)
            {
                pathRequiresJump = false;
                shadowMove = true;
                agent.enabled = false;
                moveTarget = hit.point + Vector3.up * agent.height * 0.5f;

            }
            else
            {
                
                Ray down = new Ray(hit.point, Vector3.down);

                if (Physics.Raycast(down, 1.5f, floorMask.value))
                {
                    pathRequiresJump = true;
                    shadowMove = false;
                    agent.enabled = true;
                    agent.destination = hit.point;
                    moveTarget = new Vector3(hit.point.x, hit.transform.position.y, hit.point.z);
                    moveTarget = moveTarget + Vector3.up * agent.height;
                    

                }
            }
        }
        else
        {
            //normal floor path does not need to worry about this
            if(onShadow || onBox)
            {
                // Targets within 3 units jump straight down; farther targets first walk toward a
                // launch point on the ghost's route.
                if (Vector3.Distance(transform.position, hit.point) < 3.0f)
                {
                    // Casts from one unit above the clicked point, so floor must lie within half a
                    // unit below it.
                    Ray up = new Ray(hit.point + Vector3.up, Vector3.down);

                    if (Physics.Raycast(up, 1.5f, floorMask.value))
                    {
                        pathRequiresJump = true;
                        shadowMove = false;
                        agent.enabled = false;
                        moveTarget = new Vector3(hit.point.x, hit.transform.position.y, hit.point.z);
                        moveTarget = moveTarget + Vector3.up * agent.height;
                    }
                }
                else
                {
                    FindPathNearJump(hit);
                }
                
            }
            
            else if (!onShadow && !onBox)
            {
                agent.enabled = true;
                bool pathFound = agent.CalculatePath(hit.point, path);
                if (pathFound && path.status == NavMeshPathStatus.PathComplete)
                {
                    
                    pathRequiresJump = false;
                    shadowMove = false;
                    agent.enabled = true;
                    agent.destination = hit.point;

                }
            }
        }
        
    }

    //This function is called when the user selects a jump up point but is not jump below it is much more forgiving as it has a head start
    private void FindPathNearJump(RaycastHit hit)
    {
        // fancy stuff to guide the NavMeshAgent
        Vector3 dir = (hit.point - transform.position).normalized;
        // The vertical part is scaled by the jump range, so the launch point is tilted toward the
        // target height.
        Vector3 dir2 = new Vector3(dir.x, (hit.point.y - agent.transform.position.y) / maxJumpDistance, dir.z).normalized;
        // For example, with maxJumpDistance 3 and level ground, the launch point is 3 units toward
        // the click, half an agent height up.
        Vector3 launchPoint = agent.transform.position + dir2 * maxJumpDistance + Vector3.up * agent.height * 0.5f;

        ghostAgent.enabled = true;
        ghostAgent.Warp(launchPoint);

        bool pathFound = ghostAgent.CalculatePath(hit.point, ghostPath);
        // The ghost is switched off right after the test so it never drifts on the navmesh.
        ghostAgent.enabled = false;

       
        if (pathFound && ghostPath.status == NavMeshPathStatus.PathComplete)
        {
            

            pathRequiresJump = true;
            pathAfterJump = true;
            shadowMove = false;
            agent.enabled = false;
            moveTarget = launchPoint;
            destAfterJump = hit.point + Vector3.up * agent.height * 0.5f;

        }

    }
    // Toggles the bools. This function should allow us to not have to get rid of as many tests
    void UpdateBools()
    {
        // check if on the floor
        RaycastHit hitInfo;
        Ray floorRay = new Ray(transform.position, Vector3.down);
		if (Physics.Raycast(floorRay, out hitInfo, 2.0f, floorMask.value))
		{
			// While the same floor object stays underneath, its movement since the last frame is
			// passed on to the player.
			if(objectUnderAgent != null && hitInfo.transform.gameObject == objectUnderAgent.gameObject){
				moveAdjustment = objectUnderAgent.position - oldObjectUnderAgentPos;
				oldObjectUnderAgentPos = objectUnderAgent.position;


            }
			else{
                // Landing on a new object adds no movement on the first frame, which avoids a jump
                // by the new object's offset.
                moveAdjustment = Vector3.zero;
				objectUnderAgent = hitInfo.transform;
				oldObjectUnderAgentPos = objectUnderAgent.position;
                
                
            }
			
		}else{
            moveAdjustment = Vector3.zero;
        }
        //push the player away from floor geometry that is too close on the sides
        RaycastHit hitInfo2;
        Ray right = new Ray(transform.position, Vector3.right);
        Ray left = new Ray(transform.position, Vector3.left);
        Ray forward = new Ray(transform.position, Vector3.forward);
        Ray back = new Ray(transform.position, Vector3.back);

        float deltaX = 0;
        float deltaZ = 0;
        if (Physics.Raycast(right, out hitInfo2, 0.5f, floorMask.value))
        {
            // Each side hit pushes the player out until it is 0.5 from the wall; e.g. a wall 0.3
            // to the right gives deltaX -0.2.
            deltaX += -(0.5f - Mathf.Abs(hitInfo2.point.x - transform.position.x));
            Debug.Log(deltaX);
        }
        if (Physics.Raycast(left, out hitInfo2, 0.5f, floorMask.value))
        {
            deltaX += 0.5f - Mathf.Abs(hitInfo2.point.x - transform.position.x);
            Debug.Log(deltaX);
        }
        if (Physics.Raycast(forward, out hitInfo2, 0.5f, floorMask.value))
        {
            deltaZ += -(0.5f - Mathf.Abs(hitInfo2.point.z - transform.position.z));
            Debug.Log(deltaZ);
        }
        if (Physics.Raycast(back, out hitInfo2, 0.5f, floorMask.value))
        {

            deltaZ += 0.5f - Mathf.Abs(hitInfo2.point.z - transform.position.z);
            Debug.Log(deltaZ);
        }
        moveAdjustment = new Vector3(moveAdjustment.x + deltaX, moveAdjustment.y, moveAdjustment.z + deltaZ);
        

        // check if on a shadow
        RaycastHit hitInfo3;
        Ray shadowRay = new Ray(transform.position, Vector3.down);

        // Only a 1 unit ray, so the player must stand close on a shadow or box to count as on it.
        if (Physics.Raycast(shadowRay, out hitInfo3, 1.0f, shadowMask.value)) {

            if (hitInfo3.collider.tag == "Box")
            {
                onShadow = false;
                onBox = true;
                box = hitInfo3.collider.gameObject;

            }
            else if(hitInfo3.collider.tag == "Shadow")
            {
                onShadow = true;
                onBox = false;
                shadow = hitInfo3.collider.gameObject;
                
            }
            
        }
        else
        {
            onShadow = false;
            onBox = false;
            shadow = null;
            box = null;
            

        }

    }
    //This function allows the player to move itself around shadows and boxes
    void MoveShadow()
    {
        if (Vector3.Distance(transform.position, moveTarget) < 0.1f)
        {
            shadowMove = false;
        }
        else
        {
            // get stats ready
            Vector3 diff = moveTarget - transform.position;
            // The step distance follows the agent's speed even though the agent is disabled during
            // this move.
            Vector3 change = diff.normalized * Time.deltaTime * agent.speed;

            Ray glassCollisionRay = new Ray(transform.position, diff);
            if (Physics.Raycast(glassCollisionRay, change.magnitude + agent.radius, glassMask.value))
            {
                //There is a pane of glass in the way! Stop moving!
                shadowMove = false;
            }

            // if the player has no pane of glass in the way!
            if (shadowMove)
            {

                //if the player should jump so it can go to the next shadow it needs to before moveing
                Ray raycastShadowJump = new Ray(transform.position, new Vector3(diff.x, 0, diff.z));
                RaycastHit hitInfo2;

                // A jump is chosen only when there is a height difference over 0.5 and a shadow
                // lies ahead within reach.
                if (Mathf.Abs(transform.position.y - moveTarget.y) > 0.5f && Physics.Raycast(raycastShadowJump, out hitInfo2, change.magnitude + maxJumpDistance, shadowMask.value))
                {

                    savedMoveTarget = moveTarget;
                    moveTarget = new Vector3(hitInfo2.point.x, hitInfo2.transform.position.y + agent.height * 0.5f + 0.5f, hitInfo2.point.z);
                    pathRequiresJump = true;

                }



                Ray floorFront = new Ray(transform.position + change, Vector3.down);

                Ray floorFrontTwo = new Ray(transform.position + change * 2, Vector3.down);
                RaycastHit hitInfo;

                // friendly checks to see if player can move under the shadow safely
                //adds movement on X and Y and later one Z, adding all to keep the player from magnetting itself to the deeper corner of the cube:(
                if (Physics.Raycast(floorFront, 0.75f, floorMask.value))
                {
                    transform.position += new Vector3(change.x, 0, change.z);
                }
                else if (Physics.Raycast(floorFrontTwo, 0.75f, floorMask.value))
                {
                    transform.position += new Vector3(change.x, 0, change.z);
                }
                else if(Mathf.Abs(transform.position.y - moveTarget.y) > 0.5f && Physics.Raycast(floorFront, out hitInfo, 0.75f + agent.height, floorMask.value))
                {

                    savedMoveTarget = moveTarget;
                    diff = new Vector3(diff.x, 0, diff.z).normalized * 0.5f;
                    moveTarget = new Vector3(transform.position.x + diff.x, hitInfo.transform.position.y + agent.height * 0.5f + 0.5f, transform.position.z + diff.z);
                    pathRequiresJump = true;

                }
               
            }


        }
    }

    void JumpDown()
    {
        Vector3 diff = moveTarget - transform.position;
        // Down jumps cover the horizontal distance first at full rate, then the drop, so the
        // player does not fall into the ledge's edge.
        if(Mathf.Abs(diff.x) > jumpErrorTol || Mathf.Abs(diff.z) > jumpErrorTol)
        {
            Vector3 change = diff.normalized * Time.deltaTime * agent.speed * jumpSpeed;
            transform.position += new Vector3(change.x, change.y*XYJumpAdjustment, change.z);
        }
        else if (Mathf.Abs(diff.y) > jumpErrorTol)
        {
            Vector3 change = diff.normalized * Time.deltaTime * agent.speed * jumpSpeed;
            transform.position += new Vector3(change.x*XYJumpAdjustment, change.y, change.z*XYJumpAdjustment);
        }
        else
        {
            transform.position = moveTarget;
            pathRequiresJump = false;
            // Restores the target saved by MoveShadow; if none was saved it becomes Vector3.zero.
            moveTarget = savedMoveTarget;
            savedMoveTarget = Vector3.zero;
        }

    }

    void JumpUp()
    {
        Vector3 diff = moveTarget - transform.position;
        // Up jumps rise first and then move across, so the player clears the ledge before stepping
        // onto it.
        if (Mathf.Abs(diff.y) > jumpErrorTol)
        {
            Vector3 change = diff.normalized * Time.deltaTime * agent.speed * jumpSpeed;
            transform.position += new Vector3(change.x * XYJumpAdjustment, change.y, change.z * XYJumpAdjustment);
        }
        else if (Mathf.Abs(diff.x) > jumpErrorTol || Mathf.Abs(diff.z) > jumpErrorTol)
        {
            Vector3 change = diff.normalized * Time.deltaTime * agent.speed * jumpSpeed;
            transform.position += new Vector3(change.x, change.y*XYJumpAdjustment, change.z);
        }
        else
        {
            transform.position = moveTarget;
            pathRequiresJump = false;
            moveTarget = savedMoveTarget;
            savedMoveTarget = Vector3.zero;
        }

    }

}
