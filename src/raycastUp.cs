/*
 * Each frame, casts five rays up the object's local up axis to find a ShadowBox collider, then
 * five more from that box's centre in the same directions to find a Wall. A translucent black
 * cube, built once and held in shadow, is given the box's x and z size and a height from the wall
 * distance, and is set above the box. When no box ray hits, the cube is destroyed; DeactivateLight
 * destroys it too before disabling the object.
 */
using UnityEngine;

public class raycastUp : MonoBehaviour {
    RaycastHit hit;
    RaycastHit hit2;
    /// <summary>
    /// Null until the first hit, reused afterwards, and destroyed and nulled again when the box
    /// drops out of every ray.
    /// </summary>
    GameObject shadow;

    public float maxDistance = 20;

    // Update is called once per frame
    void Update(){
        Vector3 fwd = transform.TransformDirection(Vector3.up) * 5;
        // The side rays here get world z and x nudges, so they don't turn with the object.
        Vector3 fwdRight = transform.TransformDirection(Vector3.up) * 5 + new Vector3(0, 0, 0.5f);
        Vector3 fwdLeft = transform.TransformDirection(Vector3.up) * 5 + new Vector3(0, 0, -0.5f);
        Vector3 fwdUp = transform.TransformDirection(Vector3.up) * 5 + new Vector3(0.5f, 0, 0);
        Vector3 fwdDown = transform.TransformDirection(Vector3.up) * 5 + new Vector3(-0.5f, 0, 0);
        
        Debug.DrawRay(transform.position, fwd, Color.green);
        Debug.DrawRay(transform.position, fwdRight, Color.green);
        Debug.DrawRay(transform.position, fwdLeft, Color.green);
        Debug.DrawRay(transform.position, fwdUp, Color.green);
        Debug.DrawRay(transform.position, fwdDown, Color.green);
        
        // Rays are tried in order and || stops at the first that hits a ShadowBox, whose result is
        // left in hit.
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
            
            // Everything below is measured from the box's transform centre and scale, not from the
            // hit point.
            var hitBoxLocation = hit.transform.position;
            var lightLocation = transform.position;
            var hitBoxScale = hit.transform.localScale;

            if(shadow == null){
                shadow = GameObject.CreatePrimitive(PrimitiveType.Cube);

                shadow.gameObject.tag = "Shadow";
                shadow.gameObject.layer = LayerMask.NameToLayer("Shadow");
                
                // Turned off so the shadow block casts no shadow of its own.
                shadow.gameObject.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

                shadow.GetComponent<Renderer>().material.color = new Color(0f, 0f, 0f, 0.8f);


                Material newMat = shadow.GetComponent<Renderer>().material;
                // These settings make the Standard shader render the material as transparent;
                // _Mode just records it, while the blend factors, no depth write, premultiply
                // keyword and queue 3000 make the 0.8 alpha visible.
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
                // Kinematic, so physics leaves it where Update puts it.
                rb.isKinematic = true;

                Collider y = shadow.gameObject.GetComponent<Collider>();
                y.isTrigger = false;

                UnityEngine.AI.NavMeshObstacle navMeshObstacle = shadow.gameObject.AddComponent<UnityEngine.AI.NavMeshObstacle>();
                navMeshObstacle.carving = true;

                shadow.gameObject.AddComponent<ShadowKey>();
            }
            // Example: box y scale 1, wall 4 above its centre gives y scale 3.5; offset 1.75 + 0.5
            // = 2.25 above the box centre.
            shadow.transform.localScale = new Vector3(hitBoxScale.x, Mathf.Max(0, hit2.distance - hitBoxScale.y / 2), hitBoxScale.z);
            // Half the block's height plus half the box's height, so, unrotated, the block's base
            // meets the box's top face.
            var zEdge = (shadow.transform.localScale.y / 2) + (hit.transform.localScale.y / 2);
            shadow.transform.position = new Vector3(hitBoxLocation.x, hitBoxLocation.y + zEdge, hitBoxLocation.z);
            shadow.transform.rotation = this.transform.rotation;

        } else {
            if (shadow != null) {
                GameObject.Destroy(shadow);
            }
            // With the field null, the next hit builds a new block.
            shadow = null;
        }
    }
    public float shadowDistance()
    {
        return 0;
    }

    public void DeactivateLight()
    {
        Destroy(shadow);
        // Done before disabling because an inactive object gets no Update to clear it; the
        // destroyed object then reads as null, so Update rebuilds after ActivateLight.
        this.gameObject.SetActive(false);
    }

    public void ActivateLight() {
        this.gameObject.SetActive(true);
    }
}
