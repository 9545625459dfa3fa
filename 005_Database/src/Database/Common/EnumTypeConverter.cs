/*
 * Converts strings to the member names of an enum type that a subclass supplies. Matching ignores
 * case and returns the declared name as a string, not an enum value. Input that Enum.Parse rejects
 * is returned unchanged. The names are offered as standard values and built once on first request.
 */
using System;
using System.Globalization;
using System.ComponentModel;
namespace Database.Common
{
	internal abstract class EnumTypeConverter: System.ComponentModel.TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (typeof(String) == sourceType)
				return true;
			else
				return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string s = (value as string);
			if (null == s)
				return base.ConvertFrom(context, culture, value);
			object parsed;
			try
			{
				// The true argument makes matching case-insensitive, so "abc" finds a member
				// declared as "Abc".
				parsed = Enum.Parse(enumType, s, true);
			}
			catch (ArgumentException)
			{
				// Unknown text is returned unchanged instead of failing the conversion.
				return s;
			}
			// Returns the declared spelling of the matched member.
			return Enum.GetName(enumType, parsed);
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (null == standardValues)
				standardValues = new StandardValuesCollection(Enum.GetNames(enumType));
			return standardValues;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		protected EnumTypeConverter(Type enumType)
		{
			this.enumType = enumType;
		}

		private StandardValuesCollection standardValues = null;
		private Type enumType = null;
	}

}
