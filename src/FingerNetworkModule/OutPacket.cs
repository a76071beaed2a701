/*
 * Builds one outgoing message. The constructor writes the 2-byte message id, and Encode methods
 * append values at m_uOffset, growing the buffer through Preparer.EnlargeBuffer. EncodeAt methods
 * overwrite earlier positions without growing the buffer or moving the offset, so their position
 * plus the value's size must already be inside the buffer. Pack then frames the first m_uOffset
 * bytes, encrypts them and splits them into chunks of at most SOCKET_BUFFSIZE bytes for
 * BlockingSocket to send.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace FingerNetworkModule
{
	public class OutPacket
	{
		byte[] m_abOutBuff;
		uint m_uOffset;

		public bool IsLoopBack { get; set; }

		public OutPacket(){}

		public OutPacket(FingerPacket.ECLIENTINTER e) // 2012-12-03
		{
			m_abOutBuff = new byte[Preparer.INITIAL_BUFFSIZE];
			Init((ushort)e);
		}		

		public ushort GetID()
		{
			return BitConverter.ToUInt16(m_abOutBuff, 0);
		}

		public uint Offset
		{
			get { return m_uOffset; }
		}

		public byte[] GetBuffer()
		{
			return m_abOutBuff;
		}

		/// <summary>
		/// Restarts the message at offset 0 with a new id, and later encodes overwrite whatever
		/// bytes follow.
		/// </summary>
		public void Init(ushort e)
		{
			m_uOffset = 0;
			Encode2(e);	
		}

		/// <summary>
		/// Rewinds without clearing anything, so the next Encode overwrites the id as well.
		/// </summary>
		public void Reset()
		{
			m_uOffset = 0;
		}

		/** 1바이트형 (보통 bool 타입 대용) */
		public void Encode1(byte bByte)
		{
			Preparer.EnlargeBuffer(ref m_abOutBuff, m_uOffset, 1);
			m_abOutBuff[m_uOffset] = bByte;
			m_uOffset++;
		}
		
		public void EncodeAt1(byte bByte, uint uOffset)
		{
			m_abOutBuff[uOffset] = bByte;			
		}

		/** 부호없는 수 2바이트형 */
		public void Encode2(ushort uUInt16)
		{
			Preparer.EnlargeBuffer(ref m_abOutBuff, m_uOffset, 2);
			BitConverter.GetBytes(uUInt16).CopyTo(m_abOutBuff, (int)m_uOffset);
			m_uOffset += 2;
		}
		
		public void Encode2(short nInt16)
		{
			Encode2((ushort)nInt16);
		}
		
		public void EncodeAt2(ushort uUInt16, uint uOffset)
		{
			BitConverter.GetBytes(uUInt16).CopyTo(m_abOutBuff, (int)uOffset);
		}
		
		public void EncodeAt2(short nInt16, uint uOffset)
		{
			BitConverter.GetBytes(nInt16).CopyTo(m_abOutBuff, (int)uOffset);
		}


		/** 부호없는 수 4바이트 형 */
		public void Encode4(uint uUInt32)
		{
			Preparer.EnlargeBuffer(ref m_abOutBuff, m_uOffset, 4);
			BitConverter.GetBytes(uUInt32).CopyTo(m_abOutBuff, (int)m_uOffset);
			m_uOffset += 4;
		}

		public void EncodeFloat(float fFloat) //< 2012-12-24
		{
			byte[] buff = new byte[4];
			buff = BitConverter.GetBytes(fFloat);
			EncodeBuffer(ref buff, 4);
		}

		public void Encode4(int nInt32)
		{
			Encode4((uint)nInt32);
		}
		
		public void EncodeAt4(uint uUInt32, uint uOffset)
		{
			BitConverter.GetBytes(uUInt32).CopyTo(m_abOutBuff, (int)uOffset);
		}
		
		public void EncodeAt4(int nInt32, uint uOffset)
		{
			BitConverter.GetBytes(nInt32).CopyTo(m_abOutBuff, (int)uOffset);
		}

		/** bool값 */
		public void EncodeBoolean(bool f)
		{
			Encode1(Convert.ToByte(f));
		}


		/** 부호없는 수 8바이트 형 */
		public void Encode8(ulong uUInt64)
		{
			Preparer.EnlargeBuffer(ref m_abOutBuff, m_uOffset, 8);
			BitConverter.GetBytes(uUInt64).CopyTo(m_abOutBuff, (int)m_uOffset);
			m_uOffset += 8;
		}
			
		public void Encode8(long nInt64)
		{
			Encode8((ulong)nInt64);
		}
		
		public void EncodeAt8(ulong uUInt64, uint uOffset)
		{
			BitConverter.GetBytes(uUInt64).CopyTo(m_abOutBuff, (int)uOffset);
		}
		
		public void EncodeAt8(long nInt64, uint uOffset)
		{
			BitConverter.GetBytes(nInt64).CopyTo(m_abOutBuff, (int)uOffset);
		}


		/** 문자열 Unicode형 */
		public void EncodeStr(string sStr)
		{
			if(sStr == null)
			{
				sStr = string.Empty;
			}

			// The prefix is the UTF-16 code-unit count, and the buffer is grown once for the
			// prefix and the text together; "ab" takes 2 + 4 = 6 bytes.
			ushort nLen = (ushort)sStr.Length;
			uint nCopySize = (uint)(sizeof(ushort) + nLen * 2);
			Preparer.EnlargeBuffer(ref m_abOutBuff, m_uOffset, nCopySize);
			BitConverter.GetBytes(nLen).CopyTo(m_abOutBuff, (int)m_uOffset);
			m_uOffset += sizeof(ushort);
			System.Text.Encoding.Unicode.GetBytes(sStr).CopyTo(m_abOutBuff, (int)m_uOffset);
			m_uOffset += (uint)(nLen * 2);
		}

		/** DateTime형 */
		public void EncodeDateTime(System.DateTime dtTime)
		{
			Encode2((short)dtTime.Year);
			Encode2((short)dtTime.Month);
			// The day of the week fills the third slot, which DecodeDateTime skips.
			Encode2((short)dtTime.DayOfWeek);
			Encode2((short)dtTime.Day);
			Encode2((short)dtTime.Hour);
			Encode2((short)dtTime.Minute);
			Encode2((short)dtTime.Second);
			Encode2((short)dtTime.Millisecond);
		}

		/** 버퍼를 복사 */
		public void EncodeBuffer(ref byte[] pSrc, uint uSize)
		{
			Preparer.EnlargeBuffer(ref m_abOutBuff, m_uOffset, uSize);
			m_uOffset += Preparer.EncodeBuffer(ref pSrc, uSize, ref m_abOutBuff, m_uOffset);
		}
		
		/// <summary>
		/// Appends the used bytes of the second packet, including its id, to the first packet. The
		/// first packet is changed in place and returned.
		/// </summary>
		public static OutPacket operator + (OutPacket oPacket1, OutPacket oPacket2)
		{			
			oPacket1.EncodeBuffer(ref oPacket2.m_abOutBuff, oPacket2.m_uOffset);
			return oPacket1;
		}
		
		/// <summary>
		/// The 6-byte header stays unencrypted and holds uSeqBase XOR the key's high 16 bits, then
		/// the body length m_uOffset + 4. The body is 4 zero bytes followed by the message,
		/// encrypted with uSeqKey. The first chunk is at most SOCKET_BUFFSIZE bytes, and later
		/// chunks carry the rest while continuing the key stream. Example: a 10-byte message gives
		/// uSize 20, so one 20-byte chunk with 14 encrypted bytes.
		/// </summary>
		public void Pack(List<byte[]> lSendBuff, ushort uSeqBase, uint uSeqKey)
		{
			uint HEADERSIZE = 4 ;
			uint idx = 0;
			uint uSize = Preparer.HEADER_SIZE + HEADERSIZE + m_uOffset;
			uint uLen = (uint)Math.Min(uSize, Preparer.SOCKET_BUFFSIZE);

			byte[] bBuff = new byte[uLen];
			BitConverter.GetBytes((ushort)(uSeqBase ^ (uSeqKey >> 16) & 0xffff)).CopyTo(bBuff, 0);
			BitConverter.GetBytes(m_uOffset + HEADERSIZE).CopyTo(bBuff, 2);
			
			byte[] bBuffSide = new byte[HEADERSIZE + m_abOutBuff.Length];
			BitConverter.GetBytes(0).CopyTo(bBuffSide, 0);
			m_abOutBuff.CopyTo(bBuffSide, (int)HEADERSIZE);

			uSeqKey = EncDec.Encrypt(ref bBuff, Preparer.HEADER_SIZE, bBuffSide, idx, uLen - Preparer.HEADER_SIZE, uSeqKey);
			// idx now counts message bytes already encrypted, excluding the 4 prefix bytes; later
			// chunks read m_abOutBuff from there.
			idx += (uLen - Preparer.HEADER_SIZE - HEADERSIZE);

			lSendBuff.Add(bBuff);
			
			// Ends once every byte counted in uSize has been placed in a chunk.
			while ((uSize -= uLen) > 0)
			{
				uLen = (uint)Math.Min(uSize, Preparer.SOCKET_BUFFSIZE);
				bBuff = new byte[uLen];
								
				uSeqKey = EncDec.Encrypt(ref bBuff, 0, m_abOutBuff, idx, uLen, uSeqKey);
				idx += uLen;

				lSendBuff.Add(bBuff);
			}
		}								
	}
}
