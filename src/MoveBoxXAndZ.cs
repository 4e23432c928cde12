/*
 * Move takes a raycast hit on each call and turns the change between consecutive hit points into a
 * flattened unit direction. It clamps against the axis limits and then sets the box on the rounded
 * cursor coordinate of its active axis. Coming within 0.1 of pivotPoint parks the box there with
 * both axes enabled, and the next drag picks the dominant axis. previousHit carries state between
 * calls, and Release clears it between drags. LateUpdate reads the dragging flag that Move sets
 * and snaps Z when the mouse is released.
 */
using UnityEngine;

/// <summary>
/// Drags a box along X or Z and switches axis at pivotPoint. On mouse release only Z is snapped to
/// the half-unit grid, when the box moves along Z.
/// </summary>
public class MoveBoxXAndZ : MonoBehaviour
{
    /// <summary>
    /// Gate for Move. Start clears it, and until it is true Move only marks dragging.
    /// </summary>
    [HideInInspector]
    public bool activateMovement;
    public bool moveAlongX;
    public bool moveAlongZ;
    /// <summary>
    /// True while the box sits on pivotPoint. In that state Move picks the axis from the drag
    /// direction instead of following a fixed one.
    /// </summary>
    public bool onPivot;
    public Vector3 pivotPoint;

    public float maxXPosition;
    public float minXPosition;

    public float maxZPosition;
    public float minZPosition;

    /// <summary>
    /// Hit point from the previous Move call. Vector3.zero means there was no earlier hit in this
    /// drag, and that call then skips direction and movement.
    /// </summary>
    private Vector3 previousHit;
    private Vector3 target;
    private Vector3 screenPoint;
    /// <summary>
    /// Cursor projected into the world at the box's own screen depth. LateUpdate snaps from this
    /// value, not from the transform.
    /// </summary>
    private Vector3 curPosition;

    private bool dragging;

    // Start is called before the first frame update
    void Start()
    {
        activateMovement = false;
        previousHit = Vector3.zero;
        target = transform.position;
        dragging = false;
    }

