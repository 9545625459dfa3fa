using System;
using MiviTra.Common;

namespace JalroNia.SQLServer.Tds
{
	internal class RpcRequest : TdsRequest {
		
		internal const string RevisionTag3 = "$Revision:   1.10.4.0  $";
		
		protected TdsValueReader rpcParameter;

		internal RpcRequest( TdsConnection tds ) : base( tds, 3 )
		{
            rpcParameter = new TdsValueReader( notifier );
        }

        internal override void Execute( SQLServerCommand cmd )
		{
			this.SendRequest( cmd );
			this.ProcessTokens();
		}

        // Add a sql string to the TDS data to send to the server.
        internal void WriteLengthPrefixedText( string str, int clientMessageNumber )
        {	
            packetWriter.WriteShort( str.Length );
            packetWriter.WriteString( str );
            packetWriter.WriteShort( clientMessageNumber );
        }
        
        // Add a named parameter's metadata definition
        internal void WriteRpcParameter( int dataType, int length, int maxLength, Object value, int ordinal )
        {

            rpcParameter.ProcedureName     = String.Empty;
            rpcParameter.ParameterOrdinal  = ordinal;
            rpcParameter.DataType          = dataType;
            rpcParameter.ColumnIndex       = length;
            rpcParameter.Flags             = maxLength;
            rpcParameter.CurrentValue      = value;            

            rpcParameter.WriteMetadata( packetWriter );
            rpcParameter.WriteValue( packetWriter );
        }

		// Add parameter declarations to a batch of sql string to send to the server.
        internal void BuildParameterDeclarations( int start, int lparameterCount )
        {
            // If no N arguments, do nothing.
            if( lparameterCount == 0 )
                return;

            // Build dynamic string data to send to the server
            string buildProcedure = string.Empty;

            TdsValueReader par;
            for( int index = start; index < ( start + lparameterCount ); index++ )
            {
                par = this.parameters.bindings[ index ];
                if( index != start )
                    buildProcedure += ",";
                buildProcedure += par.ProcedureName + " " + par.Label + " ";

                // Add "output" to the list of arguments.
                if( par.ParameterOrdinal != 0 )
                    buildProcedure += "output ";
            }            

            this.WriteRpcParameter( 99, buildProcedure.Length, buildProcedure.Length, buildProcedure, 0 );	
        }
    
        // Add parameter values to a batch of sql string to send to the server.
        internal void WriteParameterValues( int start, int lparameterCount )
        {
            int endParamters = start + lparameterCount;
            TdsValueReader par;

            // Self describing types - fragmentation
            for( int index = start; index < endParamters; index++ )
            {
				par = this.parameters.bindings[ index ];
                par.WriteMetadata( packetWriter );
                par.WriteValue( packetWriter );
            }
        }
    }
}
