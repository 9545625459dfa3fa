namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    /// <summary>
    /// Handles a fixed 26-byte value: reads or skips exactly 0x1a bytes per row, and sends
    /// parameters the same way TimestampCodec does.
    /// </summary>
    internal class FixedLength26Codec : ValueHandler
    {
        internal static ValueHandler Instance = new FixedLength26Codec();

        private FixedLength26Codec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            column.ByteCount = 0x1a;
            // Fast path: the whole 26-byte value sits in the current row buffer, so it is copied
            // directly and the three cursors advance together by 26.
            if (resultSet.bvj >= 0x1a)
            {
                column.RawData = resultSet.ah;
                column.ByteOffset = resultSet.ai;
                Array.Copy(resultSet.bvl, resultSet.bvk, column.RawData, column.ByteOffset, 0x1a);
                resultSet.ai += 0x1a;
                resultSet.bvj -= 0x1a;
                resultSet.bvk += 0x1a;
            }
            else
            {
                // Slow path: the value may span buffers, so h() and c() bracket a read through
                // resultSet.Buffer, and f() is asked for more data when fewer than 26 bytes
                // remain.
                resultSet.h();
                if (resultSet.Buffer.t() < 0x1a)
                {
                    resultSet.f(0x1a);
                }
                column.RawData = resultSet.ah;
                column.ByteOffset = resultSet.ai;
                resultSet.ai += resultSet.Buffer.a(column.RawData, column.ByteOffset, 0x1a, true);
                resultSet.c();
            }
        }

        /// <summary>
        /// Skips the value without copying it; the cursor moves by the same 26 bytes ReadValue
        /// would consume, so later columns stay aligned.
        /// </summary>
        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (resultSet.bvj >= 0x1a)
            {
                resultSet.bvj -= 0x1a;
                resultSet.bvk += 0x1a;
            }
            else
            {
                resultSet.h();
                if (resultSet.Buffer.t() < 0x1a)
                {
                    resultSet.f(0x1a);
                }
                resultSet.Buffer.a(0x1a);
                resultSet.c();
            }
        }

        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            TimestampCodec.Instance.WriteParameter(parameter, request);
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            TimestampCodec.Instance.ReadParameter(parameter, request);
        }
    }
}
