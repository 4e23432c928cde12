/*
 * Drives a NavMeshAgent from left clicks and carries it across off-mesh links by moving the
 * transform directly. A click raycast picks a point: a fully reachable point becomes the
 * destination, and a partly reachable one sends the agent to the nearest Box-tagged object
 * instead. While the agent is on a link, Update steps the transform toward the link's end each
 * frame and completes the link once it arrives.
 */
using UnityEngine;
using UnityEngine.AI;

public class ClickToMove : MonoBehaviour {
    private NavMeshAgent agent;
    private NavMeshPath path;
    public LayerMask mask;
    bool onJumpLink;

    void Start() {
        agent = GetComponent<NavMeshAgent>();
        path = new NavMeshPath();
        onJumpLink = false;
    }

    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            //hit.point = current cursor point
            RaycastHit hit;
            // Only colliders on the mask layers within 100 units count. A miss, or an invalid path
            // status, leaves the current destination unchanged.
            if (Physics.Raycast(ray, out hit, 100.0f, mask)) {
                bool success = agent.CalculatePath(hit.point, path);
                if (path.status == NavMeshPathStatus.PathComplete) {
                    agent.destination = hit.point;
                } else if (path.status == NavMeshPathStatus.PathPartial) {
                    GameObject closestObject = null;
                    float closestDist = 0;
                    // Nearest is measured by straight-line distance from this object, not by path
                    // length. If no Box exists, closestObject stays null and the destination is
                    // not changed.
                    GameObject[] objects = GameObject.FindGameObjectsWithTag("Box");
                    for (int i=0; objects != null && i<objects.Length; i++) {
                        if (closestObject == null) {
                            closestObject = objects[i];
                            closestDist = (closestObject.transform.position - transform.position).magnitude;
                        } else {
                            if ((objects[i].transform.position - transform.position).magnitude < closestDist) {
                                closestObject = objects[i];
                                closestDist = (closestObject.transform.position - transform.position).magnitude;
                            }
                        }
                    }
                    if (closestObject != null) {
                        agent.destination = closestObject.transform.position;
                    }
                }
            }
        }

        if (agent.isOnOffMeshLink && !onJumpLink) {
            onJumpLink = true;
        } else if (!agent.isOnOffMeshLink && onJumpLink) {
            onJumpLink = false;
        }

        if (agent.isOnOffMeshLink) {
            // Both positions are scaled by 100, so the 1f thresholds below mean 0.01 world units
            // on an axis.
            Vector3 toTarget = agent.currentOffMeshLinkData.endPos * 100f - transform.position * 100f;
            // Within one step of the end the agent lands on it, and the link completes below.
            if (toTarget.magnitude <= 100f * Time.deltaTime * agent.speed * 3f) {
                // Zeroing toTarget sends it into the y <= 0 branch with every axis under 1, so the
                // link completes in this same frame. For example, speed 3.5 and deltaTime 0.02
                // give a snap range of 0.21 world units.
                transform.position = agent.currentOffMeshLinkData.endPos;
                toTarget = Vector3.zero;
            }
            // When the end is at or below the agent, the horizontal gap closes first with vertical
            // at half rate, then the drop. When the end is above, the climb comes first with
            // horizontal at half rate.
            if (toTarget.y <= 0) {
                if (Mathf.Abs(toTarget.x) > 1f || Mathf.Abs(toTarget.z) > 1f) {
                    // Each step covers 3 times agent.speed per second along the full direction,
                    // before the secondary axes are halved.
                    Vector3 moveTemp = toTarget.normalized * Time.deltaTime * agent.speed * 3f;
                    transform.position = transform.position + new Vector3(moveTemp.x, moveTemp.y * 0.5f, moveTemp.z);
                } else if (Mathf.Abs(toTarget.y) > 1f) {
                    Vector3 moveTemp = toTarget.normalized * Time.deltaTime * agent.speed * 3f;
                    transform.position = transform.position + new Vector3(moveTemp.x * 0.5f, moveTemp.y, moveTemp.z * 0.5f);
                } else {
                    agent.CompleteOffMeshLink();
                }
            } else {
                if (Mathf.Abs(toTarget.y) > 1f) {
                    Vector3 moveTemp = toTarget.normalized * Time.deltaTime * agent.speed * 3f;
                    transform.position = transform.position + new Vector3(moveTemp.x * 0.5f, moveTemp.y, moveTemp.z * 0.5f);
                } else if (Mathf.Abs(toTarget.x) > 1f || Mathf.Abs(toTarget.z) > 1f) {
                    Vector3 moveTemp = toTarget.normalized * Time.deltaTime * agent.speed * 3f;
                    transform.position = transform.position + new Vector3(moveTemp.x, moveTemp.y * 0.5f, moveTemp.z);
                } else {
                    agent.CompleteOffMeshLink();
                }
            }
        }
    }
}
