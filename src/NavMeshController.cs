/*
 * Moves the object while the left mouse button is held, switching between NavMeshAgent pathing and
 * free movement on Shadow-tagged surfaces. Clicking a Shadow point within shadowJumpDistance
 * disables the agent and glides the transform there. While on shadow, further shadow clicks
 * retarget the glide, and a non-shadow click near the player re-enables the agent. Off shadow, any
 * other click sets an agent destination.
 */
using UnityEngine;
using UnityEngine.AI;

public class NavMeshController : MonoBehaviour
{
    bool onShadow = false;
    bool shadowMove = false;
    NavMeshAgent _agent;
    public float shadowJumpDistance = 1f;
    Vector3 moveTarget = Vector3.zero;


    void Start()
    {
        _agent = GetComponent<NavMeshAgent>();
    }

    void Update()
    {
        // Track left click
        if (Input.GetMouseButton(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;

            // If raycast hits item
            if (Physics.Raycast(ray, out hitInfo))
            {
                if (hitInfo.collider.tag == "Shadow")   // Click on shadow
                {
                    if (!onShadow)                      // Not on shadow
                    {
                        if (Vector3.Distance(transform.position, hitInfo.point) < shadowJumpDistance)
                        {
                            onShadow = true;
                            // The agent is disabled so that the transform can be moved directly by
                            // the Lerp below.
                            _agent.enabled = false;
                            shadowMove = true;
                            moveTarget = hitInfo.point;
                        }
                        else
                        {
                            _agent.SetDestination(hitInfo.point);
                        }        
                    }
                    else
                    {
                        shadowMove = true;
                        moveTarget = hitInfo.point;
                    }
                }
                else                                    // Click not on shadow
                {
                    if (onShadow)                       // On shadow
                    {
                        // A distant non-shadow click while on shadow does nothing, and the object
                        // stays on shadow.
                        if (Vector3.Distance(transform.position, hitInfo.point) < shadowJumpDistance) // Click close to player 
                        {
                            onShadow = false;
                            shadowMove = false;
                            _agent.enabled = true;
                        }
                    }
                    else                                // Not on shadow, 
                    {
                        _agent.SetDestination(hitInfo.point);
                    }
                }
            }
        }
        
        if (shadowMove)
        {
            if (Vector3.Distance(transform.position, moveTarget) < 0.1f)
            {
                shadowMove = false;
            }
            else
            {
                // Lerp by deltaTime * speed covers that fraction of the remaining gap each frame,
                // so movement slows near the target until the 0.1 check stops it. For example,
                // speed 3.5 at deltaTime 0.02 moves 7% of the gap.
                transform.position = Vector3.Lerp(transform.position, moveTarget, Time.deltaTime * _agent.speed);
            }
        }
    }
}
