/*
 * At Start, sets the saved values for Level (build index − 1) and Level (build index) to 1, then
 * loads the next build index. At build index 5 it sets Level 4 and Level 5, then loads 6.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TempLevel : MonoBehaviour {

	public SceneLoader loader;


	
	void Start () {
	    int scene = SceneManager.GetActiveScene().buildIndex;
		int sub_one = scene - 1;
		GameObject.Find ("SavedState").GetComponent<SaveState> ().setPlayerPref ("Level " + sub_one, 1);
		sub_one = sub_one + 1;
		scene = scene + 1;

		GameObject.Find ("SavedState").GetComponent<SaveState> ().setPlayerPref ("Level " + sub_one, 1);
		loader.levelChange (scene);

	}
	

	void Update () {
	
	}
}
