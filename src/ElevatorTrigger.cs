using UnityEngine;

/// <summary>
/// Parents the player to this object while inside so they ride the elevator.
/// </summary>
public class ElevatorTrigger : MonoBehaviour {

	void OnTriggerEnter( Collider other ) 
	{
		//if the object is the player
		if( other.tag == "Player" )
		{
			//make the player a child of this object so it moves with it
			other.transform.SetParent( transform );
		}
	}
	
	void OnTriggerExit( Collider other ) 
	{
		//if the object is the player
		if( other.tag == "Player" )
		{
			//remove the parent to the object
			other.transform.SetParent( null );
		}
	}
}
