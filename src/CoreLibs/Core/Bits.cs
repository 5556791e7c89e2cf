/*
 * Integer bit-flag helpers: named single-bit masks, plus static functions that test, set, clear,
 * copy and count bits in an int. Each function returns a new value instead of changing shared
 * state. The file also holds the ChannelType flag set.
 */
namespace CoreLibs.Core
{
	public class Bits
	{
		public static int Bit0 = 1 << 0;
		public static int Bit3 = 1 << 3;
		public static int Bit4 = 1 << 4;
		public static int Bit5 = 1 << 5;
		public static int Bit6 = 1 << 6;
		public static int Bit7 = 1 << 7;
		public static int Bit8 = 1 << 8;
		public static int Bit9 = 1 << 9;
		public static int Bit10 = 1 << 10;
		public static int Bit11 = 1 << 11;
		public static int Bit12 = 1 << 12;
		public static int Bit13 = 1 << 13;
		public static int Bit14 = 1 << 14;
		public static int Bit15 = 1 << 15;
		public static int Bit16 = 1 << 16;
		public static int Bit17 = 1 << 17;
		public static int Bit18 = 1 << 18;
		public static int Bit19 = 1 << 19;
		public static int Bit20 = 1 << 20;
		public static int Bit21 = 1 << 21;
		public static int Bit22 = 1 << 22;
		public static int Bit23 = 1 << 23;
		public static int Bit24 = 1 << 24;
		public static int Bit25 = 1 << 25;
		public static int Bit26 = 1 << 26;
		public static int Bit27 = 1 << 27;
		public static int Bit28 = 1 << 28;
		public static int Bit29 = 1 << 29;
		public static int Bit30 = 1 << 30;
		/// <summary>
		/// 1 &lt;&lt; 31 sets the sign bit, so Bit31 is negative (int.MinValue); the helpers still
		/// handle it because they use only &amp;, | and ~.
		/// </summary>
		public static int Bit31 = 1 << 31;

		/// <summary>
		/// The channels a mimicked node copies; the same bits as CoreLibs.Animations.TransformType,
		/// the two FDD flags being its TranslateRelative and RotateRelative.
		/// </summary>
		public enum ChannelType
		{
			Position_X = 0x1,
			Position_Y = 0x2,
			Position_Z = 0x4,
			/// <summary>
			/// 0x7 is Position_X | Position_Y | Position_Z. Rotation_All 0x38 covers bits 3 to 5
			/// and Scale_All 0x1C0 covers bits 6 to 8, so the three groups don't overlap.
			/// </summary>
			Position_All = 0x7,
			Rotation_All = 0x38,
			Scale_All = 0x1C0,
			FDD_AddAnimationDelta = 0x200,
			FDD_AddAnimationDeltaRotation = 0x400
		}

		public Bits()
		{
		}


		public static bool TestBit(int nBits, int nBit)
		{
			// True when any bit of nBit is set in nBits, so with a multi-bit mask this acts like
			// HasAny.
			return ((nBit & nBits) != 0);
		}


		public static int SetBit(int nBits, int nBit)
		{
			return nBits | nBit;
		}
		
		
		public static int ClearBit(int nBits, int nBit)
        {
            return nBits & ~nBit;
        }
		
		
		/// <summary>
		/// Copies the state of nBit from nBitsSrc into the target. With a multi-bit mask, one set
		/// source bit sets the whole mask: SyncBit(0b0100, 0b0001, 0b0011) gives 0b0111.
		/// </summary>
		public static int SyncBit(int nBitsTgt_in, int nBitsSrc, int nBit)
		{
			int nBitsTgt = nBitsTgt_in;
			if (TestBit(nBitsSrc, nBit))
			{
				nBitsTgt = SetBit(nBitsTgt, nBit);
			}
			else
			{
				nBitsTgt = ClearBit(nBitsTgt, nBit);
			}
			
			return nBitsTgt;
		}
		
		
		public static bool HasAll(int nBits, int nCheckBits)
		{
			// With a zero mask HasAll and HasNone return true and HasAny returns false.
			return ((nBits & nCheckBits) == nCheckBits);
		}
		
		
		public static bool HasNone(int nBits, int nCheckBits)
		{
			return ((nBits & nCheckBits) == 0);
		}
		
		
		public static bool HasAny(int nBits, int nCheckBits)
		{
			return ((nBits & nCheckBits) != 0);
		}
		

		public static int QueryNofOnes(int nBits)
		{
			int nOnes = 0;
			int nBits2 = nBits;
			// Tests the low bit 32 times. Right-shifting a negative value copies in the sign bit,
			// but only the original 32 bits are ever examined. Example: 11 (0b1011) gives 3 and -1
			// gives 32.
			for (int i = 0; i < 32; ++i)
			{
				if ((nBits2 & 1) != 0)
				{
					nOnes++;
				}
				nBits2 >>= 1;
			}
			return nOnes;
		}
	} // class Bits
} // namespace CoreLibs.Core
