// Stands in for EasySave, the save-file plug-in the game was built with: a small working replacement with only
// the members the game calls. Each save writes one array to a real file under Application.persistentDataPath:
// a flag byte, a CRC-32 of the rest when crcCheckOn is set, then the array (type code, length, items).
// Encryption is not done; the callers keep it off.
using System;
using System.IO;
using UnityEngine;

public static class EasySave
{
	public enum Mode { Overwrite }

	public static bool crcCheckOn;
	public static bool encryptionOn;
	public static string encryptionPassword;

	public static void save(bool[] data, string file, Mode mode) { Save(file, 'b', data, (w, v) => w.Write(v)); }
	public static void save(float[] data, string file, Mode mode) { Save(file, 'f', data, (w, v) => w.Write(v)); }
	public static void save(long[] data, string file, Mode mode) { Save(file, 'l', data, (w, v) => w.Write(v)); }
	public static void save(string[] data, string file, Mode mode) { Save(file, 's', data, (w, v) => w.Write(v ?? string.Empty)); }

	public static bool[] loadBoolArray(string file) { return Load(file, 'b', r => r.ReadBoolean()); }
	public static float[] loadFloatArray(string file) { return Load(file, 'f', r => r.ReadSingle()); }
	public static long[] loadLongArray(string file) { return Load(file, 'l', r => r.ReadInt64()); }
	public static string[] loadStringArray(string file) { return Load(file, 's', r => r.ReadString()); }

	public static bool fileExists(string file) { return File.Exists(PathOf(file)); }

	public static void deleteFile(string file)
	{
		if(fileExists(file))
		{
			File.Delete(PathOf(file));
		}
	}

	/// <summary>True only for a file saved with a CRC whose data still matches it.</summary>
	public static bool fileCRCValid(string file)
	{
		if(!fileExists(file))
		{
			return false;
		}
		byte[] bytes = File.ReadAllBytes(PathOf(file));
		return bytes.Length >= 5 && bytes[0] == 1 && BitConverter.ToUInt32(bytes, 1) == Crc(bytes, 5);
	}

	static string PathOf(string file) { return Path.Combine(Application.persistentDataPath, file); }

	static void Save<T>(string file, char type, T[] data, Action<BinaryWriter, T> write)
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		writer.Write(crcCheckOn ? (byte)1 : (byte)0);
		if(crcCheckOn)
		{
			writer.Write(0u);
		}
		writer.Write(type);
		writer.Write(data.Length);
		foreach(T item in data)
		{
			write(writer, item);
		}
		writer.Flush();
		byte[] bytes = stream.ToArray();
		if(crcCheckOn)
		{
			BitConverter.GetBytes(Crc(bytes, 5)).CopyTo(bytes, 1);
		}
		// Mode.Overwrite, the only mode used: the file is replaced.
		File.WriteAllBytes(PathOf(file), bytes);
	}

	// Throws when the file is missing, short, or holds another type of array.
	static T[] Load<T>(string file, char type, Func<BinaryReader, T> read)
	{
		BinaryReader reader = new BinaryReader(new MemoryStream(File.ReadAllBytes(PathOf(file))));
		if(reader.ReadByte() == 1)
		{
			reader.ReadUInt32();
		}
		if(reader.ReadChar() != type)
		{
			throw new InvalidDataException(file + " does not hold that type of array");
		}
		T[] data = new T[reader.ReadInt32()];
		for(int i = 0; i < data.Length; i++)
		{
			data[i] = read(reader);
		}
		return data;
	}

	static uint Crc(byte[] bytes, int start)
	{
		uint crc = 0xFFFFFFFF;
		for(int i = start; i < bytes.Length; i++)
		{
			crc ^= bytes[i];
			for(int bit = 0; bit < 8; bit++)
			{
				crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
			}
		}
		return ~crc;
	}
}
