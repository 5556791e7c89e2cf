// Stand-in for Unity's Texture, Texture2D and TextureFormat. A Texture2D holds its size, format and
// pixels (row 0 at the bottom, as in Unity). EncodeToPNG writes an 8-bit RGBA PNG and LoadImage reads
// back 8-bit RGBA PNGs (not interlaced), resizing the texture to the image;
// ReadPixels reads a blank (opaque black) screen; Apply and EncodeToJPG do nothing (JPG is empty).
using System.IO;
using System.IO.Compression;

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
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					SetPixel(destX + x, destY + y, new Color(0f, 0f, 0f, 1f));
				}
			}
		}

		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(raw, CompressionLevel.Fastest, true))
			{
				byte[] arRow = new byte[1 + m_nWidth * 4];
				for (int y = m_nHeight - 1; y >= 0; y--)
				{
					for (int x = 0; x < m_nWidth; x++)
					{
						Color c = m_arPixels[y * m_nWidth + x];
						arRow[1 + x * 4] = ToByte(c.r);
						arRow[2 + x * 4] = ToByte(c.g);
						arRow[3 + x * 4] = ToByte(c.b);
						arRow[4 + x * 4] = ToByte(c.a);
					}
					zlib.Write(arRow, 0, arRow.Length);
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] arHeader = new byte[13];
			WriteBigEndian(arHeader, 0, m_nWidth);
			WriteBigEndian(arHeader, 4, m_nHeight);
			arHeader[8] = 8;
			arHeader[9] = 6;
			WriteChunk(png, "IHDR", arHeader);
			WriteChunk(png, "IDAT", raw.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// Unity's LoadImage: PNG data replaces size and pixels; false (texture unchanged) otherwise.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 8 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71)
				return false;
			int nWidth = 0, nHeight = 0, nColorType = 0, nBitDepth = 0;
			MemoryStream idat = new MemoryStream();
			for (int nPos = 8; nPos + 8 <= data.Length;)
			{
				int nLength = ReadBigEndian(data, nPos);
				string strType = System.Text.Encoding.ASCII.GetString(data, nPos + 4, 4);
				if (strType == "IHDR")
				{
					nWidth = ReadBigEndian(data, nPos + 8);
					nHeight = ReadBigEndian(data, nPos + 12);
					nBitDepth = data[nPos + 16];
					nColorType = data[nPos + 17];
				}
				else if (strType == "IDAT")
					idat.Write(data, nPos + 8, nLength);
				else if (strType == "IEND")
					break;
				nPos += 12 + nLength;
			}
			int nChannels = nColorType == 6 ? 4 : 0;
			if (nBitDepth != 8 || nChannels == 0 || nWidth <= 0 || nHeight <= 0)
				return false;
			idat.Position = 0;
			MemoryStream inflated = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(idat, CompressionMode.Decompress))
				zlib.CopyTo(inflated);
			byte[] arData = inflated.ToArray();
			int nStride = nWidth * nChannels;
			if (arData.Length < (nStride + 1) * nHeight)
				return false;
			byte[] arPrev = new byte[nStride];
			byte[] arCur = new byte[nStride];
			Color[] arPixels = new Color[nWidth * nHeight];
			for (int nRow = 0; nRow < nHeight; nRow++)
			{
				int nStart = nRow * (nStride + 1);
				byte nFilter = arData[nStart];
				for (int i = 0; i < nStride; i++)
				{
					int a = i >= nChannels ? arCur[i - nChannels] : 0;
					int b = arPrev[i];
					int c = i >= nChannels ? arPrev[i - nChannels] : 0;
					int nPredict = nFilter == 1 ? a : nFilter == 2 ? b : nFilter == 3 ? (a + b) / 2 : nFilter == 4 ? Paeth(a, b, c) : 0;
					arCur[i] = (byte)(arData[nStart + 1 + i] + nPredict);
				}
				for (int x = 0; x < nWidth; x++)
				{
					int i = x * nChannels;
					arPixels[(nHeight - 1 - nRow) * nWidth + x] = new Color(arCur[i] / 255f, arCur[i + 1] / 255f, arCur[i + 2] / 255f, arCur[i + 3] / 255f);
				}
				byte[] arSwap = arPrev;
				arPrev = arCur;
				arCur = arSwap;
			}
			m_nWidth = nWidth;
			m_nHeight = nHeight;
			m_arPixels = arPixels;
			return true;
		}

		private static int Paeth(int a, int b, int c)
		{
			int p = a + b - c;
			int pa = System.Math.Abs(p - a), pb = System.Math.Abs(p - b), pc = System.Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}

		private static byte ToByte(float f)
		{
			return (byte)System.Math.Clamp((int)System.Math.Round(f * 255f), 0, 255);
		}

		private static int ReadBigEndian(byte[] ar, int nPos)
		{
			return (ar[nPos] << 24) | (ar[nPos + 1] << 16) | (ar[nPos + 2] << 8) | ar[nPos + 3];
		}

		private static void WriteBigEndian(byte[] ar, int nPos, int nValue)
		{
			ar[nPos] = (byte)(nValue >> 24);
			ar[nPos + 1] = (byte)(nValue >> 16);
			ar[nPos + 2] = (byte)(nValue >> 8);
			ar[nPos + 3] = (byte)nValue;
		}

		private static uint[] s_arCrcTable;

		private static void WriteChunk(MemoryStream png, string strType, byte[] arData)
		{
			if (s_arCrcTable == null)
			{
				uint[] arTable = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					arTable[n] = c;
				}
				s_arCrcTable = arTable;
			}
			byte[] arHead = new byte[8];
			WriteBigEndian(arHead, 0, arData.Length);
			System.Text.Encoding.ASCII.GetBytes(strType, 0, 4, arHead, 4);
			uint nCrc = 0xFFFFFFFFu;
			for (int i = 4; i < 8; i++)
				nCrc = s_arCrcTable[(nCrc ^ arHead[i]) & 0xFF] ^ (nCrc >> 8);
			foreach (byte b in arData)
				nCrc = s_arCrcTable[(nCrc ^ b) & 0xFF] ^ (nCrc >> 8);
			byte[] arCrc = new byte[4];
			WriteBigEndian(arCrc, 0, (int)(nCrc ^ 0xFFFFFFFFu));
			png.Write(arHead);
			png.Write(arData);
			png.Write(arCrc);
		}

		public byte[] EncodeToJPG()
		{
			return new byte[0];
		}
	}
}
