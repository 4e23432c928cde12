/*
 * Plays the cursor_trigger animation once, then destroys this object after one second.
 */
using UnityEngine;

public class CursorBing : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		this.transform.GetComponent<Animator>().SetTrigger("cursor_trigger");
        Destroy(transform.gameObject, 1);
	}
}
