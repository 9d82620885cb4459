using System;
using System.Text;

namespace MD5
{
	/// <summary>
	/// MD5 digest of a string, each char taken as one byte (its low 8 bits, as the event args do).
	/// Setting Value computes FingerPrint, the digest as 32 lower-case hex digits.
	/// </summary>
	public class MD5
	{
		public event EventHandler<MD5ChangingEventArgs> ValueChanging;
		public event EventHandler<MD5ChangedEventArgs> ValueChanged;

		private string fingerPrint;

		// Left rotations of each round, four per round.
		private static readonly int[] shifts = { 7, 12, 17, 22, 5, 9, 14, 20, 4, 11, 16, 23, 6, 10, 15, 21 };

		public string Value
		{
			set
			{
				MD5ChangingEventArgs changing = new MD5ChangingEventArgs(value);
				if(ValueChanging != null)
				{
					ValueChanging(this, changing);
				}
				fingerPrint = Digest(changing.NewData);
				if(ValueChanged != null)
				{
					ValueChanged(this, new MD5ChangedEventArgs(value, fingerPrint));
				}
			}
		}

		public string FingerPrint
		{
			get { return fingerPrint; }
		}

		private static string Digest(byte[] data)
		{
			// Pad with 0x80, zeros and the bit length (little-endian) to a multiple of 64 bytes.
			int length = ((data.Length + 8) / 64 + 1) * 64;
			byte[] message = new byte[length];
			Array.Copy(data, message, data.Length);
			message[data.Length] = 0x80;
			ulong bits = (ulong)data.Length * 8;
			for(int i = 0; i < 8; i++)
			{
				message[length - 8 + i] = (byte)(bits >> (8 * i));
			}

			uint[] state = { (uint)MD5InitializerConstant.A, (uint)MD5InitializerConstant.B, (uint)MD5InitializerConstant.C, (uint)MD5InitializerConstant.D };
			for(int block = 0; block < length; block += 64)
			{
				uint a = state[0], b = state[1], c = state[2], d = state[3];
				for(int i = 0; i < 64; i++)
				{
					uint f;
					int g;
					if(i < 16)		{ f = (b & c) | (~b & d);	g = i; }
					else if(i < 32)	{ f = (d & b) | (~d & c);	g = (5 * i + 1) % 16; }
					else if(i < 48)	{ f = b ^ c ^ d;			g = (3 * i + 5) % 16; }
					else			{ f = c ^ (b | ~d);			g = (7 * i) % 16; }

					int w = block + g * 4;
					uint k = (uint)Math.Floor(Math.Abs(Math.Sin(i + 1)) * 4294967296.0);
					f += a + k + (uint)(message[w] | message[w + 1] << 8 | message[w + 2] << 16 | message[w + 3] << 24);
					int s = shifts[i / 16 * 4 + i % 4];
					a = d;
					d = c;
					c = b;
					b += (f << s) | (f >> (32 - s));
				}
				state[0] += a;
				state[1] += b;
				state[2] += c;
				state[3] += d;
			}

			StringBuilder hex = new StringBuilder(32);
			foreach(uint word in state)
			{
				for(int i = 0; i < 4; i++)
				{
					hex.Append(((byte)(word >> (8 * i))).ToString("x2"));
				}
			}
			return hex.ToString();
		}
	}
}
