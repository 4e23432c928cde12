using UnityEngine;

/// <summary>
/// Trigger that, on the player's first entry, moves the main camera and the player, and may re-arm
/// a partner trigger.
/// </summary>
public class ActivateCamera : MonoBehaviour {

	public Vector3 moveLocation;
	public Vector3 playerMoveLocation;
	public GameObject partner = null;
	public bool triggerActive = true;
	public bool movePlayer = true;

	public bool endLevel;
	public GameObject TitleUICanvas;
	public GameObject TitleImageeCanvas;

	/// <summary>
	/// Disarms itself before messaging so repeated enters do nothing until a partner re-arms it.
	/// </summary>
	void OnTriggerEnter(	Collider other)
	{
		//if it's the correct gameobject for the trigger to move
		if( triggerActive && other.tag == "Player" ) 
		{
			//set active to false
			triggerActive = false;

			//if there's a partner in the inspector
			if( partner != null )
			{
				//send to it because we've moved onto the trigger
				partner.SendMessage("activateTrigger");
			}
			
			//send a message to the gameObject to move the collider around
			Camera.main.SendMessage( "Activate", moveLocation);

			//will move then the player
			if( movePlayer )
			{
				GameObject.Find("Player").SendMessage("SetPlayerTargetByVector", playerMoveLocation);
			}

			if (endLevel) {
				// The title canvases appear 9 seconds after entry; the completion flag is stored
				// at once.
				Invoke ("activateTitle", 9);
				PlayerPrefs.SetInt ("TutorialCompleted", 1);	// sets "TutorialCompleted" as a true.
			}
		}
	}

	//called to allow the trigger to move
	void activateTrigger()
	{
		triggerActive = true;
	}

	public void activateTitle ()
	{
		// Only the UI canvas is null-checked, so the image canvas must be set whenever it is.
		if (TitleUICanvas != null) {
			TitleUICanvas.SetActive(true);
			TitleImageeCanvas.SetActive (true);
		}
	}
}
