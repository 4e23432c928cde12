/*
 * Builds a shadow mesh, collider and line from reflected rays, following them across chains of
 * mirrors. Each addReflect call stores a hit and the end of its reflected ray as a vertex pair in
 * Verts, and a ray that strikes another mirror recurses into it and links it as child. castReflect
 * turns the pairs into a closed triangle strip, draws the line, empties Verts and cascades down
 * the chain, so a round's addReflect calls must all come before it; clearMirror wipes and unlinks
 * the chain.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq; 

public class ShadowMirror : MonoBehaviour {

	public GameObject shadow;
	public List<Vector3> Verts; //gets both raycasting verts for mesh of shadow

	public Color shadowColor;
    public Material shadowMaterial;

	public GameObject child;
	public LayerMask ignoreLayers = (1 << 11) + (1 << 13);

	private bool reflecting;
	private Vector3 lastPosition;
	public Vector3 LastPosition{get {return lastPosition;}}

    public LineRenderer lr;
    public Vector3 farpoint;

    private float sDist;
    private Vector3 direction;

    // Use this for initialization
    void Start () {
		shadow = null;
		Verts = new List<Vector3>();
		shadowColor = Color.black;
		shadow = new GameObject (name + "_Shadow");
		shadow.tag = "Shadow";
		shadow.layer = LayerMask.NameToLayer ("Shadow");

		shadow.AddComponent<MeshFilter>();
		shadow.AddComponent<MeshRenderer>();
		shadow.AddComponent<MeshCollider>();

        shadow.GetComponent<MeshRenderer>().material = shadowMaterial;
        shadow.GetComponent<MeshRenderer>().sortingLayerName = "Shadow";

        // This is a global physics setting: it stops collisions between every object on layers 10
        // and 9, not just this one.
        Physics.IgnoreLayerCollision(10, 9);
		
		child = null;

        lr = gameObject.AddComponent<LineRenderer>();
        lr.startColor = Color.black;
        lr.endColor = Color.white;
        lr.startWidth = 0.1f;
        lr.endWidth = 0.1f;
        lr.material = shadowMaterial;
        lr.numPositions = 6;
        for (int i = 0; i < 6; ++i)
        {
            lr.SetPosition(i, new Vector3(0,0,0));
        }
	}

	public void UpdatePosition(){
		lastPosition = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    //clears mirror and child mirrors' reflections
	public void clearMirror(){
		shadow.GetComponent<MeshFilter>().mesh.Clear();
		shadow.GetComponent<MeshCollider>().enabled = false;
		shadow.GetComponent<MeshFilter>().sharedMesh.Clear();
		// Clearing walks the whole child chain, and unlinking lets the next addReflect pass relink
		// it.
		if (child != null && child.gameObject.tag == "Mirror") {
			child.GetComponent<ShadowMirror>().clearMirror();
			child = null;
        }

        lr.numPositions = 0;

    }
	
    //creates rays and triangles for mesh of shadow
	public void addReflect(RaycastHit hit, Vector3 r_direction, float shadowDistance, int layerMask){

		sDist = shadowDistance;
		shadow.GetComponent<MeshFilter>().mesh.Clear();

		// Every call appends exactly two vertices, this hit point and then the reflected ray's
		// end, and castReflect and SortEdgesRadially rely on this to read Verts in pairs.
		Verts.Add(hit.point); //vert/tri/ray 1

        Vector3 Reflection = Vector3.Reflect(r_direction, hit.normal);
		direction = Reflection;
		Ray reflectRay = new Ray(hit.point, Reflection * shadowDistance); //max shadow ray cast distance
		// RaycastAll returns hits unordered, so sorting by distance makes index 0 the nearest.
		RaycastHit[] ReflectHit = Physics.RaycastAll(reflectRay, shadowDistance, layerMask).OrderBy(h => h.distance).ToArray();

		Debug.DrawRay(reflectRay.origin, Reflection * shadowDistance, Color.black);

		if(ReflectHit.Length > 0){

			Verts.Add(ReflectHit[0].point);
		
			// A mirror already reflecting in this chain ends it, so facing mirrors neither recurse
			// nor link each other as children for ever.
			bool inChain = ReflectHit[0].collider.gameObject.tag == "Mirror" && ReflectHit[0].collider.gameObject.GetComponent<ShadowMirror>().reflecting;
			if(ReflectHit[0].collider.gameObject.tag == "Mirror" && !inChain){
				// The flag is up only during the nested call, so a later, separate ray can still
				// reflect off this mirror.
				reflecting = true;
				ReflectHit[0].collider.gameObject.GetComponent<ShadowMirror>().addReflect(ReflectHit[0], Reflection, shadowDistance, layerMask);
				reflecting = false;
			}

			if(ReflectHit[0].collider.gameObject.tag == "Shadow"){
				ReflectHit[0].collider.gameObject.GetComponent<MeshCollider>().enabled = true;
			}
			
			// Any hit object is stored, not only mirrors, save a mirror already in the chain.
			// castReflect uses its position as the sorting anchor.
			child = inChain ? null : ReflectHit[0].collider.gameObject; //first hit
		} 
		if(ReflectHit.Length == 0){
			// Example: a hit at (0,0,0) with Reflection (1,0,0) and distance 5 gives (5,0,0);
			// Reflect keeps the length of r_direction, so the end lies shadowDistance away only
			// for a unit direction.
			Verts.Add(hit.point + Reflection * shadowDistance); //vert/tri/ray 2 if no hit

        }

		
	}


    //creates mesh of shadow
	public void castReflect() {
       
		Mesh m = shadow.GetComponent<MeshFilter>().mesh;
		m.Clear();

        if (child != null)
        {
            // Sorting reorders only the mesh vertices around the child's position; the farpoint
            // search and the line below still read Verts in insertion order.
            m.vertices = SortEdgesRadially(child.transform.position, (child.transform.position - transform.position).normalized, Verts).ToArray();
        }
        else
        {
            m.vertices = Verts.ToArray();
        }
		
		m.triangles = GenerateTriangles(Verts.Count);

        float furthest = 0;
        float temp = 0;

        // Picks the vertex furthest from the main camera; on a tie the first one found wins.
        foreach (Vector3 v in Verts)
        {
            temp = Mathf.Abs(Vector3.Distance(Camera.main.transform.position, v));
            if (temp > furthest)
            {
                furthest = temp;
                farpoint = v;
            }
        }

        bool oddPair = true;
        int boardIndex = 0;
        lr.numPositions = 6;
        // DRAW BOARD for sprite animator ------
        for (int i = 0; i < Verts.Count; i += 2)
        {
            Vector3 v1 = Verts[i];
            Vector3 v2 = Verts[i + 1];

            // A pair holding farpoint is skipped and does not flip oddPair. Example with pairs A,
            // B and C where B holds farpoint: the positions become A1, A2, C2, C1.
            if (v1 != farpoint && v2 != farpoint){ //Exclude the point furthest from the camera!
                if (oddPair){
                    lr.SetPosition(boardIndex++, v1);
                    lr.SetPosition(boardIndex++, v2);
                }
                else {
                    lr.SetPosition(boardIndex++, v2);
                    lr.SetPosition(boardIndex++, v1);
                }
                oddPair = !oddPair;
            }
        }
        //---------------------------------
        Verts.Clear();
        
        //set shadow material
        shadow.GetComponent<MeshCollider>().enabled = true;
        shadow.GetComponent<MeshCollider>().sharedMesh = m;
        shadow.GetComponent<MeshRenderer>().material = shadowMaterial;
        shadow.GetComponent<MeshRenderer>().sortingLayerName = "Shadow";

        if (child != null && child.tag == "Mirror")
        {
            child.GetComponent<ShadowMirror>().castReflect();
        }

    }

    //puts together triangles from list of vertices
    int[] GenerateTriangles(int listLength) {

		int[] g = new int[]{1, 0, 2};


		// There is one triangle per vertex: (i, i+1, i+2) for even i and (i+1, i, i+2) for odd i,
		// which keeps the winding consistent, and the modulo wraps the strip into a loop. Example
		// with 4 vertices: 0,1,2 / 2,1,3 / 2,3,0 / 0,3,1.
		int[] myTris = new int[listLength * 3];

		for (int i = 0; i < listLength; i++) {
			for(int j=0; j < 3; j++) {
				int q = 0;
				// Determine if coordinate is either the first or last in a grid quad
				if (i % 2 == 0){
					q = j;
				}else{
					q = g[j];
				}

				myTris[3 * i + j] = (i + q) % listLength;
			}
		}

		return myTris;
	}
    //sorts vertices/triangles based on relative agular position from an anchor 
    List<Vector3> SortEdgesRadially(Vector3 origin, Vector3 normal, List<Vector3> verts) {
        // Expects a non-empty list of whole pairs; each pair is ranked by its first vertex and
        // moved as a unit.
        double[] angles = new double[verts.Count / 2];
        // Positions are projected onto the plane perpendicular to normal, and angles are measured
        // from the first vertex's direction, which sits at 0.
        Vector3 referenceAxis = verts[0] - origin - Vector3.Project(verts[0] - origin, normal);
        Vector3 perpendicular = Vector3.Cross(referenceAxis, normal);
        Debug.DrawRay(origin, normal, Color.white);
        Debug.DrawRay(origin, referenceAxis * 3, Color.black);
        Debug.DrawRay(origin, perpendicular * 3, Color.black);
        for (int i = 0; i < verts.Count; i += 2) {
            Vector3 pos = verts[i] - origin - Vector3.Project(verts[i] - origin, normal);
            double angle = Vector3.Angle(referenceAxis, pos);
            // Vector3.Angle only gives 0 to 180, so the side of perpendicular decides the full
            // turn: 90 on the negative side becomes 270.
            if (Vector3.Dot(perpendicular, pos) < 0.0f) {
                angle = 360.0f - angle;
            }
            angles[i / 2] = angle;
        }
        var z = angles.Select((x, i) => new KeyValuePair<double,int>(x, i)).OrderBy(x => x.Key).ToList();
        List<int> indices = z.Select(x => x.Value).ToList();
        List<Vector3> newVerts = new List<Vector3>();
        foreach (int index in indices) {
            newVerts.Add(verts[2 * index]);
            newVerts.Add(verts[2 * index + 1]);
        }
        return newVerts;
    }
    
}
