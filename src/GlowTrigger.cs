/*
 * Shows the glow object while any collider is inside this trigger.
 */
using UnityEngine;

public class GlowTrigger : MonoBehaviour {

    public GameObject glow; 

    public void OnTriggerEnter(Collider other)
    {
        glow.SetActive(true);
    }

    void OnTriggerExit(Collider other)
    {
        glow.SetActive(false);
    }
}
