/*
 * Makes sure a SavedState object exists, creating one from the prefab if none is found, and has it
 * reload saved level values. Then, for each level, the button named with its number gets an image
 * and is made clickable or not.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectController : MonoBehaviour {

    
    public int number_of_levels;
    public GameObject VerticalList;
    public GameObject HorizontalList;
    public GameObject level_prefab;
	public GameObject saveState;
	public GameObject saveSatePrefab;


	void Start () {
		saveState = GameObject.Find ("SavedState");
		if(saveState == null){
			saveState = GameObject.Instantiate (saveSatePrefab);
			saveState.name = "SavedState";

		}
		saveState.GetComponent<SaveState> ().levelLoad ();		
        initializeLevelSelect();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void pickLevel(int i) {
        // Adds one, so button index 0 loads build index 1.
        GameObject.Find("LoadController").GetComponent<SceneLoader>().levelChange(i+1);
    }


    public void initializeLevelSelect()
    {
        
        for (int i = 1; i <= number_of_levels; i++)
        {
            string name = "" + i;
            // lvls holds the 16 values that levelLoad reads, so number_of_levels must not exceed
            // 16.
            int val = saveState.GetComponent<SaveState>().lvls[i - 1];
            Debug.Log("Level: " + i + " Val: " + val);
            // A stored 1 or 2 both show images[1] and leave the button clickable. A stored 0 shows
            // images[0] and disables the button.
            if (val == 1 || val == 2)
            {
                val = 1;
            }

            GameObject.Find(name).GetComponent<levelselectitem>().updateImage(GameObject.Find(name).GetComponent<levelselectitem>().images[val]);
            if (val == 0)
            {
                GameObject.Find(name).GetComponent<Button>().interactable = false;
            }
            else
            {
                GameObject.Find(name).GetComponent<Button>().interactable = true;
            }

        }
    }
}
