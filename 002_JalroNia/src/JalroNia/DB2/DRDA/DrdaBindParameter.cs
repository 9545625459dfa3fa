/*
 * Carries one bind parameter's name, protocol type, length, scale, precision and flags; each
 * constructor sets all six fields, and any field it is not given starts at 0.
 */
namespace JalroNia.DB2.DRDA
{
	internal class DrdaBindParameter
	{
		protected ProtocolCode paramType;
		protected long paramLength;
		protected short paramScale;
		/// <summary>
		/// Precision and flags have no property here, so they can be set only through the
		/// constructors; derived classes can read them.
		/// </summary>
		protected short paramPrecision;
		protected short paramFlags;
		protected string paramName;
		internal string Name
		{
			get
			{
				return paramName;
			}
			set
			{
				paramName = value;
			}
		}
		internal ProtocolCode Type
		{
			get
			{
				return paramType;
			}
			set
			{
				paramType = value;
			}
		}
		internal long Length
		{
			get
			{
				return paramLength;
			}
			set
			{
				paramLength = value;
			}
		}
		internal short Scale
		{
			get
			{
				return paramScale;
			}
			set
			{
				paramScale = value;
			}
		}
		internal DrdaBindParameter(string name, ProtocolCode type, long length)
		{
			paramType = type;
			paramLength = length;
			paramName = name;
			paramScale = 0;
			paramPrecision = 0;
			paramFlags = 0;
		}
		internal DrdaBindParameter(string name, ProtocolCode type, long length, short precision, short scale)
		{
			paramType = type;
			paramLength = length;
			paramName = name;
			paramScale = scale;
			paramPrecision = precision;
			paramFlags = 0;
		}
		/// <summary>
		/// This overload takes flags instead of precision and scale, so both of those stay 0.
		/// </summary>
		internal DrdaBindParameter(string name, ProtocolCode type, long length, short flags)
		{
			paramType = type;
			paramLength = length;
			paramName = name;
			paramScale = 0;
			paramPrecision = 0;
			paramFlags = flags;
		}
	}
}
