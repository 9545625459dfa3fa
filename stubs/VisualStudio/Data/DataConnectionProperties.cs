// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.DataConnectionProperties,
// written from the calls and overrides of part 006.
namespace Microsoft.VisualStudio.Data
{
	public abstract class DataConnectionProperties
	{
		public event DataConnectionPropertyChangedEventHandler PropertyChanged;

		public abstract object this[string propertyName] { get; set; }

		public abstract void Parse(string connectionString);

		public abstract string ToFullString();

		public virtual string[] GetBasicProperties()
		{
			return new string[0];
		}

		public virtual bool IsComplete
		{
			get { return true; }
		}

		public virtual bool EquivalentTo(DataConnectionProperties connectionProperties)
		{
			return connectionProperties != null && ToFullString() == connectionProperties.ToFullString();
		}

		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new DataConnectionPropertyChangedEventArgs(propertyName));
			}
		}
	}
}
