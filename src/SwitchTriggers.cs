using UnityEngine;

public class SwitchTriggers : MonoBehaviour {

	public Animator animObj;
	public string AnimationName;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider other){
		// Matches colliders whose parent object is named Player, not the player itself.
		if (other.transform.parent != null && other.transform.parent.name == "Player") {
			animObj.Play (AnimationName);
		}
	}
}
