/*
 * Spins the object about its own up axis at rotateSpeed degrees per second.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {
 
	public float rotateSpeed = 0.5f;

	void FixedUpdate  () {
		transform.RotateAround(transform.position, transform.up, Time.deltaTime * rotateSpeed);
	}
}