    private void Move(RaycastHit hit)
    {
        // This is set before activateMovement is checked, so a mouse release after any call
        // enables the snap in LateUpdate.
        dragging = true;
        if (activateMovement)
        {
            screenPoint = Camera.main.WorldToScreenPoint(transform.position);
            Vector3 uv = new(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
            curPosition = Camera.main.ScreenToWorldPoint(uv);
            if (previousHit != Vector3.zero)
            {
                // Only the XZ part of the hit delta counts, and it is normalized so target lies
                // one unit ahead of the box. For example, hits (1,0,1) then (1,0,3) give (0,0,1).
                Vector3 dragDirection = hit.point - previousHit;
                dragDirection = new Vector3(dragDirection.x, 0, dragDirection.z);
                dragDirection = dragDirection.normalized;
                target = transform.position + dragDirection;
                bool directionChanged = false;
                // The clamp moves the box only once target reaches a limit, and it sets that
                // coordinate to the limit.
                if (moveAlongX)
                {
                    if (target.x >= maxXPosition)
                    {
                        transform.position = new Vector3(maxXPosition, transform.position.y, transform.position.z);
                    }
                    else if (target.x <= minXPosition)
                    {
                        transform.position = new Vector3(minXPosition, transform.position.y, transform.position.z);
                    }
                }

                if (moveAlongZ)
                {
                    if (target.z >= maxZPosition)
                    {
                        transform.position = new Vector3(transform.position.x, transform.position.y, maxZPosition);
                    }
                    else if (target.z <= minZPosition)
                    {
                        transform.position = new Vector3(transform.position.x, transform.position.y, minZPosition);
                    }
                }

                //DETERMINANT
                if (onPivot)
                {
                    // Ties go to X, because the Z branch below needs a strictly larger Z part.
                    // Exactly one of the two branches runs.
                    if (Mathf.Abs(dragDirection.x) >= Mathf.Abs(dragDirection.z))
                    {
                        moveAlongZ = false;
                        moveAlongX = true;
                        directionChanged = true;
                        // The box follows the cursor in whole units; for example, cursor X 2.4
                        // gives 2.
                        transform.position = new Vector3(Mathf.Round(curPosition.x), transform.position.y, transform.position.z);
                    }

                    if (Mathf.Abs(dragDirection.z) > Mathf.Abs(dragDirection.x))
                    {
                        moveAlongX = false;
                        moveAlongZ = true;
                        directionChanged = true;
                        transform.position = new Vector3(transform.position.x, transform.position.y, Mathf.Round(curPosition.z));
                    }
                }
                else if (moveAlongX && !moveAlongZ)
                {
                    // With both axes on but the box off the pivot, neither follow branch matches
                    // and the box keeps its place.
                    transform.position = new Vector3(Mathf.Round(curPosition.x), transform.position.y, transform.position.z);
                }
                else if (moveAlongZ && !moveAlongX)
                {
                    transform.position = new Vector3(transform.position.x, transform.position.y, Mathf.Round(curPosition.z));
                }

                //Checks Position of Pivot Point
                if (transform.position.x >= pivotPoint.x - 0.1f && transform.position.x <= pivotPoint.x + 0.1f && transform.position.z >= pivotPoint.z - 0.1f && transform.position.z <= pivotPoint.z + 0.1f && !directionChanged)
                {
                    // The 0.1 tolerance accepts nearby positions; for example, pivot (2,0,3) and a
                    // box at (2.05,y,2.95) snap onto the pivot. Because of directionChanged, a
                    // call that picked an axis falls to the else branch and leaves onPivot false.
                    transform.position = pivotPoint;
                    onPivot = true;
                    moveAlongX = true;
                    moveAlongZ = true;
                }
                else
                {
                    onPivot = false;
                }


            }
            // The hit is stored even on the first call so the next call has a delta to work from.
            previousHit = hit.point;
        }
    }

    //https://forum.unity.com/threads/snap-object-to-grid-and-can-still-be-moved-around.418977/
    public void LateUpdate()
    {
        Debug.Log("Z-Position");
        // Runs only on the frame the left button is released, and dragging is cleared afterwards
        // either way.
        if (Input.GetMouseButtonUp(0))
        {
            // A box moving along X alone keeps its lane's Z.
            if (dragging && moveAlongZ) {
                // C# % keeps the sign of the dividend, hence Abs. For z 1.2, 1.7 % 1 = 0.7, so the
                // Round branch gives 1.5. For z 1.8, the fraction is 0.3, so Ceil(1.8) - 0.5 =
                // 1.5. Both land on the cell centre.
                float cellFraction = Mathf.Abs((curPosition.z + 0.5f) % 1);
                // Outside the limits the position is written back unchanged, and neither snap
                // branch below matches.
                if (curPosition.z > maxZPosition || curPosition.z < minZPosition)
                {
                    transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
                }
                if (curPosition.z > 0 && curPosition.z < maxZPosition)
                {
                    if (cellFraction < 0.5f)
                    {
                        transform.position = new Vector3(transform.position.x, transform.position.y, Mathf.Ceil(curPosition.z) - 0.5f);
                    }
                    else if (cellFraction >= 0.5f)
                    {
                        transform.position = new Vector3(transform.position.x, transform.position.y, Mathf.Round(curPosition.z) + 0.5f);
                    }
                }
                else if (curPosition.z <= 0 && curPosition.z > minZPosition)
                {
                    // This range is pinned to -0.5. Z 0 also lands on -0.5.
                    if (curPosition.z < 0 && curPosition.z > -0.5f)
                    {
                        transform.position = new Vector3(transform.position.x, transform.position.y, -0.5f);
                    }
                    else if (cellFraction < 0.5f)
                    {
                        // The negative side mirrors this. For z -1.8, |-1.3 % 1| = 0.3, so
                        // Floor(-1.8) + 0.5 = -1.5. For z -1.2, the fraction is 0.7, so
                        // Round(-1.2) - 0.5 = -1.5.
                        transform.position = new Vector3(transform.position.x, transform.position.y, Mathf.Floor(curPosition.z) + 0.5f);
                    }
                    else if (cellFraction >= 0.5f)
                    {
                        transform.position = new Vector3(transform.position.x, transform.position.y, Mathf.Round(curPosition.z) - 0.5f);
                    }
                }
            }
            dragging = false;

        }
    }


    /// <summary>
    /// Call this when a drag ends, so the next drag's first hit is not diffed against the last hit
    /// of the previous one.
    /// </summary>
    public void Release()
    {
        previousHit = Vector3.zero;
    }


}
