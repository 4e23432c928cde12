using UnityEngine;
using UnityEngine.UI;

public class LightStartCondition : MonoBehaviour
{
    public bool startOff;

    // Start is called before the first frame update
    void Start()
    {
        // Applied once in Start; changing startOff later has no effect.
        if (startOff) {
            this.gameObject.SetActive(false);
        }
        else {
            this.gameObject.SetActive(true);
        }
    }

   
}
