/*
 * Toggles a pause overlay. Each click flips paused, shows the play sprite while paused and the
 * pause sprite otherwise, and shows or hides pauseCanvas. It never changes Time.timeScale.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pause : MonoBehaviour {
    bool paused;
    public Image pauseButton;
    public Sprite pause;
    public Sprite play;
    public GameObject pauseCanvas;


	// Use this for initialization
	void Start () {
	    paused = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    public void OnClickPause()
    {
        if (!paused)
        {
            pauseButton.sprite = play;
            paused = true;
            pauseCanvas.SetActive(true);
        }
        else if (paused)
        {
            pauseButton.sprite = pause;
            paused = false;
            pauseCanvas.SetActive(false);
        }
    }
}
