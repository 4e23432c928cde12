/*
 * Each frame, fires five rays along the object's local left axis to find a ShadowBox collider,
 * then five more with the same directions from that box's centre to find a Wall. It keeps one
 * translucent black cube in shadow, builds it on the first hit, then sizes its x from the
 * box-to-wall distance and offsets it along world z each frame. When no box ray hits, the cube is
 * destroyed; DeactivateLight also destroys it before disabling the object.
 */
using UnityEngine;

public class raycastLeft : MonoBehaviour {
    /// <summary>
    /// Set by whichever box ray hits first; Update reads it only within the same frame, after a hit
    /// has filled it.
    /// </summary>
    RaycastHit hit;
    RaycastHit hit2;
    GameObject shadow;

    public float maxDistance = 20;

    // Update is called once per frame

    void Update(){
        // The factor 5 only sets the drawn length and the tilt from the 0.5 offsets, at most about
        // 5.7 degrees; the casts themselves reach maxDistance.
        Vector3 fwd = transform.TransformDirection(Vector3.left) * 5;
        Vector3 fwdRight = transform.TransformDirection(Vector3.left) * 5 + new Vector3(0, 0.5f, 0);
        Vector3 fwdLeft = transform.TransformDirection(Vector3.left) * 5 + new Vector3(0, -0.5f, 0);
        // The side rays here are nudged along world y and x, so they don't turn with the object.
        Vector3 fwdUp = transform.TransformDirection(Vector3.left) * 5 + new Vector3(0.5f, 0, 0);
        Vector3 fwdDown = transform.TransformDirection(Vector3.left) * 5 + new Vector3(-0.5f, 0, 0);
        
        Debug.DrawRay(transform.position, fwd, Color.green);
        Debug.DrawRay(transform.position, fwdRight, Color.green);
        Debug.DrawRay(transform.position, fwdLeft, Color.green);
        Debug.DrawRay(transform.position, fwdUp, Color.green);
        Debug.DrawRay(transform.position, fwdDown, Color.green);
        
        // Short-circuit ||: the first of the five rays to hit a ShadowBox sets hit, and the
        // remaining ones are skipped.
        if(Physics.Raycast(transform.position, fwd, out hit, maxDistance, LayerMask.GetMask("ShadowBox")) || 
            Physics.Raycast(transform.position, fwdRight, out hit, maxDistance, LayerMask.GetMask("ShadowBox")) || 
            Physics.Raycast(transform.position, fwdLeft, out hit, maxDistance, LayerMask.GetMask("ShadowBox")) || 
            Physics.Raycast(transform.position, fwdUp, out hit, maxDistance, LayerMask.GetMask("ShadowBox")) || 
            Physics.Raycast(transform.position, fwdDown, out hit, maxDistance, LayerMask.GetMask("ShadowBox")))
        {
            // The first wall ray to hit decides hit2; it stays empty only if all five miss.
            _ = Physics.Raycast(hit.transform.position, fwd, out hit2, maxDistance, LayerMask.GetMask("Wall")) ||
                Physics.Raycast(hit.transform.position, fwdRight, out hit2, maxDistance, LayerMask.GetMask("Wall")) ||
                Physics.Raycast(hit.transform.position, fwdLeft, out hit2, maxDistance, LayerMask.GetMask("Wall")) ||
                Physics.Raycast(hit.transform.position, fwdUp, out hit2, maxDistance, LayerMask.GetMask("Wall")) ||
                Physics.Raycast(hit.transform.position, fwdDown, out hit2, maxDistance, LayerMask.GetMask("Wall"));
            
            var hitBoxLocation = hit.transform.position;
            var lightLocation = transform.position;
            var hitBoxScale = hit.transform.localScale;

            if(shadow == null){
                shadow = GameObject.CreatePrimitive(PrimitiveType.Cube);

                shadow.gameObject.tag = "Shadow";
                shadow.gameObject.layer = LayerMask.NameToLayer("Shadow");
                
                shadow.gameObject.GetComponent<Renderer>().material.color = new Color(0f, 0f, 0f, 0.8f);
                shadow.gameObject.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                shadow.GetComponent<Renderer>().material.color = new Color(0f, 0f, 0f, 0.8f);


                // The blend, depth-write, keyword and queue settings below are what make the
                // Standard shader treat the material as transparent; setting _Mode alone would not
                // change how the 0.8 alpha renders.
                Material newMat = shadow.GetComponent<Renderer>().material;
                newMat.SetFloat("_Mode", 3);
                newMat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                newMat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                newMat.SetInt("_ZWrite", 0);
                newMat.DisableKeyword("_ALPHATEST_ON");
                newMat.DisableKeyword("_ALPHABLEND_ON");
                newMat.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                newMat.renderQueue = 3000;

                shadow.gameObject.GetComponent<Renderer>().material = newMat;



                Rigidbody rb = shadow.gameObject.AddComponent<Rigidbody>();
                // Kinematic, so gravity and collisions never move it; Update alone sets its
                // position, size and rotation.
                rb.isKinematic = true;

                Collider y = shadow.gameObject.GetComponent<Collider>();
                y.isTrigger = false;

                UnityEngine.AI.NavMeshObstacle navMeshObstacle = shadow.gameObject.AddComponent<UnityEngine.AI.NavMeshObstacle>();
                navMeshObstacle.carving = true;

                shadow.gameObject.AddComponent<ShadowKey>();
            }
            // Length goes in x scale, and xEdge below offsets z. E.g. box x scale 1, wall 3 from
            // its centre: length 2.5, xEdge = 1.25 + 0.5 = 1.75, centre at box z - 1.75.
            shadow.transform.localScale = new Vector3(Mathf.Max(0, hit2.distance - hitBoxScale.x / 2), hitBoxScale.y, hitBoxScale.z);
            var xEdge = (shadow.transform.localScale.x / 2) + (hit.transform.localScale.x / 2);
            shadow.transform.position = new Vector3(hitBoxLocation.x, hitBoxLocation.y, hitBoxLocation.z - xEdge);
            // Copying the light's rotation also turns the block's x axis, which holds the length.
            shadow.transform.rotation = this.transform.rotation;

        } else {
            if (shadow != null) {
                GameObject.Destroy(shadow);
            }
            // Clearing the field lets the next hit build a new block.
            shadow = null;
        }
    }

    public float shadowDistance()
    {
        return 0;
    }

    public void DeactivateLight()
    {
        // Disabling the object stops Update, so the block is destroyed first. The destroyed object
        // compares equal to null in Unity, so Update recreates the block once ActivateLight runs.
        Destroy(shadow);
        this.gameObject.SetActive(false);
    }

    public void ActivateLight() {
        this.gameObject.SetActive(true);
    }


}
