/*
 * Each frame, parents this object to parent while a line from one unit above it to Distance below
 * hits anything in shadowMask, and unparents it otherwise.
 */
using UnityEngine;

public class Push : MonoBehaviour {

    public LayerMask shadowMask;
    public Transform parent;
    public float Distance;
    RaycastHit hit;
    Rigidbody body;
	// Update is called once per frame
	void Update () {
        
        if(Physics.Linecast(transform.position + Vector3.up, transform.position + Vector3.down * Distance, out hit, shadowMask)){
            transform.SetParent(parent);
        } else {
            transform.SetParent(null);
        }
	}
}
