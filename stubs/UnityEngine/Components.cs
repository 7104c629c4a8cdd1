// Stand-in for Unity's built-in components and assets (Camera, Light, AudioSource, renderers, MeshFilter, Mesh, Material, Shader, Texture, AudioClip): they hold their values.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class Camera : Behaviour {
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;

        // The first enabled camera of an active object, in creation order.
        public static Camera main {
            // Tags are not checked. Unity's Camera.main returns only an enabled camera tagged
            // MainCamera, while this returns any enabled camera.
            get {
                foreach (GameObject go in Engine.objects.ToArray()) {
                    if (go.destroyed || !go.activeInHierarchy) continue;
                    foreach (Component c in go.components) {
                        Camera cam = c as Camera;
                        if (!(cam is null) && !cam.destroyed && cam.enabled) return cam;
                    }
                }
                return null;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // A ray from the near plane through the screen point (pixels, origin bottom left).
        public Ray ScreenPointToRay(Vector3 pos) {
            float tan = (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180);
            float x = (pos.x / Screen.width * 2 - 1) * tan * aspect;
            float y = (pos.y / Screen.height * 2 - 1) * tan;
            Vector3 local = new Vector3(x, y, 1);
            Quaternion rot = transform.rotation;
            return new Ray(transform.position + rot * (local * nearClipPlane), rot * local);
        }
    }

    public class Light : Behaviour {
        public float intensity = 1;
    }

    public class AudioClip : Object {
        // Stub-only: a named clip with no samples.
        public AudioClip(string name) {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour {
        public bool mute;

        public void PlayOneShot(AudioClip clip) {
            if (clip is null) {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            // Unity plays the clip. This stub only writes the clip's name to the log, and writes
            // nothing when muted.
            if (!mute) Debug.Log("[audio] " + clip.name);
        }
    }

    public class Renderer : Component {
        Material m_Material;
        Material m_Shared;

        // Each renderer has its own material: a copy of the shared one made on first read.
        public Material material {
            get {
                // Nothing here assigns m_Shared, so the first read makes a material for the
                // Standard shader. Unity instead copies the renderer's assigned shared material.
                if (m_Material is null) m_Material = m_Shared is null ? new Material(Shader.Find("Standard")) : new Material(m_Shared);
                return m_Material;
            }
        }
    }

    public class MeshRenderer : Renderer {
    }

    public class LineRenderer : Renderer {
        List<Vector3> positions = new List<Vector3> { Vector3.zero, Vector3.zero };

        public int positionCount {
            set {
                while (positions.Count < value) positions.Add(Vector3.zero);
                if (positions.Count > value) positions.RemoveRange(value, positions.Count - value);
            }
        }

        // Grows the line when the index is past its end.
        public void SetPosition(int index, Vector3 position) {
            // For an index past the end, Unity logs an out-of-bounds error and leaves the line
            // unchanged.
            if (index >= positions.Count) positionCount = index + 1;
            positions[index] = position;
        }

        public Vector3 GetPosition(int index) {
            return positions[index];
        }
    }

    public class MeshFilter : Component {
        Mesh m_Mesh;
        bool m_Own;

        public Mesh sharedMesh {
            get { return m_Mesh; }
            set { m_Mesh = value; m_Own = false; }
        }

        // This filter's own mesh: a copy of the shared mesh made on first read.
        public Mesh mesh {
            get {
                if (!m_Own) {
                    m_Mesh = m_Mesh is null ? new Mesh() : m_Mesh.Copy();
                    m_Own = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Own = !(value is null); }
        }
    }

    public class Mesh : Object {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];
        Color[] m_Colors = new Color[0];
        Vector2[] m_Uv = new Vector2[0];
        Vector3[] m_Normals = new Vector3[0];
        internal int version;     // changes when vertices or triangles change (colliders cache by it)

        public Bounds bounds { get; set; }

        public Vector3[] vertices {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); version++; }
        }

        public int[] triangles {
            // No index is checked against the vertex count. Unity refuses triangles that reference
            // missing vertices and logs an error.
            set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); version++; }
        }

        public Color[] colors {
            get { return (Color[])m_Colors.Clone(); }
            set { m_Colors = PerVertex(value, "colors") ?? m_Colors; }
        }

        public Vector2[] uv {
            set { m_Uv = PerVertex(value, "uv") ?? m_Uv; }
        }

        public int vertexCount { get { return m_Vertices.Length; } }

        internal Vector3[] verticesRaw { get { return m_Vertices; } }
        internal int[] trianglesRaw { get { return m_Triangles; } }

        // As Unity: a per-vertex array must be empty or as long as vertices, else it is refused (null).
        T[] PerVertex<T>(T[] value, string what) {
            if (value == null || value.Length == 0) return new T[0];
            if (value.Length != m_Vertices.Length) {
                Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return null;
            }
            return (T[])value.Clone();
        }

        public void Clear() {
            m_Vertices = new Vector3[0];
            m_Triangles = new int[0];
            m_Colors = new Color[0];
            m_Uv = new Vector2[0];
            m_Normals = new Vector3[0];
            bounds = new Bounds();
            version++;
        }

        // Each vertex gets the normalised sum of the face normals of its triangles.
        public void RecalculateNormals() {
            Vector3[] n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3) {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        public void RecalculateBounds() {
            if (m_Vertices.Length == 0) {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        internal Mesh Copy() {
            Mesh m = new Mesh();
            m.name = name + " Instance";
            m.m_Vertices = (Vector3[])m_Vertices.Clone();
            m.m_Triangles = (int[])m_Triangles.Clone();
            m.m_Colors = (Color[])m_Colors.Clone();
            m.m_Uv = (Vector2[])m_Uv.Clone();
            m.m_Normals = (Vector3[])m_Normals.Clone();
            m.bounds = bounds;
            return m;
        }
    }

    public class Material : Object {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Shader shader;
        public Texture mainTexture;

        public Material(Shader shader) {
            this.shader = shader;
            name = shader is null ? "" : shader.name;
            colors["_Color"] = Color.white;
        }

        public Material(Material source) {
            shader = source.shader;
            mainTexture = source.mainTexture;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public void SetColor(string name, Color value) {
            colors[name] = value;
        }
    }

    public class Shader : Object {
        static Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        public static Shader Find(string name) {
            lock (found) {
                Shader s;
                // Any name gets a new shader here, whereas Unity's Shader.Find gives null for a
                // shader it cannot find.
                if (!found.TryGetValue(name, out s)) {
                    s = new Shader();
                    s.name = name;
                    found[name] = s;
                }
                return s;
            }
        }
    }

    public class Texture : Object {
        // Stub-only: a blank placeholder with a name and a size.
        public Texture(string name, int width, int height) {
            this.name = name;
            this.width = width;
            this.height = height;
        }

        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
}
