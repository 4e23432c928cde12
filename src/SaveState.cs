/*
 * Holds save data stored in PlayerPrefs. The first instance to wake is kept across scene loads.
 * levelLoad sets defaults on the first run, then reads the 16 per-level values into lvls for the
 * level select. This object's AudioSource is the music, started when the music key is 1.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SaveState : MonoBehaviour {

	public Sprite[] spritesMenu;
    public List<int> lvls;
	/// <summary>
	/// Static, so the flag is shared by every instance and survives scene loads.
	/// </summary>
	public static bool exists = false;
    private int init;
    public GameObject LevelSelect;
    public bool sound;
    public bool music;

	// Use this for initialization
	void Start () {
        if(PlayerPrefs.GetInt("music") == 1)
        {
            gameObject.GetComponent<AudioSource>().Play();
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void Awake()
    {
        // Only the first instance is kept across loads; later ones stay ordinary scene objects.
        if (!exists)
        {
            DontDestroyOnLoad(transform.gameObject);
            exists = true;
        }
    }

    public void levelLoad()
    {
        init = getPlayerPref("init");
        // A missing init key reads as 0, so on the first run Level 1 is unlocked, sound and music
        // are turned on, and music starts.
        if (init == 0)
        {
            PlayerPrefs.SetInt("init", 1);
            PlayerPrefs.SetInt("Level " + 1, 1);
            PlayerPrefs.SetInt("sound", 1);
            PlayerPrefs.SetInt("music", 1);
            gameObject.GetComponent<AudioSource>().Play();
        }
        lvls = new List<int>();
        // Reads keys "Level 1" through "Level 16"; levels never saved read as 0, the locked value
        // at the level select.
        for (int i = 1; i <= 16; i++)
        {
            string temp = "Level " + i;
            int value = getPlayerPref(temp);

            lvls.Add(value);
        }
    }
    public void setPlayerPref(string s, int x)
    {
        PlayerPrefs.SetInt(s, x);
    }
    int getPlayerPref(string s)
    {
        return PlayerPrefs.GetInt(s);
    }
}
