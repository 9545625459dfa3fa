/*
 * Adapts a Visual Studio ADO.NET data connection to Oracle. Open rewrites the connection string
 * through OracleConnectionProperties, then hands off to the base class, turning an authorization
 * failure into a false result when prompting is allowed. GetServiceImpl creates each
 * Oracle-specific service object on its first request, caches it in a field, and returns that same
 * instance on later requests. Unrecognized service types go to the base class.
 */
namespace JalroNia.VisualStudio.DataTools.Oracle
{
  using System;
  using System.Data.Common;
  using System.Security;
  using System.Security.Permissions;
  using JalroNia.VisualStudio.DataTools.Common;
  
  
  public class OracleDataConnectionSupport : Microsoft.VisualStudio.Data.AdoDotNet.AdoDotNetConnectionSupport
  {
    private const int DEFAULT_USER_NOT_ENABLED = 1004;
    private const int NULL_PASSWORD = 1005;
    private const int INVALID_USERID_PASSWORD = 1017;
    private const int PROXY_NOT_AUTHORIZED = 28150;
    
    // Service objects we created
    private OracleDataObjectSupport m_dataObjectSupport;
    private OracleDataViewSupport m_dataViewSupport;
    private OracleDataObjectIdentifierConverter m_identifierConverter;
    private OracleDataObjectIdentifierResolver m_identifierResolver;
    private OracleDataObjectItemComparer m_itemComparer;
    private OracleDataSourceInformation m_dataSourceInformation;
    
    public OracleDataConnectionSupport()
      : base("JalroNia.Oracle")
    {
    }
    
    /// <summary>
    /// Returns true at once if already open, so an open connection's string is never rewritten;
    /// otherwise it returns false or whatever the base Open reports.
    /// </summary>
    public override bool Open(bool doPromptCheck)
    {
      if (this.State == Microsoft.VisualStudio.Data.DataConnectionState.Open)
      {
        return true;
      }
            
      // The connection string is parsed and reassigned in its full form before any completeness
      // check, so even a failed check leaves the rewritten string on the connection.
      OracleConnectionProperties connProps = new OracleConnectionProperties(ConnectionString);
      
      // Just set given connection string to connection.
      // No need to check IsPassConnectionString property.
      this.Connection.ConnectionString = connProps.ToFullString();
      
      // If the properties are not complete, then return false.
      bool isComplete = connProps.IsComplete;
      // With doPromptCheck false, an incomplete string still goes on to the base Open attempt.
      if (doPromptCheck && !isComplete)
      {
        return false;
      }

      bool isOpen;
      try
      {
        isOpen = base.Open(doPromptCheck);
      }
      catch (DbException e)
      {
        // DBPROMPT should be true for display otherwise, multiple dialog box shows up for each errors.
        if (doPromptCheck && CommonUtility.GetSQLState(e) == "28000")
        {
          return false;
        }
        else
        {
          // Every other DbException, and 28000 itself when doPromptCheck is false, propagates with
          // its original stack.
          throw;
        }
      }
      
      return isOpen;
    }

    /// <summary>
    /// Lookups compare exact Type objects, so a request for a derived or other type falls through
    /// to the base class.
    /// </summary>
    protected override Object GetServiceImpl(Type serviceType)
    {
      if (serviceType == typeof(Microsoft.VisualStudio.Data.DataViewSupport))
      {
        // add data view support information
        if (m_dataViewSupport == null)
        {
          m_dataViewSupport = new OracleDataViewSupport();
        }
        return m_dataViewSupport;
      }
      else if (serviceType == typeof(Microsoft.VisualStudio.Data.DataObjectSupport))
      {
        if (this.m_dataObjectSupport == null)
        {
          this.m_dataObjectSupport = new OracleDataObjectSupport();
        }
        return this.m_dataObjectSupport;
      }
      else if (serviceType == typeof(Microsoft.VisualStudio.Data.DataSourceInformation))
      {
        if (this.m_dataSourceInformation == null)
        {
          // The Site is cast with as, so a site that is not a DataConnection gives the constructor
          // null.
          this.m_dataSourceInformation = 
            new OracleDataSourceInformation(this.Site as Microsoft.VisualStudio.Data.DataConnection);
        }
        return this.m_dataSourceInformation;
      }
      else if (serviceType == typeof(Microsoft.VisualStudio.Data.DataObjectIdentifierConverter))
      {
        if (this.m_identifierConverter == null)
        {
          this.m_identifierConverter = 
            new OracleDataObjectIdentifierConverter(this.Site as Microsoft.VisualStudio.Data.DataConnection);
        }
        return this.m_identifierConverter;
      }
      else if (serviceType == typeof(Microsoft.VisualStudio.Data.DataObjectIdentifierResolver))
      {
        if (this.m_identifierResolver == null)
        {
          this.m_identifierResolver = 
            new OracleDataObjectIdentifierResolver(this.Site as Microsoft.VisualStudio.Data.DataConnection);
        }
        return this.m_identifierResolver;
      }
      else if (serviceType == typeof(Microsoft.VisualStudio.Data.DataObjectItemComparer))
      {
        if (this.m_itemComparer == null)
        {
          this.m_itemComparer = 
            new OracleDataObjectItemComparer(this.Site as Microsoft.VisualStudio.Data.DataConnection);
        }
        return this.m_itemComparer;
      }
      else
      {
        return base.GetServiceImpl(serviceType);
      }
    }
  }
}
