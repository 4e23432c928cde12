/*
 * Each frame, casts five rays behind the object, the local back axis plus four slightly offset
 * copies, to find a ShadowBox collider, then five more in the same directions from that box's
 * centre to find a Wall. A dark see-through cube is sized by the box-to-wall distance and placed
 * beside the box as its shadow. The cube is built on the first hit, kept in shadow and refit every
 * frame, and destroyed once no box ray hits; DeactivateLight clears it before disabling the
 * object.
 */
using UnityEngine;

public class raycastBackward : MonoBehaviour {
    RaycastHit hit;
    RaycastHit hit2;
    GameObject shadow;

    /// <summary>
    /// Caps every raycast, box and wall alike; the debug lines are drawn a fixed 5 units long
    /// whatever this is set to.
    /// </summary>
    public float maxDistance = 20;

    // Update is called once per frame
    void Update(){
        // Scaling by 5 sets the drawn length and means the 0.5 offsets below tilt the side rays by
        // at most about 5.7 degrees (atan 0.1); the offsets are world-space, so they don't rotate
        // with the object.
        Vector3 fwd = transform.TransformDirection(Vector3.back) * 5;
        Vector3 fwdRight = transform.TransformDirection(Vector3.back) * 5 + new Vector3(0, 0.5f, 0);
        Vector3 fwdLeft = transform.TransformDirection(Vector3.back) * 5 + new Vector3(0, -0.5f, 0);
        Vector3 fwdUp = transform.TransformDirection(Vector3.back) * 5 + new Vector3(0, 0, 0.5f);
        Vector3 fwdDown = transform.TransformDirection(Vector3.back) * 5 + new Vector3(0, 0, -0.5f);
        
        Debug.DrawRay(transform.position, fwd, Color.green);
        Debug.DrawRay(transform.position, fwdRight, Color.green);
        Debug.DrawRay(transform.position, fwdLeft, Color.green);
        Debug.DrawRay(transform.position, fwdUp, Color.green);
        Debug.DrawRay(transform.position, fwdDown, Color.green);
        
        // The || chain short-circuits: rays are tried in order, and the first to reach a ShadowBox
        // within maxDistance fills hit, so the rest aren't cast that frame.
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
                
                shadow.gameObject.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

                shadow.GetComponent<Renderer>().material.color = new Color(0f, 0f, 0f, 0.8f);


                Material newMat = shadow.GetComponent<Renderer>().material;
                // Together these reproduce the Standard shader's transparent mode from script:
                // _Mode only records the choice, and the blend factors, disabled depth write,
                // premultiply keyword and queue 3000 are what let the 0.8 alpha show through.
                newMat.SetFloat("_Mode", 3);
                newMat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                newMat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                newMat.SetInt("_ZWrite", 0);
                newMat.DisableKeyword("_ALPHATEST_ON");
                newMat.DisableKeyword("_ALPHABLEND_ON");
                newMat.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                newMat.renderQueue = 3000;

                shadow.gameObject.GetComponent<Renderer>().material = newMat;



                // Kinematic so physics never pushes it; the script sets its pose every frame.
                Rigidbody rb = shadow.gameObject.AddComponent<Rigidbody>();
                rb.isKinematic = true;

                Collider y = shadow.gameObject.GetComponent<Collider>();
                y.isTrigger = false;

                UnityEngine.AI.NavMeshObstacle navMeshObstacle = shadow.gameObject.AddComponent<UnityEngine.AI.NavMeshObstacle>();
                navMeshObstacle.carving = true;

                shadow.gameObject.AddComponent<ShadowKey>();

                
            }
            // Depth runs from the box's edge to the wall; width and height copy the box. E.g. box
            // scale z 1, wall 4 from its centre gives a 3.5-long block.
            shadow.transform.localScale = new Vector3(hitBoxScale.x, hitBoxScale.y, Mathf.Max(0, hit2.distance - hitBoxScale.z / 2));
            // For the example above, zEdge = 3.5 / 2 + 1 / 2 = 2.25, half the block plus half the
            // box, so the centre lands at box x + 2.25.
            var zEdge = (shadow.transform.localScale.z / 2) + (hit.transform.localScale.z / 2);
            shadow.transform.position = new Vector3(hitBoxLocation.x + zEdge, hitBoxLocation.y, hitBoxLocation.z);
            shadow.transform.rotation = this.transform.rotation;

        } else {
            if (shadow != null) {
                GameObject.Destroy(shadow);
            }
            shadow = null;
            
        }
    }

    public float shadowDistance()
    {
        return 0;
    }

    public void DeactivateLight()
    {
        // Update stops while the object is inactive, so its else branch can't clear the block; it
        // goes here instead. The field keeps the destroyed object, which compares equal to null in
        // Unity, so Update builds a new block after ActivateLight.
        Destroy(shadow);
        this.gameObject.SetActive(false);
    }

    public void ActivateLight() {
        this.gameObject.SetActive(true);
    }

}
