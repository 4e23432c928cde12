using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/** The source of Directional Shadow casting */
public class DirectionalSource : MonoBehaviour
{

    /// <summary>
    /// Sweeping uses a sphere cast within lightRadius and normal-based silhouettes; otherwise a box
    /// cast along castDirection uses the bounding-box silhouette.
    /// </summary>
    public bool Sweeping;
    public int shadowDistance = 500;
    public int lightRadius = 10;
    public double overhangThreshold = -1;
    public Vector3 castDirection = Vector3.forward;
    public LayerMask ignoreLayers = (1 << 11) | (1 << 13);

    /// <summary>
    /// Maps each LightCollider to whether this source hit it this frame; lc_keys lets values be
    /// reset without changing the dictionary during enumeration.
    /// </summary>
    private Dictionary<LightCollider, bool> lightcolliders;
    private List<LightCollider> lc_keys;
    private ShadowMirror[] mirrors;
    private Vector3 lastPosition;
    private bool lightActivated = false;



    void Awake()
    {

        //set up the dictionary of light collider data
        lightcolliders = new Dictionary<LightCollider, bool>();
        // Only LightColliders present at Awake are tracked; ones created later are never reset or
        // cleared here.
        LightCollider[] objects = FindObjectsOfType(typeof(LightCollider)) as LightCollider[];
        foreach (LightCollider lc in objects)
        {
            lightcolliders.Add(lc, false);
        }
        lc_keys = new List<LightCollider>(lightcolliders.Keys);

        //set up the mirrors
        mirrors = FindObjectsOfType(typeof(ShadowMirror)) as ShadowMirror[];
    }



    /**  Run every frame */
    void Update()
    {

        //reset dictionary state
        foreach (LightCollider lc in lc_keys)
        {
            lightcolliders[lc] = false;
        }


        //do the box cast
        RaycastHit[] hits;
        if (!Sweeping)
        {
            // ~2048 excludes layer 11 from the cast.
            hits = Physics.BoxCastAll(transform.position, this.GetComponent<Renderer>().bounds.extents, castDirection, Quaternion.identity, shadowDistance, ~2048);
        }
        else
        {
            hits = Physics.SphereCastAll(transform.position, lightRadius, castDirection, lightRadius, ~2048);
        }

        //for the light collider
        foreach (RaycastHit hit in hits)
        {
            // A collider without LightCollider is skipped; one not found at Awake is added to the
            // dictionary here but not to lc_keys.
            if (hit.collider.GetComponent<LightCollider>() != null)
            {
                LightCollider lc = hit.collider.GetComponent<LightCollider>();
                lightcolliders[lc] = true;


                //check if an object lies along the path of the shadow
                if (lc.castsShadow && this.GetComponent<Renderer>().isVisible)
                {
                    //check if a mirror moved
                    bool mirrorMoved = false;
                    // Only the first moved mirror is updated per hit; others are noticed on later
                    // hits or frames.
                    foreach (ShadowMirror sm in mirrors)
                    {
                        if (sm.LastPosition != sm.transform.position)
                        {
                            mirrorMoved = true;
                            sm.UpdatePosition();
                            break;
                        }
                    }

                    // The mesh is rebuilt only when the light, this collider or a mirror moved, or
                    // the light was just switched on.
                    if (lightActivated || lastPosition != transform.position || lc.LastPosition != lc.transform.position || mirrorMoved)
                    {
                        GetMeshFromLightCollider(lc);
                    }
                }

            }




        }
        // Reset after every collider in the cast has seen the move or the switch-on.
        lastPosition = transform.position;
        lightActivated = false;

        //for light colliders of which no sources hit it (clear shadow)
        foreach (LightCollider lc in lc_keys)
        {
            // Shadows are cleared only on colliders this source last drew, so another source's
            // shadow stays.
            if (!lightcolliders[lc] || !this.gameObject.activeSelf)
            {
                if (lc.LastSource == this)
                {
                    lc.ClearShadow(true);
                }
            }
        }


    }



