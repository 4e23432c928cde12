/*
 * Drags a box vertically. Move projects the cursor at the box's screen depth and eases the box's Y
 * toward it, or toward maxYPosition or minYPosition when the cursor goes beyond them, while X and
 * Z stay fixed. Move sets dragging, which stops Update from pulling the box to snapPosition. Snap
 * recomputes snapPosition on the half-unit Y grid and clears dragging, so Update eases the box
 * there at snapSpeed. Release clears previousHit, and two shadow children swap visibility between
 * held and resting.
 */
using UnityEngine;

public class MoveBoxY : MonoBehaviour
{

    [HideInInspector]
    public bool activateMovement;

    public float maxYPosition;
    public float minYPosition;

    private Vector3 screenPoint;
    private Vector3 previousHit;
    private Vector3 curPosition;

    private Vector3 snapPosition;

    private bool dragging;

    public float moveSpeed = 3.5f;
    public float snapSpeed = 5f;

    private GameObject shadowBoxWhileHeld;
    private GameObject shadowBoxWhileNotHeld;

    // Start is called before the first frame update
    void Start()
    {
        activateMovement = false;
        previousHit = Vector3.zero;
        dragging = false;
        snapPosition = transform.position;

        // The first child needs the resting shadow at index 0 and the held one at index 1.
        shadowBoxWhileNotHeld = transform.GetChild(0).GetChild(0).gameObject;
        shadowBoxWhileHeld = transform.GetChild(0).GetChild(1).gameObject;
        shadowBoxWhileNotHeld.SetActive(true);
        shadowBoxWhileHeld.SetActive(false);

    }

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
            screenPoint = Camera.main.WorldToScreenPoint(gameObject.transform.position);
            Vector3 uv = new(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
            curPosition = Camera.main.ScreenToWorldPoint(uv);
            // The first call after Release only records the hit; the box moves from the second
            // call on.
            if (previousHit != Vector3.zero)
            {
                if (curPosition.y > maxYPosition)
                {
                    dragging = true;
                    Vector3 startPos = new(transform.position.x, transform.position.y, transform.position.z);
                    Vector3 setPos = new(transform.position.x, maxYPosition, transform.position.z);
                    // startPos is the current position, so each frame covers moveSpeed * deltaTime
                    // of the remaining gap. Lerp clamps t, so a t of 1 or more lands exactly on
                    // setPos.
                    transform.position = Vector3.Lerp(startPos, setPos, moveSpeed * Time.deltaTime);
                }
                else if (curPosition.y < minYPosition)
                {
                    dragging = true;
                    Vector3 startPos = new(transform.position.x, transform.position.y, transform.position.z);
                    Vector3 setPos = new(transform.position.x, minYPosition, transform.position.z);
                    transform.position = Vector3.Lerp(startPos, setPos, moveSpeed * Time.deltaTime);
                }
                else
                {
                    dragging = true;
                    Vector3 startPos = new(transform.position.x, transform.position.y, transform.position.z);
                    Vector3 setPos = new(transform.position.x, curPosition.y, transform.position.z);
                    transform.position = Vector3.Lerp(startPos, setPos, moveSpeed * Time.deltaTime);
                }
            }
            previousHit = hit.point;

        }
    }


    public void Snap()
    {
        ShadowBoxWhileNotHeld();
        if (dragging)
        {
            // For y 0.7, |1.2 % 1| = 0.2, so Ceil(0.7) - 0.5 = 0.5. For y 1.0, the fraction is
            // 0.5, so Round(1) + 0.5 = 1.5.
            float cellFraction = Mathf.Abs((transform.position.y + 0.5f) % 1);
            // Beyond the limits, the box keeps its current height.
            if (transform.position.y > maxYPosition || transform.position.y < minYPosition)
            {
                snapPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            }
            else if (transform.position.y > 0 && transform.position.y < maxYPosition)
            {
                if (cellFraction < 0.5f)
                {
                    snapPosition = new Vector3(transform.position.x, Mathf.Ceil(transform.position.y) - 0.5f, transform.position.z);
                }
                else if (cellFraction >= 0.5f)
                {
                    snapPosition = new Vector3(transform.position.x, Mathf.Round(transform.position.y) + 0.5f, transform.position.z);
                }
            }
            else if (transform.position.y <= 0 && transform.position.y > minYPosition)
            {
                // This range is pinned to -0.5.
                if (transform.position.y < 0 && transform.position.y > -0.5f)
                {
                    snapPosition = new Vector3(transform.position.x, -0.5f, transform.position.z);
                }
                else if (cellFraction < 0.5f)
                {
                    // For y -1.8, |-1.3 % 1| = 0.3, so Floor(-1.8) + 0.5 = -1.5.
                    snapPosition = new Vector3(transform.position.x, Mathf.Floor(transform.position.y) + 0.5f, transform.position.z);
                }
                else if (cellFraction >= 0.5f)
                {
                    // Y 0 reaches this branch with a fraction of 0.5 and gives Round(0) - 0.5 =
                    // -0.5.
                    snapPosition = new Vector3(transform.position.x, Mathf.Round(transform.position.y) - 0.5f, transform.position.z);
                }
            }



        }
        // Cleared whether or not a drag happened, which hands the box back to Update.
        dragging = false;

    }

    void Update()
    {
        if (!dragging)
        {
            transform.position = Vector3.Lerp(transform.position, snapPosition, snapSpeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// Call this between drags so the next Move does not act on a stale hit.
    /// </summary>
    public void Release()
    {
        previousHit = Vector3.zero;
    }
}
