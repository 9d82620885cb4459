/*
 * Builds and reads single-line XML fragments with plain string concatenation, without escaping or
 * parsing.
 */
using System;

public class VerySimpleXml
{
	public VerySimpleXml() {}

	public static string Indent(int num)
	{
		string result = "\t";
		
		// Indent(3) returns three tabs; any num below 2 returns one tab.
		for (int i = 0; i < num - 1; i++)
			result += "\t";
		
		return result;
	}
	
	public static string StartNode(string nodeName)
	{
		return "<" + nodeName + ">";
	}
	
	public static string StartNode(string nodeName, int indent)
	{
		return Indent(indent) + StartNode(nodeName);
	}
	
	public static string EndNode(string nodeName)
	{
		return "</" + nodeName + ">";
	}
	
	public static string EndNode(string nodeName, int indent)
	{
		return Indent(indent) + EndNode(nodeName);
	}
	
	public static string NodeValue(string line, string nodeName)
	{
		string start = StartNode(nodeName);
		string end = EndNode(nodeName);
		
		int startPos = line.IndexOf(start) + start.Length;
		// This is a length, not a position: for "\t<a>5</a>" and "a", startPos is 4, end is found
		// at 5, giving 1 and the value "5".
		int endPos = line.IndexOf(end) - startPos;
		
		return line.Substring(startPos, endPos);
	}
}
