/*
 * Reads and skips columns through LengthPrefixedCodec, describes binary parameters as VARBINARY
 * through BinaryParamCodec, and writes their bytes with no length prefix.
 */
namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;

    internal class VarBinaryCodec : ValueHandler
    {
        internal static ValueHandler Instance = new VarBinaryCodec();

        private VarBinaryCodec()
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
            // Type and handler are replaced before delegating, so BinaryParamCodec sees VarBinary
            // and may still promote it and swap Handler again.
            parameter.TypeInfo.DbType = DB2DbType.VarBinary;
            parameter.Handler = BinaryParamCodec.Instance;
            parameter.Handler.WriteParameter(parameter, request);
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            // Unlike BinaryParamCodec.ReadParameter, no Int16 length goes in front of the bytes.
            request.Binder.WriteBytes(parameter.GetBytesValue());
        }
    }
}
