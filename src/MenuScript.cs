/*
 * Runs the pause menu and audio settings. Start reads the music and sound flags from PlayerPrefs,
 * sets the button sprites, and silences the loader's boop when sound is off. ActivatePauseMenu
 * either opens the menu and freezes time, returns from credits to the pause panel, or closes the
 * menu and resumes. The toggles flip a flag, swap its sprite, save it, and change either the
 * SavedState music source or the boop volume.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

public class MenuScript : MonoBehaviour {
	public Button music2;
	public Button sound2;
    /// <summary>
    /// 1 means on and 0 off, matching the ints stored under the music and sound keys.
    /// </summary>
    public int musicOn = 1;
    public int soundOn = 1;
	private List<Button> buttons = new List<Button> ();
	public Sprite[] spritesMenu;
	public bool activated;
	public bool selecting;
	public SceneLoader load;
	public AudioSource saver;
	public Image menu;
    public bool creditsActive;
    public GameObject creditsPanel;
    public GameObject pausePanel;

	void Start () {
        creditsActive = false;
		load = GameObject.Find ("LoadController").GetComponent<SceneLoader> ();
		// Music is the AudioSource on the persistent SavedState object.
		saver = GameObject.Find ("SavedState").GetComponent<AudioSource> (); 
		buttons.Add (music2);
		buttons.Add (sound2);

        // With nothing saved yet, music and sound read as on, as the first run saves them.
        musicOn = PlayerPrefs.GetInt("music", 1);
        soundOn = PlayerPrefs.GetInt("sound", 1);

        // Sprite index 2 marks on and 3 marks off; any stored value other than 0 or 1 leaves the
        // sprite as it is.
        if (musicOn == 0)
        {
            music2.gameObject.GetComponent<Image>().sprite = spritesMenu[3];
        }
        else if (musicOn == 1)
        {
            music2.gameObject.GetComponent<Image>().sprite = spritesMenu[2];
        }
        if (soundOn == 0)
        {
            sound2.gameObject.GetComponent<Image>().sprite = spritesMenu[3];
            // Sound off is done by zeroing boop's volume, so later boop.Play calls stay silent
            // without checking soundOn.
            load.boop.volume = 0;
        }
        else if (soundOn == 1)
        {
            sound2.gameObject.GetComponent<Image>().sprite = spritesMenu[2];
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Three outcomes per press: open and pause, close credits back to the pause panel while
	/// staying paused, or close and resume.
	/// </summary>
	public void ActivatePauseMenu(){
		load.boop.Play ();
		if (!activated) {
			activated = true;
			// spritesMenu[1] is the open-menu icon and [0] the closed one.
			gameObject.GetComponent<Image>().sprite = spritesMenu[1];
			menu.gameObject.SetActive(true);
			// Timescale 0 stops scaled time while the menu is open; the close branch sets it back
			// to 1.
			Time.timeScale = 0;
		} else {
            if (creditsActive)
            {
                creditsPanel.SetActive(false);
                pausePanel.SetActive(true);
                menu.gameObject.SetActive(true);
                creditsActive = false;
            }
            else
            {
                menu.gameObject.SetActive(false);
                activated = false;
                gameObject.GetComponent<Image>().sprite = spritesMenu[0];
                Time.timeScale = 1;
            }
		}
	}
	/// <summary>
	/// Toggles only the menu's visibility; activated and the time scale stay unchanged.
	/// </summary>
	void ActivateMenu(){
		load.boop.Play ();
		if (menu.gameObject.activeSelf) {
			menu.gameObject.SetActive(false);
		} else {
			menu.gameObject.SetActive(true);
		}
	}
	public void Home(){
		load.boop.Play ();
		load.levelChange ("Title");
	}
	public void LevelSelectMainMenu(){

	}
    public void LevelSelect() {
        load.levelChange("LevelSelect");
        load.boop.Play();
    }
	public void replayLevel(){
		if (Time.timeScale < 1) {
			Time.timeScale = 1;
		}
		// On build index 0, clearing Tutorial makes SceneLoader.Start replay the intro instead of
		// jumping to Title.
		if (SceneManager.GetActiveScene ().buildIndex == 0) {
			PlayerPrefs.SetInt ("Tutorial", 0);
		}
		load.boop.Play ();
		int level = SceneManager.GetActiveScene ().buildIndex;
		SceneManager.LoadScene (level);
	}
	/// <summary>
	/// Turning music off also rewinds it to 0, so turning it back on plays from the start.
	/// </summary>
	public void ToggleMusic(){

		if (musicOn == 1) {
            music2.gameObject.GetComponent<Image>().sprite = spritesMenu[3];
			musicOn = 0;
			saver.volume = 0;
			saver.Stop ();
			saver.time = 0;
            PlayerPrefs.SetInt("music", 0);
            if (soundOn == 1)
			load.boop.Play ();
		} else {
            music2.gameObject.GetComponent<Image>().sprite = spritesMenu[2];
			saver.volume = 1;
			saver.Play ();
			musicOn = 1;
			PlayerPrefs.SetInt ("music", 1);
            if (soundOn == 1)
			load.boop.Play ();
		}
	}
	/// <summary>
	/// The sound flag affects only boop's volume; the music source is left alone.
	/// </summary>
	public void ToggleSound(){

		if (soundOn == 1) {
            sound2.gameObject.GetComponent<Image>().sprite = spritesMenu[3];
			soundOn = 0;
            PlayerPrefs.SetInt("sound", 0);
            load.boop.volume = 0;
		} else {
            sound2.gameObject.GetComponent<Image>().sprite = spritesMenu[2];
			soundOn = 1;
            PlayerPrefs.SetInt("sound", 1);
            load.boop.volume = 1;
		}
	}

    /// <summary>
    /// With creditsActive set, the next ActivatePauseMenu press returns to the pause panel instead
    /// of closing.
    /// </summary>
    public void activateCredits()
    {
        creditsActive = true;
       
        pausePanel.SetActive(false);
        creditsPanel.SetActive(true);
        if (soundOn == 1)
        {
            load.boop.Play();
        }
    }
        
}
