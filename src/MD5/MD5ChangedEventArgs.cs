/*
 * Event data carrying a private copy of the changed bytes plus a hash string. Because the bytes
 * are copied, later edits to the caller's array do not reach listeners.
 */
using System;
using System.Security.Cryptography;

namespace MD5
{
	public class MD5ChangedEventArgs : EventArgs
	{
		public readonly byte[] NewData;
		public readonly string FingerPrint;

		public MD5ChangedEventArgs(byte[] data, string HashedValue)
		{
			byte[] changed = new byte[data.Length];

			for(int i = 0; i < data.Length; ++i)
			{
				changed[i] = data[i];
			}
			NewData = changed;
			FingerPrint = HashedValue;
		}

		public MD5ChangedEventArgs(string data, string HashedValue)
		{
			byte[] changed = new byte[data.Length];

			for(int i = 0; i < data.Length; ++i)
			{
				// Each char keeps only its low 8 bits; for example 'A' (65) gives 65 and char
				// 0x263A gives 0x3A.
				changed[i] = (byte)data[i];
			}
			NewData = changed;
			FingerPrint = HashedValue;
		}
	}
}
