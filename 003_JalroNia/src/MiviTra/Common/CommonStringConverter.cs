/*
 * A base type converter that maps any string to the canonical spelling of a fixed list of allowed
 * values and shows that list as standard choices.
 */
namespace MiviTra.Common
{
  using System;
  using System.ComponentModel;
  using System.Globalization;
  using System.ComponentModel.Design.Serialization;

  internal abstract class CommonStringConverter : TypeConverter
  {
    private System.ComponentModel.TypeConverter.StandardValuesCollection m_standardValues = null;
    private string[] m_validValues;

    protected CommonStringConverter(string[] validValues)
    {
      m_validValues = validValues;
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      return typeof(string) == sourceType || base.CanConvertFrom(context, sourceType);
    }

    /// <summary>
    /// Compares case-insensitively, so "bindbyname" becomes "BindByName" when that value is in the
    /// list. A string that matches nothing comes back unchanged instead of failing, and the first
    /// match in list order wins.
    /// </summary>
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      string sValue = value as string;

      if (null == sValue)
        return base.ConvertFrom(context, culture, value);

      foreach (string option in m_validValues)
      {
        if (StringComparer.InvariantCultureIgnoreCase.Equals(sValue, option))
          return option;
      }

      return sValue;
    }

    public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(
      ITypeDescriptorContext context)
    {
      // Built from the array given to the constructor on first use, then cached.
      if (null == m_standardValues)
        m_standardValues = new StandardValuesCollection(m_validValues);

      return m_standardValues;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      return true;
    }
  }
}
