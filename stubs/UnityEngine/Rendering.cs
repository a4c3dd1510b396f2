// Stand-in for the Unity engine: cameras, lights, materials, textures, meshes and renderers; they keep values and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();
        static Camera chosenMain;

        public float fieldOfView = 60f;
        public float depth;
        public bool orthographic;
        public float orthographicSize = 5f;
        public Color backgroundColor;

        public Camera()
        {
            all.Add(this);
        }

        // The camera set here, else the first enabled camera on an active object.
        public static Camera main
        {
            get
            {
                if (chosenMain != null)
                {
                    return chosenMain;
                }
                all.RemoveAll(c => c == null);
                return all.Find(c => c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy);
            }
            set => chosenMain = value;
        }

        public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        // Half the view's height and width at one unit in front of the camera (or the orthographic half sizes).
        Vector2 HalfExtents(float distance)
        {
            float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents(local.z);
            if (half.y == 0f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(0.5f + local.x / (2f * half.x), 0.5f + local.y / (2f * half.y), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtents(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Light : Behaviour
    {
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Shader shader;

        public Material()
        {
            properties["_Color"] = Color.white;
        }

        public Material(Shader shader) : this()
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            properties = new Dictionary<string, object>(source.properties);
        }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public void SetColor(string name, Color value) => properties[name] = value;
        public Color GetColor(string name) => properties.TryGetValue(name, out var v) && v is Color c ? c : default(Color);
        public void SetFloat(string name, float value) => properties[name] = value;
        public float GetFloat(string name) => properties.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetTexture(string name, Texture value) => properties[name] = value;
        public Texture GetTexture(string name) => properties.TryGetValue(name, out var v) ? v as Texture : null;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        byte[] image;

        public TextureFormat format = TextureFormat.RGBA32;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
            this.format = format;
        }

        // Reads the size from a PNG or JPEG header and keeps the bytes.
        public bool LoadImage(byte[] data)
        {
            if (!ImageCodec.TryReadSize(data, out int w, out int h))
            {
                image = null;
                width = height = 8;
                return false;
            }
            image = (byte[])data.Clone();
            width = w;
            height = h;
            return true;
        }

        // The loaded PNG as it came, else a blank PNG of this size.
        public byte[] EncodeToPNG()
        {
            if (image != null && ImageCodec.IsPng(image))
            {
                return (byte[])image.Clone();
            }
            return ImageCodec.BlankPng(width, height);
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            image = null;
        }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        // Packs the textures in rows into an atlas of at most maximumAtlasSize; returns their UV rectangles.
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
        {
            var rects = new Rect[textures.Length];
            int x = 0, y = 0, rowHeight = 0, usedWidth = 1;
            for (int i = 0; i < textures.Length; i++)
            {
                int w = textures[i] != null ? textures[i].width : 0, h = textures[i] != null ? textures[i].height : 0;
                if (x > 0 && x + w > maximumAtlasSize)
                {
                    x = 0;
                    y += rowHeight + padding;
                    rowHeight = 0;
                }
                rects[i] = new Rect(x, y, w, h);
                x += w + padding;
                usedWidth = Math.Max(usedWidth, x - padding);
                rowHeight = Math.Max(rowHeight, h);
            }
            width = Math.Max(1, usedWidth);
            height = Math.Max(1, y + rowHeight);
            image = null;
            for (int i = 0; i < rects.Length; i++)
            {
                Rect r = rects[i];
                rects[i] = new Rect(r.x / width, r.y / height, r.width / width, r.height / height);
            }
            return rects;
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector4[] tangents = new Vector4[0];
        public Vector2[] uv = new Vector2[0];
        public Vector2[] uv2 = new Vector2[0];
        public Color32[] colors32 = new Color32[0];
        public BoneWeight[] boneWeights = new BoneWeight[0];
        public Matrix4x4[] bindposes = new Matrix4x4[0];
        public int[] triangles = new int[0];
        public Bounds bounds;

        public int vertexCount => vertices.Length;

        public void RecalculateBounds()
        {
            var b = new Bounds(vertices.Length > 0 ? vertices[0] : Vector3.zero, Vector3.zero);
            foreach (var v in vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var sums = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                Vector3 n = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                sums[a] += n;
                sums[b] += n;
                sums[c] += n;
            }
            for (int i = 0; i < sums.Length; i++)
            {
                sums[i] = sums[i].normalized;
            }
            normals = sums;
        }

        public void UploadMeshData(bool markNoLongerReadable) { }

        // Joins the meshes into one sub-mesh, carrying vertices and normals through each instance's matrix.
        public void CombineMeshes(CombineInstance[] combine)
        {
            var parts = Array.FindAll(combine, c => c.mesh != null);
            var tris = new List<int>();
            int offset = 0;
            foreach (var c in parts)
            {
                tris.AddRange(c.mesh.triangles.Select(i => i + offset));
                offset += c.mesh.vertexCount;
            }
            vertices = parts.SelectMany(c => c.mesh.vertices.Select(p => c.transform.MultiplyPoint3x4(p))).ToArray();
            var n = parts.SelectMany(c => c.mesh.normals.Select(d => c.transform.MultiplyVector(d).normalized)).ToArray();
            var t = parts.SelectMany(c => c.mesh.uv).ToArray();
            normals = n.Length == offset ? n : new Vector3[0];
            uv = t.Length == offset ? t : new Vector2[0];
            triangles = tris.ToArray();
            RecalculateBounds();
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            get => sharedMesh ?? (sharedMesh = new Mesh());
            set => sharedMesh = value;
        }
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        bool instanced;

        public bool enabled = true;

        public Material[] sharedMaterials
        {
            get => shared;
            set
            {
                shared = value ?? new Material[0];
                instanced = false;
            }
        }

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set
            {
                if (shared.Length == 0)
                {
                    shared = new Material[1];
                }
                shared[0] = value;
                instanced = false;
            }
        }

        // The renderer's own copies of its materials, made on first use as Unity does.
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    shared = Array.ConvertAll(shared, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" });
                    instanced = true;
                }
                return shared;
            }
            set => sharedMaterials = value;
        }

        public Material material
        {
            get
            {
                if (shared.Length == 0 || shared[0] == null)
                {
                    sharedMaterial = new Material();
                }
                return materials[0];
            }
            set => sharedMaterial = value;
        }

        // The mesh's box in world space, or an empty box at the object's position.
        public Bounds bounds
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                if (filter == null || filter.sharedMesh == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                return filter.sharedMesh.bounds.Transformed(transform.localToWorldMatrix);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public float emissionRate = 10f;
        public int maxParticles = 1000;
        public Color startColor = Color.white;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public void Clear() { }
    }
}
