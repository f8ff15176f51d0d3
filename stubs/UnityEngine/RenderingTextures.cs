// Stand-in for the Unity engine (textures: Texture, Texture2D, RenderTexture, Sprite): pixels in memory; LoadImage decodes nothing (it keeps the bytes and reads the size from the PNG or JPEG header), EncodeToPNG writes a real PNG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { RGBA32 = 4 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture() : this(256, 256, 24) { }
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; private set; }
		Color[] pixels;
		byte[] image; // the bytes LoadImage was given, while no pixel has been set since

		public Texture2D() : this(4, 4) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			format = textureFormat;
			Reset(width, height);
		}

		void Reset(int w, int h)
		{
			width = Math.Max(w, 1);
			height = Math.Max(h, 1);
			pixels = new Color[width * height];
			image = null;
		}

		Color[] Pixels { get { if (pixels == null || pixels.Length != width * height) pixels = new Color[width * height]; return pixels; } }

		public Color GetPixel(int x, int y) { return Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) { Pixels[y * width + x] = color; image = null; }
		}
		public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
		public void SetPixels(Color[] colors)
		{
			if (colors.Length != width * height)
				throw new ArgumentException("Texture2D.SetPixels: array size does not match the texture");
			pixels = (Color[])colors.Clone();
			image = null;
		}
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
		/// <summary>New size, blank pixels (as in Unity).</summary>
		public bool Resize(int width, int height) { Reset(width, height); return true; }

		/// <summary>Takes the size from a PNG or JPEG header and keeps the bytes (pixels are not decoded). Other data: false and an 8x8 texture, as in Unity.</summary>
		public bool LoadImage(byte[] data, bool markNonReadable = false)
		{
			int w, h;
			if (!ImageSize(data, out w, out h))
			{
				Reset(8, 8);
				return false;
			}
			Reset(w, h);
			image = (byte[])data.Clone();
			return true;
		}

		/// <summary>The bytes LoadImage took if it was a PNG and no pixel changed since, else a PNG of the pixels.</summary>
		public byte[] EncodeToPNG() { return image != null && image[0] == 0x89 ? (byte[])image.Clone() : Png(); }

		/// <summary>The bytes LoadImage took if it was a JPEG and no pixel changed since; else the pixels as PNG (there is no JPEG encoder: readers go by the content).</summary>
		public byte[] EncodeToJPG(int quality = 75) { return image != null && image[0] == 0xFF ? (byte[])image.Clone() : Png(); }

		static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24)
				return false;
			if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			if (d[0] != 0xFF || d[1] != 0xD8)
				return false;
			for (int i = 2; i + 8 < d.Length && d[i] == 0xFF; )
			{
				int marker = d[i + 1];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = (d[i + 5] << 8) | d[i + 6];
					w = (d[i + 7] << 8) | d[i + 8];
					return w > 0 && h > 0;
				}
				i += 2 + ((d[i + 2] << 8) | d[i + 3]);
			}
			return false;
		}

		byte[] Png()
		{
			Color[] px = Pixels;
			var raw = new byte[height * (width * 4 + 1)];
			int o = 0;
			for (int y = height - 1; y >= 0; y--) // PNG rows go top down; Unity's row 0 is the bottom
			{
				raw[o++] = 0;
				for (int x = 0; x < width; x++)
				{
					Color c = px[y * width + x];
					raw[o++] = Byte(c.r); raw[o++] = Byte(c.g); raw[o++] = Byte(c.b); raw[o++] = Byte(c.a);
				}
			}
			var packed = new MemoryStream();
			using (var z = new ZLibStream(packed, CompressionLevel.Fastest, true))
				z.Write(raw, 0, raw.Length);
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			Chunk(png, "IHDR", new byte[] { (byte)(width >> 24), (byte)(width >> 16), (byte)(width >> 8), (byte)width,
				(byte)(height >> 24), (byte)(height >> 16), (byte)(height >> 8), (byte)height, 8, 6, 0, 0, 0 });
			Chunk(png, "IDAT", packed.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte Byte(float v) { return (byte)Mathf.Clamp(Mathf.RoundToInt(v * 255f), 0, 255); }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			Buffer.BlockCopy(data, 0, body, 4, data.Length);
			uint crc = Animator.Crc32(body);
			int n = data.Length;
			s.Write(new byte[] { (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n }, 0, 4);
			s.Write(body, 0, body.Length);
			s.Write(new byte[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc }, 0, 4);
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }

		/// <summary>A blank sprite on a blank 4x4 texture (what a missing sprite is given).</summary>
		public Sprite() : this(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f), 100f) { }

		Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			this.texture = texture;
			this.rect = rect;
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			if (texture == null)
				throw new ArgumentNullException("texture");
			if (rect.x < 0f || rect.y < 0f || rect.xMax > texture.width || rect.yMax > texture.height)
			{
				Debug.LogError("Could not create sprite: the rect lies outside the texture");
				return null;
			}
			return new Sprite(texture, rect, pivot, pixelsPerUnit);
		}
	}
}
