using System;
using System.Data;
using System.Data.Common;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;

namespace JalroNia.VisualStudio.DataTools.Common
{
    #region CommonDataObjectEnumerator class
    /// <summary>
    /// Provides a simple mechanism for interacting with sources of 
    /// IVsDataObject-compatible data. Used by 
    /// DataObjectDropDownControl and DataColumnDropDownControl.
    /// </summary>
    internal class CommonDataObjectEnumerator : DataObjectEnumerator
    {
        public CommonDataObjectEnumerator()
            : base()
        {
        }

        /// <summary>
        /// Retrieves the appropriate schema collection named by the type name argument. 
        /// </summary>
        /// <param name="typeName">
        /// The name of the DataObjectType for which content is needed.
        /// </param>
        /// <param name="items">
        /// If not null, a list of property-defined object types on which to base the 
        /// resulting enumeration. For example, if the enumerator is for database objects 
        /// and items includes an instance of DatabaseType, only items defined by that database
        /// will be returned. 
        /// </param>
        /// <param name="restrictions">
        /// If not null, an array of restrictions to apply to the resulting enumeration.
        /// </param>
        /// <param name="sort">
        /// If not null, a string expression defining sorting criteria.
        /// </param>
        /// <param name="parameters">
        /// A list of extra parameters that are typically passed through the 
        /// DataObjectDropDownControl and DataObjectColumnControl UI. For example, 
        /// this might contain a "Table" or a "View" instance to help determine which 
        /// enumerator to use when neither, one or both are present, or for filtering 
        /// a result set. 
        /// </param>
        /// <returns>
        /// A reference to a Microsoft.VisualStudio.Data.DataReader-derived class
        /// that is used to iterate object iteratively.
        /// </returns>
        public override DataReader EnumerateObjects(string typeName, object[] items, object[] restrictions, string sort, object[] parameters) 
        {
            // Exactly one string parameter is required; it names the schema collection passed to
            // GetSchema.
            if (typeName == null)
            {
                throw new ArgumentNullException("typeName");
            }

            // A null first element throws NullReferenceException here rather than
            // ArgumentException.
            if (parameters == null || parameters.Length != 1 || 
                parameters[0].GetType() != typeof(string))
            {
                throw new ArgumentException("The parameters are invalid.");
            }

            if (!(Site is DataConnection))
                throw new InvalidOperationException();

            DataReader dataReader;
            DbConnection providerConnection = null;
            try
			{
				string collection = parameters[0].ToString();
                if (CommonTrace.Level > 0)
                {
                    CommonTrace.WriteLine("");
			        CommonTrace.TraceInformation("CommonDataObjectEnumerator.EnumerateObjects(type:{0}, collection:{1}, restrictions:{2}", typeName, collection, CommonTrace.GetList(restrictions));
                }

                // The provider connection stays locked while in use; the finally block unlocks it
                // only if it was obtained.
                providerConnection = Connection.GetLockedProviderObject(-1) as DbConnection;
                if (providerConnection == null)
                {
                    throw new NotSupportedException();
                }

                //Modify the restrictions parameter to be an array of strings
                String[] stringRestrictions = null;
                // Restrictions are converted to strings because GetSchema takes a string array;
                // null entries stay null so they do not filter.
                if(restrictions != null)
                    {
                    stringRestrictions = new String[restrictions.Length];
                    for (int i=0; i<stringRestrictions.Length; i++)
                        {
                        stringRestrictions[i] = restrictions[i] != null ? restrictions[i].ToString() : null;
                        }           
                    }

                // Ensure the connection is open so GetSchema will work.
                if (providerConnection.State != ConnectionState.Open)
                    this.Connection.Open();

                // The time is measured only so it can be traced; the result is not affected.
                DateTime start = System.DateTime.Now;
                System.Data.DataTable dataTable = providerConnection.GetSchema(collection, stringRestrictions);
                TimeSpan duration = DateTime.Now - start;
                if (CommonTrace.Level > 0)
                {
                    CommonTrace.TraceInformation("Elapsed time in seconds: {0:F3}", duration.TotalSeconds);
                    CommonTrace.WriteDataTable(dataTable);
				}

                dataReader = new AdoDotNetDataTableReader(dataTable);
            }
            catch (System.Exception e)
		    {
                if (CommonTrace.Level > 0)
                {
			        CommonTrace.TraceInformation("Enumeration Failed: {0}", e.Message);
                }
			    // The exception is traced and then rethrown with its stack trace kept.
			    throw;
            }
            finally
            {
				if (providerConnection != null)
					Connection.UnlockProviderObject();
            }

            return dataReader;
        }
    }
    #endregion 
}
