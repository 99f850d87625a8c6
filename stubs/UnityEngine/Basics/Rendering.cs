// Stand-in for Unity's Camera and textures (Unity can't run here): nothing is drawn; EncodeToPNG writes a real, blank PNG.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Camera : Behaviour
    {
        // The active, enabled camera whose GameObject is tagged "MainCamera".
        public static Camera main => Resources.FindObjectsOfTypeAll<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        public RenderTexture targetTexture { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        /// <summary>
        /// Empty in this stub; Unity renders the camera's view into its target.
        /// </summary>
        public void Render() { }
        // World units are screen pixels.
        public Vector3 WorldToScreenPoint(Vector3 position) => position;
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        /// <summary>
        /// The depth and format arguments are ignored here; Unity uses them for the depth buffer
        /// and pixel format.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
        /// <summary>
        /// Empty here; Unity frees the texture's GPU resources.
        /// </summary>
        public void Release() { }
    }

    public class Texture2D : Texture
    {
        public Texture2D() : this(1, 1) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            this.width = width;
            this.height = height;
            return true;
        }

        // Nothing was rendered: the pixels stay blank.
        public void ReadPixels(Rect source, int destX, int destY) { }
        /// <summary>
        /// Empty here; Unity uploads changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        // A real PNG (RGBA, 8 bits) of the texture's size (at least 1x1), every pixel transparent black.
        public byte[] EncodeToPNG()
        {
            int w = Math.Max(1, width), h = Math.Max(1, height);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var ihdr = new byte[13];
            BigEndian(ihdr, 0, (uint)w);
            BigEndian(ihdr, 4, (uint)h);
            ihdr[8] = 8;  // bit depth
            ihdr[9] = 6;  // colour type RGBA; compression, filter, interlace 0
            Chunk(png, "IHDR", ihdr);
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + w * 4]; // filter byte 0, then blank pixels
                for (int y = 0; y < h; y++) zs.Write(row);
            }
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BigEndian(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            uint crc = Crc32(0xFFFFFFFFu, head, 4, 4);
            crc = Crc32(crc, data, 0, data.Length) ^ 0xFFFFFFFFu;
            var tail = new byte[4];
            BigEndian(tail, 0, crc);
            s.Write(head);
            s.Write(data);
            s.Write(tail);
        }

        static readonly uint[] CrcTable = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        static uint Crc32(uint crc, byte[] b, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++) crc = CrcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }

    // Blank named placeholders: the art and the sounds are missing.
    public class Sprite : Object
    {
        public Rect rect => default; // no art: no size
    }
    public class Font : Object { }
    public class AudioClip : Object { }
}
