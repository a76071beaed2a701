/*
 * A symmetric byte cipher. Encrypt swaps each adjacent bit pair (0xB4 becomes 0x78) and then XORs
 * with the low byte of a linear congruential key stream. Decrypt applies the same two steps in
 * reverse order, undoing Encrypt for the same starting key.
 */
namespace FingerNetworkModule
{
	public class EncDec
	{
		static public uint Encrypt(ref byte[] abDes, uint uDesIdx, byte[] abSrc, uint uSrcIdx, uint uLen, uint uEncKey)
		{
			for (uint u = 0; u < uLen;++u)
			{
				abDes[u + uDesIdx] = (byte)(((abSrc[u + uSrcIdx] & 0xaa) >> 1) | ((abSrc[u + uSrcIdx] & 0x55) << 1));
				abDes[u + uDesIdx] ^= (byte)CrtRand(ref uEncKey);
			}
			return uEncKey;
		}

		static public uint Decrypt(ref byte[] abDes, uint uDesIdx, byte[] abSrc, uint uSrcIdx, uint uLen, uint uDecKey)
		{
			for (uint u = 0; u < uLen; ++u)
			{
				abDes[u + uDesIdx] = (byte)(abSrc[u + uSrcIdx] ^ CrtRand(ref uDecKey));
				abDes[u + uDesIdx] = (byte)(((abDes[u + uDesIdx] & 0xaa) >> 1) | ((abDes[u + uDesIdx] & 0x55) << 1));
			}
			return uDecKey;
		}

		static public uint CrtRand(ref uint uSeed)
		{
			uint uRet = uSeed;
			// Returns the seed before advancing it, so the first byte uses the key as given. The
			// returned key lets a caller continue the stream, and the uint arithmetic wraps.
			uSeed = uSeed * 214013 + 2531011;
			return uRet;
		}
	}
}
