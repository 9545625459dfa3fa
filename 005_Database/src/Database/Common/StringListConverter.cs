/*
 * Maps strings onto a fixed list of names supplied by a subclass. Matching ignores case under the
 * invariant culture and returns the list's own spelling of the name. Text that matches no name is
 * returned unchanged. The same list is offered as standard values and is wrapped once on first
 * request.
 */
using System;
using System.ComponentModel;
using System.Globalization;
namespace Database.Common
{
	internal abstract class StringListConverter : TypeConverter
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
			// The first match in list order wins; for example, "bindbyname" returns "BindByName".
			foreach (string name in names)
				if (StringComparer.InvariantCultureIgnoreCase.Equals(s, name))
					return name;
			return s;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// Built lazily and cached, so every later call returns the same collection.
			if (null == standardValues)
				standardValues = new StandardValuesCollection(names);
			return standardValues;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		
		protected StringListConverter(string[] names) 
		{
			this.names = names;
		}

		private StandardValuesCollection standardValues = null;
		private string[] names = null;
	}
}
