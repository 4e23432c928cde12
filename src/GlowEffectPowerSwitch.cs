/*
 * Turns all direct children of this object on or off together; grandchildren are not touched.
 */
using UnityEngine;

public class GlowEffectPowerSwitch : MonoBehaviour {

    public void turnMeOn()
    {

        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(true);
        }
    }


    public void turnMeOff()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
    }
}
