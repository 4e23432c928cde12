/*
 * Plays the Deactivate trigger on Image's Animator and asks the SceneLoader on LoadController,
 * found at Start, to load a scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelSelect : MonoBehaviour {
    private SceneLoader loader;
	private GameObject worldSelect;
    private GameObject levelSelect;
    public GameObject Image;

	// Use this for initialization
	void Start () {
		loader = GameObject.Find ("LoadController").GetComponent<SceneLoader>();
	}
	
	// Update is called once per frame
	void Update () {
	}


    public void ChooseLevel(int level)
    {
        Image.GetComponent<Animator>().SetTrigger("Deactivate");
        // The int overload treats level as a build index, with no offset added.
        this.loader.levelChange(level);
    }
}
