/*
 * Turns mouse presses into taps and drags. A press on an interactible layer records its time and
 * hit, and it also grabs the object if that object lies on a drag layer. While the button is held,
 * the grabbed object is sent Move with the pointer's hit on a plane layer chosen by its tag. On
 * release the object is sent Snap and a pathfinding grid rebuild is scheduled; a release that
 * comes quickly enough counts as a tap and sends the player to the tapped spot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TouchController : MonoBehaviour {

    public LayerMask interactibleMask;
    public LayerMask dragMask;
    public LayerMask XZMask;
    public LayerMask YMask;
    private RaycastHit hit, tapHit;
    private Ray ray;
	private GameObject objectHeld;
    public float tapDelay = 0.15f;
    public float dragDelay = 0.15f;
	private GameObject player;
    private float pressDownTime;
    private Touch touch;

    private GameObject pathing;
    private List<Node> path;
    public int repathingRadius = 10;

    // Use this for initialization
    void Start () {
		objectHeld = null;
        pressDownTime = 0;
		player = GameObject.Find ("Player");
        pathing = GameObject.Find("Astar");
    }
	
	// Update is called once per frame
	void Update () {
        
        if (Input.GetMouseButtonDown(0)) { //if player presses down on screen
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(ray, out hit, 1000, interactibleMask)) { //if valid touch
                pressDownTime = Time.time;
                // The hit is copied here because the drag raycast below overwrites hit.
                tapHit = hit;

                if (Physics.Raycast(ray, out hit, 1000, dragMask)) { //testing for draggable
                    objectHeld = hit.collider.gameObject;
                }
            }
        }
        else if (Input.GetMouseButton(0)) { //drag movement
            if(objectHeld != null) {
                if (objectHeld.tag == "XZBox") {
                    ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    if (Physics.Raycast(ray, out hit, 1000, XZMask)) {
                        objectHeld.SendMessage("Move", hit, SendMessageOptions.DontRequireReceiver);
                    }
                }
                else if(objectHeld.tag == "YBox") {
                    ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    if (Physics.Raycast(ray, out hit, 1000, YMask)) {
                        objectHeld.SendMessage("Move", hit, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
        else if (Input.GetMouseButtonUp(0)) {
            if (objectHeld != null) {
                if(objectHeld.tag == "XZBox" || objectHeld.tag == "YBox")
                {
                    objectHeld.SendMessage("Snap", SendMessageOptions.DontRequireReceiver);
                    StartCoroutine(Repath(objectHeld.transform.position));
                }
            }
			// Example: a press at 3.00 and a release at 3.10 give 0.10, under the default 0.15, so
			// it is a tap. A press that missed leaves pressDownTime at 0, so only a release within
			// the first tapDelay seconds of play would count.
			if (Time.time - pressDownTime < tapDelay) { //if player taps
                if(tapHit.transform.tag == "Redirect") { //touch is on redirect
                    // Redirect targets receive the object's position rather than the exact hit
                    // point.
                    player.SendMessage("SetPlayerTargetWithPing", tapHit.transform.position);
                }
                else { //default travel to tapping husband
                    player.SendMessage("SetPlayerTargetWithPing", tapHit.point); //notify husband to move to tap target
                }
			}

            // Resetting lets the next release tell whether a valid press came before it.
            pressDownTime = 0;
			objectHeld = null;
        }
	}

    private IEnumerator Repath(Vector3 target) {
        yield return new WaitForSeconds(0.1f);
        // Rebuilds the grid held by the Pathfinding component on the Astar object, a tenth of a
        // second after release.
        pathing.GetComponent<Pathfinding>().grid.RecreateArea();
    }
}
