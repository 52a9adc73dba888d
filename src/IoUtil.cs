using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using UnityEngine;

/// <summary>
/// File and folder helpers for the save system, and the serializer of save files and RPC byte
/// arrays. Objects are written with the DataContractSerializer as binary XML: [Serializable]
/// classes by their fields, ISerializable ones (SaveData) through GetObjectData and their
/// (SerializationInfo, StreamingContext) constructor, plain classes by their public fields.
/// </summary>
public static class IoUtil
{
	public static readonly string DirectorySeparator = Path.DirectorySeparatorChar.ToString();

	/// <summary>
	/// Names every type the serializer does not know by its assembly-qualified name, so an object
	/// field, an object[] or a SerializationInfo value reads back as the type it was written as.
	/// </summary>
	private class TypeNameResolver : DataContractResolver
	{
		private const string TypeNamespace = "type";

		public override bool TryResolveType(Type type, Type declaredType, DataContractResolver knownTypeResolver, out XmlDictionaryString typeName, out XmlDictionaryString typeNamespace)
		{
			if (knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace))
			{
				return true;
			}
			XmlDictionary dictionary = new XmlDictionary();
			typeName = dictionary.Add(type.AssemblyQualifiedName);
			typeNamespace = dictionary.Add(TypeNamespace);
			return true;
		}

		/// <summary>
		/// A written name resolves only to a type of the game or of the core library (its
		/// primitives and collections), so bytes from a peer or a file make no other type.
		/// </summary>
		public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver)
		{
			if (typeNamespace == TypeNamespace)
			{
				return Type.GetType(typeName, ReadableAssembly, null, false);
			}
			return knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null);
		}

		private static Assembly ReadableAssembly(AssemblyName name)
		{
			Assembly game = typeof(IoUtil).Assembly;
			Assembly core = typeof(object).Assembly;
			return name.Name == game.GetName().Name ? game : name.Name == core.GetName().Name ? core : null;
		}
	}

	private static DataContractSerializer CreateSerializer()
	{
		DataContractSerializerSettings settings = new DataContractSerializerSettings();
		settings.DataContractResolver = new TypeNameResolver();
		return new DataContractSerializer(typeof(object), settings);
	}

	public static byte[] SerializeToBytes(object obj)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateBinaryWriter(stream))
			{
				CreateSerializer().WriteObject(writer, obj);
			}
			return stream.ToArray();
		}
	}

	public static object DeserializeFromBytes(byte[] bytes)
	{
		using (XmlDictionaryReader reader = XmlDictionaryReader.CreateBinaryReader(bytes, XmlDictionaryReaderQuotas.Max))
		{
			return CreateSerializer().ReadObject(reader);
		}
	}

	public static void SerializeToBinaryFile(object obj, string path)
	{
		File.WriteAllBytes(path, SerializeToBytes(obj));
	}

	/// <summary>
	/// False when the file is missing, unreadable or holds no T; logErrors reports the last two.
	/// </summary>
	public static bool DeserializeFromBinaryFile<T>(string path, out T data, bool logErrors) where T : class
	{
		data = null;
		if (!File.Exists(path))
		{
			return false;
		}
		try
		{
			data = DeserializeFromBytes(File.ReadAllBytes(path)) as T;
		}
		catch (Exception e)
		{
			if (logErrors)
			{
				Debug.LogError("Could not read " + path + ": " + e);
			}
			return false;
		}
		if (data == null && logErrors)
		{
			Debug.LogError("The file " + path + " holds no " + typeof(T).Name);
		}
		return data != null;
	}

	public static bool FileExists(string path)
	{
		return File.Exists(path);
	}

	public static void FileDelete(string path)
	{
		File.Delete(path);
	}

	/// <summary>
	/// Creates an empty file unless it exists already; an existing file keeps its content.
	/// </summary>
	public static void FileCreate(string path)
	{
		if (!File.Exists(path))
		{
			File.Create(path).Dispose();
		}
	}

	/// <summary>
	/// Overwrites the destination; a missing source is logged and skipped.
	/// </summary>
	public static void FileCopy(string sourcePath, string destinationPath)
	{
		if (!File.Exists(sourcePath))
		{
			Debug.LogWarning("Nothing to copy, no file at " + sourcePath);
			return;
		}
		File.Copy(sourcePath, destinationPath, true);
	}

	public static void DirectoryCreate(string path)
	{
		Directory.CreateDirectory(path);
	}

	public static void DirectoryDelete(string path)
	{
		if (Directory.Exists(path))
		{
			Directory.Delete(path, true);
		}
	}

	/// <summary>
	/// Copies the files of sourcePath into destinationPath, and with recursive its subfolders too.
	/// The destination may lie inside the source (Saves into Saves/SteamID): it is not copied into
	/// itself.
	/// </summary>
	public static void DirectoryCopy(string sourcePath, string destinationPath, bool recursive)
	{
		string destinationFullPath = Path.GetFullPath(destinationPath).TrimEnd(Path.DirectorySeparatorChar);
		Directory.CreateDirectory(destinationPath);
		string[] subdirectories = Directory.GetDirectories(sourcePath);
		foreach (string file in Directory.GetFiles(sourcePath))
		{
			File.Copy(file, Path.Combine(destinationPath, Path.GetFileName(file)), true);
		}
		if (!recursive)
		{
			return;
		}
		foreach (string subdirectory in subdirectories)
		{
			if (Path.GetFullPath(subdirectory).TrimEnd(Path.DirectorySeparatorChar) == destinationFullPath)
			{
				continue;
			}
			DirectoryCopy(subdirectory, Path.Combine(destinationPath, Path.GetFileName(subdirectory)), true);
		}
	}

	public static DirectoryInfo[] GetDirectoriesAt(string path)
	{
		return new DirectoryInfo(path).GetDirectories();
	}

	public static string[] GetFullFileNamesAt(string path)
	{
		return Directory.GetFiles(path);
	}

	public static void OutputByteArrToFile(string path, byte[] bytes)
	{
		File.WriteAllBytes(path, bytes);
	}
}
