// A stand-in for the Unity engine, written for this project: textures (pixels held in memory, PNG through BigGustave).
using System;
using BigGustave;

namespace UnityEngine
{
	/// <summary>Pixel formats of Texture2D that the code names (Unity's values).</summary>
	public enum TextureFormat
	{
		RGB24 = 3,
		ARGB32 = 5
	}

	/// <summary>Pixel formats of RenderTexture that the code names (Unity's values).</summary>
	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Default = 7
	}

	/// <summary>The base of all textures: a size.</summary>
	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		protected Texture()
		{
		}

		public int width
		{
			get { return m_Width; }
		}

		public int height
		{
			get { return m_Height; }
		}
	}

	/// <summary>
	/// A texture whose pixels live in memory, stored bottom row first as Unity's are, rounded to 8 bits a
	/// channel; RGB24 keeps no alpha (reads give 1). New pixels are clear (0, 0, 0, 0).
	/// </summary>
	public class Texture2D : Texture
	{
		TextureFormat m_Format;
		Color[] m_Pixels;

		/// <summary>An ARGB32 texture, as Unity 4 makes it.</summary>
		public Texture2D(int width, int height)
			: this(width, height, TextureFormat.ARGB32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Format = format;
			Allocate(width, height);
		}

		/// <summary>The pixel at (x, y), y counted from the bottom; coordinates outside repeat.</summary>
		public Color GetPixel(int x, int y)
		{
			if (m_Pixels.Length == 0)
				return new Color(0f, 0f, 0f, 0f);
			return m_Pixels[Index(x, y)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (m_Pixels.Length == 0)
				return;
			m_Pixels[Index(x, y)] = Store(color);
		}

		/// <summary>Nothing to upload: pixels are read back as set.</summary>
		public void Apply()
		{
		}

		/// <summary>
		/// Reads the active render target into the texture at (destX, destY). The camera renders nothing, so the
		/// pixels of that rectangle become blank (clear).
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int w = (int)source.width;
			int h = (int)source.height;
			for (int y = destY; y < destY + h && y < m_Height; y++)
			{
				for (int x = destX; x < destX + w && x < m_Width; x++)
				{
					if (x >= 0 && y >= 0)
						m_Pixels[y * m_Width + x] = Store(new Color(0f, 0f, 0f, 0f));
				}
			}
		}

		/// <summary>The pixels as a PNG file (with alpha unless the format is RGB24).</summary>
		public byte[] EncodeToPNG()
		{
			bool alpha = m_Format != TextureFormat.RGB24;
			PngBuilder builder = PngBuilder.Create(m_Width, m_Height, alpha);
			for (int y = 0; y < m_Height; y++)
			{
				for (int x = 0; x < m_Width; x++)
				{
					Color c = m_Pixels[y * m_Width + x];
					builder.SetPixel(new Pixel(ToByte(c.r), ToByte(c.g), ToByte(c.b), alpha ? ToByte(c.a) : (byte)255, false),
						x, m_Height - 1 - y);
				}
			}
			return builder.Save();
		}

		/// <summary>
		/// Replaces size and pixels with a PNG image; the format becomes ARGB32. Returns false, leaving the texture
		/// as it was, when the data is not a PNG image.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0)
				return false;

			Png png;
			try
			{
				png = Png.Open(data, (IChunkVisitor)null);
			}
			catch (Exception)
			{
				return false;
			}

			m_Format = TextureFormat.ARGB32;
			Allocate(png.Width, png.Height);
			for (int y = 0; y < m_Height; y++)
			{
				for (int x = 0; x < m_Width; x++)
				{
					Pixel p = png.GetPixel(x, m_Height - 1 - y);
					m_Pixels[y * m_Width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
				}
			}
			return true;
		}

		void Allocate(int width, int height)
		{
			m_Width = Math.Max(0, width);
			m_Height = Math.Max(0, height);
			m_Pixels = new Color[m_Width * m_Height];
			Color blank = Store(new Color(0f, 0f, 0f, 0f));
			for (int i = 0; i < m_Pixels.Length; i++)
				m_Pixels[i] = blank;
		}

		int Index(int x, int y)
		{
			x %= m_Width;
			if (x < 0)
				x += m_Width;
			y %= m_Height;
			if (y < 0)
				y += m_Height;
			return y * m_Width + x;
		}

		Color Store(Color c)
		{
			return new Color(ToByte(c.r) / 255f, ToByte(c.g) / 255f, ToByte(c.b) / 255f,
				m_Format == TextureFormat.RGB24 ? 1f : ToByte(c.a) / 255f);
		}

		static byte ToByte(float v)
		{
			if (v <= 0f || float.IsNaN(v))
				return 0;
			if (v >= 1f)
				return 255;
			return (byte)Math.Round(v * 255f);
		}
	}

	/// <summary>A render target. Cameras render nothing into it; it only keeps its settings.</summary>
	public class RenderTexture : Texture
	{
		static RenderTexture s_Active;

		int m_AntiAliasing = 1;

		public RenderTexture(int width, int height, int depth)
			: this(width, height, depth, RenderTextureFormat.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_Width = width;
			m_Height = height;
		}

		/// <summary>The target ReadPixels reads from; null is the screen.</summary>
		public static RenderTexture active
		{
			get { return s_Active; }
			set { s_Active = value; }
		}

		public int antiAliasing
		{
			get { return m_AntiAliasing; }
			set { m_AntiAliasing = value; }
		}
	}
}
