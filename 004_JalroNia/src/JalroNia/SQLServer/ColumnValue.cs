/*
 * Decodes SQL Server column values from a TDS reader and hands them out through typed getters.
 * Each column type is a ColumnType2 subclass with one shared static Instance. Its ReadFrom parses
 * the wire form into the owning ColumnValue's storage: isNull, the overlapping scalarValue union,
 * stringValue, or the base reader's CurrentValue, Column and Buffer. Its ReadValue boxes that
 * value back. ColumnValue routes GetValue, the typed getters and GetString through its ColumnType
 * field, and GetChars and GetBytes branch on Kind to stream large values. Size, precision and
 * scale sentinels in the type are swapped for per-column numbers kept on the base reader.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Sql;
using System.Data.SqlTypes;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Data.SqlClient;
using System.Collections.Generic;
using MiviTra.Common;
using JalroNia.SQLServer.Tds;

namespace JalroNia.SQLServer
{
	internal sealed partial class ColumnValue : JalroNia.SQLServer.Tds.TdsValueReader
	{
		/// <summary>
		/// Strategy base for one column type. Row data is written into the ColumnValue argument
		/// rather than into the type object, which is why each subclass can expose a single static
		/// Instance shared by every column of that type. Size -1 and -2, Precision 255 and Scale -1
		/// act as sentinels that ColumnSize, NumericPrecision and NumericScale replace with
		/// per-column values.
		/// </summary>
		internal abstract class ColumnType2
		{
			internal SQLServerDbType SqlType;
			internal System.Type ClrType;
			internal int Size;
			internal byte Precision;
			internal short Scale;
			internal string TypeName = string.Empty;
			/// <summary>
			/// Tells the typed getters which ValueUnion member holds the value so they can skip
			/// boxing, and tells GetChars and GetBytes when to stream from Column (TextLob) or
			/// Buffer (StreamLob).
			/// </summary>
			internal ColumnValue.ValueKind Kind;
			/// <summary>
			/// Returns the stored value boxed. Nullable variants return DBNull.Value when isNull is
			/// set; the non-nullable variants never look at isNull.
			/// </summary>
			internal abstract object ReadValue(ColumnValue p0);
			/// <summary>
			/// Consumes exactly this column's bytes from the reader and stores the result on the
			/// ColumnValue, so calls must follow column order within a row.
			/// </summary>
			internal abstract void ReadFrom(ColumnValue p0, JalroNia.SQLServer.Tds.TdsReader p1);
			/// <summary>
			/// Picks the text form by the boxed value's runtime type. Strings pass through, and
			/// byte arrays get a "0x" prefix followed by HexConverter.a over their full length.
			/// DBNull throws InvalidCastException, and anything else uses ToString, which follows
			/// the current culture for numbers.
			/// </summary>
			internal virtual string ToDisplayString(ColumnValue fp)
			{
				string fq;
				object fr = this.ReadValue(fp);
				System.Type fs = fr.GetType();
				if ((object)fs == (object)typeof(string))
				{
					fq = (string)fr;
				}
				else
				{
					if ((object)fs == (object)typeof(byte[]))
					{
						byte[] fu = (byte[])fr;
						fq = "0x" + HexConverter.a(fu, fu.Length);
					}
					else
					{
						if ((object)fs == (object)typeof(System.DBNull))
						{
							throw MiviTra.Common.ExceptionFactory.CreateInvalidCastException();
						}
						fq = fr.ToString();
					}
				}
				return fq;
			}
		}
		/// <summary>
		/// Metadata shared by the two tinyint readers. They differ only in whether a length byte
		/// precedes the value.
		/// </summary>
		internal abstract class TinyIntBase : ColumnValue.ColumnType2
		{
			protected TinyIntBase()
			{
				this.Kind = ColumnValue.ValueKind.Byte;
				this.SqlType = SQLServerDbType.TinyInt;
				this.ClrType = typeof(byte);
				this.TypeName = "tinyint";
				this.Precision = 3;
				this.Size = 1;
			}
		}
		internal sealed class TinyIntValue : ColumnValue.TinyIntBase
		{
			/// <summary>
			/// The constructor is private, so this is the only instance; every tinyint column
			/// points at it.
			/// </summary>
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.TinyIntValue();
			private TinyIntValue()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				return fp.scalarValue.ByteValue;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Non-nullable form: the value comes straight from t() with no length prefix, and
				// isNull is left as it was.
				fp.scalarValue.ByteValue = fq.t();
			}
		}
		internal sealed class NullableTinyInt : ColumnValue.TinyIntBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.NullableTinyInt();
			private NullableTinyInt()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				if (fp.isNull)
				{
					return System.DBNull.Value;
				}
				return fp.scalarValue.ByteValue;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Nullable form. The first byte is a length: zero means NULL and nothing else is
				// consumed. Any other value is followed by the tinyint itself, read by a second
				// t() call.
				byte fr = fq.t();
				if (fr == 0)
				{
					// The early return leaves scalarValue holding whatever the previous row
					// stored; ReadValue hides it by checking isNull first.
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				fp.scalarValue.ByteValue = fq.t();
			}
		}
		/// <summary>
		/// Smallint metadata: a 2-byte value with precision 5. The boxed value is a short, so only
		/// GetInt16 can unbox it.
		/// </summary>
		internal abstract class SmallIntBase : ColumnValue.ColumnType2
		{
			protected SmallIntBase()
			{
				this.Kind = ColumnValue.ValueKind.Int16;
				this.SqlType = SQLServerDbType.SmallInt;
				this.ClrType = typeof(short);
				this.TypeName = "smallint";
				this.Precision = 5;
				this.Size = 2;
			}
		}
		internal sealed class SmallIntValue : ColumnValue.SmallIntBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.SmallIntValue();
			private SmallIntValue()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				return fp.scalarValue.Int16Value;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Non-nullable smallint: i() supplies the value directly.
				fp.scalarValue.Int16Value = fq.i();
			}
		}
		internal sealed class NullableSmallInt : ColumnValue.SmallIntBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.NullableSmallInt();
			private NullableSmallInt()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				if (fp.isNull)
				{
					return System.DBNull.Value;
				}
				return fp.scalarValue.Int16Value;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Same length-byte rule as the nullable tinyint: zero marks NULL, otherwise i()
				// supplies the value.
				byte fr = fq.t();
				if (fr == 0)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				fp.scalarValue.Int16Value = fq.i();
			}
		}
		/// <summary>
		/// Int metadata: 4 bytes, precision 10, boxed as int.
		/// </summary>
		internal abstract class IntBase : ColumnValue.ColumnType2
		{
			protected IntBase()
			{
				this.Kind = ColumnValue.ValueKind.Int32;
				this.SqlType = SQLServerDbType.Int;
				this.ClrType = typeof(int);
				this.TypeName = "int";
				this.Precision = 10;
				this.Size = 4;
			}
		}
		internal sealed class IntValue : ColumnValue.IntBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.IntValue();
			private IntValue()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				return fp.scalarValue.Int32Value;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// d() supplies the value; the same call also reads smallmoney raw amounts and
				// datetime day and tick counts further down.
				fp.scalarValue.Int32Value = fq.d();
			}
		}
		internal sealed class NullableInt : ColumnValue.IntBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.NullableInt();
			private NullableInt()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				if (fp.isNull)
				{
					return System.DBNull.Value;
				}
				return fp.scalarValue.Int32Value;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Nullable int: a zero length byte means NULL; otherwise d() reads the value.
				byte fr = fq.t();
				if (fr == 0)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				fp.scalarValue.Int32Value = fq.d();
			}
		}
		/// <summary>
		/// Bigint metadata: 8 bytes, precision 19, boxed as long.
		/// </summary>
		internal abstract class BigIntBase : ColumnValue.ColumnType2
		{
			protected BigIntBase()
			{
				this.Kind = ColumnValue.ValueKind.Int64;
				this.SqlType = SQLServerDbType.BigInt;
				this.ClrType = typeof(long);
				this.TypeName = "bigint";
				this.Precision = 19;
				this.Size = 8;
			}
		}
		internal sealed class BigIntValue : ColumnValue.BigIntBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.BigIntValue();
			private BigIntValue()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				return fp.scalarValue.Int64Value;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// e() supplies the value. MaxBase also calls e(), there for its length prefix.
				fp.scalarValue.Int64Value = fq.e();
			}
		}
		internal sealed class NullableBigInt : ColumnValue.BigIntBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.NullableBigInt();
			private NullableBigInt()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				if (fp.isNull)
				{
					return System.DBNull.Value;
				}
				return fp.scalarValue.Int64Value;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Nullable bigint follows the same zero-length-means-NULL rule before calling e().
				byte fr = fq.t();
				if (fr == 0)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				fp.scalarValue.Int64Value = fq.e();
			}
		}
		/// <summary>
		/// Real metadata. The value is boxed as float, so GetDouble on a real column fails the
		/// unboxing cast instead of widening.
		/// </summary>
		internal abstract class RealBase : ColumnValue.ColumnType2
		{
			protected RealBase()
			{
				this.Kind = ColumnValue.ValueKind.Single;
				this.SqlType = SQLServerDbType.Real;
				this.ClrType = typeof(float);
				this.TypeName = "real";
				this.Precision = 7;
				this.Size = 4;
			}
		}
		internal sealed class RealValue : ColumnValue.RealBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.RealValue();
			private RealValue()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				return fp.scalarValue.SingleValue;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// v() supplies the single-precision value.
				fp.scalarValue.SingleValue = fq.v();
			}
		}
		internal sealed class NullableReal : ColumnValue.RealBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.NullableReal();
			private NullableReal()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				if (fp.isNull)
				{
					return System.DBNull.Value;
				}
				return fp.scalarValue.SingleValue;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				byte fr = fq.t();
				if (fr == 0)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				fp.scalarValue.SingleValue = fq.v();
			}
		}
		/// <summary>
		/// Float metadata maps to double with Kind Double, which is what GetDouble's fast path
		/// expects.
		/// </summary>
		internal abstract class FloatBase : ColumnValue.ColumnType2
		{
			protected FloatBase()
			{
				this.Kind = ColumnValue.ValueKind.Double;
				this.SqlType = SQLServerDbType.Float;
				this.ClrType = typeof(double);
				this.TypeName = "float";
				this.Precision = 15;
				this.Size = 8;
			}
		}
		internal sealed class FloatValue : ColumnValue.FloatBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.FloatValue();
			private FloatValue()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				return fp.scalarValue.DoubleValue;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// g() supplies the double.
				fp.scalarValue.DoubleValue = fq.g();
			}
		}
		internal sealed class NullableFloat : ColumnValue.FloatBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.NullableFloat();
			private NullableFloat()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				if (fp.isNull)
				{
					return System.DBNull.Value;
				}
				return fp.scalarValue.DoubleValue;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				byte fr = fq.t();
				if (fr == 0)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				fp.scalarValue.DoubleValue = fq.g();
			}
		}
		/// <summary>
		/// Smallmoney uses Kind Decimal, so GetDecimal reads it straight from the union even though
		/// it arrives as an integer.
		/// </summary>
		internal abstract class SmallMoneyBase : ColumnValue.ColumnType2
		{
			protected SmallMoneyBase()
			{
				this.Kind = ColumnValue.ValueKind.Decimal;
				this.SqlType = SQLServerDbType.SmallMoney;
				this.ClrType = typeof(decimal);
				this.TypeName = "smallmoney";
				this.Precision = 10;
				this.Scale = 4;
				this.Size = 4;
			}
		}
		internal sealed class SmallMoneyValue : ColumnValue.SmallMoneyBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.SmallMoneyValue();
			private SmallMoneyValue()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				return fp.scalarValue.DecimalValue;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// The raw int counts ten-thousandths. It is multiplied by the decimal 0.0001
				// (mantissa 1, scale 4), so 123456 becomes 12.3456 and -5 becomes -0.0005.
				int fr = fq.d();
				fp.scalarValue.DecimalValue = decimal.Multiply(new decimal(fr), new decimal(1, 0, 0, false, 4));
			}
		}
		internal sealed class NullableSmallMoney : ColumnValue.SmallMoneyBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.NullableSmallMoney();
			private NullableSmallMoney()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				if (fp.isNull)
				{
					return System.DBNull.Value;
				}
				return fp.scalarValue.DecimalValue;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Nullable smallmoney: a zero length byte means NULL; otherwise the same scaling
				// as the non-nullable form is applied.
				byte fr = fq.t();
				if (fr == 0)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				int fs = fq.d();
				fp.scalarValue.DecimalValue = decimal.Multiply(new decimal(fs), new decimal(1, 0, 0, false, 4));
			}
		}
		/// <summary>
		/// Money metadata: 8 bytes, precision 19, scale 4.
		/// </summary>
		internal abstract class MoneyBase : ColumnValue.ColumnType2
		{
			protected MoneyBase()
			{
				this.Kind = ColumnValue.ValueKind.Decimal;
				this.SqlType = SQLServerDbType.Money;
				this.ClrType = typeof(decimal);
				this.TypeName = "money";
				this.Precision = 19;
				this.Scale = 4;
				this.Size = 8;
			}
			/// <summary>
			/// Scales the long from f() by 0.0001, so 1234567890123 becomes 123456789.0123. Any
			/// long fits in decimal's 96-bit mantissa, so the product keeps all four fractional
			/// digits.
			/// </summary>
			protected static decimal ReadMoney(JalroNia.SQLServer.Tds.TdsReader fp)
			{
				long fq = fp.f();
				return decimal.Multiply(new decimal(fq), new decimal(1, 0, 0, false, 4));
			}
		}
		internal sealed class MoneyValue : ColumnValue.MoneyBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.MoneyValue();
			private MoneyValue()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				return fp.scalarValue.DecimalValue;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Shares ReadMoney with the nullable variant so both scale identically.
				fp.scalarValue.DecimalValue = JalroNia.SQLServer.ColumnValue.MoneyBase.ReadMoney(fq);
			}
		}
		internal sealed class NullableMoney : ColumnValue.MoneyBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.NullableMoney();
			private NullableMoney()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				if (fp.isNull)
				{
					return System.DBNull.Value;
				}
				return fp.scalarValue.DecimalValue;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				byte fr = fq.t();
				if (fr == 0)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				fp.scalarValue.DecimalValue = JalroNia.SQLServer.ColumnValue.MoneyBase.ReadMoney(fq);
			}
		}
		/// <summary>
		/// Decimal and numeric share this reader and differ only in SqlType and TypeName. Precision
		/// 255 and Scale -1 and Size -1 are placeholders, since the real values vary per column.
		/// </summary>
		internal abstract class DecimalBase : ColumnValue.ColumnType2
		{
			protected DecimalBase()
			{
				this.Kind = ColumnValue.ValueKind.Decimal;
				this.ClrType = typeof(decimal);
				this.Precision = 255;
				this.Scale = -1;
				this.Size = -1;
			}
			internal override object ReadValue(ColumnValue fp)
			{
				if (fp.isNull)
				{
					return System.DBNull.Value;
				}
				return fp.scalarValue.DecimalValue;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// There is only a nullable form. A zero length byte means NULL; otherwise the
				// length and the column's scale, taken from ParameterOrdinal and cast to byte, are
				// passed to a(). The result is stored as a decimal.
				int fr = fq.t();
				if (fr == 0)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				fp.scalarValue.DecimalValue = fq.a(fr, (byte)fp.ParameterOrdinal);
			}
		}
		internal sealed class DecimalValue : ColumnValue.DecimalBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.DecimalValue();
			private DecimalValue()
			{
				this.SqlType = SQLServerDbType.Decimal;
				this.TypeName = "decimal";
			}
		}
		internal sealed class NumericValue : ColumnValue.DecimalBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.NumericValue();
			private NumericValue()
			{
				this.SqlType = SQLServerDbType.Numeric;
				this.TypeName = "numeric";
			}
		}
		/// <summary>
		/// Bit metadata sets no precision, so NumericPrecision reports 0 for bit columns.
		/// </summary>
		internal abstract class BitBase : ColumnValue.ColumnType2
		{
			protected BitBase()
			{
				this.Kind = ColumnValue.ValueKind.Boolean;
				this.SqlType = SQLServerDbType.Bit;
				this.ClrType = typeof(bool);
				this.TypeName = "bit";
				this.Size = 1;
			}
		}
		internal sealed class BitValue : ColumnValue.BitBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.BitValue();
			private BitValue()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				return fp.scalarValue.BoolValue;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Any nonzero value from c() counts as true; only zero yields false.
				fp.scalarValue.BoolValue = ((int)fq.c() != 0);
			}
		}
		internal sealed class NullableBit : ColumnValue.BitBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.NullableBit();
			private NullableBit()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				if (fp.isNull)
				{
					return System.DBNull.Value;
				}
				return fp.scalarValue.BoolValue;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Nullable bit: a zero length byte means NULL, otherwise the same nonzero test
				// applies.
				byte fr = fq.t();
				if (fr == 0)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				fp.scalarValue.BoolValue = ((int)fq.c() != 0);
			}
		}
		/// <summary>
		/// Smalldatetime metadata: precision 16, scale 0, Kind DateTime. GetDateTime therefore
		/// reads it from the union just as it does for datetime.
		/// </summary>
		internal abstract class SmallDateTimeBase : ColumnValue.ColumnType2
		{
			protected SmallDateTimeBase()
			{
				this.Kind = ColumnValue.ValueKind.DateTime;
				this.SqlType = SQLServerDbType.SmallDateTime;
				this.ClrType = typeof(System.DateTime);
				this.TypeName = "smalldatetime";
				this.Precision = 16;
				this.Scale = 0;
				this.Size = 4;
			}
			/// <summary>
			/// Reads two values with k(): whole days after 1900-01-01, then minutes after midnight.
			/// For example, 1 and 90 give 1900-01-02 01:30. AddDays and AddMinutes throw
			/// ArgumentOutOfRangeException if the result leaves DateTime's range.
			/// </summary>
			protected System.DateTime ReadSmallDateTime(JalroNia.SQLServer.Tds.TdsReader fp)
			{
				int fq = fp.k();
				int fr = fp.k();
				System.DateTime fs = new System.DateTime(1900, 1, 1);
				fs = fs.AddDays((double)fq);
				return fs.AddMinutes((double)fr);
			}
			/// <summary>
			/// Formats with the invariant culture to whole seconds, so 1 and 90 render as
			/// "1900-01-02 01:30:00" whatever the thread culture. It reads the union directly
			/// instead of calling ReadValue.
			/// </summary>
			internal override string ToDisplayString(ColumnValue fp)
			{
				if (fp.isNull)
				{
					throw MiviTra.Common.ExceptionFactory.CreateInvalidCastException();
				}
				return fp.scalarValue.DateTimeValue.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		internal sealed class SmallDateTimeValue : ColumnValue.SmallDateTimeBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.SmallDateTimeValue();
			private SmallDateTimeValue()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				return fp.scalarValue.DateTimeValue;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Non-nullable smalldatetime decodes through the shared base helper with no length
				// prefix.
				fp.scalarValue.DateTimeValue = this.ReadSmallDateTime(fq);
			}
		}
		internal sealed class NullableSmallDateTime : ColumnValue.SmallDateTimeBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.NullableSmallDateTime();
			private NullableSmallDateTime()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				if (fp.isNull)
				{
					return System.DBNull.Value;
				}
				return fp.scalarValue.DateTimeValue;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Nullable smalldatetime: a zero length byte means NULL; otherwise the shared
				// helper decodes the two parts.
				byte fr = fq.t();
				if (fr == 0)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				fp.scalarValue.DateTimeValue = this.ReadSmallDateTime(fq);
			}
		}
		/// <summary>
		/// Datetime metadata: precision 23 and scale 3, matching the millisecond text form used by
		/// ToDisplayString.
		/// </summary>
		internal abstract class DateTimeBase : ColumnValue.ColumnType2
		{
			protected DateTimeBase()
			{
				this.Kind = ColumnValue.ValueKind.DateTime;
				this.SqlType = SQLServerDbType.DateTime;
				this.ClrType = typeof(System.DateTime);
				this.TypeName = "datetime";
				this.Precision = 23;
				this.Scale = 3;
				this.Size = 8;
			}
			/// <summary>
			/// Reads days after 1900-01-01, then a time count in three-hundredths of a second,
			/// converted to milliseconds as count*1000/300. For example, 45000 becomes 150000 ms,
			/// i.e. 00:02:30, and a count of 1 is about 3.33 ms.
			/// </summary>
			protected static System.DateTime ReadDateTime(JalroNia.SQLServer.Tds.TdsReader fp)
			{
				int fq = fp.d();
				int fr = fp.d();
				System.DateTime fs = new System.DateTime(1900, 1, 1);
				fs = fs.AddDays((double)fq);
				return fs.AddMilliseconds((double)fr * 1000 / 300);
			}
			internal override string ToDisplayString(ColumnValue fp)
			{
				if (fp.isNull)
				{
					throw MiviTra.Common.ExceptionFactory.CreateInvalidCastException();
				}
				// Prints milliseconds with the invariant culture, e.g. "1900-01-01 00:02:30.000".
				return fp.scalarValue.DateTimeValue.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		internal sealed class DateTimeValue : ColumnValue.DateTimeBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.DateTimeValue();
			private DateTimeValue()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				return fp.scalarValue.DateTimeValue;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Non-nullable datetime decodes directly through the static helper.
				fp.scalarValue.DateTimeValue = JalroNia.SQLServer.ColumnValue.DateTimeBase.ReadDateTime(fq);
			}
		}
		internal sealed class NullableDateTime : ColumnValue.DateTimeBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.NullableDateTime();
			private NullableDateTime()
			{
			}
			internal override object ReadValue(ColumnValue fp)
			{
				if (fp.isNull)
				{
					return System.DBNull.Value;
				}
				return fp.scalarValue.DateTimeValue;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Nullable datetime: a zero length byte means NULL; otherwise both parts are read.
				byte fr = fq.t();
				if (fr == 0)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				fp.scalarValue.DateTimeValue = JalroNia.SQLServer.ColumnValue.DateTimeBase.ReadDateTime(fq);
			}
		}
		/// <summary>
		/// Strings live in stringValue. Size -1 makes ColumnSize fall back to ColumnIndex; the
		/// nchar and nvarchar readers override Size with -2 so that value is halved.
		/// </summary>
		internal abstract class StringBase : ColumnValue.ColumnType2
		{
			protected StringBase()
			{
				this.Kind = ColumnValue.ValueKind.String;
				this.Size = -1;
				this.ClrType = typeof(string);
			}
			internal override object ReadValue(ColumnValue fp)
			{
				if (fp.isNull)
				{
					return System.DBNull.Value;
				}
				return fp.stringValue;
			}
			/// <summary>
			/// Returns stored text directly, bypassing the base type switch; NULL still throws
			/// InvalidCastException.
			/// </summary>
			internal override string ToDisplayString(ColumnValue fp)
			{
				if (fp.isNull)
				{
					throw MiviTra.Common.ExceptionFactory.CreateInvalidCastException();
				}
				return fp.stringValue;
			}
		}
		internal sealed class CharValue : ColumnValue.StringBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.CharValue();
			private CharValue()
			{
				this.SqlType = SQLServerDbType.Char;
				this.TypeName = "char";
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Length comes from c(), and -1 marks NULL. Any other length is decoded with the
				// column's Encoding.
				int fr = fq.c();
				if (fr == -1)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				string fs = fq.a(fr, fp.Encoding);
				// Pads with spaces up to ColumnIndex so fixed-width values come back at full
				// width. For example, ColumnIndex 10 and decoded "abc" give "abc" followed by 7
				// spaces; longer text is left as is.
				if (fs.Length < fp.ColumnIndex)
				{
					fs = fs.PadRight(fp.ColumnIndex, ' ');
				}
				fp.stringValue = fs;
			}
		}
		internal sealed class CharValueLong : ColumnValue.StringBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.CharValueLong();
			private CharValueLong()
			{
				this.SqlType = SQLServerDbType.Char;
				this.TypeName = "char";
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Same as CharValue, but the length prefix comes from i() instead of c().
				int fr = fq.i();
				if (fr == -1)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				string fs = fq.a(fr, fp.Encoding);
				if (fs.Length < fp.ColumnIndex)
				{
					fs = fs.PadRight(fp.ColumnIndex, ' ');
				}
				fp.stringValue = fs;
			}
		}
		internal sealed class NCharValue : ColumnValue.StringBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.NCharValue();
			private NCharValue()
			{
				this.SqlType = SQLServerDbType.NChar;
				this.TypeName = "nchar";
				this.Size = -2;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Length from i(), -1 is NULL, and the text is decoded by d(fr) without the column
				// Encoding.
				int fr = fq.i();
				if (fr == -1)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				string fs = fq.d(fr);
				// ColumnIndex is halved before padding, so ColumnIndex 20 pads the text to 10
				// characters.
				int ft = fp.ColumnIndex / 2;
				if (fs.Length < ft)
				{
					fs = fs.PadRight(ft, ' ');
				}
				fp.stringValue = fs;
			}
		}
		internal sealed class VarCharValue : ColumnValue.StringBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.VarCharValue();
			private VarCharValue()
			{
				this.SqlType = SQLServerDbType.VarChar;
				this.TypeName = "varchar";
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Varchar keeps the decoded text exactly, with no padding. A zero length is an
				// empty string, not NULL.
				int fr = fq.c();
				if (fr == -1)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				string fs = fq.a(fr, fp.Encoding);
				fp.stringValue = fs;
			}
		}
		internal sealed class VarCharLongValue : ColumnValue.StringBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.VarCharLongValue();
			private VarCharLongValue()
			{
				this.SqlType = SQLServerDbType.VarChar;
				this.TypeName = "varchar";
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Same as VarCharValue, but the length prefix is read with i().
				int fr = fq.i();
				if (fr == -1)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				string fs = fq.a(fr, fp.Encoding);
				fp.stringValue = fs;
			}
		}
		internal sealed class NVarCharValue : ColumnValue.StringBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.NVarCharValue();
			private NVarCharValue()
			{
				this.SqlType = SQLServerDbType.NVarChar;
				this.TypeName = "nvarchar";
				this.Size = -2;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Nvarchar: length from i() and text from d(fr), with no padding, unlike
				// NCharValue.
				int fr = fq.i();
				if (fr == -1)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				string fs = fq.d(fr);
				fp.stringValue = fs;
			}
		}
		/// <summary>
		/// Binary-like values are kept as objects in the base CurrentValue. They render as hex
		/// through the inherited ToDisplayString.
		/// </summary>
		internal abstract class BinaryBase : ColumnValue.ColumnType2
		{
			protected BinaryBase()
			{
				this.Kind = ColumnValue.ValueKind.Binary;
				this.Size = -1;
				this.Precision = 0;
				this.Scale = 0;
				this.ClrType = typeof(byte[]);
			}
			internal override object ReadValue(ColumnValue fp)
			{
				if (fp.isNull)
				{
					return System.DBNull.Value;
				}
				return fp.CurrentValue;
			}
		}
		internal abstract class FixedBinaryBase : ColumnValue.BinaryBase
		{
			/// <summary>
			/// Shared by binary and timestamp. The array is sized to ColumnIndex and only the first
			/// fr bytes are filled, so ColumnIndex 8 with 5 bytes sent leaves 3 trailing zero
			/// bytes.
			/// </summary>
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				int fr = fq.c();
				if (fr == -1)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				byte[] fs = new byte[fp.ColumnIndex];
				fq.a(fs, 0, fr);
				fp.CurrentValue = fs;
			}
		}
		internal sealed class BinaryValue : ColumnValue.FixedBinaryBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.BinaryValue();
			private BinaryValue()
			{
				this.SqlType = SQLServerDbType.Binary;
				this.TypeName = "binary";
			}
		}
		internal sealed class TimestampValue : ColumnValue.FixedBinaryBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.TimestampValue();
			private TimestampValue()
			{
				this.SqlType = SQLServerDbType.Timestamp;
				this.TypeName = "timestamp";
			}
		}
		internal sealed class VarBinaryValue : ColumnValue.BinaryBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.VarBinaryValue();
			private VarBinaryValue()
			{
				this.SqlType = SQLServerDbType.VarBinary;
				this.TypeName = "varbinary";
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				int fr = fq.c();
				if (fr == -1)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				// Allocates exactly the sent length. A length of 0 yields an empty array rather
				// than NULL, since only -1 marks NULL.
				byte[] fs = new byte[fr];
				fq.a(fs, 0, fr);
				fp.CurrentValue = fs;
			}
		}
		internal sealed class BinaryLongValue : ColumnValue.BinaryBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.BinaryLongValue();
			private BinaryLongValue()
			{
				this.SqlType = SQLServerDbType.Binary;
				this.TypeName = "binary";
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Length read with i(), then padded to ColumnIndex the same way FixedBinaryBase
				// pads.
				int fr = fq.i();
				if (fr == -1)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				byte[] fs = new byte[fp.ColumnIndex];
				fq.a(fs, 0, fr);
				fp.CurrentValue = fs;
			}
		}
		internal sealed class VarBinaryLongValue : ColumnValue.BinaryBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.VarBinaryLongValue();
			private VarBinaryLongValue()
			{
				this.SqlType = SQLServerDbType.VarBinary;
				this.TypeName = "varbinary";
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Length read with i(); the array is exactly that size, as in VarBinaryValue.
				int fr = fq.i();
				if (fr == -1)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				byte[] fs = new byte[fr];
				fq.a(fs, 0, fr);
				fp.CurrentValue = fs;
			}
		}
		/// <summary>
		/// Uses Kind Binary, so no typed getter has a fast path. GetGuid unboxes the Guid stored in
		/// CurrentValue, and GetString shows Guid.ToString's hyphenated form.
		/// </summary>
		internal sealed class UniqueIdentifierValue : ColumnValue.ColumnType2
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.UniqueIdentifierValue();
			private UniqueIdentifierValue()
			{
				this.Kind = ColumnValue.ValueKind.Binary;
				this.SqlType = SQLServerDbType.UniqueIdentifier;
				this.TypeName = "uniqueidentifier";
				this.Size = 36;
				this.ClrType = typeof(System.Guid);
			}
			internal override object ReadValue(ColumnValue fp)
			{
				if (fp.isNull)
				{
					return System.DBNull.Value;
				}
				return fp.CurrentValue;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				int fr = fq.c();
				if (fr == -1)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
				// The Guid(byte[]) constructor needs exactly 16 bytes and throws ArgumentException
				// for any other length.
				byte[] fs = new byte[fr];
				fq.a(fs, 0, fr);
				fp.CurrentValue = new System.Guid(fs);
			}
		}
		internal sealed class VariantValue : ColumnValue.ColumnType2
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.VariantValue();
			private VariantValue()
			{
				this.Kind = ColumnValue.ValueKind.Binary;
				this.SqlType = SQLServerDbType.Variant;
				this.TypeName = "sql_variant";
				this.Size = 8000;
				this.ClrType = typeof(object);
			}
			internal override object ReadValue(ColumnValue fp)
			{
				if (fp.isNull)
				{
					return System.DBNull.Value;
				}
				// Returns the stored object as is, so despite Kind Binary the value may be of any
				// type; GetString then uses that type's own text form.
				return fp.CurrentValue;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// Parsing is delegated to this ColumnValue's c(), which leaves the result in
				// CurrentValue. A null result is treated as NULL.
				fp.c(fq);
				if (fp.CurrentValue == null)
				{
					fp.isNull = true;
					return;
				}
				fp.isNull = false;
			}
		}
		/// <summary>
		/// Text, ntext and image share this reader. Kind TextLob routes GetChars and GetBytes to
		/// Column instead of a materialized value.
		/// </summary>
		internal abstract class TextBase : ColumnValue.ColumnType2
		{
			protected TextBase()
			{
				this.Kind = ColumnValue.ValueKind.TextLob;
			}
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				// isNull is set first, so a zero length, or an exception partway through loading,
				// leaves the column reading as NULL.
				fp.isNull = true;
				// A zero value here means NULL and nothing more is read. Otherwise fr+8 is handed
				// to c() before the flags; for example, 16 passes 24.
				short fr = fq.t();
				if (fr != 0)
				{
					fq.c((int)((short)(fr + 8)));
					fp.Flags = fq.d();
					// The LargeValueBuffer is created on the first non-NULL value and reused for
					// later rows of the same column.
					if (fp.Column == null)
					{
						fp.Column = new JalroNia.SQLServer.Tds.LargeValueBuffer();
					}
					fp.Column.Load(fq, fp.Flags, fp.DataType, fp.Encoding);
					fp.isNull = false;
				}
			}
			internal override object ReadValue(ColumnValue fp)
			{
				if (fp.isNull)
				{
					return System.DBNull.Value;
				}
				// Content comes from Column.GetValue; the subclasses differ only in reported
				// metadata such as ClrType and Size.
				return fp.Column.GetValue();
			}
		}
		internal sealed class TextValue : ColumnValue.TextBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.TextValue();
			private TextValue()
			{
				this.ClrType = typeof(string);
				this.SqlType = SQLServerDbType.Text;
				this.TypeName = "text";
				this.Size = 2147483647;
			}
		}
		internal sealed class NTextValue : ColumnValue.TextBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.NTextValue();
			private NTextValue()
			{
				this.ClrType = typeof(string);
				this.SqlType = SQLServerDbType.NText;
				this.TypeName = "ntext";
				this.Size = 1073741823;
			}
		}
		internal sealed class ImageValue : ColumnValue.TextBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.ImageValue();
			private ImageValue()
			{
				this.ClrType = typeof(byte[]);
				this.SqlType = SQLServerDbType.Image;
				this.TypeName = "image";
				this.Size = 2147483647;
			}
		}
		internal abstract class MaxBase : ColumnValue.ColumnType2
		{
			protected MaxBase()
			{
				this.Kind = ColumnValue.ValueKind.StreamLob;
			}
			/// <summary>
			/// Shared by varchar(max), nvarchar(max), varbinary(max) and xml. A length of -1 from
			/// e() means NULL and leaves Buffer untouched.
			/// </summary>
			internal override void ReadFrom(ColumnValue fp, JalroNia.SQLServer.Tds.TdsReader fq)
			{
				long fr = fq.e();
				if (fr == -1)
				{
					fp.isNull = true;
					return;
				}
				// A 2048-sized chunk buffer is created once per column. Later values reuse it
				// after calling its d().
				if (fp.Buffer == null)
				{
					fp.Buffer = new JalroNia.SQLServer.Tds.TdsChunkBuffer(2048);
				}
				else
				{
					fp.Buffer.d();
				}
				// For these two DataType codes, Encoding is switched to UTF-16 before loading. The
				// assignment stays on the column for later rows.
				if ((int)fp.DataType == 231 || (int)fp.DataType == 241)
				{
					fp.Encoding = System.Text.Encoding.Unicode;
				}
				fp.Buffer.a(fq, fp.DataType, fp.Encoding);
				fp.isNull = false;
			}
			internal override object ReadValue(ColumnValue fp)
			{
				if (fp.isNull)
				{
					return System.DBNull.Value;
				}
				// Materializes the whole value from the buffer through b(). Callers wanting pieces
				// should use GetChars or GetBytes instead.
				return fp.Buffer.b();
			}
		}
		internal sealed class VarCharMaxValue : ColumnValue.MaxBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.VarCharMaxValue();
			private VarCharMaxValue()
			{
				this.ClrType = typeof(string);
				this.SqlType = SQLServerDbType.VarCharMax;
				this.TypeName = "varchar(max)";
				this.Size = 2147483647;
			}
		}
		internal sealed class NVarCharMaxValue : ColumnValue.MaxBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.NVarCharMaxValue();
			private NVarCharMaxValue()
			{
				this.ClrType = typeof(string);
				this.SqlType = SQLServerDbType.NVarCharMax;
				this.TypeName = "nvarchar(max)";
				this.Size = 1073741823;
			}
		}
		internal sealed class VarBinaryMaxValue : ColumnValue.MaxBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.VarBinaryMaxValue();
			private VarBinaryMaxValue()
			{
				this.ClrType = typeof(byte[]);
				this.SqlType = SQLServerDbType.VarBinaryMax;
				this.TypeName = "varbinary(max)";
				this.Size = 2147483647;
			}
		}
		internal sealed class XmlValue : ColumnValue.MaxBase
		{
			internal static JalroNia.SQLServer.ColumnValue.ColumnType2 Instance = new ColumnValue.XmlValue();
			private XmlValue()
			{
				this.ClrType = typeof(string);
				this.SqlType = SQLServerDbType.Xml;
				this.TypeName = "xml";
				this.Size = 1073741823;
			}
		}
		/// <summary>
		/// Every member sits at offset 0, so they overlap and the struct is as large as its biggest
		/// member, decimal. Only the member last written by ReadFrom is meaningful, and the
		/// column's Kind says which one it is.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		internal struct ValueUnion
		{
			[FieldOffset(0)] 
			internal bool BoolValue;
			[FieldOffset(0)] 
			internal float SingleValue;
			[FieldOffset(0)] 
			internal double DoubleValue;
			[FieldOffset(0)] 
			internal byte ByteValue;
			[FieldOffset(0)] 
			internal short Int16Value;
			[FieldOffset(0)] 
			internal int Int32Value;
			[FieldOffset(0)] 
			internal long Int64Value;
			[FieldOffset(0)] 
			internal System.DateTime DateTimeValue;
			[FieldOffset(0)] 
			internal decimal DecimalValue;
		}
		/// <summary>
		/// Binary covers byte arrays, Guids and variants, so it never selects a union member.
		/// TextLob and StreamLob select streaming in GetChars and GetBytes.
		/// </summary>
		internal enum ValueKind
		{
			Binary,
			String,
			Boolean,
			Byte,
			Single,
			Double,
			Int16,
			Int32,
			Int64,
			Decimal,
			DateTime,
			TextLob,
			StreamLob
		}
		internal const string RevisionTag = "$Revision:   1.14.3.0  $";
		private string catalogName;
		private string schemaName;
		private string tableName;
		private string baseColumnName;
		private string serverName;
		/// <summary>
		/// Set only by ReadFrom implementations that detect NULL. Non-nullable readers leave it
		/// unchanged.
		/// </summary>
		private bool isNull;
		/// <summary>
		/// Every getter and metadata property below dereferences this, so it must be assigned
		/// before any of them is used.
		/// </summary>
		internal ColumnValue.ColumnType2 ColumnType;
		private ColumnValue.ValueUnion scalarValue;
		private string stringValue;
		internal ColumnValue(SQLServerSession fp) : base(fp)
		{
		}
		internal string BaseCatalogName
		{
			get { return this.catalogName; }
		}
		internal string BaseSchemaName
		{
			get { return this.schemaName; }
		}
		internal string BaseTableName
		{
			get { return this.tableName; }
		}
		internal string ColumnName
		{
			// The column name is taken from the base reader's ProcedureName.
			get { return base.ProcedureName; }
		}
		internal string BaseColumnName
		{
			get { return this.baseColumnName; }
		}
		internal string BaseServerName
		{
			get { return this.serverName; }
		}
		internal int ColumnSize
		{
			get
			{
				// Resolves the type's Size: -1 takes ColumnIndex as is, and -2 halves it. For
				// example, an nvarchar column with ColumnIndex 100 reports 50, and an int column
				// reports 4 regardless.
				int fp = this.ColumnType.Size;
				if (fp == -1)
				{
					fp = base.ColumnIndex;
				}
				else
				{
					if (fp == -2)
					{
						fp = base.ColumnIndex / 2;
					}
				}
				return fp;
			}
		}
		internal byte NumericPrecision
		{
			get
			{
				// 255 appears only in DecimalBase, so decimal and numeric columns take precision
				// from ParameterIndex. Types that never set Precision, such as strings and bit,
				// report 0.
				byte fp = this.ColumnType.Precision;
				if (fp == 255)
				{
					fp = (byte)this.ParameterIndex;
				}
				return fp;
			}
		}
		internal short NumericScale
		{
			get
			{
				// Scale -1 appears only in DecimalBase. The same ParameterOrdinal value is what
				// DecimalBase.ReadFrom passes as the scale.
				short fp = this.ColumnType.Scale;
				if ((int)fp == -1)
				{
					fp = (short)base.ParameterOrdinal;
				}
				return fp;
			}
		}
		internal System.Type FieldType
		{
			get { return this.ColumnType.ClrType; }
		}
		internal bool IsServerGenerated
		{
			// True when Precision has bit 0x10 set, the same bit as IsIdentity, or when Scale has
			// bit 0x08 set.
			get { return ((int)base.Precision & 16) != 0 || ((int)base.Scale & 8) != 0; }
		}
		internal bool AllowDBNull
		{
			// Bit 0x01 of the base Precision field marks a nullable column.
			get { return ((int)base.Precision & 1) != 0; }
		}
		internal ushort RawFlags
		{
			// The base Precision field is exposed whole as a 16-bit flag word.
			get { return (ushort)base.Precision; }
		}
		internal bool IsComputed
		{
			// Bit 0x04 of the base Scale field marks a computed column; IsReadOnly also tests it.
			get { return ((int)base.Scale & 4) != 0; }
		}
		internal bool IsIdentity
		{
			get { return ((int)base.Precision & 16) != 0; }
		}
		internal bool IsHidden
		{
			// Bit 0x10 of the base Scale field.
			get { return ((int)base.Scale & 16) != 0; }
		}
		internal bool IsLegacyLob
		{
			get { return (int)base.DataType == 34 || (int)base.DataType == 35; }
		}
		internal bool IsReadOnly
		{
			// Read-only when neither bit 0x04 nor 0x08 of Precision is set, or when the computed
			// bit is set. For example, Precision 0x01 gives 0x01 & 12 = 0, so the column is
			// read-only.
			get { return ((int)base.Precision & 12) == 0 || ((int)base.Scale & 4) != 0; }
		}
		internal SQLServerDbType ProviderType
		{
			get { return this.ColumnType.SqlType; }
		}
		internal object GetValue()
		{
			// Returns the boxed value, or DBNull.Value for NULL columns whose type checks isNull.
			return this.ColumnType.ReadValue(this);
		}
		internal bool IsNull
		{
			get { return this.isNull; }
		}
		/// <summary>
		/// LOB kinds read directly from Column or Buffer at the given offset, truncated to int.
		/// Every other kind copies out of the materialized string.
		/// </summary>
		internal long GetChars(long fp, char[] fq, int fr, int fs)
		{
			if (this.ColumnType.Kind == ColumnValue.ValueKind.TextLob)
			{
				return base.Column.ReadChars((int)fp, fq, fr, fs);
			}
			if (this.ColumnType.Kind == ColumnValue.ValueKind.StreamLob)
			{
				return base.Buffer.a((int)fp, fq, fr, fs);
			}
			return this.CopyChars(fp, fq, fr, fs);
		}
		private long CopyChars(long fp, char[] fq, int fr, int fs)
		{
			// The cast requires the value to be a string; a NULL column's DBNull fails it with
			// InvalidCastException.
			string ft = (string)this.GetValue();
			if (fq == null)
			{
				// A null destination is a length query: the full string length is returned and
				// nothing is copied.
				fs = ft.Length;
			}
			else
			{
				// An offset equal to the length is allowed and copies 0 characters; only offsets
				// past the end throw.
				if (fp > (long)ft.Length)
				{
					throw MiviTra.Common.ExceptionFactory.CreateBadFieldOffsetException();
				}
				// Clamps the count to what remains. For a 10-character value at offset 7 with 5
				// requested, 3 characters are copied and 3 is returned.
				if (fs > ft.Length - (int)fp)
				{
					fs = ft.Length - (int)fp;
				}
				ft.CopyTo((int)fp, fq, fr, fs);
			}
			return (long)fs;
		}
		/// <summary>
		/// Same dispatch as GetChars, but for bytes. The LOB paths hand the offset, truncated to
		/// int, to Column or Buffer.
		/// </summary>
		internal long GetBytes(long fp, byte[] fq, int fr, int fs)
		{
			if (this.ColumnType.Kind == ColumnValue.ValueKind.TextLob)
			{
				return base.Column.ReadBytes((int)fp, fq, fr, fs);
			}
			if (this.ColumnType.Kind == ColumnValue.ValueKind.StreamLob)
			{
				return base.Buffer.a((int)fp, fq, fr, fs);
			}
			return this.CopyBytes(fp, fq, fr, fs);
		}
		private long CopyBytes(long fp, byte[] fq, int fr, int fs)
		{
			byte[] ft = null;
			// Needs a byte[] value. Guid, variant and DBNull values fail the cast with
			// InvalidCastException.
			ft = (byte[])this.GetValue();
			if (fq == null)
			{
				return (long)ft.Length;
			}
			// As in CopyChars, offset equal to length copies nothing, past it throws, and the
			// count is clamped to the remaining bytes.
			if (fp > (long)ft.Length)
			{
				throw MiviTra.Common.ExceptionFactory.CreateBadFieldOffsetException();
			}
			if (fs > ft.Length - (int)fp)
			{
				fs = ft.Length - (int)fp;
			}
			System.Array.Copy(ft, (int)fp, fq, fr, fs);
			return (long)fs;
		}
		internal decimal GetDecimal()
		{
			// NULL throws InvalidCastException before any read. This check applies to every typed
			// getter below.
			if (this.isNull)
			{
				throw MiviTra.Common.ExceptionFactory.CreateInvalidCastException();
			}
			// Money, smallmoney, decimal and numeric all use Kind Decimal, so they read from the
			// union without boxing.
			if (this.ColumnType.Kind == ColumnValue.ValueKind.Decimal)
			{
				return this.scalarValue.DecimalValue;
			}
			// Other kinds unbox ReadValue's result. Unboxing needs the exact type, so GetDecimal
			// on an int column throws InvalidCastException rather than converting.
			return (decimal)this.ColumnType.ReadValue(this);
		}
		internal double GetDouble()
		{
			if (this.isNull)
			{
				throw MiviTra.Common.ExceptionFactory.CreateInvalidCastException();
			}
			if (this.ColumnType.Kind == ColumnValue.ValueKind.Double)
			{
				return this.scalarValue.DoubleValue;
			}
			// A real column boxes a float, so this unboxing cast fails there; only float columns
			// succeed.
			return (double)this.ColumnType.ReadValue(this);
		}
		internal float GetFloat()
		{
			if (this.isNull)
			{
				throw MiviTra.Common.ExceptionFactory.CreateInvalidCastException();
			}
			if (this.ColumnType.Kind == ColumnValue.ValueKind.Single)
			{
				return this.scalarValue.SingleValue;
			}
			return (float)this.ColumnType.ReadValue(this);
		}
		internal long GetInt64()
		{
			if (this.isNull)
			{
				throw MiviTra.Common.ExceptionFactory.CreateInvalidCastException();
			}
			if (this.ColumnType.Kind == ColumnValue.ValueKind.Int64)
			{
				return this.scalarValue.Int64Value;
			}
			// Only bigint values unbox here. An int column's boxed int is rejected rather than
			// widened.
			return (long)this.ColumnType.ReadValue(this);
		}
		internal int GetInt32()
		{
			if (this.isNull)
			{
				throw MiviTra.Common.ExceptionFactory.CreateInvalidCastException();
			}
			if (this.ColumnType.Kind == ColumnValue.ValueKind.Int32)
			{
				return this.scalarValue.Int32Value;
			}
			// A smallint column boxes a short, which this cast rejects.
			return (int)this.ColumnType.ReadValue(this);
		}
		internal short GetInt16()
		{
			if (this.isNull)
			{
				throw MiviTra.Common.ExceptionFactory.CreateInvalidCastException();
			}
			if (this.ColumnType.Kind == ColumnValue.ValueKind.Int16)
			{
				return this.scalarValue.Int16Value;
			}
			return (short)this.ColumnType.ReadValue(this);
		}
		internal bool GetBoolean()
		{
			if (this.isNull)
			{
				throw MiviTra.Common.ExceptionFactory.CreateInvalidCastException();
			}
			if (this.ColumnType.Kind == ColumnValue.ValueKind.Boolean)
			{
				return this.scalarValue.BoolValue;
			}
			return (bool)this.ColumnType.ReadValue(this);
		}
		internal System.DateTime GetDateTime()
		{
			if (this.isNull)
			{
				throw MiviTra.Common.ExceptionFactory.CreateInvalidCastException();
			}
			if (this.ColumnType.Kind == ColumnValue.ValueKind.DateTime)
			{
				// Both smalldatetime and datetime use Kind DateTime, so both take this path.
				return this.scalarValue.DateTimeValue;
			}
			return (System.DateTime)this.ColumnType.ReadValue(this);
		}
		internal byte GetByte()
		{
			if (this.isNull)
			{
				throw MiviTra.Common.ExceptionFactory.CreateInvalidCastException();
			}
			if (this.ColumnType.Kind == ColumnValue.ValueKind.Byte)
			{
				return this.scalarValue.ByteValue;
			}
			return (byte)this.ColumnType.ReadValue(this);
		}
		internal System.Guid GetGuid()
		{
			if (this.isNull)
			{
				throw MiviTra.Common.ExceptionFactory.CreateInvalidCastException();
			}
			// There is no fast path. This works for uniqueidentifier columns and for variant
			// columns whose stored object is a Guid.
			return (System.Guid)this.ColumnType.ReadValue(this);
		}
		internal string GetString()
		{
			if (this.isNull)
			{
				throw MiviTra.Common.ExceptionFactory.CreateInvalidCastException();
			}
			// Uses the type's text form, so non-string columns also succeed: an int 42 returns
			// "42" and binary values return hex.
			return this.ColumnType.ToDisplayString(this);
		}
	}
}
