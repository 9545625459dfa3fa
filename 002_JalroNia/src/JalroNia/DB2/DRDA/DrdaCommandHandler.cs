namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// Handles the reply code points that the server sends for a request.
	/// Code points it does not know are passed on to the base request.
	/// </summary>
	internal class DrdaCommandHandler : DrdaRequest
	{
		private const string revision = "$Revision:   1.24.4.0  $";

		internal
		DrdaCommandHandler(ConnectionSession link, ErrorContext errorContext)
			: base (link, errorContext)
		{
		}
        
		internal override bool
		HandleCommand(short length, short codePoint)
		{
			short code = codePoint;

			switch(code) 
			{
				case 0x211f:
					// Only 0xF1 sets packageLength; any other value clears it, so every such reply
					// overwrites the earlier setting.
					if (DrdaReader.af() == 0xF1)	
					{
						this.packageLength = true;
					}
					else
					{
						this.packageLength = false;
					}
					break;
				case 0x220F:
					DrdaSettings.am();
					DrdaReader.a((int)length);
					this.IsDescribed = false;
          bny = false;
          break;
				default:
					// Unknown code points go to the base request, and its result is returned
					// unchanged.
					return base.HandleCommand(length, codePoint);
			}
	    
			return true;
		}

	}
}
