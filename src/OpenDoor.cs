using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


/// <summary>
/// Door trigger that plays the finish animation, saves level progress and loads the next scene
/// after a delay.
/// </summary>
public class OpenDoor : MonoBehaviour {
    public Animator ani;
    public SceneLoader loader; 
    public Canvas UI;
    public GameObject player;
    public Tutorialtrigger trig;
    private bool loadScene = false;
   
    [SerializeField]
    int scene;
	[SerializeField]
	private Text loadingText;

    private bool loading = false;
    private int indx;
    private int baseline = 2;

    // Use this for initialization
    void Start () {
        ani.enabled = false;
        loader = GameObject.Find("LoadController").GetComponent<SceneLoader>();

    }

    /// <summary>
    /// if the player makes contact with the door the door animation is played and the next level is loaded 
    /// </summary>
    /// <param name="other">Player</param>
    void OnTriggerEnter(Collider other)
    {
 
        if (other.tag == "Player")
        {

            //Call Dancing Method from player
            ani.enabled = true;
            // The receiver must implement FinishedLevelDance; SendMessage requires a receiver by
            // default.
            other.SendMessage("FinishedLevelDance");
            //If the UI is Set Then Make it disappear after Completing the level
            if (UI != null)
            {
                UI.gameObject.SetActive(false);
            }
            if (trig != null)
            {
                trig.toggle();
            }

            indx  = SceneManager.GetActiveScene().buildIndex;

            // The level number is the build index minus 2, e.g. build index 4 saves "Level 2".
            int subIndx = indx - baseline;
            Debug.Log(indx + "INDX - BASELINE: " + baseline +" x: " + subIndx);
            
            // This level is saved with value 2; the following level with 1, unless it is already
            // completed.
            GameObject.Find("SavedState").GetComponent<SaveState>().setPlayerPref("Level "+subIndx,2);

            indx++;

            //SET PLAYER PREF
            string currLevel = SceneManager.GetActiveScene().name;
            // The "Down & Out" scene returns to build index 1 and unlocks no further level.
            if(currLevel.Equals("Down & Out")){
                indx = 1;
             }
        else
            {
                subIndx++;
                GameObject.Find("SavedState").GetComponent<SaveState>().setPlayerPref("Level " + subIndx, Mathf.Max(1, PlayerPrefs.GetInt("Level " + subIndx)));
            }

            scene = indx;
      
            // The 2.5 s delay lets the door animation play before the loader takes over.
            Invoke("toggleLoading", 2.5f);

        }    
    }


    void toggleLoading()
    {
        loader.levelChange(indx);
    }


    void NextLevel()
    {
        int buildIndex = SceneManager.GetActiveScene().buildIndex;
        buildIndex += 1;
        // Build index 6 wraps to 0.
        if(buildIndex == 6)
        {
            buildIndex = 0;
        }
        SceneManager.LoadScene(buildIndex);
    }
	// Update is called once per frame	

	void Update () {
		// loading is never set true here, so this block and LoadNewScene run only if it is changed
		// elsewhere.
		if(loading){
			if(!loadScene){
				loadScene = true;
				loadingText.text = "Loading...";
				StartCoroutine(LoadNewScene());
			}

            if (loadScene)
            {
                loadingText.color = new Color(loadingText.color.r, loadingText.color.g, loadingText.color.b, Mathf.PingPong(Time.time, 1));
            }
        }
	}


	IEnumerator LoadNewScene(){
        loader.anim.SetTrigger("End");
        loader.loadingIcon.SetTrigger("load_icon_trigger");
        // Waits 3 s for the loader's end and icon animations before starting the load.
        yield return new WaitForSeconds(3);

		AsyncOperation async = Application.LoadLevelAsync(scene);
		while(!async.isDone){
			yield return null;
		}
	}
}
