/*
 * A base type converter for enum-backed settings that turns strings into the enum's canonical name
 * and offers all enum names as the fixed list of choices.
 */
namespace MiviTra.Common
{
  using System;
  using System.ComponentModel;
  using System.Globalization;

  internal abstract class CommonEnumConverter : TypeConverter
  {
    private System.ComponentModel.TypeConverter.StandardValuesCollection m_standardValues = null;
    private Type m_enumType;

    protected CommonEnumConverter(Type enumType)
    {
      m_enumType = enumType;
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      return typeof(string) == sourceType || base.CanConvertFrom(context, sourceType);
    }

    /// <summary>
    /// Parses case-insensitively and returns the canonical name as a string, not the enum value. An
    /// unknown string comes back unchanged rather than throwing, and a value that isn't a string
    /// goes to the base converter.
    /// </summary>
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      string sValue = value as string;

      if (null == sValue)
        return base.ConvertFrom(context, culture, value);
      try
      {
        object option = Enum.Parse(m_enumType, sValue, true);
        return Enum.GetName(m_enumType, option);
      }
      catch (ArgumentException)
      {
        return sValue;
      }
    }

    public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(
      ITypeDescriptorContext context)
    {
      // Built lazily on the first call, then reused.
      if (null == m_standardValues)
        m_standardValues = new StandardValuesCollection(Enum.GetNames(m_enumType));
      return m_standardValues;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      return true;
    }
  }
}
