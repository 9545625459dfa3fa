/*
 * Handler signature for events carrying DB2RowUpdatingEventArgs and the sender object.
 */
namespace JalroNia.DB2
{
	public delegate void DB2RowUpdatingEventHandler(object sender, DB2RowUpdatingEventArgs e);
}
