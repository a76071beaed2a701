/*
 * A byte queue over a fixed array. Add appends at Length, ReadBytes consumes from Position, and
 * BytesAvalable is the count of unread bytes.
 */
using System;


namespace FingerNetworkModule
{
    class RecvBuffer
    {
        byte[] m_Buff;

        public int Position { get; set; }
        public int Length { get; set; }

        public int BytesAvalable
        {
            get
            {
                return this.Length - this.Position;
            }
        }

        public RecvBuffer(int capacity)
        {
            this.m_Buff = new byte[capacity];

            this.Position = 0;
            this.Length = 0;
        }

        public void Clear()
        {
            this.Position = 0;
            this.Length = 0;
        }

        /// <summary>
        /// Resets to empty when everything has been read. When the new bytes would run past the
        /// array end, it first moves the unread bytes to the front. The caller must make sure the
        /// unread and new bytes fit together, as OnReceive checks.
        /// </summary>
        public void Add(byte[] bytes, int length)
		{
			if (Position == Length) Clear();

			if (Length + length > m_Buff.Length)
			{
				int remain = Length - Position;
				Array.Copy(m_Buff, Position, m_Buff, 0, remain);
				Position = 0;
				Length = remain;
			}
			
			Array.Copy(bytes, 0, m_Buff, Length, length);
            Length += length;
        }

        public byte[] GetBuffer()
        {
            return this.m_Buff;
        }

		/// <summary>
		/// Callers check BytesAvalable before reading.
		/// </summary>
		public void ReadBytes(ref byte[] bytes, int size)
		{
			Array.Copy(m_Buff, Position, bytes, 0, size);
			Position += size;
		}
    }
}
