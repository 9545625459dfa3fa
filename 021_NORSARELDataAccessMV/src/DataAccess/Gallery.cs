using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.ComponentModel;
namespace NORSAREL.DataAccess.MV
{
	/// <summary>
	/// Maps one row of dbo.Galleries, one picture of the photo gallery.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Galleries")]
	public class Gallery : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _id;
		
		private string _Filename;
		
		private string _ThumbnailFilename;
		
		private bool _isDeepZoom;
		
		public Gallery()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int id
		{
			get
			{
				return this._id;
			}
			set
			{
				if ((this._id != value))
				{
					this.SendPropertyChanging();
					this._id = value;
					this.SendPropertyChanged("id");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Filename", DbType="VarChar(255)")]
		public string Filename
		{
			get
			{
				return this._Filename;
			}
			set
			{
				if ((this._Filename != value))
				{
					this.SendPropertyChanging();
					this._Filename = value;
					this.SendPropertyChanged("Filename");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ThumbnailFilename", DbType="VarChar(255)")]
		public string ThumbnailFilename
		{
			get
			{
				return this._ThumbnailFilename;
			}
			set
			{
				if ((this._ThumbnailFilename != value))
				{
					this.SendPropertyChanging();
					this._ThumbnailFilename = value;
					this.SendPropertyChanged("ThumbnailFilename");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isDeepZoom", DbType="Bit NOT NULL")]
		public bool isDeepZoom
		{
			get
			{
				return this._isDeepZoom;
			}
			set
			{
				if ((this._isDeepZoom != value))
				{
					this.SendPropertyChanging();
					this._isDeepZoom = value;
					this.SendPropertyChanged("isDeepZoom");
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
