using System;

namespace JalroNia.Sybase.TdsSecurity
{
	/// <summary>
	/// The value of a text, unitext or image column of the current row, as the row carried it:
	/// the reader's typed getters read it whole (GetValue) or in pieces (GetChars, GetBytes).
	/// </summary>
	internal sealed class ValueBuffer
	{
		private readonly byte[] bytes;
		private readonly string text;

		internal ValueBuffer(byte[] bytes)
		{
			this.bytes = bytes;
		}

		internal ValueBuffer(string text)
		{
			this.text = text;
		}

		internal object GetValue()
		{
			if (text != null)
			{
				return text;
			}
			return bytes;
		}

		/// <summary>
		/// A null buffer asks for the length only; otherwise up to length characters from offset
		/// are copied and their number returned.
		/// </summary>
		internal long GetChars(int offset, char[] buffer, int bufferOffset, int length)
		{
			if (text == null)
			{
				throw global::Database.Common.ExceptionFactory.CreateInvalidCast();
			}
			string value = text;
			if (buffer == null)
			{
				return value.Length;
			}
			int count = Math.Max(0, Math.Min(length, value.Length - offset));
			value.CopyTo(offset, buffer, bufferOffset, count);
			return count;
		}

		internal long GetBytes(int offset, byte[] buffer, int bufferOffset, int length)
		{
			if (bytes == null)
			{
				throw global::Database.Common.ExceptionFactory.CreateInvalidCast();
			}
			byte[] value = bytes;
			if (buffer == null)
			{
				return value.Length;
			}
			int count = Math.Max(0, Math.Min(length, value.Length - offset));
			Array.Copy(value, offset, buffer, bufferOffset, count);
			return count;
		}
	}
}
