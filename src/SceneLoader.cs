/*
 * Runs scene changes. Each levelChange overload records a target, either a build index or a scene
 * name with scene set to -1, then plays the End animation and sets loading. The next Update
 * restores the time scale, shows Loading... and starts a coroutine. It hides the UI canvases,
 * waits 3 seconds and loads the target asynchronously. Start handles build index 0 using the
 * Tutorial and TutorialCompleted keys, and makes sure a persistent SavedState exists with level
 * data loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class SceneLoader : MonoBehaviour {
    [SerializeField] 
    private int scene = -1;
    /// <summary>
    /// Set on the first loading frame so the coroutine starts only once.
    /// </summary>
    private bool loadScene = false;
  
    public GameObject SavedState;
    public GameObject savePrefab;
    /// <summary>
    /// Target scene name, used only while scene is -1.
    /// </summary>
    private string name;   
    [SerializeField]
    private Text loadingText;
    private bool loading = false;
    private bool ending = false;
    private bool ends = false;
    public AudioSource boop;
    public Animator anim;
    public Animator loadingIcon;
    public Canvas UI;
    public Button newGame;
    public Button levelSelect;
    public GameObject pauseCanvasTutorial;

	void Start () {
        anim.enabled = true;
        if (SceneManager.GetActiveScene().buildIndex == 0) {
            // Tutorial 0 means a first visit or a reset from replay. It is marked seen, the
            // tutorial pause canvas is shown if the tutorial was completed before, and the intro
            // plays.
            if (PlayerPrefs.GetInt("Tutorial") == 0) {
                PlayerPrefs.SetInt("Tutorial", 1);
                if (PlayerPrefs.GetInt("TutorialCompleted") == 1)
                {
                    pauseCanvasTutorial.SetActive(true);
                }
                this.anim.SetTrigger("Start");
            }
            else if (PlayerPrefs.GetInt("TutorialCompleted") == 1) {
                GameObject.Find("LoadController").GetComponent<SceneLoader>().levelChange("Title");
            }
            else if (PlayerPrefs.GetInt("Tutorial") == 1 && PlayerPrefs.GetInt("TutorialCompleted") == 0) {
                this.anim.SetTrigger("Start");
            }
        }
        else
        {
            this.anim.SetTrigger("Start");
        }

        // Reuses an existing SavedState or creates one that survives loads, then refreshes its
        // level values.
        SavedState = GameObject.Find("SavedState");
        if (SavedState == null)
        {
            SavedState = GameObject.Instantiate(savePrefab);
            SavedState.name = "SavedState";
            DontDestroyOnLoad(SavedState);
        }
        SavedState.GetComponent<SaveState>().levelLoad();

	}

    void Update() {
        
        if (loading) {
           
            if (!loadScene) {
                
                // WaitForSeconds counts scaled time, so with timeScale 0 the 3 second wait in
                // LoadNewScene would never end.
                if (Time.timeScale < 1) {
                    Time.timeScale = 1;
                }
                loadScene = true;
                loadingText.text = "Loading...";
                StartCoroutine(LoadNewScene());
            
            }
            
            if (loadScene) {
                // The loading text alpha moves between 0 and 1 until the new scene replaces this
                // one.
                loadingText.color = new Color(loadingText.color.r, loadingText.color.g, loadingText.color.b,
                    Mathf.PingPong(Time.time, 1));

                
                
            }
        }
    }
	public void levelChange(int index){
        this.scene = index;
        loading = true;
        anim.SetTrigger("End");
        // Title buttons are hidden during a load; levelSelect must be assigned whenever newGame
        // is.
        if (newGame != null)
        {
            levelSelect.gameObject.SetActive(false);
            newGame.gameObject.SetActive(false);

        }
	}

    public void levelChange(int world, int level) {
        // World 2, level 3 gives L_2-3, loaded by name.
        scene = -1;
        name = "L_" + world + "-" + level;
        loading = true;
        anim.SetTrigger("End");
        if (newGame != null)
        {
            levelSelect.gameObject.SetActive(false);
            newGame.gameObject.SetActive(false);

        }
    }

	public void levelChange(string level){
		scene = -1;
		name = level;
        loading = true;
        anim.SetTrigger("End");
        if (newGame != null)
        {
            levelSelect.gameObject.SetActive(false);
            newGame.gameObject.SetActive(false);

        }
	}

	/// <summary>
	/// Takes the level number from the object's name and offsets it by the LevelSelect build index.
	/// For example, "3" with LevelSelect at build index 2 loads build index 5.
	/// </summary>
	public void levelChange(GameObject g){

        int result = 0;
        // GetSceneByName only finds loaded scenes, so this expects LevelSelect to be open.
        int buildBuffer = SceneManager.GetSceneByName("LevelSelect").buildIndex;
        bool parsed = int.TryParse(g.name, out result);
        // A failed parse leaves result at 0, so any name that is not a number takes the tutorial
        // branch.
        if (result == 0)
        {
            scene = 0;
            PlayerPrefs.SetInt("Tutorial", 0);
        }
        else
        {
            scene = buildBuffer + result;
        }
        boop.Play();
        loading = true;
        anim.SetTrigger("End");
        if (newGame != null)
        {
            levelSelect.gameObject.SetActive(false);
            newGame.gameObject.SetActive(false);

        }
	}

	IEnumerator LoadNewScene() {
        loadingIcon.SetTrigger("load_icon_trigger");
        // GameObject.Find only returns active objects, so canvases already hidden come back null
        // and are skipped.
        GameObject canvas = GameObject.Find("UI");
        GameObject PauseCanvas = GameObject.Find("PauseCanvasNew");
        GameObject LevelSelectCanvas = GameObject.Find("LevelSelect");

        if (canvas != null)
        {
            canvas.SetActive(false);
        }
        if(PauseCanvas != null)
        {
            PauseCanvas.SetActive(false);
        }
        if (LevelSelectCanvas != null)
        {
            LevelSelectCanvas.SetActive(false);
        }
        
        // A fixed 3 seconds of scaled time before the load begins.
        yield return new WaitForSeconds(3);
        
        AsyncOperation async;
        if (scene == -1) {
            async = SceneManager.LoadSceneAsync(name);
        }
        else {
			async = SceneManager.LoadSceneAsync(scene);
		}
		// Yields each frame until the async load finishes and the new scene takes over.
		while (!async.isDone){
			yield return null;
		}
    }

}
