/*
 * Drags a box along X or Z and switches axis at pivotPoint, easing it toward its goal instead of
 * jumping. Move takes a raycast hit on each call, aims target at the cursor on the active axis and
 * lerps the box toward it at moveSpeed. It sets dragging, which stops Update's own easing. Snap
 * turns the current position into a half-unit grid snapPosition and clears dragging, and Update
 * then lerps the box there at snapSpeed. Release clears previousHit between drags, and the two
 * shadow children swap visibility between held and resting.
 */
using UnityEngine;

public class MoveBoxXAndZV2 : MonoBehaviour
{
    [HideInInspector]
    public bool activateMovement;
    public bool moveAlongX;
    public bool moveAlongZ;
    public bool onPivot;
    public Vector3 pivotPoint;

    public float maxXPosition;
    public float minXPosition;

    public float maxZPosition;
    public float minZPosition;


    private Vector3 previousHit;
    private Vector3 target;
    private Vector3 screenPoint;
    private Vector3 curPosition;
    /// <summary>
    /// Resting goal for Update. It starts at the spawn position and only Snap changes it
    /// afterwards.
    /// </summary>
    private Vector3 snapPosition;


    /// <summary>
    /// These are lerp fractions per second. At 60 fps, a moveSpeed of 3.5 moves the box about 5.8%
    /// of the remaining gap per frame.
    /// </summary>
    public float moveSpeed = 3.5f;
    public float snapSpeed = 5f;
    /// <summary>
    /// Set by Move whenever it lerps along an axis and cleared by Snap. While it is true, Update
    /// leaves the box to Move.
    /// </summary>
    private bool dragging;

    //parenting of gameObjects
    private GameObject shadowBoxWhileHeld;
    private GameObject shadowBoxWhileNotHeld;

    // Start is called before the first frame update
    void Start()
    {
        activateMovement = false;
        previousHit = Vector3.zero;
        target = transform.position;
        dragging = false;
        snapPosition = transform.position;

        // The first child needs at least two children: index 0 is the resting shadow and index 1
        // the held one.
        shadowBoxWhileNotHeld = transform.GetChild(0).GetChild(0).gameObject;
        shadowBoxWhileHeld = transform.GetChild(0).GetChild(1).gameObject;
        shadowBoxWhileNotHeld.SetActive(true);
        shadowBoxWhileHeld.SetActive(false);
    }

    /// <summary>
    /// Move calls this on every active call and Snap calls the other method, so the pair is always
    /// set to opposite states.
    /// </summary>
    public void ShadowBoxWhileHeld()
    {
        shadowBoxWhileNotHeld.SetActive(false);
        shadowBoxWhileHeld.SetActive(true);
    }

    public void ShadowBoxWhileNotHeld()
    {
        shadowBoxWhileNotHeld.SetActive(true);
        shadowBoxWhileHeld.SetActive(false);
    }

