/*
 * Turns the attached mesh inside out at startup: each normal is negated and each triangle's first
 * two indices are swapped, which flips its winding so the faces render from the opposite side.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class ReverseNormals : MonoBehaviour {
	// Use this for initialization
	void Start () {
		MeshFilter filter = GetComponent (typeof(MeshFilter)) as MeshFilter;
		if (filter != null) {
			Mesh mesh = filter.mesh;
			
			// Reverse normals
			Vector3[] normals = mesh.normals;
			for (int i=0; i<normals.Length; i++)
				normals[i] = -normals[i];
			mesh.normals = normals;
			
			// Reverse winding order
			for (int m=0; m<mesh.subMeshCount; m++) {
				int[] triangles = mesh.GetTriangles(m);
				for (int i=0; i<triangles.Length; i+=3) {
					int swapTemp = triangles[i];
					triangles[i] = triangles[i+1];
					triangles[i+1] = swapTemp;
				}
				mesh.SetTriangles(triangles, m);
			}
			
		}
	}
}
