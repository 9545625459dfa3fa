namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    /// <summary>
    /// Nullable double-byte text: indicator byte, a 2-byte big-endian length in characters, then
    /// twice that many data bytes. Parameters of type VarGraphic and LongVarGraphic are sent this
    /// way, in the client's double-byte encoding.
    /// </summary>
    internal class NullableVarGraphicCodec : ValueHandler
    {
        internal static ValueHandler Instance = new NullableVarGraphicCodec();

        private NullableVarGraphicCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            column.IsDirty = false;
            resultSet.BeginRead();
            if (resultSet.Buffer.AvailableBytes() < 1)
            {
                resultSet.Fill(1);
            }
            if (CodecUtil.IsNullIndicator(resultSet.Buffer.ReadByte()))
            {
                column.IsResolved = true;
                resultSet.EndRead();
                return;
            }
            column.IsResolved = false;
            resultSet.EndRead();
            DbClobCodec.Instance.ReadValue(column, resultSet);
        }

        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            resultSet.BeginRead();
            if (resultSet.Buffer.AvailableBytes() < 1)
            {
                resultSet.Fill(1);
            }
            column.IsResolved = CodecUtil.IsNullIndicator(resultSet.Buffer.ReadByte());
            resultSet.EndRead();
            if (!column.IsResolved)
            {
                DbClobCodec.Instance.WriteValue(column, resultSet);
            }
        }

        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            ParamTypeInfo typeInfo = parameter.TypeInfo;
            if (typeInfo == null)
            {
                parameter.TypeInfo = typeInfo = new ParamTypeInfo(parameter);
            }
            parameter.EncodingInternal = request.Session.ClientDBCSEncoding;
            int charCount = 0;
            object value = parameter.ValueInternal;
            if ((value != null) && !(value is DBNull))
            {
                string text = (value is char[]) ? new string((char[])value) : value.ToString();
                // A positive parameter size smaller than the text truncates it in characters.
                if ((parameter.SizeInternal > 0) && (parameter.SizeInternal < text.Length))
                {
                    text = text.Substring(0, parameter.SizeInternal);
                }
                parameter.ValueInternal = text;
                charCount = text.Length;
            }
            typeInfo.Descriptor = (DescriptorType)(short)DRDAUtil.DB2DbType2DrdaType(typeInfo.DbType, true);
            typeInfo.Length = CodecUtil.GetMaxLength(typeInfo.DbType, request.Session);
            typeInfo.DataLength = charCount;
            typeInfo.Scale = 0;
            typeInfo.IsVariableLength = true;
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            string text = parameter.GetStringValue();
            request.Binder.WriteInt16((short)text.Length);
            request.Binder.WriteStringWithEncoding(text, parameter.EncodingInternal);
        }
    }
}
