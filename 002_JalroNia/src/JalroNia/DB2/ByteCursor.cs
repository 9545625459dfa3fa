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
	}
}
