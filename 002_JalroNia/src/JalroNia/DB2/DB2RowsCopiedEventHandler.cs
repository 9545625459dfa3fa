/*
 * Handler signature for events carrying DB2RowsCopiedEventArgs and the sender object.
 */
namespace JalroNia.DB2
{
	public delegate void DB2RowsCopiedEventHandler(object sender, DB2RowsCopiedEventArgs e);
}
