using UnityEngine;

public class ForceGravity : MonoBehaviour {

    Rigidbody gravity;
	// Use this for initialization
	void Start () {
        gravity = GetComponent<Rigidbody>();
        // A negative threshold keeps the body from ever sleeping.
        gravity.sleepThreshold = -1;

    }
	
	// FixedUpdate is called once per physics step
	void FixedUpdate () {
        gravity.AddForce(Vector3.down * .01f);
	}
}
