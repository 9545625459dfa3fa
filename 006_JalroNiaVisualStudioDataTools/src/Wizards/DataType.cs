/*
 * Describes one SQL data type offered by a wizard: its name, display text, which of length,
 * precision and scale apply, and a composite format string chosen by the constructor that
 * GetSqlString fills in. The one-argument constructor uses the bare name as the format. The length
 * constructor appends a single placeholder, and the precision constructor appends "({0},{1})" only
 * when precision applies. The remaining flags default to false and are set by callers after
 * construction.
 */
using System;
using System.Globalization;

namespace JalroNia.VisualStudio.DataTools.Wizards
{
  internal class DataType
  {
    internal string DisplayName;
    internal string Description;
    internal string SqlFormat;
    internal string DataTypeName;

    internal bool IsLengthFieldPresent;
    internal bool IsPrecisionFieldPresent;
    internal bool IsScaleFieldPresent;

    internal int Length;
    internal int Precision;
    internal int Scale;

    internal bool LengthMandatoryField;
    internal bool QuotesNotRequired = false;
    internal bool DefaultNotRequired = false;
    internal bool NotNullNotAllowed = false;

    internal DataType(string name, bool lengthFieldPresent)
    {
      this.DataTypeName = name;
      this.DisplayName = this.DataTypeName;
      this.IsLengthFieldPresent = lengthFieldPresent;

      // With a length field the format becomes the name plus "{0}", and GetSqlString later fills
      // the placeholder with the parenthesised length.
      if (lengthFieldPresent)
        this.SqlFormat = this.DataTypeName + "{0}";
      else
        this.SqlFormat = this.DataTypeName;
    }

    internal DataType(string name, bool lengthFieldPresent,
      bool precisionFieldPresent, bool scaleFieldPresent)
    {
      this.DataTypeName = name;
      this.DisplayName = this.DataTypeName;
      this.SqlFormat = this.DataTypeName;
      IsLengthFieldPresent = lengthFieldPresent;
      this.IsPrecisionFieldPresent = precisionFieldPresent;
      this.IsScaleFieldPresent = scaleFieldPresent;

      // When precision is absent, the format stays the bare name even if the length or scale flags
      // are true.
      if (precisionFieldPresent)
        this.SqlFormat = this.DataTypeName + "({0},{1})";
    }

    internal DataType(string name)
    {
      this.DataTypeName = name;
      this.DisplayName = this.DataTypeName;
      this.SqlFormat = this.DataTypeName;
    }

    /// <summary>
    /// For a type named N with format "N{0}", isLength and length 50 give "N(50)". With format
    /// "N({0},{1})", isPrecision, precision 10 and scale 2 give "N(10,2)". When neither is
    /// requested, a precision type returns DisplayName so the empty "N(,)" is never produced. Any
    /// other format gets its placeholders replaced by empty strings, so "N{0}" becomes "N".
    /// </summary>
    internal string GetSqlString(bool isLength, bool isPrecision,
      uint length, uint precision, uint scale)
    {
      string result;
      if (isLength)
      {
        result = "(" + length.ToString(CultureInfo.InvariantCulture) + ")";
        return string.Format(CultureInfo.InvariantCulture, SqlFormat, result);
      }
      else
      {
        if (isPrecision)
        {
          return string.Format(CultureInfo.InvariantCulture, this.SqlFormat,
            precision.ToString(CultureInfo.InvariantCulture),
            scale.ToString(CultureInfo.InvariantCulture));
        }
        else
        {
          if (this.IsPrecisionFieldPresent)
            return this.DisplayName;
          else
            return string.Format(CultureInfo.InvariantCulture, this.SqlFormat,
              string.Empty, string.Empty);
        }
      }
    }

    public override string ToString()
    {
      return this.DisplayName;
    }

    /// <summary>
    /// Two instances are equal when their DataTypeName strings match ordinally; display name,
    /// format, flags and sizes are ignored.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj != null && obj is DataType && 
        ((DataType)obj).DataTypeName.Equals(this.DataTypeName))
        return true;
      return false;
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
  }
}