    /* returns a mesh that invokes the shape of the silhouette of a light collider according to the source's position */
    void GetMeshFromLightCollider(LightCollider lc)
    {
        Vector3 origin = this.transform.position;
        GameObject firstHit = null;

        List<Vector3> silhouetteVertices;
        if (Sweeping)
        {
            if (Vector3.Distance(this.transform.position, lc.transform.position) < lightRadius)
            {
                // Sweeping mode repoints castDirection at the collider, so the cast direction
                // follows the last collider in range.
                castDirection = (lc.transform.position - this.transform.position).normalized;

                //get the flickeringly accurate verts
                silhouetteVertices = GetSilhouetteVerts(lc);
            }
            else
            {
                silhouetteVertices = new List<Vector3>();
            }
        }
        else
        {
            silhouetteVertices = GetIncidentSilhouetteVerts(lc, out origin);
        }

        /* get the furthest point for the mesh boundaries */
        float max = 0;
        float distance = 0;
        foreach (Vector3 currentVertex in silhouetteVertices)
        {
            distance = Mathf.Abs(Vector3.Distance(Camera.main.transform.position, currentVertex));
            if (distance > max)
            {
                max = distance;
                lc.farpoint = currentVertex;
            }
        }

        /* raycast the collider sides */
        List<Vector3> edgeVertices = new List<Vector3>();
        LineRenderer line = lc.GetComponent<LineRenderer>();
        int linecount = 0;
        bool flipflop = true;

        // The outline always has six positions; fewer than three edge pairs leave stale points
        // from earlier frames.
        lc.GetComponent<LineRenderer>().numPositions = 6;

        foreach (Vector3 currentVertex in silhouetteVertices)
        {
            RaycastHit hit;

            /* hit something */
            if (Physics.Raycast(currentVertex, castDirection, out hit, shadowDistance, ~ignoreLayers.value))
            {
                if (hit.collider.gameObject.tag == "Mirror")
                {
                    hit.collider.gameObject.GetComponent<ShadowMirror>().addReflect(hit, hit.point - currentVertex, shadowDistance, ~ignoreLayers.value);
                    if (firstHit == null)
                    {
                        firstHit = hit.collider.gameObject;
                    }
                }

                // Each vertex adds a pair (start, end), so edgeVertices always has an even count,
                // as SortEdgesRadially needs.
                edgeVertices.Add(currentVertex);
                edgeVertices.Add(hit.point);

                if (currentVertex != lc.farpoint && linecount < 6)
                {
                    // Alternating point order per pair makes the line zigzag across edges instead
                    // of doubling back.
                    if (flipflop)
                    {
                        line.SetPosition(linecount++, currentVertex);
                        line.SetPosition(linecount++, hit.point);
                    }
                    else
                    {
                        line.SetPosition(linecount++, hit.point);
                        line.SetPosition(linecount++, currentVertex);
                    }

                    flipflop = !flipflop;
                }

            }

            /* didnt hit */
            else
            {
                edgeVertices.Add(currentVertex);
                // A ray that misses ends shadowDistance along castDirection.
                edgeVertices.Add(currentVertex + castDirection * shadowDistance);
                distance = Mathf.Abs(Vector3.Distance(currentVertex, Camera.main.transform.position));

                if (lc.farpoint != currentVertex && linecount < 6)
                {
                    if (flipflop)
                    {
                        line.SetPosition(linecount++, currentVertex);
                        line.SetPosition(linecount++, currentVertex + castDirection * shadowDistance);
                    }
                    else
                    {
                        line.SetPosition(linecount++, currentVertex + castDirection * shadowDistance);
                        line.SetPosition(linecount++, currentVertex);
                    }

                    flipflop = !flipflop;
                }

            }
        }



        /* set the mirror if applicable */
        if (firstHit != null)
        {
            // Only the first mirror hit in this pass becomes the collider's mirror and casts its
            // reflection.
            lc.Mirror = firstHit;
            lc.Mirror.GetComponent<ShadowMirror>().castReflect();
        }


        /* run QuickHull onto the mesh */
        if (edgeVertices.Count > 0)
        {
            Vector3[] sortedVertices = SortEdgesRadially(origin, castDirection.normalized, edgeVertices).ToArray();
            // Triangles are built from the count before sorting; sorting keeps the count and
            // pairs.
            lc.UpdateMesh(sortedVertices, GenerateTriangles(edgeVertices.Count));
            lc.UpdatePositionAndSource(this);
        }
        else
        {
            lc.ClearShadow(true);
            lc.GetComponent<LineRenderer>().numPositions = 0;

        }


    }



