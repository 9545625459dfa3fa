namespace Sybase.Client  
{
    /// <summary>
    /// Represents the method that will handle a row updating event, receiving a <see cref="SybaseRowUpdatingEventArgs"/>.
    /// </summary>
    public delegate void SybaseRowUpdatingEventHandler(object sender, SybaseRowUpdatingEventArgs e);
}
