/*
 * Abstract target that receives rendered text together with its encoding.
 */
using System.Text;

namespace Sql.Parser
{
	/// <version> 1.6.5.0</version>
	internal abstract class OutputSink
	{
		internal abstract void Write( string text, Encoding encoding );
	}
}
