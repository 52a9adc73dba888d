using System.Collections.Generic;

namespace EnumOptimization.Generics
{
	/// <summary>
	/// Name and value conversions of the enum T, with the names cached so that the zero-alloc path
	/// and ToString build no new strings after the first use.
	/// </summary>
	public static class Enum<T> where T : struct
	{
		private static readonly Dictionary<string, T> valuesByName = new Dictionary<string, T>();
		private static readonly Dictionary<T, string> namesByValue = new Dictionary<T, string>();

		static Enum()
		{
			foreach (string name in System.Enum.GetNames(typeof(T)))
			{
				valuesByName[name] = (T)System.Enum.Parse(typeof(T), name);
			}
		}

		/// <summary>
		/// Throws like System.Enum.Parse when value names no member. The zero-alloc path looks the
		/// exact name up in the cache first.
		/// </summary>
		public static T Parse(string value, bool ignoreCase = false, bool useZeroAllocPath = false)
		{
			T result;
			if (useZeroAllocPath && valuesByName.TryGetValue(value, out result))
			{
				return result;
			}
			return (T)System.Enum.Parse(typeof(T), value, ignoreCase);
		}

		public static bool TryParse(string value, out T result)
		{
			return TryParse(value, false, false, out result);
		}

		public static bool TryParse(string value, bool ignoreCase, bool useZeroAllocPath, out T result)
		{
			if (useZeroAllocPath && value != null && valuesByName.TryGetValue(value, out result))
			{
				return true;
			}
			return System.Enum.TryParse<T>(value, ignoreCase, out result);
		}

		public static string ToString(T value)
		{
			string name;
			if (!namesByValue.TryGetValue(value, out name))
			{
				name = value.ToString();
				namesByValue[value] = name;
			}
			return name;
		}
	}
}
