// Stand-in for the IniParser class: reads an ini file ([Section] and key=value lines) and writes it back.
using System;
using System.Collections.Generic;
using System.IO;

public class IniParser
{
	private readonly string iniFilePath;
	// Sections and their keys in file order; names compare without case.
	private readonly List<string> sections = new List<string>();
	private readonly Dictionary<string, List<KeyValuePair<string, string>>> settings = new Dictionary<string, List<KeyValuePair<string, string>>>(StringComparer.OrdinalIgnoreCase);

	public IniParser(string iniPath)
	{
		iniFilePath = iniPath;
		string currentSection = string.Empty;
		foreach (string rawLine in File.ReadAllLines(iniPath))
		{
			string line = rawLine.Trim();
			if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
				continue;
			if (line.StartsWith("[") && line.EndsWith("]"))
			{
				currentSection = line.Substring(1, line.Length - 2).Trim();
				continue;
			}
			int equals = line.IndexOf('=');
			if (equals < 0)
				AddSetting(currentSection, line, string.Empty);
			else
				AddSetting(currentSection, line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim());
		}
	}

	// The value, or null when the section has no such key.
	public string GetSetting(string sectionName, string settingName)
	{
		List<KeyValuePair<string, string>> section;
		if (!settings.TryGetValue(sectionName, out section))
			return null;
		int index = IndexOf(section, settingName);
		return index < 0 ? null : section[index].Value;
	}

	// Sets the value, adding the key (and the section) when missing.
	public void AddSetting(string sectionName, string settingName, string settingValue)
	{
		List<KeyValuePair<string, string>> section;
		if (!settings.TryGetValue(sectionName, out section))
		{
			section = new List<KeyValuePair<string, string>>();
			settings[sectionName] = section;
			sections.Add(sectionName);
		}
		KeyValuePair<string, string> pair = new KeyValuePair<string, string>(settingName, settingValue);
		int index = IndexOf(section, settingName);
		if (index < 0)
			section.Add(pair);
		else
			section[index] = pair;
	}

	// The keys of a section, in file order.
	public string[] EnumSection(string sectionName)
	{
		List<KeyValuePair<string, string>> section;
		if (!settings.TryGetValue(sectionName, out section))
			return new string[0];
		string[] keys = new string[section.Count];
		for (int i = 0; i < keys.Length; i++)
			keys[i] = section[i].Key;
		return keys;
	}

	public void SaveSettings()
	{
		using (StreamWriter writer = new StreamWriter(iniFilePath, false))
		{
			foreach (string sectionName in sections)
			{
				if (sectionName.Length > 0)
					writer.WriteLine("[" + sectionName + "]");
				foreach (KeyValuePair<string, string> pair in settings[sectionName])
					writer.WriteLine(pair.Key + "=" + pair.Value);
				writer.WriteLine();
			}
		}
	}

	private static int IndexOf(List<KeyValuePair<string, string>> section, string settingName)
	{
		for (int i = 0; i < section.Count; i++)
			if (string.Equals(section[i].Key, settingName, StringComparison.OrdinalIgnoreCase))
				return i;
		return -1;
	}
}
