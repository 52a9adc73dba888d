/*
 * Reads and writes a build number kept as plain text in Resources/BuildInfo under the data path.
 */
using UnityEngine;
using System;
using System.IO;

public class BuildNumberUtility {
	public static int BuildNumber = 0;

	public static int ReadBuildNumber()
	{	
		string path = GetBuildInfoAssetPath();
		if (!File.Exists(path))
		{
			Debug.LogError("BuildInfo didn't exist");
			// -1 signals a missing or unopenable file; content that is not an integer makes
			// int.Parse throw instead.
			return -1;
		}
		StreamReader sr;
		try
		{
			sr = new StreamReader(path);
		}
		catch (Exception e)
		{
			Debug.LogError("Couldn't read " + path + ".  " + e.Message);
			return -1;
		}
		string content = sr.ReadToEnd();
		sr.Close();
		return int.Parse(content);
	}

	public static void WriteBuildNumber(string path, int buildNumber)
	{
		StreamWriter sw = new StreamWriter(path);
		sw.WriteLine(buildNumber);
		sw.Flush();
		sw.Close();
	}


	public static string GetBuildInfoAssetPath()
	{
		return Application.dataPath + "/Resources/BuildInfo";
	}
}