    /*
        function: GetSilhouetteVerts()
        brief: Attempt 1 - This appraoch created for the sweeping light, in cases where 
        perpendicularity does not hold will take the silhouette by using the normal vectors
        returns the silhouette of a lightcollider as a list of points, based on the source's
        position.
    */
    List<Vector3> GetSilhouetteVerts(LightCollider lc)
    {

        //get the triangles of the silhouette mesh
        int[] triangles = lc.GetComponent<MeshFilter>().mesh.triangles;

        //the lc's world vertices
        List<Vector3> worldVertices = lc.GetWorldVertices();

        //project all the vertices onto a unit sphere centered around the directional source
        List<Vector3> projectedVertices = new List<Vector3>();
        foreach (Vector3 v in worldVertices)
        {
            // E.g. a vertex 3 units from the source is pushed out by 3 * 3 * 0.1 = 0.9 times its
            // offset from center.
            projectedVertices.Add((v - lc.transform.position) * Vector3.Distance(v, transform.position) * Vector3.Distance(v, transform.position) * .1f);
        }


        //create a temproary mesh to run the collider mesh on to get the normals of the projected mesh
        Mesh modelMesh = new Mesh();

        modelMesh.Clear();

        //copy the collider mesh into it
        modelMesh.vertices = projectedVertices.ToArray();
        modelMesh.triangles = triangles;
        modelMesh.RecalculateNormals();
        Vector3[] normals = modelMesh.normals;
        // The temporary mesh is destroyed at once so one is not leaked per frame.
        DestroyImmediate(modelMesh);



        //comparing the normals, collect the list of edges
        List<Vector3> edges = new List<Vector3>();
        // Compares every face pair, so cost grows with the square of the triangle count.
        for (int i = 0; i < triangles.Length / 3; ++i)
        {
            //new face from triangle of collider
            Vector3 normal1 = normals[triangles[i * 3]];
            Vector3 normal2 = normals[triangles[i * 3 + 1]];
            Vector3 normal3 = normals[triangles[i * 3 + 2]];
            Vector3 avgNormal = (normal1 + normal2 + normal3) / 3;

            Vector3 vertex1 = worldVertices[triangles[i * 3]];
            Vector3 vertex2 = worldVertices[triangles[i * 3 + 1]];
            Vector3 vertex3 = worldVertices[triangles[i * 3 + 2]];
            Vector3 avgVertex = (vertex1 + vertex2 + vertex3) / 3;

            // if our new face is facing towards us
            float angle = Vector3.Angle(avgNormal, transform.position - avgVertex);
            // A face at 90 degrees or less from the source direction counts as lit.
            if (angle <= 90)
            {
                //for every face that isn't the original
                for (int j = 0; j < triangles.Length / 3; ++j)
                {
                    if (j != i)
                    {
                        //get its properties
                        normal1 = normals[triangles[j * 3]];
                        normal2 = normals[triangles[j * 3 + 1]];
                        normal3 = normals[triangles[j * 3 + 2]];
                        avgNormal = (normal1 + normal2 + normal3) / 3;


                        Vector3 otherVertex1 = worldVertices[triangles[j * 3]];
                        Vector3 otherVertex2 = worldVertices[triangles[j * 3 + 1]];
                        Vector3 otherVertex3 = worldVertices[triangles[j * 3 + 2]];
                        avgVertex = (otherVertex1 + otherVertex2 + otherVertex3) / 3;

                        //if it shares an edge
                        if (ShareEdge(vertex1, vertex2, otherVertex1, otherVertex2, otherVertex3))
                        {

                            //and its facing the away
                            angle = Vector3.Angle(avgNormal, transform.position - avgVertex);
                            if (angle > 90)
                            {

                                //then we found the edge
                                edges.Add(vertex1);
                                edges.Add(vertex2);
                            }
                        }
                        if (ShareEdge(vertex1, vertex3, otherVertex1, otherVertex2, otherVertex3))
                        {

                            //and its facing the away
                            angle = Vector3.Angle(avgNormal, transform.position - avgVertex);
                            if (angle > 90)
                            {


                                edges.Add(vertex1);
                                edges.Add(vertex3);
                            }
                        }
                        if (ShareEdge(vertex2, vertex3, otherVertex1, otherVertex2, otherVertex3))
                        {

                            //and its facing the away
                            angle = Vector3.Angle(avgNormal, transform.position - avgVertex);
                            if (angle > 90)
                            {

                                edges.Add(vertex2);
                                edges.Add(vertex3);
                            }
                        }


                    }
                }
            }
        }

        // Distinct on the flat list breaks the vertex pairs apart, so the result is points, not
        // edges.
        edges = edges.Distinct().ToList();

        return edges;
    }

