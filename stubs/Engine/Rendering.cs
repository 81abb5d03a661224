// Stand-in for the engine's cameras, renderers, materials, textures, sprites and audio: blank placeholders, no drawing or sound.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    /// <summary>A camera that draws nothing; projects points by plain perspective maths.</summary>
    public class Camera : Behaviour
    {
        private static readonly List<Camera> all = new List<Camera>();
        public float fieldOfView = 60f;
        public bool hdr = true;
        public RenderTexture targetTexture;

        public Camera() { all.Add(this); }

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get { all.RemoveAll(c => !c); return all.Find(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera"); }
        }

        internal static void ResetState() { all.Clear(); }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float y = (Mathf.Abs(p.z) < 1e-6f ? 1e-6f : p.z) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), x = y * Screen.width / Screen.height;
            return new Vector3(0.5f + 0.5f * p.x / x, 0.5f + 0.5f * p.y / y, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        /// <summary>Draws nothing: there is no picture here.</summary>
        public void Render() { }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material(Material source) { if (source) { color = source.color; name = source.name; } }
    }

    /// <summary>Holds a material; reading material first gives this renderer its own copy.</summary>
    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] private Material m_Material;
        [NonSerialized] private bool instanced;

        public Material material
        {
            get { if (!instanced) { m_Material = new Material(m_Material); instanced = true; } return m_Material; }
            set { m_Material = value; instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    /// <summary>Pixels in memory, row 0 at the bottom; EncodeToPNG writes a real 8-bit RGBA PNG.</summary>
    /// <summary>A texture a camera draws into; ReadPixels reads the active one.</summary>
    public class RenderTexture : Object
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { }
    }

    public class Texture2D : Object
    {
        private readonly Color[] pixels;
        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }

        public void Apply() { }

        /// <summary>Nothing is drawn, so the screen and every render texture are blank: the area read becomes clear (0, 0, 0, 0).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = Math.Max(destY, 0); y < Math.Min(destY + (int)source.height, height); y++)
                for (int x = Math.Max(destX, 0); x < Math.Min(destX + (int)source.width, width); x++) pixels[y * width + x] = default(Color);
        }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                foreach (var c in new ArraySegment<Color>(pixels, y * width, width))
                    foreach (var f in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Mathf.Round(Mathf.Clamp01(f) * 255f));
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, (uint)width);
            BigEndian(header, 4, (uint)height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void BigEndian(byte[] b, int at, uint v) { for (int i = 0; i < 4; i++) b[at + i] = (byte)(v >> (24 - 8 * i)); }

        /// <summary>Length, type, data and the CRC-32 of type and data.</summary>
        private static void Chunk(Stream s, string type, byte[] data)
        {
            var body = new byte[data.Length + 4];
            Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
            data.CopyTo(body, 4);
            var word = new byte[4];
            BigEndian(word, 0, (uint)data.Length);
            s.Write(word);
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BigEndian(word, 0, ~crc);
            s.Write(word);
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(); }
    }

    public class AudioClip : Object { }

    /// <summary>Plays nothing; records each PlayOneShot clip in Played.</summary>
    public class AudioSource : Behaviour
    {
        [NonSerialized] public List<AudioClip> Played = new List<AudioClip>();
        public void PlayOneShot(AudioClip clip) { Played.Add(clip); }
    }
}
