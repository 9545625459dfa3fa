namespace Sybase.Client  
{
    /// <summary>
    /// Represents the method that will handle a row updated event, receiving a <see cref="SybaseRowUpdatedEventArgs"/>.
    /// </summary>
    public delegate void SybaseRowUpdatedEventHandler(object sender, SybaseRowUpdatedEventArgs e);
}
