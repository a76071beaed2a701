/*
 * A read cursor over one received frame. Each Decode method reads a value at Offset with
 * BitConverter and advances Offset by its size. unPack must run first; after it, fields are read
 * in the order the sender wrote them.
 */
using System;
using System.Text;

namespace FingerNetworkModule
{
public class InPacket
	{		
		byte[] m_Buff = null;

		public int Offset { get; set; }
		public int Length { get; private set; }

		public int BytesAvalable
		{
			get
			{
				return this.Length - this.Offset;
			}
		}

		public InPacket(byte[] data)
		{
			m_Buff = data;
			this.Offset = 0;
			this.Length = data.Length;			
		}
		
		/// <summary>
		/// Leaves Offset at 6, just past the header, and decrypts in place the number of payload
		/// bytes given by the header's length field.
		/// </summary>
		public void unPack(uint decKey)
		{
			/** 데이터 복호화 */
			Decode2(); //id
			uint wSize = Decode4();
	
		    EncDec.Decrypt(ref m_Buff, (uint)Preparer.HEADERSIZE, m_Buff, (uint)Preparer.HEADERSIZE, wSize, decKey);
		}
		public byte Decode1()
				{
				byte bByte = m_Buff[Offset];
				this.Offset++;
				return bByte;
				}		
				public ushort Decode2()
				{
				ushort u = BitConverter.ToUInt16(m_Buff, this.Offset);
				this.Offset += 2;
				return u;
				}		
				public uint Decode4()
				{
				uint u = BitConverter.ToUInt32(m_Buff, this.Offset);
				this.Offset += 4;
				return u;
				}
		public ulong Decode8()
		{
			ulong u = BitConverter.ToUInt64(m_Buff, this.Offset);
			this.Offset += 8;
			return u;
		}

		/** bool형 수 */
		public bool DecodeBoolean()
		{
			byte bSrc = m_Buff[this.Offset];
			this.Offset++;
			return Convert.ToBoolean(bSrc);
		}

		/** 문자열 */
		public string DecodeStr()
		{			
			// The prefix counts UTF-16 code units, so a prefix of 3 reads 6 bytes.
			int nLen = Decode2() * 2;			
			string u = System.Text.Encoding.Unicode.GetString(m_Buff, this.Offset, nLen);
			this.Offset += nLen;
			return u;
		}

		/** float */
		public float DecodeFloat()
		{
			float f = BitConverter.ToSingle(m_Buff, this.Offset);
			this.Offset += 4;
			return f;
		}

		/** DateTime형 */
		public System.DateTime DecodeDateTime(bool fChangeLocalTime = true)
		{
			int nYear = Decode2();
			int nMonth = Decode2();
			// The third field is not used; EncodeDateTime writes the day of the week there.
			int nSkip = Decode2();
			int nDay = Decode2();
			int nHour = Decode2();
			int nMin = Decode2();
			int nSec = Decode2();
			int nMSec = Decode2();

			try
			{
				System.DateTime tm = new System.DateTime(nYear, nMonth, nDay, nHour, nMin, nSec, nMSec);
			return tm;
		}
			catch( System.Exception ) 
		{
				// Fields that form no valid date fall back: year 0 gives DateTime.MinValue, and
				// any other year gives the current local time.
				if (nYear == 0) 
				{
					return System.DateTime.MinValue;
				}
				else 
				{
					return System.DateTime.Now;
				}
			}
		}
	}
}
