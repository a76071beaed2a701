/*
 * Holds the framing constants and buffer helpers. HEADER_SIZE and HEADERSIZE both give the 6-byte
 * frame header, SOCKET_BUFFSIZE caps each outgoing chunk, and RECVDATA_MAXSIZE sizes the receive
 * buffer.
 */
namespace FingerNetworkModule
{
	public class Preparer
	{									
		public static ushort INITIAL_BUFFSIZE = 0x80;
		public static byte HEADER_SIZE = 6;
		public static int HEADERSIZE = 6;
		public static int SOCKET_BUFFSIZE = 0x5B4;// 1460바이트
		public static int RECVDATA_MAXSIZE = 0x100000; // 1024 * 1024
		
		/// <summary>
		/// Doubles capacity until uIdx + uSize fits, then copies the old bytes over; a 128-byte
		/// buffer that needs 200 bytes grows to 256.
		/// </summary>
		public static void EnlargeBuffer(ref byte[] abBuff, uint uIdx, uint uSize)
		{
			uint uLen = (uint)abBuff.Length;
			if (uIdx + uSize > uLen)
			{
				do
				{
					uLen *= 2;
				} while (uIdx + uSize > uLen);

				byte[] abSrc = new byte[uLen];
				abBuff.CopyTo(abSrc, 0);
				abBuff = abSrc;
			}
		}

		public static uint EncodeBuffer(ref byte[] pSrc, uint uSize, ref byte[] pDes, uint uIdx)
		{
			System.Buffer.BlockCopy(pSrc, 0, pDes, (int)uIdx, (int)uSize);
			return uSize;
		}
	}
}
