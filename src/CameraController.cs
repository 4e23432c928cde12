/*
 * Pans and zooms an orthographic camera. A two-finger pinch changes the camera size between
 * minZoom and normalZoom, moving toward the pinch midpoint when zooming in and back toward
 * originalPosition when zooming out. With no pinch, the size eases back to normalZoom and the
 * position drifts home unless a transition is running. Activate sets a new home and runs
 * Transition, which clears isInTransition once it finishes.
 */
using UnityEngine;
using System.Collections;

public class CameraController : MonoBehaviour {
	
	public float topSpeed = 1.5f;
	public float startSpeed;
	public float speedRateOfChange;
	private float zoomSpeed = 0.05f;
	private float returnToNormalZoomSpeed = 3f;
	private float minZoom = 5f;
	private float normalZoom;

	private Vector3 originalPosition;
	private Vector2 center; //to hold the center for zoom
	private Vector3 zoomPosition; //obtained from center

	private bool isInTransition;
	
	void Awake()
	{
		normalZoom = Camera.main.orthographicSize;		
		originalPosition = this.transform.position;
        isInTransition = false;
    }
	
	void Update()
	{
		if (Input.touchCount == 2) 
		{
			var touchZero = Input.GetTouch (0);
			var touchOne = Input.GetTouch (1);

			var zeroPrevPos = touchZero.position - touchZero.deltaPosition;
			var onePrevPos = touchOne.position - touchOne.deltaPosition;

			var prevMagnitude = (zeroPrevPos - onePrevPos).magnitude;
			var currentMagnitude = (touchZero.position - touchOne.position).magnitude;

			// Positive when the fingers close in: from 120 px apart to 100 px gives 20, which adds
			// 1 to the size and zooms out.
			var diffMagnitude = prevMagnitude - currentMagnitude;

			if (touchZero.phase == TouchPhase.Began || touchOne.phase == TouchPhase.Began) 
			{
				// Set only when a touch begins, so the zoom target stays fixed for the whole
				// pinch.
				center = touchZero.position + 0.5f * (touchOne.position - touchZero.position); //in screen space
				zoomPosition = Camera.main.ScreenToWorldPoint (center); //convert to world space
			}
			
			float prevZoom = Camera.main.orthographicSize; //for moveTowards

			Camera.main.orthographicSize += diffMagnitude * zoomSpeed;
			float currentZoom = Camera.main.orthographicSize = Mathf.Clamp (Camera.main.orthographicSize, minZoom, normalZoom);

			float zoomDiff = prevZoom - currentZoom;

			if (zoomDiff > 0) //moving towards zoom position
			{
				// The step is scaled by minZoom / currentZoom, so the pan is full size at the
				// closest zoom and smaller further out.
				this.transform.position = Vector3.MoveTowards (this.transform.position, zoomPosition, zoomDiff * (minZoom / currentZoom));
			} 
			else //moving towards original position
			{
				this.transform.position = Vector3.MoveTowards (this.transform.position, originalPosition, -zoomDiff * (minZoom / currentZoom));
			}
		} 
		else 
		{
			Camera.main.orthographicSize = Mathf.Lerp (Camera.main.orthographicSize, normalZoom, Time.deltaTime * returnToNormalZoomSpeed);
			// Skipped while Transition is moving the camera, so the two motions don't fight.
			if (!isInTransition) {
				this.transform.position = Vector3.Lerp (this.transform.position, originalPosition, topSpeed * Time.deltaTime);
			}
		}
	}

    public void Activate( Vector3 target )
	{
        // Stops any earlier Transition, so the newest target wins.
        StopAllCoroutines();
        isInTransition = true;
		originalPosition = target;

        StartCoroutine(Transition());
    }

	IEnumerator Transition()
	{
		float distance = 0;
		float speed = startSpeed;
        Vector3 old = transform.position;
		
		// Accelerates from startSpeed, summing the distance covered while speeding up.
		while( speed < topSpeed )
		{
            old = transform.position;
			transform.position = Vector3.Lerp( transform.position, originalPosition, speed * Time.deltaTime );
            distance += Vector3.Distance(old, transform.position);
			yield return null;
			speed += Time.deltaTime * speedRateOfChange;
		}
		
		// Moves at topSpeed until the remaining gap is no more than that summed distance; Update's
		// lerp then covers the rest.
		while( Vector3.Distance( originalPosition, transform.position ) > distance )
		{
			yield return null;
			transform.position = Vector3.MoveTowards( transform.position, originalPosition, topSpeed * Time.deltaTime );
		}

        isInTransition = false;
    }
}
