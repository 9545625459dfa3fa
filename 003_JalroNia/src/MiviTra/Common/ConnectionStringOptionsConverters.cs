// The property-grid converters of ConnectionStringOptions, moved out of its file: the same
// converters are built once from Database.Common (EnumTypeConverter, StringListConverter and
// their subclasses), so this copy stays out of the build.
using System;
using System.ComponentModel;
using System.Globalization;
using Database.Common;

namespace MiviTra.Common
{

    /// <summary>
    /// Lets design-time editors offer the enum names. Text that matches no name is passed through
    /// unchanged, so validation happens later when the option is parsed.
    /// </summary>
    abstract class EnumNameTypeConverter : TypeConverter
    {
        protected EnumNameTypeConverter(Type enumType)
        {
            this.enumType = enumType;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return typeof(string) == sourceType || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text;
            if ((text = (value as string)) == null)
            {
                return base.ConvertFrom(context, culture, value);
            }
            object obj;
            try
            {
                // Matched ignoring case and returned as the enum's own spelling; "auto" becomes
                // "Auto" when that is the declared name.
                obj = Enum.Parse(enumType, text, true);
            }
            catch (ArgumentException)
            {
                return text;
            }
            return Enum.GetName(enumType, obj);
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The list is built once per converter instance and then reused.
            if (standardValues == null)
            {
                standardValues = new TypeConverter.StandardValuesCollection(Enum.GetNames(enumType));
            }
            return standardValues;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        private TypeConverter.StandardValuesCollection standardValues;

        private Type enumType;
    }
    /// <summary>
    /// Offers a fixed list of names. Input equal to one ignoring case is returned with the list's
    /// spelling; other text is returned as typed.
    /// </summary>
    abstract class StringListTypeConverter : TypeConverter
    {
        protected StringListTypeConverter(string[] values)
        {
            this.values = values;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return typeof(string) == sourceType || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text;
            if ((text = (value as string)) == null)
            {
                return base.ConvertFrom(context, culture, value);
            }
            string[] candidates = values;
            foreach (string candidate in candidates)
            {
                if (StringComparer.InvariantCultureIgnoreCase.Equals(text, candidate))
                {
                    return candidate;
                }
            }
            return text;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (standardValues == null)
            {
                standardValues = new TypeConverter.StandardValuesCollection(values);
            }
            return standardValues;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        private TypeConverter.StandardValuesCollection standardValues;

        private string[] values;
    }

    /// <summary>
    /// These spellings are the ones ValidateParameterMode accepts, case ignored.
    /// </summary>
    sealed class ParameterModeTypeConverter : StringListTypeConverter
    {
        public ParameterModeTypeConverter() : base(new string[]
        {
            "ANSI",
            "BindByOrdinal",
            "BindByName"
        }) {
    }
    }

    sealed class StatementCacheModeTypeConverter : EnumNameTypeConverter
    {
        public StatementCacheModeTypeConverter() : base(typeof(CommonStatementCacheMode))
        {
        }
    }
    sealed class BulkLoadProtocolTypeConverter : EnumNameTypeConverter
    {
        public BulkLoadProtocolTypeConverter() : base(typeof(CommonBulkLoadProtocol))
        {
        }
    }
    /// <summary>
    /// The fixed list leaves out Unspecified and Lifo, which the parser maps onto other behaviours.
    /// </summary>
    sealed class ConnectionPoolBehaviorTypeConverter : StringListTypeConverter
    {
        public ConnectionPoolBehaviorTypeConverter() : base(new string[]
        {
            "LeastRecentlyUsed",
            "MostRecentlyUsed",
            "MostFrequentlyUsed",
            "LeastFrequentlyUsed"
        })
        {
        }
    }
    sealed class MaxPoolSizeBehaviorTypeConverter : EnumNameTypeConverter
    {
        public MaxPoolSizeBehaviorTypeConverter() : base(typeof(CommonMaxPoolSizeBehavior))
        {
        }
    }
}
