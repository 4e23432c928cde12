/*
 * Walks the character along a list of Node waypoints produced by the Pathfinding component on the
 * "Astar" object, driven by a small state machine polled in Update. REPATHING takes the next node,
 * starts docking, or goes idle; MOVING and VICTORY step toward moveTarget, and a height gap over
 * 0.75 hands off to the Jump coroutine, which ends back in REPATHING. Docking to a button runs
 * once the path is used up and ends in DOCKED, and a new path while docked runs Undocking, which
 * also returns to REPATHING. The coroutines and Update share currentState, path and moveTarget, so
 * each coroutine sets the state that stops Update from starting it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerController : MonoBehaviour {

	private enum state {UNINITIALIZED, REPATHING, MOVING, NOTMOVING, JUMPING, DOCKING, DOCKED, VICTORY};

	//Movement & Targeting vars
	public float PlayerSpeed = 6.0f;
    public GameObject cursor;
    public LayerMask walkableMask;

	public LayerMask radialMask;
    private Vector3 moveTarget;
    

    // raycasting
    private Ray ray;
    private RaycastHit hit;

    //state vars
    private state currentState;
    /// <summary>
    /// Remaining waypoints, used destructively: index 0 is the next target and is removed when
    /// taken.
    /// </summary>
    private List<Node> path;
    private Pathfinding pathing;
    private Animator animator;
    private ActivateBlocksAndLights button;
    private bool isDocking;
    private float idleTimer;
    /// <summary>
    /// Gates both target setters; VictoryDance clears it after issuing its own final path.
    /// </summary>
    private bool playerHasControl;

    //Jumping vars
    public float JumpSpeed = 3.0f;
    /// <summary>
    /// Pauses in seconds before a jump: the Animation delay comes before the jump or fall bool is
    /// set, the Math delay comes after it and before any movement.
    /// </summary>
    public float BeforeJumpUpAnimation = 0.1f;
    public float BeforeJumpUpMath = 0.25f;
    public float BeforeJumpDownAnimation = 0.12f;
    public float BeforeJumpDownMath = 0.12f;

    public AudioClip pingSound;
    public AudioClip victorySound;
    public AudioClip dockingSound;
    private AudioSource audio;


    // Use this for initialization
    void Start () {
        moveTarget = transform.position;
        currentState = state.NOTMOVING;
        pathing = GameObject.Find("Astar").GetComponent<Pathfinding>();
        animator = GetComponent<Animator>();
        isDocking = false;
        idleTimer = 0.0f;
        // The second assignment wins, so the first idle interrupt fires after one second rather
        // than 8 to 12.
        idleTimer = 1.0f;
        playerHasControl = true;
        audio = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () {
        //pathing states
        if (currentState == state.REPATHING)
        {
            if (path != null && path.Count > 0)
            {
                NextPathTarget();
            }
            else if (isDocking)
            {
                // Docking sets DOCKING before its first yield when the state is REPATHING, so this
                // branch starts the coroutine only once.
                StartCoroutine(Docking());
            }
            else
            {
                currentState = state.NOTMOVING;
                idleTimer = Random.Range(8.0f, 12.0f);
                animator.SetBool("jump_bool", false);
                animator.SetBool("move_bool", false);
                animator.SetBool("fall_bool", false);
            }
        }else if (currentState == state.DOCKED && path.Count != 0)
        {
            // Setting DOCKING first keeps this branch from calling Undock again on the next frame
            // while Undocking waits.
            currentState = state.DOCKING;
            Undock();
        }
        if (currentState == state.MOVING || currentState == state.VICTORY)
        {
            MoveToTarget();
        }

        //animation states
        if (currentState == state.NOTMOVING)
        {
            idleTimer -= Time.deltaTime;
            if (idleTimer < 0.0f)
            {
                animator.SetTrigger("interrupt trigger");
                idleTimer = Random.Range(8.0f, 12.0f);
            }
        }
        else if (currentState == state.DOCKED)
        {
            idleTimer -= Time.deltaTime;
            if (idleTimer < 0.0f)
            {
                animator.SetTrigger("interrupt dock trigger");
                idleTimer = Random.Range(5.0f, 10.0f);
            }
        }
	}

    // pathing functions
    public void SetPath(List<Node> newPath)
    {
        path = newPath;
        // While jumping or docking, the path is only stored; Jump and Undocking both end in
        // REPATHING, and the DOCKED branch in Update, so the stored path is picked up afterwards.
        if (currentState != state.JUMPING && currentState != state.DOCKING && currentState != state.DOCKED)
            currentState = state.REPATHING;
    }


    //creates the path to the target and calls SetPath to set the path
    public void SetPlayerTargetWithPing(Vector3 target)
    {
		if (playerHasControl) {
			//plus down and up to make the fact that we arent the floor going to break this
			target += Vector3.up * 0.25f;
			// The start is lowered and the target raised by 0.25 each. An empty result falls back
			// to a retry from the actual position to a point one unit higher, but only if
			// radialMask geometry lies within one unit below the target.
			path = pathing.GetComponent<Pathfinding>().FindPath(transform.position + Vector3.down * 0.25f, target);
			if (path.Count != 0){
            
				SetPath(path);
				Physics.Raycast(target, Vector3.down, out hit, 2.0f, walkableMask.value);
				// The cursor sits 0.1 above the walkable surface found within 2 units below the
				// target, turned to face along that surface's normal.
				Instantiate(cursor, hit.point + Vector3.up * 0.1f, Quaternion.LookRotation(hit.normal));

                audio.PlayOneShot(pingSound, 0.5f);
			}
			else if(Physics.Raycast(target, Vector3.down, 1.0f, radialMask.value)){
				path = pathing.GetComponent<Pathfinding>().FindPath(transform.position, target + Vector3.up);
				if(path.Count !=0){
					SetPath(path);
					Physics.Raycast(target, Vector3.down, out hit, 2.0f, walkableMask.value);
					Instantiate(cursor, hit.point + Vector3.up * 0.1f, Quaternion.LookRotation(hit.normal));

                    audio.PlayOneShot(pingSound, 0.5f);
				}
			}
		}
    }

	/// <summary>
	/// Same path search and fallback as SetPlayerTargetWithPing, without the cursor or ping sound,
	/// for targets chosen in code.
	/// </summary>
	public void SetPlayerTargetByVector(Vector3 target)
    {
		if (playerHasControl) {
			//plus down and up to make the fact that we aren't the floor going to break this
			target += Vector3.up * 0.25f;
			path = pathing.GetComponent<Pathfinding>().FindPath(transform.position + Vector3.down * 0.25f, target);
			if (path.Count != 0){
            
				SetPath(path);
				Physics.Raycast(target, Vector3.down, out hit, 2.0f, walkableMask.value);
			}
			else if(Physics.Raycast(target, Vector3.down, 1.0f, radialMask.value)){
				path = pathing.GetComponent<Pathfinding>().FindPath(transform.position, target + Vector3.up);
				if(path.Count !=0){
					SetPath(path);
					Physics.Raycast(target, Vector3.down, out hit, 2.0f, walkableMask.value);
				}
			}
		}
    }

    // repaths
    public void RecheckPath()
    {
        if (path.Count > 0)
        {
            // Lowering by 0.25 cancels the 0.25 that SetPlayerTargetByVector adds back: a final
            // node at y 1.25 is searched for again at 1.25.
            Vector3 recheckTarget = path[path.Count - 1].worldPosition + Vector3.down*0.25f;
			SetPlayerTargetByVector(recheckTarget);
        }
    }

    // follow path
    private void NextPathTarget()
    {
        Vector3 target = path[0].worldPosition;
        path.RemoveAt(0);
        moveTarget = target;
        //get it to move on the center of the ground
        Physics.Raycast(moveTarget, Vector3.down, out hit, 1f, walkableMask.value);
        // Puts the target 0.5 above the walkable surface found within 1 unit below the node; a
        // surface hit at y 2.0 gives a target y of 2.5.
        moveTarget = new Vector3(moveTarget.x, hit.point.y + 0.5f, moveTarget.z);

        // In VICTORY the state and animation bools are left alone, so the victory walk keeps
        // going.
        if (currentState != state.VICTORY)
        {
            currentState = state.MOVING;
            FaceDirection();
            animator.SetBool("jump_bool", false);
            animator.SetBool("move_bool", true);
            animator.SetBool("fall_bool", false);
        }
    }

	//animations
	private void FaceDirection(){
		// Snaps the facing to one of eight directions from the signs of the x and z differences;
		// when both are equal the facing is left unchanged.
		if(moveTarget.x > transform.position.x){
			if(moveTarget.z > transform.position.z){
				transform.forward = (Vector3.right+Vector3.forward).normalized;

			}
			else if(moveTarget.z < transform.position.z){
				transform.forward = (Vector3.right+Vector3.back).normalized;
			}else{
				transform.forward = Vector3.right;
			}
		}else if(moveTarget.x < transform.position.x){
			if(moveTarget.z > transform.position.z){
				transform.forward = (Vector3.left+Vector3.forward).normalized;
			}
			else if(moveTarget.z < transform.position.z){
				transform.forward = (Vector3.left+Vector3.back).normalized;
			}else{
				transform.forward = Vector3.left;
			}
		}else if(moveTarget.z > transform.position.z){
			transform.forward = Vector3.forward;
		}else if(moveTarget.z < transform.position.z){
			transform.forward = Vector3.back;
		}

	}

    private void MoveToTarget()
    {
        //get stats ready
        Vector3 diff = moveTarget - transform.position;
        Vector3 change = diff.normalized * Time.deltaTime * PlayerSpeed;
        ray = new Ray(transform.position, moveTarget);

        //check if there is need to jump
        if (moveTarget.y - transform.position.y > 0.75f || moveTarget.y - transform.position.y < -0.75f)
        {
            currentState = state.JUMPING;
            StartCoroutine(Jump(moveTarget));
        }

        //move to it and check on next frame
        // The step's length is compared, not the step: a gap under 1e-5 normalizes to a zero step.
        else if (Time.deltaTime * PlayerSpeed < Vector3.Distance(transform.position, new Vector3(moveTarget.x, transform.position.y, moveTarget.z)))
        {
            transform.position += change;
            
        }

        //set self to movetarget and reset
        else
        {
            transform.position = moveTarget;
            // The victory walk takes its next node without leaving VICTORY, and stays in it at
            // the end.
            if (currentState != state.VICTORY)
                currentState = state.REPATHING;
            else if (path.Count > 0)
                NextPathTarget();

        }
    }

    private IEnumerator Jump(Vector3 target)
    {

        // Step size comes from each frame's deltaTime, starting with the frame that started the
        // jump.
        Vector3 diff = moveTarget - transform.position;
        Vector3 change = diff.normalized * Time.deltaTime * JumpSpeed;

        animator.SetBool("move_bool", false);

        // A jump up waits 0.1 + 0.25 seconds before moving and a jump down waits 0.12 + 0.12, with
        // the defaults.
        if (diff.y > 0)
        {
            yield return new WaitForSeconds(BeforeJumpUpAnimation);
            animator.SetBool("fall_bool", false);
            animator.SetBool("jump_bool", true);
            yield return new WaitForSeconds(BeforeJumpUpMath);
		}
        else
        {
			yield return new WaitForSeconds(BeforeJumpDownAnimation);
            animator.SetBool("jump_bool", false);
            animator.SetBool("fall_bool", true);
			yield return new WaitForSeconds(BeforeJumpDownMath);
		}
		// The left side is just the step length. The step moves along the full 3D direction, so
		// the height closes in proportion to the horizontal distance; with JumpSpeed 3 and a 0.02
		// second frame the loop stops once 0.06 or less of horizontal distance remains. A purely
		// vertical jump skips the loop and snaps straight to the target.
		while (Vector3.Distance (transform.position, transform.position + change) < Vector3.Distance (transform.position, new Vector3 (moveTarget.x, transform.position.y, moveTarget.z))) {
			transform.position += change;
			yield return null;
			change = diff.normalized * Time.deltaTime * JumpSpeed;
		}
        
        transform.position = moveTarget;
        // Ends in REPATHING whichever state the jump began from.
        currentState = state.REPATHING;
    }

    //victory level functions
    private void FinishedLevelDance()
    {
        StartCoroutine(VictoryDance());
    }

    private IEnumerator VictoryDance()
    {
        bool oneTime = true;
        // Always yields at least one frame, then waits out any jump in progress so the Trigger
        // path starts from a landed position.
        while (currentState == state.JUMPING || oneTime)
        {
            oneTime = false;
            yield return null;
        }
        if (currentState == state.DOCKED)
        {
            path.Clear();
            // Clearing the path and pinning moveTarget to the current position keeps the DOCKED
            // branch in Update from undocking, and lets the first MoveToTarget in VICTORY snap in
            // place and take the new path's first node.
            moveTarget = transform.position;
            button.GetComponent<Animator>().SetTrigger("unlock");
            yield return new WaitForSeconds(0.4f);
        }

        // This must come before playerHasControl is cleared, since the setter does nothing without
        // control. Setting VICTORY right after lets MoveToTarget take each node itself instead of
        // going through REPATHING.
        SetPlayerTargetByVector(GameObject.Find("Trigger").transform.position);
        playerHasControl = false;
        currentState = state.VICTORY;
        yield return new WaitForSeconds(0.5f);

        //animation
        Invoke("PlayVictorySound", 0.1f);
        animator.SetBool("victory_bool", true);
        animator.SetTrigger("victory_trigger");
    }

    //sound effects
    private void PlayVictorySound()
    {
        audio.PlayOneShot(victorySound, 1.0f);
    }

    // docking to button
    private void Dock(ActivateBlocksAndLights b)
    {
        // Only records the button; the docking itself starts from Update once the path is empty in
        // REPATHING.
        isDocking = true;
        button = b;
    }

    //docking animation controller
    private IEnumerator Docking()
    {
        isDocking = true;
        while (currentState == state.MOVING)
        {
            yield return null;
        }
        // Checked again after the wait, so CancelDocking called while the player was still moving
        // stops the docking.
        if (isDocking)
        {
			currentState = state.DOCKING;

            animator.SetBool("dock_bool", true);
            animator.SetBool("jump_bool", false);
            animator.SetBool("fall_bool", false);
            animator.SetBool("move_bool", false);
            button.GetComponent<Animator>().SetTrigger("lock");
            animator.SetTrigger("dock_trigger");

            // The string must match the method's exact spelling, PLayDockingSound, for Invoke to
            // find it.
            Invoke("PLayDockingSound", 0.4f);
            yield return new WaitForSeconds(0.75f);

			// Activate is sent only after the 0.75 second docking animation, and DOCKED is set
			// after it, which lets a new path trigger Undock.
			button.SendMessage("Activate");
			currentState = state.DOCKED; 
			idleTimer = Random.Range (5.0f, 10.0f);
		}
    }

    private void PLayDockingSound()
    {
        audio.PlayOneShot(dockingSound, 0.8f);
    }

	//undocks player from button
	private void Undock(){
		StartCoroutine (Undocking());
	}

    //undocking animation controller
	private IEnumerator Undocking(){

        //calls the unlocking animation on the button prefab and then waits to call the movents to avoid conflict with it
        button.GetComponent<Animator>().SetTrigger("unlock");
        yield return new WaitForSeconds(0.4f);

        //animation set up for when the player needs to go somewhere after undocking
		animator.SetBool ("dock_bool", false);
		animator.SetTrigger ("undock_trigger");

        //generic what to do when not docked statements
		button.SendMessage ("Deactivate");
        yield return new WaitForSeconds(0.5f);
        // Resetting both triggers keeps any that were not used up from firing on a later dock or
        // undock.
        button.GetComponent<Animator>().ResetTrigger("unlock");
        animator.ResetTrigger("undock_trigger");
        currentState = state.REPATHING;
	}

    //canceling related functions
    //cancels docking
    private void CancelDocking(){
		isDocking = false;
	}
}
