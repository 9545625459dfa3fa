namespace JalroNia.DB2
{
	/// <summary>
	/// Read cursor over one reply's bytes from the owning session, decoding text with the given
	/// encoding.
	/// </summary>
	internal class ByteCursor
	{
		private int position;

		private MiviTra.Utility.PagedTempBuffer buffer;
		private byte[] data;
		private bool isDone;
		private int byteCount;
		private System.Text.Encoding encoding;

		internal const string SourceRevision = "$Revision:   1.22.4.0  $";
		internal ConnectionSession Source;
		internal ByteCursor(ConnectionSession session, byte[] bytes, System.Text.Encoding textEncoding)
		{
			data = bytes;
			// Starts before the first byte, so the first advance lands on index 0.
			position = -1;
			this.Source = session;
			isDone = false;
			encoding = textEncoding;
		}
		/// <summary>
		/// Copies up to count characters of the text behind the locator, from character start on,
		/// into destination at offset and returns how many; with no destination it returns the
		/// text's length in characters. The text is read from the server on first use.
		/// </summary>
		internal long ReadChars(long start, char[] destination, int offset, int count, System.Text.Encoding textEncoding)
		{
			if (!isDone)
			{
				LobLocator locator = new LobLocator(Source, data, encoding);
				locator.Read(out buffer, out byteCount);
				isDone = true;
			}
			if (buffer == null)
			{
				return 0;
			}
			char[] chars = textEncoding.GetChars(buffer.ReadBytes(0, byteCount));
			if (destination == null)
			{
				return chars.Length;
			}
			int copied = (int)System.Math.Max(0, System.Math.Min(count, chars.Length - start));
			System.Array.Copy(chars, (int)start, destination, offset, copied);
			return copied;
		}
	}
}
