namespace Sybase.Client  
{
    /// <summary>
    /// Represents the method that will handle a rows copied event, receiving a <see cref="SybaseRowsCopiedEventArgs"/>.
	/// </summary>
    public delegate void SybaseRowsCopiedEventHandler(object sender, SybaseRowsCopiedEventArgs e);
}
