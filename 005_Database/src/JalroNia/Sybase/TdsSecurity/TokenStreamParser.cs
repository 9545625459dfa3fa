namespace JalroNia.Sybase.TdsSecurity
{
	/// <summary>
	/// Reads the server's answer to a bulk message: its messages, errors and the DONE that counts
	/// the rows taken; an error is raised as the provider's exception.
	/// </summary>
	internal sealed class TokenStreamParser : TdsSession
	{
		internal TokenStreamParser(TdsConnection transport, TdsReader reader) : base(transport, 7)
		{
			Reader = reader;
		}

		/// <summary>
		/// Reads the answer to its end and hands the reader back.
		/// </summary>
		internal int ReadAll()
		{
			try
			{
				ReadResponse();
			}
			finally
			{
				Release();
			}
			return RecordsAffected;
		}
	}
}
