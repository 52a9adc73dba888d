using System;
using UnityEngine;

public static class MemoryManager
{
	/// <summary>
	/// Unloads the assets nothing references any more and collects the freed managed memory.
	/// </summary>
	public static void ReleaseUnusedMemory()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}
}
