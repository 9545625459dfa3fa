/*
 * Maps one row of the dbo.Articles table to an object for LINQ to SQL, with a column attribute on
 * each property giving its SQL type and rules. Every property setter follows one pattern: it
 * ignores an assignment equal to the current value; otherwise it raises PropertyChanging, writes
 * the backing field, then raises PropertyChanged with the property name. The two events keep their
 * subscribers in private delegate fields, which the custom add and remove accessors update through
 * lock-free compare-and-swap loops.
 */
namespace NORSAREL.DataAccess.MV6
{
    [global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Articles")]
    public class Article : global::System.ComponentModel.INotifyPropertyChanging, global::System.ComponentModel.INotifyPropertyChanged
    {
		
		/// <summary>
		/// One shared instance with an empty property name is passed on every PropertyChanging
		/// raise, so no allocation happens per change, and listeners learn only that something on
		/// this object is about to change.
		/// </summary>
		private static global::System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs(string.Empty);
		
		private int _ID;
		
		private string _Title;
		
		private string _Body;
		
		private int _Hits;
		
		private bool _isEnabled;
		
		private System.DateTime _Created;
		
		private System.DateTime _Modified;
		
		/// <summary>
		/// Backing delegates for the two events; null means no subscribers, and they are replaced
		/// as a whole by the accessors below rather than edited in place.
		/// </summary>
		private global::System.ComponentModel.PropertyChangingEventHandler propertyChangingHandler;

        private global::System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;

		public Article()
		{
		}
		
		/// <summary>
		/// An identity primary key generated by the database; AutoSync OnInsert copies the
		/// generated value back into _ID after an insert, so a new Article holds 0 until then.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID", AutoSync=global::System.Data.Linq.Mapping.AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
        public int ID
        {
			get
            {
				return this._ID;
			}
			set
            {
				// The equality guard means assigning an unchanged value raises neither event; the
				// order changing, store, changed lets a listener see the old value during
				// PropertyChanging.
				if ((this._ID != value))
                {
					this.SendPropertyChanging();
					this._ID = value;
					this.SendPropertyChanged("ID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Title", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
        public string Title
        {
			get
            {
				return this._Title;
			}
			set
            {
				// String inequality compares contents, so assigning an equal but distinct string
				// instance raises no events.
				if ((this._Title != value))
                {
					this.SendPropertyChanging();
					this._Title = value;
					this.SendPropertyChanged("Title");
				}
			}
		}
		
		/// <summary>
		/// UpdateCheck.Never leaves Body out of the optimistic concurrency check, so another
		/// writer's change to Body alone does not cause a conflict when this row is updated.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Body", DbType="Text NOT NULL", CanBeNull=false, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string Body
        {
			get
            {
				return this._Body;
			}
			set
            {
				if ((this._Body != value))
                {
					this.SendPropertyChanging();
					this._Body = value;
					this.SendPropertyChanged("Body");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Hits", DbType="Int NOT NULL")]
        public int Hits
        {
			get
            {
				return this._Hits;
			}
			set
            {
				if ((this._Hits != value))
                {
					this.SendPropertyChanging();
					this._Hits = value;
					this.SendPropertyChanged("Hits");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isEnabled", DbType="Bit NOT NULL")]
        public bool isEnabled
        {
			get
            {
				return this._isEnabled;
			}
			set
            {
				if ((this._isEnabled != value))
                {
					this.SendPropertyChanging();
					this._isEnabled = value;
					this.SendPropertyChanged("isEnabled");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Created", DbType="DateTime NOT NULL")]
        public System.DateTime Created
        {
			get
            {
				return this._Created;
			}
			set
            {
				// DateTime inequality compares ticks only, so a value with the same ticks but a
				// different Kind counts as unchanged and is not stored.
				if ((this._Created != value))
                {
					this.SendPropertyChanging();
					this._Created = value;
					this.SendPropertyChanged("Created");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Modified", DbType="DateTime NOT NULL")]
        public System.DateTime Modified
        {
			get
            {
				return this._Modified;
			}
			set
            {
				if ((this._Modified != value))
                {
					this.SendPropertyChanging();
					this._Modified = value;
					this.SendPropertyChanged("Modified");
				}
			}
		}
		
        public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging
        {
			add
            {
                // Snapshot of the current subscriber list, the starting point for the
                // compare-and-swap retry loop.
                var inh = this.propertyChangingHandler;
                global::System.ComponentModel.PropertyChangingEventHandler ddh;
				do
                {
                    ddh = inh;
                    var dnh = (global::System.ComponentModel.PropertyChangingEventHandler)global::System.Delegate.Combine(ddh, value);
                    // CompareExchange installs the combined delegate only if the field still
                    // equals the snapshot ddh; if another thread changed it meanwhile, the
                    // returned value differs, the loop retries from it, and no subscription is
                    // lost.
                    inh = global::System.Threading.Interlocked.CompareExchange(ref this.propertyChangingHandler, dnh, ddh);
                } while ((object)inh != ddh);
			}
			remove
            {
                var inh = this.propertyChangingHandler;
                global::System.ComponentModel.PropertyChangingEventHandler ddh;
				do
                {
                    ddh = inh;
                    // Delegate.Remove returns null once the last handler is gone, which puts the
                    // field back to its no-subscribers state.
                    var dnh = (global::System.ComponentModel.PropertyChangingEventHandler)global::System.Delegate.Remove(ddh, value);
                    inh = global::System.Threading.Interlocked.CompareExchange(ref this.propertyChangingHandler, dnh, ddh);
                } while ((object)inh != ddh);
			}
		}
		
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
			add
            {
                var inh = this.propertyChangedHandler;
                global::System.ComponentModel.PropertyChangedEventHandler ddh;
				do
                {
                    ddh = inh;
                    var dnh = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Combine(ddh, value);
                    inh = global::System.Threading.Interlocked.CompareExchange(ref this.propertyChangedHandler, dnh, ddh);
                } while ((object)inh != ddh);
			}
			remove
            {
                var inh = this.propertyChangedHandler;
                global::System.ComponentModel.PropertyChangedEventHandler ddh;
				do
                {
                    ddh = inh;
                    var dnh = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Remove(ddh, value);
                    inh = global::System.Threading.Interlocked.CompareExchange(ref this.propertyChangedHandler, dnh, ddh);
                } while ((object)inh != ddh);
			}
		}
		
		protected virtual void SendPropertyChanging()
        {
			// Called by each setter before its field is written.
			if ((this.propertyChangingHandler != null))
            {
				this.propertyChangingHandler(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(string propertyName)
        {
			if ((this.propertyChangedHandler != null))
            {
				// A new args object per call carries the property name, such as "Title".
				this.propertyChangedHandler(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
    }
}
#pragma warning restore 1591
