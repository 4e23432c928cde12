/*
 * Each frame, casts five rays along the object's local right axis to find a ShadowBox collider
 * and, from that box's centre, five more in the same directions to find a Wall. One translucent
 * black cube is built on the first hit and kept in shadow; every frame with a hit it takes the
 * box's y and z size, an x length of wall distance minus half the box's x size, and a position
 * shifted along world z. No hit destroys it, as does DeactivateLight.
 */
using UnityEngine;

public class raycastRight : MonoBehaviour {
    RaycastHit hit;
    RaycastHit hit2;
    GameObject shadow;

    /// <summary>
    /// Limit for all ten casts; the green debug lines stay 5 units long regardless.
    /// </summary>
    public float maxDistance = 20;

    // Update is called once per frame
    void Update(){
        // The 5 sets the drawn line length and keeps the 0.5 side offsets to a small tilt, at most
        // about 5.7 degrees.
        Vector3 fwd = transform.TransformDirection(Vector3.right) * 5;
        Vector3 fwdRight = transform.TransformDirection(Vector3.right) * 5 + new Vector3(0, 0.5f, 0);
        Vector3 fwdLeft = transform.TransformDirection(Vector3.right) * 5 + new Vector3(0, -0.5f, 0);
        Vector3 fwdUp = transform.TransformDirection(Vector3.right) * 5 + new Vector3(0.5f, 0, 0);
        Vector3 fwdDown = transform.TransformDirection(Vector3.right) * 5 + new Vector3(-0.5f, 0, 0);
        
        Debug.DrawRay(transform.position, fwd, Color.green);
        Debug.DrawRay(transform.position, fwdRight, Color.green);
        Debug.DrawRay(transform.position, fwdLeft, Color.green);
        Debug.DrawRay(transform.position, fwdUp, Color.green);
        Debug.DrawRay(transform.position, fwdDown, Color.green);
        
        // The first ray in this list that reaches a ShadowBox decides hit; || skips the rest once
        // one succeeds.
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

            
            // Built only when no block exists, so setup runs once per appearance of the box rather
            // than every frame.
            if(shadow == null){
                shadow = GameObject.CreatePrimitive(PrimitiveType.Cube);

                shadow.gameObject.tag = "Shadow";
                shadow.gameObject.layer = LayerMask.NameToLayer("Shadow");
        
                shadow.gameObject.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

                shadow.GetComponent<Renderer>().material.color = new Color(0f, 0f, 0f, 0.8f);


                Material newMat = shadow.GetComponent<Renderer>().material;
                // These lines switch the Standard shader to transparent from code: the blend
                // factors, ZWrite off, premultiply keyword and queue 3000 are needed for the 0.8
                // alpha to show, since _Mode alone only stores the choice.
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
                rb.isKinematic = true;

                Collider y = shadow.gameObject.GetComponent<Collider>();
                // Solid rather than a trigger, so other colliders are stopped by it.
                y.isTrigger = false;

                UnityEngine.AI.NavMeshObstacle navMeshObstacle = shadow.gameObject.AddComponent<UnityEngine.AI.NavMeshObstacle>();
                // Carving removes the block's area from the NavMesh while it exists.
                navMeshObstacle.carving = true;

                shadow.gameObject.AddComponent<ShadowKey>();
            }
            // Example: box x scale 1, wall 5 from its centre gives x scale 4.5; xEdge = 2.25 + 0.5
            // = 2.75, centre at box z + 2.75.
            shadow.transform.localScale = new Vector3(Mathf.Max(0, hit2.distance - hitBoxScale.x / 2), hitBoxScale.y, hitBoxScale.z);
            var xEdge = (shadow.transform.localScale.x / 2) + (hit.transform.localScale.x / 2);
            shadow.transform.position = new Vector3(hitBoxLocation.x, hitBoxLocation.y, hitBoxLocation.z + xEdge);
            // Taking the light's rotation points the block's scaled x axis along the light's local
            // right.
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
        // Returns a fixed 0 and reads no state.
        return 0;
    }

    public void DeactivateLight()
    {
        Destroy(shadow);
        this.gameObject.SetActive(false);
    }

    public void ActivateLight() {
        // Update resumes next frame and builds a fresh block if a box is still in range.
        this.gameObject.SetActive(true);
    }
}
