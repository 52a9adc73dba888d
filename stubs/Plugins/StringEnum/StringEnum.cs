// Stand-in for CodeBureau's StringEnum: the text an enum value carries in its [StringValue] attribute.
using System;
using System.Reflection;

namespace CodeBureau
{
	[AttributeUsage(AttributeTargets.Field)]
	public class StringValueAttribute : Attribute
	{
		private readonly string value;

		public StringValueAttribute(string value)
		{
			this.value = value;
		}

		public string Value
		{
			get { return value; }
		}
	}

	public static class StringEnum
	{
		// The [StringValue] text of the value, or null when it has none.
		public static string GetStringValue(Enum value)
		{
			FieldInfo field = value.GetType().GetField(value.ToString());
			if (field == null)
				return null;
			StringValueAttribute attribute = (StringValueAttribute)Attribute.GetCustomAttribute(field, typeof(StringValueAttribute));
			return attribute != null ? attribute.Value : null;
		}
	}
}
