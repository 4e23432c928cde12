/*
 * Flips each light object in lightsToControl between two states by calling into whichever raycast
 * components the object carries. An object active in the hierarchy gets DeactivateLight and an
 * inactive one gets ActivateLight, so one call inverts every listed object at once. Start and
 * Update are empty, so the flip happens only through TurnOnAndOffWithLightSwitch.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LightSwitch : MonoBehaviour
{
    /// <summary>
    /// Filled in the Inspector. Order does not matter, because each object is handled on its own,
    /// by its own current state alone.
    /// </summary>
    public GameObject[] lightsToControl;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
       
    }

    private void TurnOnAndOffWithLightSwitch()
    {
        foreach (GameObject lightObject in lightsToControl)
        {
            // This uses activeInHierarchy, so an object whose own flag is on but whose parent is
            // inactive counts as off and is sent ActivateLight.
            if (lightObject.activeInHierarchy)
            {
                // Each of the five checks runs independently. An object with several raycast
                // components gets the call on every one of them, and an object with none is
                // skipped without error.
                if (lightObject.GetComponent("raycastLeft") as raycastLeft != null)
                {
                    lightObject.GetComponent<raycastLeft>().DeactivateLight();
                }
                if (lightObject.GetComponent("raycastBackward") as raycastBackward != null)
                {
                    lightObject.GetComponent<raycastBackward>().DeactivateLight();
                }
                if (lightObject.GetComponent("raycastForward") as raycastForward != null)
                {
                    lightObject.GetComponent<raycastForward>().DeactivateLight();
                }
                if (lightObject.GetComponent("raycastRight") as raycastRight != null)
                {
                    lightObject.GetComponent<raycastRight>().DeactivateLight();
                }
                if (lightObject.GetComponent("raycastUp") as raycastUp != null)
                {
                    lightObject.GetComponent<raycastUp>().DeactivateLight();
                }
            }
            else
            {
                if (lightObject.GetComponent("raycastLeft") as raycastLeft != null)
                {
                    lightObject.GetComponent<raycastLeft>().ActivateLight();
                }
                if (lightObject.GetComponent("raycastBackward") as raycastBackward != null)
                {
                    lightObject.GetComponent<raycastBackward>().ActivateLight();
                }
                if (lightObject.GetComponent("raycastForward") as raycastForward != null)
                {
                    lightObject.GetComponent<raycastForward>().ActivateLight();
                }
                if (lightObject.GetComponent("raycastRight") as raycastRight != null)
                {
                    lightObject.GetComponent<raycastRight>().ActivateLight();
                }
                if (lightObject.GetComponent("raycastUp") as raycastUp != null)
                {
                    lightObject.GetComponent<raycastUp>().ActivateLight();
                }
            }
        }
    }
}
