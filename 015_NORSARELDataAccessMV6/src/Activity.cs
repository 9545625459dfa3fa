using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.ComponentModel;
namespace NORSAREL.DataAccess.MV6
{
	/// <summary>
	/// Maps one row of dbo.Activities of the MV6 database. Linkbacks holds the linkbacks
	/// found for it (Linkback.AID).
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Activities")]
	public class Activity : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ID;
		
		private EntitySet<Linkback> _Linkbacks;
		
		public Activity()
		{
			this._Linkbacks = new EntitySet<Linkback>(new Action<Linkback>(this.attach_Linkbacks), new Action<Linkback>(this.detach_Linkbacks));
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Activity_Linkback", Storage="_Linkbacks", ThisKey="ID", OtherKey="AID")]
		public EntitySet<Linkback> Linkbacks
		{
			get
			{
				return this._Linkbacks;
			}
			set
			{
				this._Linkbacks.Assign(value);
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
		
		private void attach_Linkbacks(Linkback entity)
		{
			this.SendPropertyChanging();
			entity.Activity = this;
		}
		
		private void detach_Linkbacks(Linkback entity)
		{
			this.SendPropertyChanging();
			entity.Activity = null;
		}
	}
}
