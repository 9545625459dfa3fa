/*
 * Holds one statement parameter's description, direction flags, wire layout and value state as
 * plain fields. Two static helpers find a parameter's position in an array, one by object identity
 * and one by culture-aware name comparison, and both return -1 when nothing matches.
 */
namespace JalroNia.DB2
{
	using System;
	using System.Globalization;

	internal sealed class Db2Parameter
	{
		internal MiviTra.Common.CommonTertiary NullMode;

		internal bool IsNullable;
		internal bool IsInput;
		internal bool IsOutput;
		internal bool IsReturn;
		internal bool IsUnsigned;
		internal int Offset;
		internal int Length;
		internal JalroNia.DB2.DRDA.DescriptorType WireType;
		internal int Index;
		internal ProtocolCode Handler;
		internal DB2DbType DbType;
		internal string Format;
		internal bool IsLocked;
		internal bool IsCaseSensitive;
		internal bool IsTrimmed;
		internal System.Text.Encoding Encoding;
		internal int MaxLength;
		internal bool IsSet = false;
		internal bool IsFrozen = false;
		internal PooledValueBuffer Converter;
		internal char[] CharBuffer;
		internal int CharCount;
		internal bool IsDirty;
		internal JalroNia.DB2.DRDA.ValueHandler SectionInfo;
		internal byte[] RawData;
		internal int ByteOffset;
		internal int ByteCount;
		internal bool IsResolved;
		internal ValueUnion Binder;

		internal MiviTra.Common.CommonTertiary OutputMode =  MiviTra.Common.CommonTertiary.FALSE;
		internal MiviTra.Common.CommonTertiary ReturnMode =  MiviTra.Common.CommonTertiary.FALSE;
		internal MiviTra.Common.CommonTertiary InputMode = MiviTra.Common.CommonTertiary.FALSE;

		internal string SourceName;
		internal string ColumnName;
		internal string TypeName;
		internal string ParameterName;
		internal string Comment;
		internal System.Type ValueType;
		internal int Size;
		internal byte Precision;
		internal short Scale;

		internal const string SourceRevision = "$Revision:   1.25.4.0  $";

		/// <summary>
		/// Matches by reference only, so a separate parameter with equal field values is not found;
		/// a null array or null item gives -1.
		/// </summary>
		internal static int IndexOf(Db2Parameter[] items, Db2Parameter item)
		{
			if(items != null && item != null)
			{
				for(int i = 0; i < items.Length; i++)
				{
					if(object.ReferenceEquals(items[i], item))
					{
						return i;
					}
				}
			}

			return -1;
		}

		/// <summary>
		/// Compares ParameterName with the current culture's CompareInfo under the caller's
		/// options, such as IgnoreCase. The first match wins, so duplicate names return the lowest
		/// index. Null slots are skipped, and a null name gives -1.
		/// </summary>
		internal static int IndexOf(Db2Parameter[] items, string name, CompareOptions options)
		{
			if(items != null)
			{
				{
					if(name != null)
					{
						CompareInfo compareInfo = CultureInfo.CurrentCulture.CompareInfo;
						for(int i = 0; i < items.Length; i++)
						{
							if(items[i] != null)
							{
								if(compareInfo.Compare(items[i].ParameterName, name, options) == 0)
								{
									return i;
								}
							}
						}
					}
				}
			}

			return -1;
		}
	}
}
