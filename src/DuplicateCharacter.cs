using UnityEngine;

/// <summary>
/// A double-click on the player spawns a copy at a spawner and disables this character's movement,
/// script and collider.
/// </summary>
public class DuplicateCharacter : MonoBehaviour
{
    /// <summary>
    /// Static, so the count is shared by every instance and survives scene loads; it starts at 1
    /// and allows two spawns in all.
    /// </summary>
    static int lightCount = 1;
    public GameObject characterPrefab;
    private ClickToMove clickToMove;
    private DuplicateCharacter duplicateCharacter;
    private UnityEngine.AI.NavMeshAgent navMeshAgent;
    private BoxCollider playerBoxCollider;


    public GameObject lightSpawnerPosition;
    public GameObject lightSpawner2Position;
    bool oneClick;
    private float timerForDoubleClick;
    private float delayBetweenClicks;     
    void Awake()
    {
        oneClick = false;
        delayBetweenClicks = .15f;
    }
    void Update()
    {
        // The rotation is copied so the spawned copy faces the same way as this character.
        Quaternion obj = new Quaternion(gameObject.transform.rotation.x, gameObject.transform.rotation.y, gameObject.transform.rotation.z, gameObject.transform.rotation.w);
        RaycastHit hit; //hit variable to store the gameObject
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // The raycast runs every frame, but its result is only used on the second click.
        Physics.Raycast(ray, out hit, 100);

        //check for the left mouse click 
        if (Input.GetMouseButtonDown(0))
        {
            //Check if its first or second click
            if (oneClick != true)
            {
                //First click
                // set oneClick to true
                oneClick = true;
                // save the timestamp of the click so that it can be validated in other Update frames
                timerForDoubleClick = Time.time;
                
            }
            else
            {
                // if we are here, this is the second click              

                oneClick = false; // set this flag to false, so that rest of the update loop stays valid.
                // The second click must land on a "Player"-tagged object; otherwise the pair is
                // consumed with no spawn.
                if (hit.transform != null && hit.transform.tag == "Player")
                {
                    if (lightCount < 3)
                    {
                        // The first spawn uses lightSpawnerPosition and the second uses
                        // lightSpawner2Position, each raised 0.1 units.
                        if (lightCount < 2)
                        {
                            // instantiate the matchstick
                            Instantiate(characterPrefab, new Vector3(lightSpawnerPosition.transform.position.x, lightSpawnerPosition.transform.position.y + 0.1f, lightSpawnerPosition.transform.position.z), obj);
                            lightCount++;
                        }
                        else
                        {
                            // instantiate the matchstick
                            Instantiate(characterPrefab, new Vector3(lightSpawner2Position.transform.position.x, lightSpawner2Position.transform.position.y + 0.1f, lightSpawner2Position.transform.position.z), obj);
                            lightCount++;
                        }
                        duplicateCharacter = GetComponent<DuplicateCharacter>();
                        clickToMove = GetComponent<ClickToMove>();
                        navMeshAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();
                        playerBoxCollider = GetComponent<BoxCollider>();
                        // Disabling these hands control to the new copy; this object stays in the
                        // scene but inert.
                        clickToMove.enabled = false;
                        duplicateCharacter.enabled = false;
                        navMeshAgent.enabled = false;
                        playerBoxCollider.enabled = false;
                    }
                }
            }
        }

        //Timeout Validation: If we dont get the second click in n seconds (delayBetweenClicks), then we consider it as noise.
        if (oneClick && (Time.time - timerForDoubleClick > delayBetweenClicks))
            oneClick = false;
    }
}
