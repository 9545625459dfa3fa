namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    /// <summary>
    /// Nullable fixed-width double-byte text: indicator byte, then column.Offset characters of two
    /// bytes each. Graphic parameters are sent this way, blank-padded to their width in the
    /// client's double-byte encoding.
    /// </summary>
    internal class NullableGraphicCodec : ValueHandler
    {
        internal static ValueHandler Instance = new NullableGraphicCodec();

        private NullableGraphicCodec()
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
            column.IsResolved = CodecUtil.IsNullIndicator(resultSet.Buffer.ReadByte());
            resultSet.EndRead();
            if (!column.IsResolved)
            {
                GraphicCodec.Instance.ReadValue(column, resultSet);
            }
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
                GraphicCodec.Instance.WriteValue(column, resultSet);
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
            int width = parameter.SizeInternal;
            object value = parameter.ValueInternal;
            if ((value != null) && !(value is DBNull))
            {
                string text = (value is char[]) ? new string((char[])value) : value.ToString();
                // The width is the parameter's size, or the text's length when no size is given;
                // the text is cut or blank-padded to it.
                if (width <= 0)
                {
                    width = text.Length;
                }
                parameter.ValueInternal = (text.Length > width) ? text.Substring(0, width) : text.PadRight(width);
            }
            typeInfo.Descriptor = (DescriptorType)(short)DRDAUtil.DB2DbType2DrdaType(typeInfo.DbType, true);
            typeInfo.Length = (width > 0) ? width : 1;
            typeInfo.DataLength = typeInfo.Length;
            typeInfo.Scale = 0;
            typeInfo.IsVariableLength = false;
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            request.Binder.WriteStringWithEncoding(parameter.GetStringValue(), parameter.EncodingInternal);
        }
    }
}
