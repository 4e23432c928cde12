/*
 * Each frame, casts five rays along the object's forward axis, one straight and four nudged by
 * world-space offsets, to find a ShadowBox collider, then five more from that box's centre to find
 * a Wall. A translucent black cube, created once and stored in shadow, is sized by the box-to-wall
 * distance and placed next to the box; it is destroyed when no box ray hits. DeactivateLight
 * removes it and disables the object, and ActivateLight turns the object back on.
 */
using UnityEngine;

public class raycastForward : MonoBehaviour {
    RaycastHit hit;
    /// <summary>
    /// Owned by this component alone: created on the first hit, moved and resized rather than
    /// rebuilt on later frames, and destroyed and nulled when the box is lost.
    /// </summary>
    GameObject shadow;

    RaycastHit hit2;

    public float maxDistance = 20;

    // Update is called once per frame

    void Update(){
        Vector3 fwd = transform.TransformDirection(Vector3.forward) * 5;
        // The offsets are added after TransformDirection, so they stay fixed in world space as the
        // object turns.
        Vector3 fwdRight = transform.TransformDirection(Vector3.forward) * 5 + new Vector3(0, 0.5f, 0);
        Vector3 fwdLeft = transform.TransformDirection(Vector3.forward) * 5 + new Vector3(0, -0.5f, 0);
        Vector3 fwdUp = transform.TransformDirection(Vector3.forward) * 5 + new Vector3(0, 0, 0.5f);
        Vector3 fwdDown = transform.TransformDirection(Vector3.forward) * 5 + new Vector3(0, 0, -0.5f);
        
        // Visible only in the Scene view or with gizmos on; it plays no part in the casts, which
        // run to maxDistance.
        Debug.DrawRay(transform.position, fwd, Color.green);
        Debug.DrawRay(transform.position, fwdRight, Color.green);
        Debug.DrawRay(transform.position, fwdLeft, Color.green);
        Debug.DrawRay(transform.position, fwdUp, Color.green);
        Debug.DrawRay(transform.position, fwdDown, Color.green);
        
        if(Physics.Raycast(transform.position, fwd, out hit, maxDistance, LayerMask.GetMask("ShadowBox")) || 
        Physics.Raycast(transform.position, fwdRight, out hit, maxDistance, LayerMask.GetMask("ShadowBox")) || 
        Physics.Raycast(transform.position, fwdLeft, out hit, maxDistance, LayerMask.GetMask("ShadowBox")) || 
        Physics.Raycast(transform.position, fwdUp, out hit, maxDistance, LayerMask.GetMask("ShadowBox")) || 
        Physics.Raycast(transform.position, fwdDown, out hit, maxDistance, LayerMask.GetMask("ShadowBox"))){

            // The first wall ray to hit decides hit2; it stays empty only if all five miss.
            _ = Physics.Raycast(hit.transform.position, fwd, out hit2, maxDistance, LayerMask.GetMask("Wall")) ||
                Physics.Raycast(hit.transform.position, fwdRight, out hit2, maxDistance, LayerMask.GetMask("Wall")) ||
                Physics.Raycast(hit.transform.position, fwdLeft, out hit2, maxDistance, LayerMask.GetMask("Wall")) ||
                Physics.Raycast(hit.transform.position, fwdUp, out hit2, maxDistance, LayerMask.GetMask("Wall")) ||
                Physics.Raycast(hit.transform.position, fwdDown, out hit2, maxDistance, LayerMask.GetMask("Wall"));
            
            // Placement below measures from the box's transform centre, not from the point where
            // the ray struck it.
            var hitBoxLocation = hit.transform.position;
            var lightLocation = transform.position;
            var hitBoxScale = hit.transform.localScale;

            

            

            if(shadow == null){
                shadow = GameObject.CreatePrimitive(PrimitiveType.Cube);

                shadow.gameObject.tag = "Shadow";
                shadow.gameObject.layer = LayerMask.NameToLayer("Shadow");
                
                shadow.gameObject.GetComponent<Renderer>().material.color = new Color(0f, 0f, 0f, 0.8f);
                shadow.gameObject.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

                // Reading material hands this renderer its own copy, so these changes don't reach
                // the cube primitive's shared material.
                Material newMat = shadow.GetComponent<Renderer>().material;
                newMat.SetFloat("_Mode", 3);
                newMat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                newMat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                newMat.SetInt("_ZWrite", 0);
                newMat.DisableKeyword("_ALPHATEST_ON");
                newMat.DisableKeyword("_ALPHABLEND_ON");
                newMat.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                // 3000 is the Transparent queue, so the block draws after opaque geometry.
                newMat.renderQueue = 3000;

                shadow.gameObject.GetComponent<Renderer>().material = newMat;



                Rigidbody rb = shadow.gameObject.AddComponent<Rigidbody>();
                rb.isKinematic = true;


                Collider y = shadow.gameObject.GetComponent<Collider>();
                y.isTrigger = false;

                UnityEngine.AI.NavMeshObstacle navMeshObstacle = shadow.gameObject.AddComponent<UnityEngine.AI.NavMeshObstacle>();
                // Carving cuts the block's footprint out of the NavMesh so agents route around the
                // shadow.
                navMeshObstacle.carving = true;

                shadow.gameObject.AddComponent<ShadowKey>();

                
            }
            // Example: box z scale 2, wall 6 from its centre gives scale z 5 (edge to wall);
            // zEdge = 2.5 + 1 = 3.5, so the centre sits 3.5 units toward negative x from the box.
            shadow.transform.localScale = new Vector3(hitBoxScale.x, hitBoxScale.y, Mathf.Max(0, hit2.distance - hitBoxScale.z / 2));
            var zEdge = (shadow.transform.localScale.z / 2) + (hit.transform.localScale.z / 2);
            shadow.transform.position = new Vector3(hitBoxLocation.x - zEdge, hitBoxLocation.y, hitBoxLocation.z);
            shadow.transform.rotation = this.transform.rotation;

        } else {
            // Reached when none of the five box rays hits this frame; the block is removed so no
            // shadow lingers without a box.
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
        // Needed because Update won't run while the object is inactive, leaving nothing else to
        // remove the block.
        Destroy(shadow);
        this.gameObject.SetActive(false);
    }

    public void ActivateLight() {
        this.gameObject.SetActive(true);
    }
}
