using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.ComponentModel;
namespace NORSAREL.DataAccess.MV
{
	/// <summary>
	/// Maps one row of dbo.Sessions, one visit. dEnded is null while the session is open.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Sessions")]
	public class Session : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ID;
		
		private System.DateTime _dStarted;
		
		private System.Nullable<System.DateTime> _dEnded;
		
		public Session()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int ID
		{
			get
			{
				return this._ID;
			}
			set
			{
				if ((this._ID != value))
				{
					this.SendPropertyChanging();
					this._ID = value;
					this.SendPropertyChanged("ID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_dStarted", DbType="DateTime NOT NULL")]
		public System.DateTime dStarted
		{
			get
			{
				return this._dStarted;
			}
			set
			{
				if ((this._dStarted != value))
				{
					this.SendPropertyChanging();
					this._dStarted = value;
					this.SendPropertyChanged("dStarted");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_dEnded", DbType="DateTime")]
		public System.Nullable<System.DateTime> dEnded
		{
			get
			{
				return this._dEnded;
			}
			set
			{
				if ((this._dEnded != value))
				{
					this.SendPropertyChanging();
					this._dEnded = value;
					this.SendPropertyChanged("dEnded");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
