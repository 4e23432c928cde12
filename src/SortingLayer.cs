using UnityEngine;

public class SortingLayer : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Needs a MeshRenderer on this object, otherwise Start throws.
		GetComponent<MeshRenderer>().sortingLayerName = "Particles";
	}
}
