using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CsvReader
{
	/// <summary>
	/// Loads a Resources text asset, with filename given without its extension, and returns its
	/// lines.
	/// </summary>
	public List<string> ParsedFile(string filename, bool removeHeaders = true)
	{
		List<string> list = new List<string>();
		TextAsset textAsset = (TextAsset)Resources.Load(filename);
		MemoryStream stream = new MemoryStream(textAsset.bytes);
		// true detects the encoding from a byte order mark.
		StreamReader streamReader = new StreamReader(stream, true);
		while (!streamReader.EndOfStream)
		{
			list.Add(streamReader.ReadLine());
		}
		if (removeHeaders)
		{
			// Drops the first line as a header, so the file must contain at least one line.
			list.RemoveAt(0);
		}
		return list;
	}

	public string[] ParsedLine(string filename, string idfield)
	{
		TextAsset textAsset = (TextAsset)Resources.Load(filename);
		MemoryStream stream = new MemoryStream(textAsset.bytes);
		StreamReader streamReader = new StreamReader(stream, true);
		while (!streamReader.EndOfStream)
		{
			string text = streamReader.ReadLine();
			// The line is split on semicolons and matches when its first field equals idfield.
			string[] fields = text.Split(new char[]
			{
				';'
			});
			if (fields[0] == idfield)
			{
				return fields;
			}
		}
		// null when no line has idfield as its first field.
		return null;
	}
}
