using EnumOptimization.Generics;

namespace Lda.Common
{
	public static class StringExtensions
	{
		/// <summary>
		/// The enum member named by the string; throws when there is none.
		/// </summary>
		public static T ToEnum<T>(this string value) where T : struct
		{
			return Enum<T>.Parse(value);
		}
	}
}
