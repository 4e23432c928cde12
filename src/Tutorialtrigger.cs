/*
 * When the player enters, shows the slide hint and plays the animator with Tutorial false. It then
 * disables its own object so it fires once, and schedules the door hint seven seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tutorialtrigger : MonoBehaviour {
    public Text status;
    public Animator anim;
    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            status.text = "Slide highlighted boxes";
            anim.enabled = true;
            anim.SetBool("Tutorial", false);
            gameObject.SetActive(false);
            Invoke("talkAboutMove", 7.0f);
        }
    }

    public void talkAboutMove() {
        status.text = "Move to the door";
        
    }

    /// <summary>
    /// Flips the status text between shown and hidden; does nothing when status is unset.
    /// </summary>
    public void toggle()
    {
        if (status != null)
        {
            if (status.gameObject.active)
            {
                status.gameObject.SetActive(false);
            }
            else
            {
                status.gameObject.SetActive(true);
            }
        }
    }
}
