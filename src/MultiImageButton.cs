using UnityEngine;

/// <summary>
/// Holds a sprite set for a button; this script has no behaviour.
/// </summary>
public class MultiImageButton : MonoBehaviour {

	public Sprite[] m_graphics;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