    /*
        function: ShareEdge()
        brief: returns true if two triangles share an edge as given by a shared pair of points
        for simplicity we went with a 3x3 comparison
    */
    bool ShareEdge(Vector3 P1, Vector3 P2, Vector3 P4, Vector3 P5, Vector3 P6)
    {
        if (P1 == P4 || P1 == P5 || P1 == P6)
        {
            if (P2 == P4 || P2 == P5 || P2 == P6)
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        else
        {
            return false;
        }
    }

    /*
        function: GetIncidentSilhouetteVerts()
        brief: Attempt 2 - This approach tries to sidetrack the extra complications of attempt 1,
        the rules of thumb for directional lights is: objects must be perpendicular and directlly
        incident to the beam in order for a passage to be calculated. 
        @out origin: used to return the position of the source of the mesh on the plane of the silhouette
        the function obtains the silhouette by finding the perpendicular faces of the collider,
        and returns its verts.
    */
    List<Vector3> GetIncidentSilhouetteVerts(LightCollider lc, out Vector3 origin)
    {
        Bounds sourceBounds = this.GetComponent<Renderer>().bounds;
        Bounds lightBounds = lc.GetComponent<Renderer>().bounds;

        Vector3 diff = Vector3.ProjectOnPlane(sourceBounds.center - lightBounds.center, castDirection);
        Debug.DrawLine(lightBounds.center, lightBounds.center + diff, Color.cyan);

        // Each Norm is -1, 0 or +1, the sign of the projected offset on that axis.
        float NormX = diff.x == 0 ? 0 : diff.x / System.Math.Abs(diff.x);
        float NormY = diff.y == 0 ? 0 : diff.y / System.Math.Abs(diff.y);
        float NormZ = diff.z == 0 ? 0 : diff.z / System.Math.Abs(diff.z);

        // Axes where centers coincide get sign 1, so a face is still chosen.
        if (sourceBounds.center.x == lightBounds.center.x)
        {
            NormX = 1;
        }
        if (sourceBounds.center.y == lightBounds.center.y)
        {
            NormY = 1;
        }
        if (sourceBounds.center.z == lightBounds.center.z)
        {
            NormZ = 1;
        }


        float aFaceX = -NormX * sourceBounds.extents.x;
        float aFaceY = -NormY * sourceBounds.extents.y;
        float aFaceZ = -NormZ * sourceBounds.extents.z;

        float bFaceX = NormX * lightBounds.extents.x;
        float bFaceY = NormY * lightBounds.extents.y;
        float bFaceZ = NormZ * lightBounds.extents.z;

        // E.g. faces at 2 and 3 on one axis with sign 1 give 1 * (2 - 3) = -1.
        float overHangX = NormX * (System.Math.Min(sourceBounds.center.x + aFaceX, lightBounds.center.x + bFaceX) - System.Math.Max(sourceBounds.center.x + aFaceX, lightBounds.center.x + bFaceX));
        float overHangY = NormY * (System.Math.Min(sourceBounds.center.y + aFaceY, lightBounds.center.y + bFaceY) - System.Math.Max(sourceBounds.center.y + aFaceY, lightBounds.center.y + bFaceY));
        float overHangZ = NormZ * (System.Math.Min(sourceBounds.center.z + aFaceZ, lightBounds.center.z + bFaceZ) - System.Math.Max(sourceBounds.center.z + aFaceZ, lightBounds.center.z + bFaceZ));

        Vector3 xSilhouette = sourceBounds.center + new Vector3(-NormX * sourceBounds.extents.x - overHangX, 0, 0);
        Vector3 ySilhouette = sourceBounds.center + new Vector3(0, -NormY * sourceBounds.extents.y - overHangY, 0);
        Vector3 zSilhouette = sourceBounds.center + new Vector3(0, 0, -NormZ * sourceBounds.extents.z - overHangZ);

        // Each margin is capped at the collider's full width (twice its extent).
        Vector3 xPlaneMargin = new Vector3(NormX * System.Math.Min(2 * lightBounds.extents.x, System.Math.Abs(overHangX)), 0, 0);
        Vector3 yPlaneMargin = new Vector3(0, NormY * System.Math.Min(2 * lightBounds.extents.y, System.Math.Abs(overHangY)), 0);
        Vector3 zPlaneMargin = new Vector3(0, 0, NormZ * System.Math.Min(2 * lightBounds.extents.z, System.Math.Abs(overHangZ)));

        List<Vector3> vertices = new List<Vector3>();

        origin = new Vector3(xSilhouette.x - xPlaneMargin.x / 2, ySilhouette.y - yPlaneMargin.y / 2, zSilhouette.z - zPlaneMargin.z / 2)
                        - (sourceBounds.center - lightBounds.center) + diff;


        Debug.DrawLine(origin, origin + castDirection, Color.red);

        //xbounds
        Debug.DrawLine(xSilhouette, xSilhouette - xPlaneMargin, Color.blue);

        //ybounds
        Debug.DrawLine(ySilhouette, ySilhouette - yPlaneMargin, Color.blue);

        //zbounds
        Debug.DrawLine(zSilhouette, zSilhouette - zPlaneMargin, Color.blue);


        /* if options are set to limit which planes can be projected from
		 */
        if (overhangThreshold > 0)
        {
            // With a positive threshold, nothing is returned when two of the three margins fall
            // below it.
            if ((xPlaneMargin.magnitude < overhangThreshold && yPlaneMargin.magnitude < overhangThreshold) ||
                (xPlaneMargin.magnitude < overhangThreshold && zPlaneMargin.magnitude < overhangThreshold) ||
                (yPlaneMargin.magnitude < overhangThreshold && zPlaneMargin.magnitude < overhangThreshold))
            {
                return vertices;
            }
        }







        //fillpoint
        foreach (Vector3 xb in new Vector3[] { xSilhouette, xSilhouette - xPlaneMargin })
        {
            foreach (Vector3 yb in new Vector3[] { ySilhouette, ySilhouette - yPlaneMargin })
            {
                foreach (Vector3 zb in new Vector3[] { zSilhouette, zSilhouette - zPlaneMargin })
                {

                    vertices.Add((new Vector3(xb.x, yb.y, zb.z)) - (sourceBounds.center - lightBounds.center) + diff + Vector3.Scale(lightBounds.extents, castDirection));
                }
            }
        }

        // Corners collapse when a margin is zero, so duplicates are removed keeping first-seen
        // order.
        vertices = UniqueVertices(vertices);
        foreach (Vector3 v in vertices)
        {
            Debug.DrawLine(v, v + castDirection, Color.green);
        }
        return vertices;
    }

    /*
        function: UniqueVertices() - Unity
        brief: given a list of vertices, returns a list of list of distinct vertices that doesn't have
        the duplicate entry weirness like Distinct()
    */
    List<Vector3> UniqueVertices(List<Vector3> array)
    {
        // HashSet uses Vector3's exact equality, unlike the approximate == operator.
        HashSet<Vector3> seeker = new HashSet<Vector3>();
        List<Vector3> result = new List<Vector3>();

        foreach (Vector3 v in array)
        {
            if (!seeker.Contains(v))
            {
                result.Add(v);
                seeker.Add(v);
            }
        }
        return result;
    }



    /*
		function: SortEdgesRadially() - C# 
		brief: given a source origin (a point along the plane of an incidient silhouette),
		given a normal (the vector between the two colliders), and given an even number array of vertices representing edge pairs,
		rearragnes the edge pairs so that they're in a circular motion (going either clockwise or counterclockwise depending 
		on the angle between the first vertex and the normal), much like a convex hull
		believe it or not, this is required for the quickhull algorithm's performance on unity

		Apologies: the code is very obfuscated, especially the diff variable being returned and used
	*/
    List<Vector3> SortEdgesRadially(Vector3 origin, Vector3 normal, List<Vector3> verts)
    {
        // Requires an even, nonzero count; verts[0] is read unconditionally.
        double[] angles = new double[verts.Count / 2];

        //baseline using the first vertex is finding the up vector, to indicate the orientation 
        Vector3 baseline = verts[0] - origin - Vector3.Project(verts[0] - origin, normal);
        Vector3 up = Vector3.Cross(baseline, normal);

        Debug.DrawRay(origin, normal, Color.white);
        Debug.DrawRay(origin, baseline * 3, Color.black);
        Debug.DrawRay(origin, up * 3, Color.black);

        //rotate the radial lines
        for (int i = 0; i < verts.Count; i += 2)
        {
            Vector3 current = verts[i] - origin - Vector3.Project(verts[i] - origin, normal);
            double angle = Vector3.Angle(baseline, current);

            //if its in the negative radial direction we convert the angle from 180-360
            if (Vector3.Dot(up, current) < 0)
            {
                // Angle only gives 0-180, so the up side is mapped to 180-360 for a full circle.
                angle = 360 - angle;
            }

            angles[i / 2] = angle;

            Debug.DrawRay(origin, current, DebugColor(i / 2));
        }

        //sort the angles and return the indexes of the list, then sort the vertices on it
        List<KeyValuePair<double, int>> diff = angles.Select((x, i) => new KeyValuePair<double, int>(x, i)).OrderBy(x => x.Key).ToList();
        List<int> sortedIndexes = diff.Select(x => x.Value).ToList();
        List<Vector3> sortedVerts = new List<Vector3>();
        foreach (int i in sortedIndexes)
        {
            sortedVerts.Add(verts[2 * i]);
            sortedVerts.Add(verts[2 * i + 1]);

            Debug.DrawRay(verts[2 * i], verts[2 * i + 1] - verts[2 * i], DebugColor(i));
        }

        return sortedVerts;
    }

    /* function: GenerateTriangles() - C#
		brief: given the length of a shadow mesh, generates a radial bound of triangles for it
	*/
    int[] GenerateTriangles(int listLength)
    {
        // Odd strips flip the first two indices so winding stays consistent across the fan.
        int[] alternate = { 1, 0, 2 };
        int[] array = new int[listLength * 3];
        for (int i = 0; i < listLength; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                int index = 0;
                if (i % 2 == 0)
                {
                    index = j;
                }
                else
                {
                    index = alternate[j];
                }

                // Wraps indices; e.g. with 8 vertices, i = 7 gives 7, 0, 1 for even order.
                array[3 * i + j] = (i + index) % listLength;
            }

        }
        return array;
    }

