// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, Sprite and their enums (Unity engine): sized pixel stores; encoding writes real blank-or-pixel images.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        DXT1 = 10,
        DXT5 = 12,
        BGRA32 = 14
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public class Texture : Object
    {
        internal int mWidth;
        internal int mHeight;

        public virtual int width { get { return mWidth; } set { mWidth = value; } }
        public virtual int height { get { return mHeight; } set { mHeight = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        Color[] mPixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            mWidth = Math.Max(1, width);
            mHeight = Math.Max(1, height);
            this.format = format;
            name = "";
        }

        public TextureFormat format { get; private set; }
        public override int width { get { return mWidth; } set { throw new NotSupportedException("Texture2D width is read-only"); } }
        public override int height { get { return mHeight; } set { throw new NotSupportedException("Texture2D height is read-only"); } }

        Color[] Pixels
        {
            get
            {
                if (mPixels == null || mPixels.Length != mWidth * mHeight)
                {
                    mPixels = new Color[mWidth * mHeight];
                }
                return mPixels;
            }
        }

        public Color GetPixel(int x, int y)
        {
            // Coordinates outside the texture are always clamped to the nearest edge here,
            // whatever wrapMode says; Unity clamps or repeats them according to the texture's wrap
            // mode.
            x = Mathf.Clamp(x, 0, mWidth - 1);
            y = Mathf.Clamp(y, 0, mHeight - 1);
            return Pixels[y * mWidth + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < mWidth && y < mHeight)
            {
                Pixels[y * mWidth + x] = color;
            }
        }

        public Color[] GetPixels() { return (Color[])Pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != mWidth * mHeight)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            mPixels = (Color[])colors.Clone();
        }

        /// <summary>
        /// Apply does nothing here because pixels are read and encoded straight from the stored
        /// array; Unity uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false)
        {
        }

        public bool Resize(int width, int height)
        {
            mWidth = Math.Max(1, width);
            mHeight = Math.Max(1, height);
            mPixels = null;
            return true;
        }

        /// <summary>
        /// Black is written into the target area and nothing is read; Unity copies the pixels from
        /// the active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    SetPixel(destX + x, destY + y, Color.black);
                }
            }
        }

        /// <summary>
        /// Only the width and height are read, from a PNG or JPEG header, and the pixels are then
        /// reset to default colors; Unity decodes the image data into the texture.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ImageSize(data, out w, out h))
            {
                return false;
            }
            Resize(w, h);
            return true;
        }

        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null)
            {
                return false;
            }
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length && d[i] == 0xFF)
                {
                    byte marker = d[i + 1];
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }

        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + mWidth * 4];
                for (int y = mHeight - 1; y >= 0; y--)
                {
                    for (int x = 0; x < mWidth; x++)
                    {
                        Color32 c = Pixels[y * mWidth + x];
                        row[1 + x * 4] = c.r;
                        row[2 + x * 4] = c.g;
                        row[3 + x * 4] = c.b;
                        row[4 + x * 4] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] ihdr = new byte[13];
            BigEndian(ihdr, 0, mWidth);
            BigEndian(ihdr, 4, mHeight);
            ihdr[8] = 8;
            ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        public byte[] EncodeToJPG()
        {
            return EncodeToJPG(75);
        }

        /// <summary>
        /// The quality value and the pixel contents are both ignored, so every texture of a given
        /// size encodes to the same bytes; Unity encodes the actual pixels at the given quality.
        /// </summary>
        public byte[] EncodeToJPG(int quality)
        {
            MemoryStream s = new MemoryStream();
            s.Write(new byte[] { 0xFF, 0xD8 }, 0, 2);
            byte[] dqt = new byte[65];
            for (int i = 1; i < 65; i++)
            {
                dqt[i] = 1;
            }
            Segment(s, 0xDB, dqt);
            Segment(s, 0xC0, new byte[] { 8, (byte)(mHeight >> 8), (byte)mHeight, (byte)(mWidth >> 8), (byte)mWidth, 1, 1, 0x11, 0 });
            byte[] oneCode = new byte[17 + 1];
            oneCode[1] = 1;
            oneCode[0] = 0x00;
            Segment(s, 0xC4, oneCode);
            byte[] acCode = (byte[])oneCode.Clone();
            acCode[0] = 0x10;
            Segment(s, 0xC4, acCode);
            Segment(s, 0xDA, new byte[] { 1, 1, 0x00, 0, 63, 0 });
            int blocks = ((mWidth + 7) / 8) * ((mHeight + 7) / 8);
            int bits = blocks * 2;
            byte[] scan = new byte[(bits + 7) / 8];
            if (bits % 8 != 0)
            {
                scan[scan.Length - 1] = (byte)(0xFF >> (bits % 8));
            }
            s.Write(scan, 0, scan.Length);
            s.Write(new byte[] { 0xFF, 0xD9 }, 0, 2);
            return s.ToArray();
        }

        static void Segment(Stream s, byte marker, byte[] body)
        {
            s.WriteByte(0xFF);
            s.WriteByte(marker);
            s.WriteByte((byte)((body.Length + 2) >> 8));
            s.WriteByte((byte)(body.Length + 2));
            s.Write(body, 0, body.Length);
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static uint[] sCrc;

        static void Chunk(Stream s, string type, byte[] data)
        {
            if (sCrc == null)
            {
                uint[] t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    t[n] = c;
                }
                sCrc = t;
            }
            byte[] head = new byte[8];
            BigEndian(head, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                head[4 + i] = (byte)type[i];
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8; i++)
            {
                crc = sCrc[(crc ^ head[i]) & 0xFF] ^ (crc >> 8);
            }
            foreach (byte b in data)
            {
                crc = sCrc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            byte[] tail = new byte[4];
            BigEndian(tail, 0, (int)(crc ^ 0xFFFFFFFFu));
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            s.Write(tail, 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            mWidth = width;
            mHeight = height;
            this.depth = depth;
            name = "";
        }

        public static RenderTexture active { get; set; }
        public int depth { get; set; }

        /// <summary>
        /// Create allocates nothing and IsCreated is true even before Create is called; in Unity
        /// IsCreated stays false until the render texture has been created.
        /// </summary>
        public bool Create() { return true; }
        public void Release() { }
        public bool IsCreated() { return true; }
    }

    public sealed class Sprite : Object
    {
        public Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            Sprite s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.pixelsPerUnit = pixelsPerUnit;
            s.name = texture != null ? texture.name : "";
            return s;
        }
    }
}
