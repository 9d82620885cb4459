/*
 * Tests two helpers. VerySimpleXml's StartNode and EndNode take an indent depth, written as that
 * many tabs, and NodeValue reads a value from a single line. An MD5 wrapper is set through Value
 * and read back as a lowercase hex FingerPrint.
 */
using System.Text;
using Xunit;

/// <summary>J34: the XML text helper and the MD5 fingerprint callers name their save files with.</summary>
public class J34_HelpersTests : GameTest
{
	static string FingerPrint(string value)
	{
		var md5 = new MD5.MD5();
		md5.Value = value;
		return md5.FingerPrint;
	}

	[Fact]
	public void J34_Helpers_XmlNodesNestAndReadBack()
	{
		string xml = VerySimpleXml.StartNode("level") + "\n"
			+ VerySimpleXml.StartNode("score", 1) + "1200" + VerySimpleXml.EndNode("score") + "\n"
			+ VerySimpleXml.StartNode("medals", 1) + "\n"
			+ VerySimpleXml.StartNode("gold", 2) + "3" + VerySimpleXml.EndNode("gold") + "\n"
			+ VerySimpleXml.EndNode("medals", 1) + "\n"
			+ VerySimpleXml.EndNode("level");
		Assert.Equal("<level>\n\t<score>1200</score>\n\t<medals>\n\t\t<gold>3</gold>\n\t</medals>\n</level>", xml);
		string[] lines = xml.Split('\n');
		Assert.Equal("1200", VerySimpleXml.NodeValue(lines[1], "score"));
		Assert.Equal("3", VerySimpleXml.NodeValue(lines[3], "gold"));
	}

	[Fact]
	public void J34_Helpers_MD5GivesStandardDigest()
	{
		Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", FingerPrint(""));
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", FingerPrint("abc"));
		Assert.Equal("9e107d9d372bb6826bd81d3542a419d6", FingerPrint("The quick brown fox jumps over the lazy dog"));
		// Lengths around the 56- and 64-byte padding edges, and several blocks.
		foreach (int n in new[] { 55, 56, 63, 64, 65, 200 })
		{
			// 55 bytes plus the 0x80 marker and the 8-byte length fill one 64-byte block exactly.
			// At 56 bytes, the padding spills into a second block.
			string text = new string('g', n);
			byte[] digest = System.Security.Cryptography.MD5.HashData(Encoding.ASCII.GetBytes(text));
			// The framework's MD5 is the reference here, hex-encoded and lowercased to match the
			// wrapper's output.
			Assert.Equal(System.Convert.ToHexString(digest).ToLowerInvariant(), FingerPrint(text));
		}
	}
}
