namespace JalroNia.Oracle
{
	/// <summary>Handles <see cref="OracleDataAdapter.RowUpdating"/>.</summary>
	public delegate void OracleRowUpdatingEventHandler(object sender, OracleRowUpdatingEventArgs e);
}
