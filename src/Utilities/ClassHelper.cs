/*
 * Lazily finds, once for each T, the types in T's own assembly that derive from T, and caches both
 * the types and their names. IndexOfSubclass looks up a name's position in that cached order, so
 * types in other assemblies and interface implementations are not included.
 */
using System;
using System.Reflection;
using System.Linq;


namespace Utilities
{
	public class ClassHelper<T>
	{
		private static Type[] _subclasses;
		private static string[] _subclassNames;

		public static Type[] Subclasses
		{
			get
			{
				if (_subclasses == null)
				{
					var type = typeof (T);

					_subclasses =
						type.Assembly.GetTypes()
						.Where(t => t.IsSubclassOf(type))
						.ToArray();
				}
				return _subclasses;
			}
		}

		public static string[] SubclassNames
		{
			get
			{
				if (_subclassNames == null)
				{
					// Built from Subclasses, so both arrays share the same order and index.
					_subclassNames = Subclasses.Select(c=>c.ToString()).ToArray();
				}
				return _subclassNames;
			}
		}
		
		public static int IndexOfSubclass (string name)
		{
			var names = SubclassNames;
			for (int i = 0; i < names.Length; i++)
			{
				if (names[i] == name)
					return i;
			}
			// Returns -1 when nothing matches. Names come from Type.ToString and so carry the
			// namespace.
			return -1;
		}
	}
}
