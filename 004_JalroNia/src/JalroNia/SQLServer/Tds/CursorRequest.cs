using MiviTra.Common;

namespace JalroNia.SQLServer.Tds {	
	internal class CursorRequest : RpcRequest {
		
		internal const string RevisionTag4 = "$Revision:   1.10.5.0  $";
		private CursorState state = CursorState.Open;
	
		private SQLServerCommand command;
		private int cursorHandle;
		private bool needsCleanup;
		private int fetchCount = 1;

		internal CursorRequest( TdsConnection tds ) : base( tds ) {}

		internal override void Execute( SQLServerCommand cmd )
		{
			command = cmd;

			state = CursorState.Open;
			this.SendRequest( cmd );
			this.ProcessTokens();

			needsCleanup = true;
		}

		internal override bool ReadUntilRow() {
			if ( base.ReadUntilRow() )
				// If we read rows and got DONE, no need to cleanup.
				return true;

			this.ProcessTokens();
			
			if ( needsCleanup ) {
				state = CursorState.Fetch;
				this.SendRequest( command );
				return base.ReadUntilRow();
			} else
				// No need to cleanup
				return false;
		}
		
		/** <summary>Close any pending results.</summary> */
		internal override void Release() {
			if ( !needsCleanup )
				return;

			state = CursorState.Close;
			this.SendRequest( null );
			this.ProcessTokens();
			needsCleanup = false; // Cleaned up.
			base.Release();
		}

		private enum CursorState
        {
			Open,
			Prepare,
			Fetch,
			Close
		}

		internal override void ReadCursorInfo()
		{
			packetReader.ReadUInt16();				// packetLen
			packetReader.ReadShortString();
			packetReader.ReadByte();
			rpcParameter.ReadMetadata( this.packetReader );
			rpcParameter.ReadValue( this.packetReader );
			if ( cursorHandle == 0 )
				cursorHandle = (int)rpcParameter.CurrentValue;
		}

		internal override bool HandleToken( byte token )
		{
			int status;
            switch( token ) {
                case 121: // RETURNSTATUS
	                status = packetReader.ReadInt32();
                if ( status == 16 )
                {
                    needsCleanup = false;
                }
                return true;
            }
            return base.HandleToken( token );
        }
	} // Class
}
