/*
 * Signature for handlers receiving DB2InfoMessageEventArgs together with the raising sender.
 */
namespace JalroNia.DB2
{
	public delegate void DB2InfoMessageEventHandler(object sender, DB2InfoMessageEventArgs e);
}
