using UnityEngine;

public class ActivateSlideAnim : MonoBehaviour {
	public GameObject slideAnim;
	public float timer;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {

	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			// Shows slideAnim after timer seconds; the string must match the InvokeTimer method
			// name.
			Invoke("InvokeTimer", timer);
		}

	}
	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			CancelInvoke("InvokeTimer");
			slideAnim.SetActive(false);
		}

	}
	void InvokeTimer()
	{
		slideAnim.SetActive(true);
	}
}
