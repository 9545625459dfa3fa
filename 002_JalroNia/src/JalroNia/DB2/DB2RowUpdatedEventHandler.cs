/*
 * Handler signature for events carrying DB2RowUpdatedEventArgs and the sender object.
 */
namespace JalroNia.DB2
{
	public delegate void DB2RowUpdatedEventHandler(object sender, DB2RowUpdatedEventArgs e);
}
