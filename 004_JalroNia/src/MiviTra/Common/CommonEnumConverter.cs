/*
 * A TypeConverter over an enum type. Strings convert case-insensitively to the matching member's
 * declared name, and text that matches no member is passed back unchanged instead of throwing. The
 * member names, cached after first use, are offered as standard values.
 */
namespace MiviTra.Common {
	using System;
	using System.ComponentModel;
	using System.Globalization;

	internal abstract class CommonEnumConverter : TypeConverter {
		private StandardValuesCollection m_standardValues;
		private Type m_enumType;

		protected CommonEnumConverter(Type enumType) {
			this.m_enumType = enumType;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
			return (typeof(string) == sourceType) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
			string stringValue = (value as string);
			if (null == stringValue) {
				return base.ConvertFrom(context, culture, value);
			}
			object parsedValue;
			try {
				// With ignoreCase set, "ansi" matches a member named ANSI, and the string "ANSI"
				// is returned rather than the enum value.
				parsedValue = Enum.Parse(m_enumType, stringValue, true);
			}
			catch (ArgumentException) {
				return stringValue;
			}
			return Enum.GetName(m_enumType, parsedValue);
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
			if (null == m_standardValues) {
				m_standardValues = new StandardValuesCollection(Enum.GetNames(m_enumType));
			}
			return m_standardValues;
		}

		/// <summary>
		/// GetStandardValuesExclusive is not overridden, so the list is a set of suggestions and
		/// other text is still accepted.
		/// </summary>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
			return true;
		}
	}
}
