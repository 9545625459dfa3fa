namespace JalroNia.Oracle
{
	/// <summary>Handles <see cref="OracleDataAdapter.RowUpdated"/>.</summary>
	public delegate void OracleRowUpdatedEventHandler(object sender, OracleRowUpdatedEventArgs e);
}
