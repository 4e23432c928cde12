using UnityEngine;
using UnityEngine.SceneManagement;


public class NextLevel : MonoBehaviour {
    public string next_level;

	// Use this for initialization
	void Start () {
        

	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerEnter(Collider other)
    {
        Debug.Log(other.name);
        // Matches by object name, not tag; next_level must be a scene in the build.
        if (other.name == "Player")
        {
            SceneManager.LoadScene(next_level);
        }
    }
}
