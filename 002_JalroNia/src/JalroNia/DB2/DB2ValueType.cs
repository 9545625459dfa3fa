using System;

namespace JalroNia.DB2
{
	/// <summary>
	/// The ValueType enumeration specifies the element types.
	/// </summary>
	/// <remarks>This is a 20-value enumeration type, integer type, semantically equivalent to a Java int.</remarks>
	internal enum DB2ValueType 
	{
		/// <summary>
		/// The BOOLEAN element is a Boolean value.
		/// </summary>
		Boolean,

		/// <summary>
		/// The UI1 element is a byte value.
		/// </summary>
		Byte,

		/// <summary>
		/// The BB element is an array of bytes.
		/// </summary>
		ByteArray,

		/// <summary>
		/// The CHAR element is a character value.
		/// </summary>
		Char,

		/// <summary>
		/// The DATETIME element is a date and time expression.
		/// </summary>
		DateTime,

		/// <summary>
		/// The NULL element represents a void type.
		/// </summary>
		DBNull,

		/// <summary>
		/// The DECIMAL element is a decimal value.
		/// </summary>
		Decimal,

		/// <summary>
		/// The DOUBLE element is a double-precision floating point number.
		/// </summary>
		Double,

		/// <summary>
		/// The EMPTY element is an unspecified state.
		/// </summary>
		Empty,

		/// <summary>
		/// The I2 element is a short value.
		/// </summary>
		Int16,

		/// <summary>
		/// The I4 element is an int value.
		/// </summary>
		Int32,

		/// <summary>
		/// The I8 element is a long value.
		/// </summary>
		Int64,

		/// <summary>
		/// The I1 element is a sbyte value.
		/// </summary>
		SByte,

		/// <summary>
		/// The R4 element is a float value.
		/// </summary>
		Single,

		/// <summary>
		/// The STRING element is a String value.
		/// </summary>
		String,

		/// <summary>
		/// The TIMESPAN element is a measure of time.
		/// </summary>
		TimeSpan,

		/// <summary>
		/// The UI2 element is a ushort value.
		/// </summary>
		UInt16,

		/// <summary>
		/// The UI4 element is an uint value.
		/// </summary>
		UInt32,

		/// <summary>
		/// The UI8 element is a ulong value.
		/// </summary>
		UInt64,

		/// <summary>
		/// The OBJECT element is an object.
		/// </summary>
		Object
	}
}