    private void Move(RaycastHit hit)
    {
        if (activateMovement)
        {
            ShadowBoxWhileHeld();
            screenPoint = Camera.main.WorldToScreenPoint(transform.position);
            Vector3 uv = new(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
            curPosition = Camera.main.ScreenToWorldPoint(uv);

            // With no earlier hit this block is skipped, but the lerp below still runs toward the
            // target left from earlier calls, which starts as the spawn position.
            if (previousHit != Vector3.zero)
            {
                Vector3 dragDirection = hit.point - previousHit;
                dragDirection = new Vector3(dragDirection.x, 0, dragDirection.z);
                dragDirection = dragDirection.normalized;
                target = transform.position + dragDirection;
                bool directionChanged = false;
                if (moveAlongX && !moveAlongZ && !onPivot)
                {
                    if (target.x >= maxXPosition)
                    {
                        target = new Vector3(maxXPosition, transform.position.y, transform.position.z);
                    }
                    else if (target.x <= minXPosition)
                    {
                        target = new Vector3(minXPosition, transform.position.y, transform.position.z);
                    }
                }

                if (moveAlongZ && !moveAlongX && !onPivot)
                {
                    if (target.z >= maxZPosition)
                    {
                        target = new Vector3(transform.position.x, transform.position.y, maxZPosition);
                    }
                    else if (target.z <= minZPosition)
                    {
                        target = new Vector3(transform.position.x, transform.position.y, minZPosition);
                    }
                }

                //Checks Position of Pivot Point
                if (transform.position.x >= pivotPoint.x - 0.1f && transform.position.x <= pivotPoint.x + 0.1f && transform.position.z >= pivotPoint.z - 0.1f && transform.position.z <= pivotPoint.z + 0.1f && !directionChanged)
                {
                    // Within 0.1 of pivotPoint on both X and Z, the box enters pivot state with
                    // both axes cleared, which lets the choice below run.
                    onPivot = true;
                    moveAlongX = false;
                    moveAlongZ = false;
                }

                //DETERMINANT
                if (onPivot && !moveAlongX && !moveAlongZ)
                {
                    // Both tests use >=, so on a tie both run and the Z one wins. A zero delta
                    // from an unchanged hit also ends on Z. For example, direction (0.8,0,0.6)
                    // picks X only.
                    if (Mathf.Abs(dragDirection.x) >= Mathf.Abs(dragDirection.z))
                    {
                        moveAlongZ = false;
                        moveAlongX = true;
                        onPivot = false;
                        directionChanged = true;
                        // target takes the raw cursor coordinate, without the rounding that
                        // MoveBoxXAndZ applies.
                        target = new Vector3(curPosition.x, transform.position.y, transform.position.z);
                    }

                    if (Mathf.Abs(dragDirection.z) >= Mathf.Abs(dragDirection.x))
                    {
                        moveAlongX = false;
                        moveAlongZ = true;
                        onPivot = false;
                        directionChanged = true;
                        target = new Vector3(transform.position.x, transform.position.y, curPosition.z);
                        
                    }
                }

                // Target is re-aimed at the cursor on every call on the active axis, so the box
                // tracks the pointer rather than the one-unit step computed above.
                if (moveAlongX && !moveAlongZ && !onPivot)
                {
                    target = new Vector3(curPosition.x, transform.position.y, transform.position.z);
                }
                else if (moveAlongZ && !moveAlongX && !onPivot)
                {
                    target = new Vector3(transform.position.x, transform.position.y, curPosition.z);
                }
            }

            // A cursor beyond a limit eases the box toward the limit itself; for example, max X 4
            // and cursor X 6 give a goal of 4.
            if (moveAlongX && !moveAlongZ && !onPivot)
            {
                if (curPosition.x > maxXPosition)
                {
                    dragging = true;
                    Vector3 setPos = new(maxXPosition, transform.position.y, transform.position.z);
                    // The lerp starts from the current position each frame, so each frame covers a
                    // fixed fraction of what remains, and the box slows as it nears the goal.
                    transform.position = Vector3.Lerp(transform.position, setPos, moveSpeed * Time.deltaTime);

                }
                else if (curPosition.x < minXPosition)
                {
                    dragging = true;
                    Vector3 setPos = new(minXPosition, transform.position.y, transform.position.z);
                    transform.position = Vector3.Lerp(transform.position, setPos, moveSpeed * Time.deltaTime);
                }
                else
                {
                    dragging = true;
                    Vector3 setPos = new(target.x, transform.position.y, transform.position.z);
                    transform.position = Vector3.Lerp(transform.position, setPos, moveSpeed * Time.deltaTime);
                }
            }

            // In pivot state both axes are false, so neither lerp runs and dragging keeps its
            // earlier value.
            if (moveAlongZ && !moveAlongX && !onPivot)
            {
                if (curPosition.z > maxZPosition)
                {
                    dragging = true;
                    Vector3 setPos = new(transform.position.x, transform.position.y, maxZPosition);
                    transform.position = Vector3.Lerp(transform.position, setPos, moveSpeed * Time.deltaTime);
                }
                else if (curPosition.z < minZPosition)
                {
                    dragging = true;
                    Vector3 setPos = new(transform.position.x, transform.position.y, minZPosition);
                    transform.position = Vector3.Lerp(transform.position, setPos, moveSpeed * Time.deltaTime);
                }
                else
                {
                    dragging = true;
                    Vector3 setPos = new(transform.position.x, transform.position.y, target.z);
                    transform.position = Vector3.Lerp(transform.position, setPos, moveSpeed * Time.deltaTime);
                }
            }
            // The hit is stored on every active call, including the first one after Release.
            previousHit = hit.point;
        }
    }

    //https://forum.unity.com/threads/snap-object-to-grid-and-can-still-be-moved-around.418977/
    public void Snap()
    {
        // The resting shadow is shown even when no drag happened.
        ShadowBoxWhileNotHeld();
        if (dragging)
        {
            if (moveAlongZ && !moveAlongX)
            {
                // This snaps the box's own position, not the cursor. For z 2.4, |2.9 % 1| = 0.9,
                // so Round(2.4) + 0.5 = 2.5. For z 2.6, the fraction is 0.1, so Ceil(2.6) - 0.5 =
                // 2.5.
                float cellFraction = Mathf.Abs((transform.position.z + 0.5f) % 1);
                // Beyond the limits, snapPosition becomes the current position, so the box stays
                // where it is.
                if (transform.position.z > maxZPosition || transform.position.z < minZPosition)
                {
                    snapPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);
                }
                else if (transform.position.z > 0 && transform.position.z < maxZPosition)
                {
                    if (cellFraction < 0.5f)
                    {
                        snapPosition = new Vector3(transform.position.x, transform.position.y, Mathf.Ceil(transform.position.z) - 0.5f);
                    }
                    else if (cellFraction >= 0.5f)
                    {
                        snapPosition = new Vector3(transform.position.x, transform.position.y, Mathf.Round(transform.position.z) + 0.5f);
                    }
                }
                else if (transform.position.z <= 0 && transform.position.z > minZPosition)
                {
                    // This range is pinned to -0.5. 0 itself gives -0.5.
                    if (transform.position.z < 0 && transform.position.z > -0.5f)
                    {
                        snapPosition = new Vector3(transform.position.x, transform.position.y, -0.5f);
                    }
                    else if (cellFraction < 0.5f)
                    {
                        snapPosition = new Vector3(transform.position.x, transform.position.y, Mathf.Floor(transform.position.z) + 0.5f);
                    }
                    else if (cellFraction >= 0.5f)
                    {
                        snapPosition = new Vector3(transform.position.x, transform.position.y, Mathf.Round(transform.position.z) - 0.5f);
                    }
                }


            } else if (moveAlongX && !moveAlongZ)
            {
                // The same rule applies on X: for x 3.3, (3.8 % 1) = 0.8, so Round(3.3) + 0.5 =
                // 3.5.
                float cellFraction = Mathf.Abs((transform.position.x + 0.5f) % 1);
                if (transform.position.x > maxXPosition || transform.position.x < minXPosition)
                {
                    snapPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);
                }
                else if (transform.position.x > 0 && transform.position.x < maxXPosition)
                {
                    if (cellFraction < 0.5f)
                    {
                        snapPosition = new Vector3(Mathf.Ceil(transform.position.x) - 0.5f, transform.position.y, transform.position.z);
                    }
                    else if (cellFraction >= 0.5f)
                    {
                        snapPosition = new Vector3(Mathf.Round(transform.position.x) + 0.5f, transform.position.y, transform.position.z);
                    }
                }
                else if (transform.position.x <= 0 && transform.position.x > minXPosition)
                {
                    // X -0.3 lands on -0.5. X 0 gives a fraction of 0.5, and Round(0) - 0.5 = -0.5
                    // as well.
                    if (transform.position.x < 0 && transform.position.x > -0.5f)
                    {
                        snapPosition = new Vector3(-0.5f, transform.position.y, transform.position.z);
                    }
                    else if (cellFraction < 0.5f)
                    {
                        snapPosition = new Vector3(Mathf.Floor(transform.position.x) + 0.5f, transform.position.y, transform.position.z);
                    }
                    else if (cellFraction >= 0.5f)
                    {
                        snapPosition = new Vector3(Mathf.Round(transform.position.x) - 0.5f, transform.position.y, transform.position.z);
                    }
                }
            }
        }
        // Cleared after snapPosition is computed, so Update starts easing to it next frame. If
        // both axes were off, neither branch ran and the box eases back to the previous
        // snapPosition.
        dragging = false;


    }

    void Update()
    {
        if (!dragging)
        {
            // For example, a snapSpeed of 5 at 60 fps closes about 8% of the remaining gap per
            // frame.
            transform.position = Vector3.Lerp(transform.position, snapPosition, snapSpeed * Time.deltaTime);
        }
    }

    public void Release()
    {
        previousHit = Vector3.zero;
    }


}
