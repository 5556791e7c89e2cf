// Stand-in for Unity's Texture, Texture2D and TextureFormat. A Texture2D holds its size, format and
// the pixels set with SetPixel; ReadPixels, Apply and the PNG/JPG encoders do nothing yet
// (EncodeToPNG/EncodeToJPG return an empty array).
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		DXT1 = 10
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }

		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		private Color[] m_arPixels;
		private int m_nWidth;
		private int m_nHeight;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_nWidth = width;
			m_nHeight = height;
			format = textureFormat;
			m_arPixels = new Color[width * height];
		}

		public override int width
		{
			get { return m_nWidth; }
			set { }
		}

		public override int height
		{
			get { return m_nHeight; }
			set { }
		}

		public TextureFormat format { get; private set; }

		public Color GetPixel(int x, int y)
		{
			x = System.Math.Clamp(x, 0, System.Math.Max(m_nWidth - 1, 0));
			y = System.Math.Clamp(y, 0, System.Math.Max(m_nHeight - 1, 0));
			return m_arPixels.Length == 0 ? new Color(0f, 0f, 0f, 0f) : m_arPixels[y * m_nWidth + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_nWidth || y >= m_nHeight)
				return;
			m_arPixels[y * m_nWidth + x] = color;
		}

		public void Apply()
		{
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public byte[] EncodeToPNG()
		{
			return new byte[0];
		}

		public byte[] EncodeToJPG()
		{
			return new byte[0];
		}
	}
}
