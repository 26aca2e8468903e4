// Stand-in for UnityEngine's rendering types: Camera, Renderer and kin, Mesh, Material, Shader, textures, Sprite,
// Light, LineRenderer, TextMesh, Graphics/GL, ComputeBuffer/ComputeShader. Nothing is drawn: every object holds
// what the game sets and answers from it. Texture2D keeps a real pixel buffer (PNG in and out through
// ImageConversion); camera point conversions use plain projection math.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }

    public enum TextureFormat
    {
        RGBA32 = 4,
        BGRA32 = 14,
    }

    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2,
    }

    public enum MeshTopology
    {
        Triangles = 0,
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();

        // Shader files are not loaded: each name stands for one Shader object of that name.
        public static Shader Find(string name)
        {
            // Unknown names still get a Shader here, unlike Unity's Shader.Find, which returns
            // null for a shader it cannot find.
            if (!found.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                found[name] = shader;
            }
            return shader;
        }

        // One id per property name, handed out in the order names are first seen.
        public static int PropertyToID(string name)
        {
            if (!propertyIds.TryGetValue(name, out int id))
            {
                id = propertyIds.Count + 1;
                propertyIds[name] = id;
            }
            return id;
        }
    }

    public class Material : Object
    {
        private static readonly int MainTex = Shader.PropertyToID("_MainTex");
        private static readonly int MainTexST = Shader.PropertyToID("_MainTex_ST");

        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        private readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        private readonly Dictionary<int, ComputeBuffer> buffers = new Dictionary<int, ComputeBuffer>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        // A copy holding the same values (what Renderer.material makes of a shared material).
        internal Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            floats = new Dictionary<int, float>(source.floats);
            vectors = new Dictionary<int, Vector4>(source.vectors);
            textures = new Dictionary<int, Texture>(source.textures);
            buffers = new Dictionary<int, ComputeBuffer>(source.buffers);
        }

        public Shader shader { get; set; }

        public Texture mainTexture
        {
            get { return GetTexture(MainTex); }
            set { SetTexture(MainTex, value); }
        }

        // Held as Unity holds them: scale in xy and offset in zw of "_MainTex_ST".
        public Vector2 mainTextureScale
        {
            get { return vectors.TryGetValue(MainTexST, out Vector4 st) ? new Vector2(st.x, st.y) : new Vector2(1f, 1f); }
            set
            {
                Vector2 offset = mainTextureOffset;
                vectors[MainTexST] = new Vector4(value.x, value.y, offset.x, offset.y);
            }
        }

        public Vector2 mainTextureOffset
        {
            get { return vectors.TryGetValue(MainTexST, out Vector4 st) ? new Vector2(st.z, st.w) : Vector2.zero; }
            set
            {
                Vector2 scale = mainTextureScale;
                vectors[MainTexST] = new Vector4(scale.x, scale.y, value.x, value.y);
            }
        }

        // No shader source is read, so a property exists once a value has been set for it.
        public bool HasProperty(int nameID)
        {
            return floats.ContainsKey(nameID) || vectors.ContainsKey(nameID) || textures.ContainsKey(nameID) || buffers.ContainsKey(nameID);
        }

        public void SetFloat(int nameID, float value)
        {
            floats[nameID] = value;
        }

        public void SetVector(string name, Vector4 value)
        {
            SetVector(Shader.PropertyToID(name), value);
        }

        public void SetVector(int nameID, Vector4 value)
        {
            vectors[nameID] = value;
        }

        public void SetTexture(int nameID, Texture value)
        {
            textures[nameID] = value;
        }

        public Texture GetTexture(int nameID)
        {
            return textures.TryGetValue(nameID, out Texture t) ? t : null;
        }

        public void SetBuffer(string name, ComputeBuffer value)
        {
            SetBuffer(Shader.PropertyToID(name), value);
        }

        public void SetBuffer(int nameID, ComputeBuffer value)
        {
            buffers[nameID] = value;
        }
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public MaterialPropertyBlock()
        {
        }

        internal MaterialPropertyBlock(MaterialPropertyBlock source)
        {
            floats = new Dictionary<int, float>(source.floats);
        }

        public void SetFloat(int nameID, float value)
        {
            floats[nameID] = value;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }

        public virtual int height { get; protected set; }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    public sealed class Texture2D : Texture
    {
        // Rows bottom to top as in Unity, each pixel in the texture's format.
        private byte[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            // mipChain is ignored and only the base level is held, whereas Unity builds a full mip
            // chain when it is true.
            Resize(width, height, textureFormat);
        }

        public TextureFormat format { get; private set; }

        internal void Resize(int w, int h, TextureFormat f)
        {
            width = w;
            height = h;
            format = f;
            pixels = new byte[w * h * 4];
        }

        internal byte[] Pixels => pixels;

        // Every format held here has 4 bytes a pixel; copies one pixel out in RGBA order.
        internal void CopyRgba(int index, byte[] dest, int at)
        {
            int i = index * 4;
            bool bgra = format == TextureFormat.BGRA32;
            dest[at] = pixels[bgra ? i + 2 : i];
            dest[at + 1] = pixels[i + 1];
            dest[at + 2] = pixels[bgra ? i : i + 2];
            dest[at + 3] = pixels[i + 3];
        }

        public void LoadRawTextureData(byte[] data)
        {
            if (data == null || data.Length < pixels.Length)
            {
                throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            }
            Buffer.BlockCopy(data, 0, pixels, 0, pixels.Length);
        }

        // Reads from the active render target; nothing is drawn into one, so the pixels read are blank.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height && destY + y < height; y++)
            {
                int from = ((destY + y) * width + destX) * 4;
                Array.Clear(pixels, from, Math.Max(0, Math.Min((int)source.width, width - destX)) * 4);
            }
        }

        // Uploads to the GPU in Unity; the pixels here are already where they are read from.
        public void Apply()
        {
        }
    }

    // PNG in and out for Texture2D: 8-bit PNG of any colour type, not interlaced, is read; RGBA PNG is written.
    public static class ImageConversion
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            // Only PNG data is read here. Unity's LoadImage also takes JPG, which makes this stub
            // return false.
            if (data == null || data.Length < Signature.Length || !data.AsSpan(0, Signature.Length).SequenceEqual(Signature))
            {
                return false;
            }
            int w = 0, h = 0, bitDepth = 0, colorType = 0, interlace = 0;
            byte[] palette = null;
            byte[] paletteAlpha = null;
            var idat = new MemoryStream();
            int pos = Signature.Length;
            while (pos + 8 <= data.Length)
            {
                int length = ReadInt(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                int body = pos + 8;
                if (length < 0 || body + length > data.Length)
                {
                    return false;
                }
                if (type == "IHDR")
                {
                    w = ReadInt(data, body);
                    h = ReadInt(data, body + 4);
                    bitDepth = data[body + 8];
                    colorType = data[body + 9];
                    interlace = data[body + 12];
                }
                else if (type == "PLTE")
                {
                    palette = data.AsSpan(body, length).ToArray();
                }
                else if (type == "tRNS")
                {
                    paletteAlpha = data.AsSpan(body, length).ToArray();
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, body, length);
                }
                else if (type == "IEND")
                {
                    break;
                }
                pos = body + length + 4;
            }
            int channels = colorType switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            if (w <= 0 || h <= 0 || bitDepth != 8 || channels == 0 || interlace != 0 || (colorType == 3 && palette == null))
            {
                return false;
            }
            int stride = w * channels;
            byte[] raw = new byte[h * stride];
            try
            {
                idat.Position = 0;
                using var z = new ZLibStream(idat, CompressionMode.Decompress);
                byte[] prev = new byte[stride];
                byte[] line = new byte[stride];
                for (int y = 0; y < h; y++)
                {
                    int filter = z.ReadByte();
                    z.ReadExactly(line, 0, stride);
                    Unfilter(filter, line, prev, channels);
                    Buffer.BlockCopy(line, 0, raw, y * stride, stride);
                    (prev, line) = (line, prev);
                }
            }
            catch (Exception)
            {
                return false;
            }
            tex.Resize(w, h, TextureFormat.RGBA32);
            byte[] px = tex.Pixels;
            for (int y = 0; y < h; y++)
            {
                int dstRow = (h - 1 - y) * w * 4;
                for (int x = 0; x < w; x++)
                {
                    int s = y * stride + x * channels;
                    int d = dstRow + x * 4;
                    byte r, g, b, a = 255;
                    switch (colorType)
                    {
                        case 0:
                            r = g = b = raw[s];
                            break;
                        case 2:
                            r = raw[s];
                            g = raw[s + 1];
                            b = raw[s + 2];
                            break;
                        case 3:
                            int p = raw[s];
                            r = palette[p * 3];
                            g = palette[p * 3 + 1];
                            b = palette[p * 3 + 2];
                            a = paletteAlpha != null && p < paletteAlpha.Length ? paletteAlpha[p] : (byte)255;
                            break;
                        case 4:
                            r = g = b = raw[s];
                            a = raw[s + 1];
                            break;
                        default:
                            r = raw[s];
                            g = raw[s + 1];
                            b = raw[s + 2];
                            a = raw[s + 3];
                            break;
                    }
                    px[d] = r;
                    px[d + 1] = g;
                    px[d + 2] = b;
                    px[d + 3] = a;
                }
            }
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int w = tex.width, h = tex.height;
            var scan = new MemoryStream();
            using (var z = new ZLibStream(scan, CompressionLevel.Optimal, true))
            {
                byte[] line = new byte[1 + w * 4];
                for (int y = h - 1; y >= 0; y--)
                {
                    line[0] = 0;
                    for (int x = 0; x < w; x++)
                    {
                        tex.CopyRgba(y * w + x, line, 1 + x * 4);
                    }
                    z.Write(line, 0, line.Length);
                }
            }
            var png = new MemoryStream();
            png.Write(Signature, 0, Signature.Length);
            byte[] ihdr = new byte[13];
            WriteInt(ihdr, 0, w);
            WriteInt(ihdr, 4, h);
            ihdr[8] = 8;
            ihdr[9] = 6;
            WriteChunk(png, "IHDR", ihdr);
            WriteChunk(png, "IDAT", scan.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void Unfilter(int filter, byte[] line, byte[] prev, int bpp)
        {
            for (int i = 0; i < line.Length; i++)
            {
                int a = i >= bpp ? line[i - bpp] : 0;
                int b = prev[i];
                int c = i >= bpp ? prev[i - bpp] : 0;
                int add = filter switch
                {
                    1 => a,
                    2 => b,
                    3 => (a + b) / 2,
                    4 => Paeth(a, b, c),
                    _ => 0,
                };
                line[i] = (byte)(line[i] + add);
            }
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            if (pa <= pb && pa <= pc)
            {
                return a;
            }
            return pb <= pc ? b : c;
        }

        private static int ReadInt(byte[] d, int i)
        {
            return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];
        }

        private static void WriteInt(byte[] d, int i, int v)
        {
            d[i] = (byte)(v >> 24);
            d[i + 1] = (byte)(v >> 16);
            d[i + 2] = (byte)(v >> 8);
            d[i + 3] = (byte)v;
        }

        private static void WriteChunk(Stream s, string type, byte[] body)
        {
            byte[] head = new byte[8];
            WriteInt(head, 0, body.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(body, 0, body.Length);
            uint crc = Crc32(head.AsSpan(4, 4), 0xFFFFFFFFu);
            crc = Crc32(body, crc) ^ 0xFFFFFFFFu;
            byte[] tail = new byte[4];
            WriteInt(tail, 0, (int)crc);
            s.Write(tail, 0, 4);
        }

        internal static uint Crc32(ReadOnlySpan<byte> bytes, uint crc)
        {
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            return crc;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        // Graphics.SetRenderTarget sets it, as in Unity.
        public static RenderTexture active { get; set; }

        public bool Create()
        {
            created = true;
            return true;
        }

        public void Release()
        {
            created = false;
        }

        private bool created;

        public static RenderTexture GetTemporary(int width, int height)
        {
            // Each call makes a new texture, whereas Unity hands out temporary textures from a
            // pool and may return one released earlier.
            var rt = new RenderTexture(width, height, 0);
            rt.Create();
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null)
            {
                temp.Release();
            }
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100.0f)
        {
            // pivot and pixelsPerUnit are dropped, whereas a Unity sprite keeps both and they
            // shape its mesh and size in world units.
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public sealed class Mesh : Object
    {
        private readonly List<Vector3> vertices = new List<Vector3>();
        private readonly List<Vector2> uv = new List<Vector2>();
        private readonly List<int[]> subMeshes = new List<int[]>();

        public Bounds bounds { get; set; }

        public int vertexCount => vertices.Count;

        public void SetVertices(List<Vector3> inVertices)
        {
            vertices.Clear();
            vertices.AddRange(inVertices);
        }

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            // channel is ignored, so all channels share one list and each call replaces UVs set
            // for any other channel, whereas Unity keeps a separate UV list for each channel.
            uv.Clear();
            uv.AddRange(uvs);
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            while (subMeshes.Count <= submesh)
            {
                subMeshes.Add(Array.Empty<int>());
            }
            subMeshes[submesh] = (int[])indices.Clone();
            RecalculateBounds();
        }

        // Merges every instance into one sub-mesh, each vertex moved by its instance's matrix.
        public void CombineMeshes(CombineInstance[] combine)
        {
            var merged = new List<int>();
            vertices.Clear();
            uv.Clear();
            subMeshes.Clear();
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null)
                {
                    continue;
                }
                int first = vertices.Count;
                foreach (Vector3 v in ci.mesh.vertices)
                {
                    vertices.Add(ci.transform.MultiplyPoint3x4(v));
                }
                uv.AddRange(ci.mesh.uv);
                // Every sub-mesh of each instance goes into the merged indices, whereas Unity
                // takes only the one sub-mesh named by the instance's subMeshIndex.
                foreach (int[] sub in ci.mesh.subMeshes)
                {
                    foreach (int i in sub)
                    {
                        merged.Add(first + i);
                    }
                }
            }
            subMeshes.Add(merged.ToArray());
            RecalculateBounds();
        }

        private void RecalculateBounds()
        {
            if (vertices.Count == 0)
            {
                bounds = default;
                return;
            }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (Vector3 v in vertices)
            {
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }

        public Matrix4x4 transform { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        // One mesh held for both names (no per-object copy is made on reading 'mesh').
        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            get { return sharedMesh; }
            set { sharedMesh = value; }
        }
    }

    public class Renderer : Component
    {
        private Material[] shared = Array.Empty<Material>();
        private bool instanced;
        private MaterialPropertyBlock block;

        // Renderer is a Component with its own enabled flag in Unity (not a Behaviour).
        public bool enabled { get; set; } = true;

        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set
            {
                shared = new[] { value };
                instanced = false;
            }
        }

        // As in Unity, reading 'material' or 'materials' gives this renderer its own copies of the shared
        // materials the first time; setting one uses the given material as it is.
        public Material material
        {
            get { return materials.Length > 0 ? shared[0] : null; }
            set
            {
                shared = new[] { value };
                instanced = true;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set
            {
                shared = (Material[])value.Clone();
                instanced = false;
            }
        }

        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    shared = Array.ConvertAll(shared, m => m != null ? new Material(m) { name = m.name + " (Instance)" } : null);
                    instanced = true;
                }
                return (Material[])shared.Clone();
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            block = properties != null ? new MaterialPropertyBlock(properties) : null;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] positions = Array.Empty<Vector3>();

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; }
    }

    public sealed class Light : Behaviour
    {
        public LightShadows shadows { get; set; } = LightShadows.None;
    }

    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public float fieldOfView { get; set; } = 60f;

        public float farClipPlane { get; set; } = 1000f;

        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public bool allowHDR { get; set; } = true;

        public bool allowMSAA { get; set; } = true;

        public RenderTexture targetTexture { get; set; }

        // Nothing is drawn: what the camera renders to keeps its pixels.
        public void Render()
        {
        }

        // Width over height of what the camera renders to: its target texture, else its rect of the screen.
        private float Aspect
        {
            get
            {
                if (targetTexture != null)
                {
                    return (float)targetTexture.width / targetTexture.height;
                }
                return Screen.width * rect.width / (Screen.height * rect.height);
            }
        }

        // (0,0) is the bottom left of the view and (1,1) the top right; z is the distance along the camera's forward.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = orthographic ? orthographicSize : position.z * MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfWidth = halfHeight * Aspect;
            var local = new Vector3((position.x * 2f - 1f) * halfWidth, (position.y * 2f - 1f) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    // Nothing is drawn: Blit and Clear leave the textures as they are.
    public static class Graphics
    {
        /// <summary>
        /// No Blit overload here changes RenderTexture.active, whereas after Unity's Blit dest is
        /// the active render target.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
        {
        }

        public static void SetRenderTarget(RenderTexture rt)
        {
            RenderTexture.active = rt;
        }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
        }
    }

    public sealed class ComputeBuffer
    {
        private Array data;

        public ComputeBuffer(int count, int stride)
        {
            this.count = count;
            this.stride = stride;
        }

        public int count { get; }

        public int stride { get; }

        public void SetData(Array data)
        {
            this.data = (Array)data.Clone();
        }

        public void Release()
        {
            data = null;
        }
    }

    public sealed class ComputeShader : Object
    {
        private readonly Dictionary<(int, int), ComputeBuffer> buffers = new Dictionary<(int, int), ComputeBuffer>();
        private readonly Dictionary<(int, int), Texture> textures = new Dictionary<(int, int), Texture>();
        private readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();

        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer)
        {
            SetBuffer(kernelIndex, Shader.PropertyToID(name), buffer);
        }

        public void SetBuffer(int kernelIndex, int nameID, ComputeBuffer buffer)
        {
            buffers[(kernelIndex, nameID)] = buffer;
        }

        public void SetTexture(int kernelIndex, string name, Texture texture)
        {
            SetTexture(kernelIndex, Shader.PropertyToID(name), texture);
        }

        public void SetTexture(int kernelIndex, int nameID, Texture texture)
        {
            textures[(kernelIndex, nameID)] = texture;
        }

        public void SetVector(string name, Vector4 val)
        {
            SetVector(Shader.PropertyToID(name), val);
        }

        public void SetVector(int nameID, Vector4 val)
        {
            vectors[nameID] = val;
        }

        // The kernel is not run: the buffers keep the data they were given.
        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ)
        {
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
    }
}
