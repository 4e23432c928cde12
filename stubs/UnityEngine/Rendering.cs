// Stand-in for the Unity engine: meshes, renderers, the orthographic camera, and the records that
// animator, audio and UI keep. Nothing is drawn or played: each part keeps what it is told.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] points = new Vector3[0];
        Vector3[] pointNormals = new Vector3[0];
        List<int[]> subMeshes = new List<int[]> { new int[0] };

        public Vector3[] vertices { get => (Vector3[])points.Clone(); set => points = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])pointNormals.Clone(); set => pointNormals = (Vector3[])value.Clone(); }
        public int[] triangles { get => subMeshes.SelectMany(t => t).ToArray(); set => subMeshes = new List<int[]> { (int[])value.Clone() }; }
        public int subMeshCount => subMeshes.Count;

        public int[] GetTriangles(int submesh) => (int[])subMeshes[submesh].Clone();
        public void SetTriangles(int[] triangles, int submesh) => subMeshes[submesh] = (int[])triangles.Clone();

        public void Clear()
        {
            points = new Vector3[0];
            pointNormals = new Vector3[0];
            subMeshes = new List<int[]> { new int[0] };
        }

        /// <summary>Each vertex normal is the sum of its triangles' area-weighted normals, normalized.</summary>
        public void RecalculateNormals()
        {
            var sum = new Vector3[points.Length];
            int[] t = triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 n = Vector3.Cross(points[t[i + 1]] - points[t[i]], points[t[i + 2]] - points[t[i]]);
                for (int k = 0; k < 3; k++) sum[t[i + k]] += n;
            }
            pointNormals = sum.Select(n => n.normalized).ToArray();
        }

        internal Mesh Copy()
        {
            var copy = (Mesh)CloneObject();
            copy.subMeshes = subMeshes.Select(s => (int[])s.Clone()).ToList();
            return copy;
        }

        /// <summary>A unit cube: four vertices and two triangles on each face.</summary>
        internal static Mesh Cube()
        {
            var mesh = new Mesh();
            var v = new List<Vector3>();
            var n = new List<Vector3>();
            var t = new List<int>();
            foreach (Vector3 face in new[] { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back })
            {
                Vector3 a = new Vector3(face.y, face.z, face.x), b = Vector3.Cross(face, a);
                int start = v.Count;
                foreach (Vector3 corner in new[] { -a - b, -a + b, a + b, a - b })
                {
                    v.Add((face + corner) * 0.5f);
                    n.Add(face);
                }
                t.AddRange(new[] { start, start + 1, start + 2, start, start + 2, start + 3 });
            }
            mesh.points = v.ToArray();
            mesh.pointNormals = n.ToArray();
            mesh.subMeshes[0] = t.ToArray();
            return mesh;
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh shared;
        bool own;

        public Mesh sharedMesh { get => shared; set { shared = value; own = false; } }

        /// <summary>The object's own copy of the shared mesh, made on first use.</summary>
        public Mesh mesh
        {
            get
            {
                if (!own || shared == null)
                {
                    shared = shared == null ? new Mesh() : shared.Copy();
                    own = true;
                }
                return shared;
            }
            set { shared = value; own = true; }
        }

        internal override Component Copy()
        {
            var copy = (MeshFilter)base.Copy();
            copy.own = false;
            return copy;
        }
    }

    public sealed class Material : Object
    {
        Dictionary<string, float> values = new Dictionary<string, float>();
        HashSet<string> keywords = new HashSet<string>();

        public Color color { get; set; } = Color.white;
        public int renderQueue { get; set; } = 2000;

        public void SetFloat(string name, float value) => values[name] = value;
        public void SetInt(string name, int value) => values[name] = value;
        public float GetFloat(string name) => values.TryGetValue(name, out float v) ? v : 0;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);

        internal Material Copy()
        {
            var copy = (Material)CloneObject();
            copy.values = new Dictionary<string, float>(values);
            copy.keywords = new HashSet<string>(keywords);
            return copy;
        }
    }

    public class Renderer : Component
    {
        Material shared;
        bool own;

        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public bool isVisible => enabled && gameObject.activeInHierarchy;

        /// <summary>The renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!own)
                {
                    shared = shared == null ? new Material() : shared.Copy();
                    own = true;
                }
                return shared;
            }
            set { shared = value; own = true; }
        }

        /// <summary>The world box of the object's mesh, else a point at its position.</summary>
        public Bounds bounds
        {
            get
            {
                Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
                return mesh == null
                    ? new Bounds(transform.position, Vector3.zero)
                    : Bounds.FromPoints(mesh.vertices.Select(transform.TransformPoint), transform.position);
            }
        }

        internal override Component Copy()
        {
            var copy = (Renderer)base.Copy();
            copy.own = false;
            return copy;
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public Color startColor { get; set; }
        public Color endColor { get; set; }

        public int numPositions
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length) Debug.LogError("LineRenderer.SetPosition index out of bounds!");
            else positions[index] = position;
        }

        public Vector3 GetPosition(int index) => positions[index];

        internal override Component Copy()
        {
            var copy = (LineRenderer)base.Copy();
            copy.positions = (Vector3[])positions.Clone();
            return copy;
        }
    }

    /// <summary>An orthographic camera on a screen of the host's size.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                    if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        float PixelsPerUnit => Engine.ScreenHeight / 2f / orthographicSize;
        Vector3 Right => transform.rotation * Vector3.right;

        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            transform.position
            + Right * ((position.x - Engine.ScreenWidth / 2f) / PixelsPerUnit)
            + transform.up * ((position.y - Engine.ScreenHeight / 2f) / PixelsPerUnit)
            + transform.forward * position.z;

        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), transform.forward);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            return new Vector3(Engine.ScreenWidth / 2f + Vector3.Dot(d, Right) * PixelsPerUnit,
                Engine.ScreenHeight / 2f + Vector3.Dot(d, transform.up) * PixelsPerUnit,
                Vector3.Dot(d, transform.forward));
        }
    }

    /// <summary>Keeps its triggers (set and not yet reset), bools and the state last played.</summary>
    public sealed class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public List<string> triggers { get; private set; } = new List<string>();
        public string playedState { get; private set; }

        /// <summary>
        /// A set trigger stays in the list until ResetTrigger in this stub, whereas Unity clears a
        /// trigger when a transition consumes it.
        /// </summary>
        public void SetTrigger(string name) { if (!triggers.Contains(name)) triggers.Add(name); }
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void SetBool(string name, bool value) => bools[name] = value;
        /// <summary>
        /// An unknown name gives false here with no message; Unity also returns false but logs a
        /// warning that the parameter does not exist.
        /// </summary>
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void Play(string stateName) => playedState = stateName;

        internal override Component Copy()
        {
            var copy = (Animator)base.Copy();
            copy.bools = new Dictionary<string, bool>(bools);
            copy.triggers = new List<string>(triggers);
            return copy;
        }
    }

    /// <summary>Keeps whether it plays, its volume and time, and each one-shot clip played.</summary>
    public sealed class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1;
        /// <summary>
        /// time changes only when it is set in this stub, while in Unity it advances as the clip
        /// plays.
        /// </summary>
        public float time { get; set; }
        public bool isPlaying { get; private set; }
        public List<AudioClip> oneShots { get; private set; } = new List<AudioClip>();

        /// <summary>
        /// Play only raises the flag in this stub, so isPlaying stays true until Stop; in Unity it
        /// turns false on its own once a non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// volumeScale is ignored and the clip is only recorded in this stub, while Unity plays the
        /// clip at that scale of the source's volume.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) => oneShots.Add(clip);

        internal override Component Copy()
        {
            var copy = (AudioSource)base.Copy();
            copy.oneShots = new List<AudioClip>(oneShots);
            return copy;
        }
    }

    public sealed class AudioClip : Object { }

    public sealed class Sprite : Object { }

    public sealed class Canvas : Behaviour { }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
    public enum BlendMode { One = 1, OneMinusSrcAlpha = 10 }
}

namespace UnityEngine.UI
{
    public sealed class Text : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.black;
    }

    public sealed class Image : Behaviour
    {
        public Sprite sprite { get; set; }
    }

    public sealed class Button : Behaviour
    {
        public bool interactable { get; set; } = true;
    }
}
