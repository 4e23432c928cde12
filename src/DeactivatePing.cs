/*
 * When any collider enters, hides deactivate, sets entered, and shows activate after invoketimer
 * seconds. While activated and entered are both true, Update keeps deactivate hidden every frame.
 */
using UnityEngine;

public class DeactivatePing : MonoBehaviour {

	public GameObject activate;
	public GameObject deactivate;
	public bool activated;
	public bool entered;
	public float invoketimer;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (activated && entered) {
			deactivate.SetActive (false);
		}
	}
	void OnTriggerEnter(Collider other){
		deactivate.SetActive (false);
		entered = true;
		Invoke ("activateInvoke", invoketimer);
	}
	void activateInvoke(){
		activate.SetActive (true);
	}
}
