/*
 * Drives the title screens. On the two named scenes it shows the tap prompt after 2 seconds, then
 * fades the prompt text in and out each frame until tapped is set. If home is assigned, it is
 * shown after 7 seconds, and on build index 1 the status text is toggled then. Also offers a
 * replay of the current scene and a jump to LevelSelect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainScreenController : MonoBehaviour {
	public GameObject home;
	public Text status;
	public bool tapped;
	public Text tap;
    public bool tapOn;
    public Image tapToStart;
    public GameObject pauseCanvasTutorial;
	// Use this for initialization
	void Start () {
        tapOn = false;
		string sceneName = SceneManager.GetActiveScene ().name;
		if (sceneName.Equals ("Title") || sceneName.Equals ("New Opening Bridges 1.3")) {
			Invoke ("toggleTap", 2f);

		}

		if (home != null)
		{
			Invoke("moveHome", 7f);
		}
	}
	
	// Update is called once per frame
	void Update () {
		string sceneName = SceneManager.GetActiveScene ().name;
        if (tapOn)
        {
            if (sceneName.Equals("Title") || sceneName.Equals("New Opening Bridges 1.3"))
            {
                if (tap != null)
                {
                    tap.text = "TAP TO START";
                    if (!tapped)
                    {
                        // PingPong moves alpha from 0 to 1 and back every 2 seconds; at Time.time
                        // 1.5 the alpha is 0.5.
                        tap.color = new Color(tap.color.r, tap.color.g, tap.color.b, Mathf.PingPong(Time.time, 1));
                    }
                }
            }
		}

	}

	public void toggleTap(){
        tapOn = true;
        tapToStart.gameObject.SetActive(true);
	}

	/// <summary>
	/// Always loads LevelSelect by name, whatever level is passed.
	/// </summary>
	public void levelSelect(int level){
		GameObject.Find ("LoadController").GetComponent<SceneLoader> ().levelChange ("LevelSelect");
	}

	public void replayLevel(){
		// Time.timeScale is global and stays set across scene loads, so without this a paused game
		// would reload frozen.
		if (Time.timeScale < 1) {
			Time.timeScale = 1;
		}
        int level = SceneManager.GetActiveScene().buildIndex;
		SceneManager.LoadScene (level);
	}

	public void moveHome(){
		home.SetActive (true);
		if (SceneManager.GetActiveScene ().buildIndex == 1) {
			if (status != null) {
				toggleText();
			}
		}

	}
	public void toggleText(){
		if (status != null) {
			// Flips the status text between shown and hidden.
			if(status.gameObject.active){
				status.gameObject.SetActive(false);
			}else{
				status.gameObject.SetActive(true);
			}
		}
	}
}
