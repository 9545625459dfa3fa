namespace Sybase.Client  
{
    /// <summary>
    /// Represents the method that will handle an info message event, receiving a <see cref="SybaseInfoMessageEventArgs"/>.
	/// </summary>
    public delegate void SybaseInfoMessageEventHandler(object sender, SybaseInfoMessageEventArgs e);
}
