using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An object that DirectionalSources cast shadows from. It owns a shadow object, which holds the
/// shadow mesh and the collider that lets the shadow be walked on, and the LineRenderer that draws
/// the shadow's outline.
/// </summary>
public class LightCollider : MonoBehaviour {

    public bool castsShadow;
    public Vector3 farpoint;
    public GameObject Mirror;

    GameObject shadow;
    Vector3 lastPosition;
    DirectionalSource lastSource;

    public Vector3 LastPosition {
        get {
            return lastPosition;
        }
    }

    public DirectionalSource LastSource {
        get {
            return lastSource;
        }
    }

    // Built in Awake, so the shadow exists before any source's first Update.
    void Awake() {
        shadow = new GameObject(name + "_Shadow");
        shadow.tag = "Shadow";
        shadow.layer = LayerMask.NameToLayer("Shadow");
        shadow.AddComponent<MeshFilter>();
        shadow.AddComponent<MeshRenderer>().sortingLayerName = "Shadow";
        shadow.AddComponent<MeshCollider>().enabled = false;

        LineRenderer line = gameObject.AddComponent<LineRenderer>();
        line.numPositions = 6;
    }

    public void UpdatePositionAndSource(DirectionalSource source) {
        lastPosition = transform.position;
        lastSource = source;
    }

    public List<Vector3> GetWorldVertices() {
        List<Vector3> worldVertices = new List<Vector3>();
        foreach (Vector3 v in GetComponent<MeshFilter>().mesh.vertices) {
            worldVertices.Add(transform.TransformPoint(v));
        }
        return worldVertices;
    }

    /// <summary>
    /// The vertices are in world space, as the source computes them; the shadow object stays at
    /// the origin.
    /// </summary>
    public void UpdateMesh(Vector3[] vertices, int[] triangles) {
        Mesh mesh = shadow.GetComponent<MeshFilter>().mesh;
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        MeshCollider shadowCollider = shadow.GetComponent<MeshCollider>();
        shadowCollider.sharedMesh = mesh;
        shadowCollider.enabled = true;
    }

    public void ClearShadow(bool clearMirror) {
        shadow.GetComponent<MeshFilter>().mesh.Clear();
        shadow.GetComponent<MeshCollider>().enabled = false;
        if (clearMirror && Mirror != null) {
            Mirror.GetComponent<ShadowMirror>().clearMirror();
            Mirror = null;
        }
    }
}
