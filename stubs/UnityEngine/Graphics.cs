// Stand-in for the Unity engine: textures, sprites, renderers, cameras, animators and audio. Nothing is drawn or heard.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32, RGB24 }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.ARGB32, bool mipmap = false)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Takes the size from a PNG header; false for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            // No pixels are decoded, and JPEG data, which Unity also loads, gives false here.
            if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }

        /// <summary>
        /// Both do nothing, so no screen content ever reaches the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// <summary>A valid PNG of this size, all white.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                raw.Write(Enumerable.Repeat((byte)255, width * 3).ToArray(), 0, width * 3);
            }
            byte[] pixels = raw.ToArray();
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x01);
            using (var d = new System.IO.Compression.DeflateStream(z, System.IO.Compression.CompressionMode.Compress, true)) d.Write(pixels, 0, pixels.Length);
            uint a = 1, b = 0;
            foreach (byte p in pixels) { a = (a + p) % 65521; b = (b + a) % 65521; }
            Big(z, b << 16 | a);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var head = new MemoryStream();
            Big(head, (uint)width); Big(head, (uint)height);
            head.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", head.ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void Big(Stream s, uint v) { s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4); }
        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xffffffff;
            foreach (byte x in body)
            {
                crc ^= x;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
            }
            Big(s, (uint)data.Length);
            s.Write(body, 0, body.Length);
            Big(s, ~crc);
        }
    }

    public class RenderTexture : Texture { }

    public class Sprite : Object
    {
        public Rect textureRect { get; private set; }
        public Bounds bounds { get; private set; }

        /// <summary>
        /// The texture and pivot are not kept; bounds size is rect over pixelsPerUnit, so a 200x100
        /// rect at 100 gives 2x1.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                textureRect = rect,
                bounds = new Bounds { size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0) },
            };
        }
    }

    public class Font : Object { }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
        public override string ToString() { return text; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }
    public class BoxCollider2D : Behaviour { }

    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public static Camera main
        {
            get
            {
                GameObject g = GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault();
                // Does not check that the camera component is enabled, unlike Unity's Camera.main.
                return g == null ? null : g.GetComponent<Camera>();
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) { return name == state || name == "Base Layer." + state; }
    }

    /// <summary>Keeps the state last played (or set as the default state); the host sends the animation events.</summary>
    public class Animator : Behaviour
    {
        public string state = "Entry";
        public void Play(string stateName) { state = stateName; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { state = state }; }
    }

    public class AudioClip : Object { }

    /// <summary>Plays nothing: keeps the clip and whether it is playing.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying then stays true until Stop, even for a clip without loop that Unity would have
        /// finished.
        /// </summary>
        public void Play() { isPlaying = clip != null; if (clip != null) Debug.Log("[audio] play " + clip.name); }
        public void Stop() { isPlaying = false; }
    }
}