    /*
        function: OnDrawGizmosSelected()
        brief: used for debugging the direction of the light. blue is the directional vector of the source
    */
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Vector3 direction = transform.position + 3 * castDirection;
        Gizmos.DrawLine(transform.position, direction);
        Gizmos.DrawSphere(direction, 0.4f);
    }

    /*
        function: DebugColor()
        brief: used for debugging a radial sort through the DrawRay() method
    */
    Color DebugColor(int i)
    {
        List<Color> colors = new List<Color>();
        colors.Add(Color.red);
        colors.Add(Color.yellow);
        colors.Add(Color.green);
        colors.Add(Color.cyan);
        colors.Add(Color.blue);
        colors.Add(Color.magenta);
        colors.Add(Color.white);
        colors.Add(Color.black);
        return colors[i % colors.Count];
    }

    /*
        function: DeactivateLight() and ActivateLight(
        brief: turns on and off the directional light sourcec
    */
    public void DeactivateLight()
    {
        // Update is called directly because an inactive object gets no more Update, so its shadows
        // are cleared now.
        this.gameObject.SetActive(false);
        Update();
    }

    public void ActivateLight()
    {
        this.gameObject.SetActive(true);
        // Forces a rebuild next pass even if nothing moved.
        lightActivated = true;
        Update();
    }


}
