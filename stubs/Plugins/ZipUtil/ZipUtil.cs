// Stand-in for the UnityZip plugin's ZipUtil: writes the given files into a new zip archive, each under its file name.
using System.IO;
using System.IO.Compression;

public static class ZipUtil
{
	public static void Zip(string zipFileName, params string[] files)
	{
		using (ZipArchive archive = ZipFile.Open(zipFileName, ZipArchiveMode.Create))
		{
			foreach (string file in files)
				archive.CreateEntryFromFile(file, Path.GetFileName(file));
		}
	}
}
