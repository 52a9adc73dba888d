// Stand-in for the Unity engine: textures (Texture, Texture2D with its pixels and PNG encoding, RenderTexture, MovieTexture playing for its duration) and TextureFormat.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4
	}

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public int width
		{
			get { return m_Width; }
		}

		public int height
		{
			get { return m_Height; }
		}
	}

	public sealed class Texture2D : Texture
	{
		readonly TextureFormat m_Format;
		Color[] m_Pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		/// <summary>
		/// The mipmap argument is ignored, so the texture has only its single full-size level.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width;
			m_Height = height;
			m_Format = format;
		}

		// a placeholder from Resources: no pixels
		internal Texture2D()
		{
			m_Format = TextureFormat.RGBA32;
		}

		Color[] Pixels
		{
			get
			{
				if (m_Pixels == null)
					m_Pixels = new Color[m_Width * m_Height];
				return m_Pixels;
			}
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
				Pixels[y * m_Width + x] = color;
		}

		Color GetPixel(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0)
				return new Color(0f, 0f, 0f, 0f);
			x = Mathf.Clamp(x, 0, m_Width - 1);
			y = Mathf.Clamp(y, 0, m_Height - 1);
			return Pixels[y * m_Width + x];
		}

		// the screen here is never drawn on: what it reads is black
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, Color.black);
		}

		/// <summary>
		/// This is empty because SetPixel writes straight into the array that reads come from,
		/// whereas Unity's Apply is needed to upload changed pixels to the GPU.
		/// </summary>
		public void Apply()
		{
		}

		// a PNG file of the pixels (RGB for RGB24, else RGBA), bottom row last as Unity stores rows bottom up
		public byte[] EncodeToPNG()
		{
			bool alpha = m_Format != TextureFormat.RGB24;
			int channels = alpha ? 4 : 3;
			MemoryStream raw = new MemoryStream();
			for (int y = m_Height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < m_Width; x++)
				{
					Color32 c = GetPixel(x, y);
					raw.WriteByte(c.r);
					raw.WriteByte(c.g);
					raw.WriteByte(c.b);
					if (alpha)
						raw.WriteByte(c.a);
				}
			}
			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
				raw.WriteTo(z);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			PutInt(header, 0, m_Width);
			PutInt(header, 4, m_Height);
			header[8] = 8;
			header[9] = (byte)(alpha ? 6 : 2);
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", packed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void PutInt(byte[] buffer, int at, int value)
		{
			buffer[at] = (byte)(value >> 24);
			buffer[at + 1] = (byte)(value >> 16);
			buffer[at + 2] = (byte)(value >> 8);
			buffer[at + 3] = (byte)value;
		}

		static void WriteChunk(Stream png, string type, byte[] data)
		{
			byte[] head = new byte[8];
			PutInt(head, 0, data.Length);
			for (int i = 0; i < 4; i++)
				head[4 + i] = (byte)type[i];
			png.Write(head, 0, 8);
			png.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFFu;
			crc = Crc(crc, head, 4, 4);
			crc = Crc(crc, data, 0, data.Length);
			byte[] tail = new byte[4];
			PutInt(tail, 0, (int)(crc ^ 0xFFFFFFFFu));
			png.Write(tail, 0, 4);
		}

		static uint Crc(uint crc, byte[] data, int start, int count)
		{
			for (int i = start; i < start + count; i++)
			{
				crc ^= data[i];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			return crc;
		}
	}

	public class RenderTexture : Texture
	{
	}

	// Plays for its duration on scaled time; a placeholder movie has none, so it ends the frame after Play.
	public sealed class MovieTexture : Texture
	{
		public float duration;
		internal AudioClip m_AudioClip;
		[NonSerialized] bool m_Playing;
		[NonSerialized] double m_StartTime;

		public AudioClip audioClip
		{
			get
			{
				// The clip is a new, empty AudioClip that only takes the movie's name, not a sound
				// track from the movie as in Unity.
				if ((object)m_AudioClip == null)
					m_AudioClip = new AudioClip { name = name };
				return m_AudioClip;
			}
		}

		public bool isPlaying
		{
			get { return m_Playing && Time.s_Time - m_StartTime <= duration; }
		}

		public void Play()
		{
			if (!isPlaying)
				m_StartTime = Time.s_Time;
			m_Playing = true;
		}

		public void Stop()
		{
			m_Playing = false;
		}
	}
}
