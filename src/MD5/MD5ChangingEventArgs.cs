/*
 * Event data carrying a private copy of the incoming bytes. The string constructor keeps one byte
 * per char: each char's low 8 bits.
 */
using System;
using System.Security.Cryptography;

namespace MD5
{
	public class MD5ChangingEventArgs : EventArgs
	{
		public readonly byte[] NewData;

		public MD5ChangingEventArgs(byte[] data)
		{
			byte[] changed = new byte[data.Length];

			for (int i = 0; i < data.Length; ++i)
			{
				changed[i] = data[i];
			}
			NewData = changed;
		}

		public MD5ChangingEventArgs(string data)
		{
			byte[] changed = new byte[data.Length];

			for (int i = 0; i < data.Length; ++i)
			{
				changed[i] = (byte)data[i];
			}
			NewData = changed;
		}
	}
}
