using UnityEngine;

/// <summary>
/// On player entry, lerps MotionObjects toward a target position and optionally shows a tutorial
/// hint after a delay.
/// </summary>
public class ActivateObject : MonoBehaviour {

	public Vector3 MotionObjectsMoveLocation;		
	public GameObject MotionObjects;
	public GameObject TutorialAnim;
	public GameObject conePad;
	public bool tutorialActivate;
	public float invokeTimer;
	private bool triggerActive = false;		
	public float Speed = 1.5f;

	void Update () 
	{
		//if trigger has been entered
		if (triggerActive)
		{
			//if the switch being worked on is not in the desired location
			if( Vector3.Distance( MotionObjects.transform.position, MotionObjectsMoveLocation ) > 0.05f )
			{
				//lerp to desired location
				MotionObjects.transform.position = Vector3.Lerp (MotionObjects.transform.position, MotionObjectsMoveLocation, Speed * Time.deltaTime);
			}
			else
			{
				//stop update being called
				triggerActive = false;
			}

		}
	}

	//on trigger enter
	void OnTriggerEnter( Collider other )
	{
		//checks to see if its the player
        //if it is then set triggerActive to true
		if( other.tag == "Player" )
		{
			triggerActive = true;
			// activates the anim from unity to show anim of button ping to show user where they should go.
			if (this.TutorialAnim != null) {
				if (tutorialActivate) {
					if (conePad != null) {
						conePad.GetComponent<DeactivatePing> ().activated = true;
					}
					// The hint appears invokeTimer seconds later; leaving the trigger first cancels
					// it.
					Invoke ("tutorialInvoker", invokeTimer);
				} else {
					this.TutorialAnim.SetActive (false);
				}
			}
		}
	}
	
	void tutorialInvoker() {
		this.TutorialAnim.SetActive (true);
	}

	/// <summary>
	/// Empty receiver so an ActivateCamera partner's "activateTrigger" message finds a method here.
	/// </summary>
	void activateTrigger()
	{
	}


    // When the user leaves the area of the trigger, turn off the anim ping box. 
	void OnTriggerExit (Collider other) 
	{

		if( other.tag == "Player" )
		{
			if (this.TutorialAnim != null) {			
				CancelInvoke ("tutorialInvoker");
				this.TutorialAnim.SetActive (false);
			}
		}
	}
}
