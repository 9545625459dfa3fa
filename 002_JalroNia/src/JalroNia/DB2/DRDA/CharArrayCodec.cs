/*
 * Reads and skips columns through LengthPrefixedCodec, and sends char[] or string parameters as
 * VARCHAR by passing their description to StringParamCodec.
 */
namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;

    internal class CharArrayCodec : ValueHandler
    {
        internal static ValueHandler Instance = new CharArrayCodec();

        private CharArrayCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            LengthPrefixedCodec.Instance.ReadValue(column, resultSet);
        }

        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            LengthPrefixedCodec.Instance.WriteValue(column, resultSet);
        }

        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            if (parameter.TypeInfo == null)
            {
                parameter.TypeInfo = new ParamTypeInfo(parameter);
            }
            // The type is forced to VarChar and the handler swapped before delegating.
            // StringParamCodec therefore sees a VarChar declaration, and it may still promote it
            // and change Handler again.
            parameter.TypeInfo.DbType = DB2DbType.VarChar;
            parameter.Handler = StringParamCodec.Instance;
            parameter.Handler.WriteParameter(parameter, request);
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            // The value is written without a length prefix, unlike StringParamCodec.ReadParameter.
            if (parameter.ValueInternal is char[])
            {
                request.Binder.WriteCharArray(parameter.GetCharsValue());
            }
            else
            {
                request.Binder.WriteString(parameter.GetStringValue());
            }
        }
    }
}
