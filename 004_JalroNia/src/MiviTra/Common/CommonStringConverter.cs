/*
 * A TypeConverter over a fixed list of strings. Input matching a listed value case-insensitively
 * is returned in the list's own spelling, and other strings pass through unchanged. The list,
 * wrapped once and cached, is offered as standard values.
 */
namespace MiviTra.Common {
	using System;
	using System.ComponentModel;
	using System.Globalization;

	internal abstract class CommonStringConverter : TypeConverter {
		private StandardValuesCollection m_standardValues;
		private string[] m_validValues;

		protected CommonStringConverter(string[] validValues) {
			this.m_validValues = validValues;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
			return (typeof(string) == sourceType) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
			string stringValue = (value as string);
			if (null == stringValue) {
				return base.ConvertFrom(context, culture, value);
			}
			foreach (string validvalue in m_validValues) {
				if (StringComparer.InvariantCultureIgnoreCase.Equals(stringValue, validvalue)) {
					return validvalue;
				}
			}
			return stringValue;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
			if (null == m_standardValues) {
				m_standardValues = new StandardValuesCollection(m_validValues);
			}
			return m_standardValues;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
			return true;
		}
	}

	/// <summary>
	/// Offers the parameter mode spellings; ValidateParameterMode later lower-cases them, so
	/// "bindbyname" typed by a user becomes "BindByName" here and NativeByName there.
	/// </summary>
	internal sealed class CommonParameterModeConverter : CommonStringConverter {
		public CommonParameterModeConverter() : base(new string[] {"ANSI", "BindByOrdinal", "BindByName" }) {
		}
	}
}
