/*
 * Turns this trigger into a pad that reacts to the player or a box. The player entering sends Dock
 * to the player, passing this pad, and plays a lock sound; leaving sends CancelDocking. A box
 * entering enables movement on the linked boxes, shows the light path and switches the enter light
 * lists. A box leaving reverses the movement and path changes and switches the exit light lists.
 * Every light change rebuilds the Astar pathfinding grid shortly after, and an exit also rechecks
 * the player's path.
 */
using UnityEngine;


public class ActivateBlocksAndLights : MonoBehaviour
{
    /// <summary>
    /// Played once per player entry by PlayLockIntoPadSound at volume 0.7.
    /// </summary>
    public AudioClip lockIntoPad;
    private AudioSource audio;
    /// <summary>
    /// Every entry needs a MoveBoxXAndZV2 component (MoveBoxY for the list below), or setting
    /// activateMovement on the null lookup throws.
    /// </summary>
    public GameObject[] movableBoxesXZ;
    public GameObject[] movableBoxesY;
    /// <summary>
    /// Each entry may hold a DirectionalSource, a RadialSource, both or neither; each source
    /// present is switched.
    /// </summary>
    public GameObject[] lightsToActivateOnEnter;
    public GameObject[] lightsToDeactivateOnEnter;
    public GameObject[] lightsToActivateOnExit;
    public GameObject[] lightsToDeactivateOnExit;
    /// <summary>
    /// Plain objects shown while a box sits on the pad and hidden when it leaves.
    /// </summary>
    public GameObject[] lightPath;

    private bool turnOn;
    private GameObject pathing;
    /// <summary>
    /// Each pad keeps its own flag; only its own enter, exit and Start change it.
    /// </summary>
    private bool isOnPad;
    private PlayerController playerControllerScript;

    // Use this for initialization
    void Start()
    {
        // Needs a scene object named exactly Astar; it is found once and reused by every grid
        // rebuild.
        pathing = GameObject.Find("Astar");
        isOnPad = false;
        // Needs an object tagged Player with a PlayerController, used for path rechecks after
        // exit.
        playerControllerScript = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        audio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Checks the two source types independently, so an object holding both has both switched.
    /// </summary>
    private void ActivateAndDeactivateLights()
    {
        //Lights that are active as soon as power is restored
        foreach (GameObject lightToTurnOn in lightsToActivateOnEnter)
        {
            if ((DirectionalSource)lightToTurnOn.GetComponent("DirectionalSource") != null)
            {
                lightToTurnOn.GetComponent<DirectionalSource>().ActivateLight();
            }
            if ((RadialSource)lightToTurnOn.GetComponent("RadialSource") != null)
            {
                lightToTurnOn.GetComponent<RadialSource>().ActivateLight();
            }
        }

        //Lights that should be turned off on power restoration
        foreach (GameObject lightToTurnOff in lightsToDeactivateOnEnter)
        {

            if ((DirectionalSource)lightToTurnOff.GetComponent("DirectionalSource") != null)
            {
                lightToTurnOff.GetComponent<DirectionalSource>().DeactivateLight();
            }
            if ((RadialSource)lightToTurnOff.GetComponent("RadialSource") != null)
            {
                lightToTurnOff.GetComponent<RadialSource>().DeactivateLight();
            }
        }

        // Invoke finds the method by its name string, so renaming RecalculateGrid stops the
        // rebuild without any compile error.
        Invoke("RecalculateGrid", 0.1f);

    }

    /// <summary>
    /// Mirrors ActivateAndDeactivateLights with the exit lists, and also schedules a player path
    /// recheck.
    /// </summary>
    private void ActivateAndDeactivateLightsOnExit()
    {
        //Lights that are activated when stepping off
        foreach (GameObject lightToTurnOn in lightsToActivateOnExit)
        {
            if ((DirectionalSource)lightToTurnOn.GetComponent("DirectionalSource") != null)
            {
                lightToTurnOn.GetComponent<DirectionalSource>().ActivateLight();
            }
            if ((RadialSource)lightToTurnOn.GetComponent("RadialSource") != null)
            {
                lightToTurnOn.GetComponent<RadialSource>().ActivateLight();
            }
        }

        //Lights that should be turned off on stepping off
        foreach (GameObject lightToTurnOff in lightsToDeactivateOnExit)
        {

            if ((DirectionalSource)lightToTurnOff.GetComponent("DirectionalSource") != null)
            {
                lightToTurnOff.GetComponent<DirectionalSource>().DeactivateLight();
            }
            if ((RadialSource)lightToTurnOff.GetComponent("RadialSource") != null)
            {
                lightToTurnOff.GetComponent<RadialSource>().DeactivateLight();
            }
        }
        // Both calls are scheduled with the same 0.1 second delay.
        Invoke("RecalculateGrid", 0.1f);
        Invoke("RecalculatePath", 0.1f);
    }

    private void RecalculatePath()
    {
        playerControllerScript.RecheckPath();
    }

    private void RecalculateGrid()
    {
        pathing.GetComponent<Pathfinding>().grid.RecreateArea();
    }

    void PlayLockIntoPadSound()
    {
        audio.PlayOneShot(lockIntoPad, 0.7f);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            // SendMessage calls Dock on every script on the player's object that has it.
            other.SendMessage("Dock", this);
            isOnPad = true;
            // The lock sound starts half a second after the player docks.
            Invoke("PlayLockIntoPadSound", 0.5f);
        }
        else if (other.tag == "Box")
        {
            // Only a box changes movement and lights; the player branch only docks.
            Activate();
            isOnPad = true;
        }
    }

    private void Activate()
    {
        foreach (GameObject movableBox in movableBoxesXZ)
        {
            movableBox.GetComponent<MoveBoxXAndZV2>().activateMovement = true;
        }
        foreach (GameObject movableBox in movableBoxesY)
        {
            movableBox.GetComponent<MoveBoxY>().activateMovement = true;
        }

        foreach (GameObject light in lightPath)
        {
            light.SetActive(true);
        }

        ActivateAndDeactivateLights();

    }
    /// <summary>
    /// A player and a box each clear the shared flag on exit, whichever one entered.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            other.SendMessage("CancelDocking");
            isOnPad = false;
        }
        if (other.tag == "Box")
        {
            Deactivate();
            isOnPad = false;
        }
    }

    private void Deactivate()
    {
        foreach (GameObject movableBox in movableBoxesXZ)
        {
            movableBox.GetComponent<MoveBoxXAndZV2>().activateMovement = false;
        }
        foreach (GameObject movableBox in movableBoxesY)
        {
            movableBox.GetComponent<MoveBoxY>().activateMovement = false;
        }
        foreach (GameObject light in lightPath)
        {
            light.SetActive(false);
        }
        // The exit light lists are applied after movement and path are turned off.
        ActivateAndDeactivateLightsOnExit();
    }

    /// <summary>
    /// True from the last player or box entry until the next player or box exit.
    /// </summary>
    public bool IsPlayerOnPad()
    {
        return isOnPad;
    }
}
