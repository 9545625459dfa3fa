/*
 * Copies a connection's DB2 settings into plain fields so they can later be written back onto a
 * DB2ConnectionImpl. DB2ConnectionInfo.backup reads each setting from the connection, and restore
 * assigns the same settings back in the same order, so the two methods must cover the same
 * properties. DB2AlternateServer is a mutable host and port pair that starts at localhost and 446
 * when it is built without arguments.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using JalroNia.DB2.DRDA;
using JalroNia.DB2;
using MiviTra.Common;
using MiviTra.Utility;
namespace JalroNia.DB2
{
    /// <summary>
    /// Represents the alternate server (ie, DB2 UDB server) to connect to in case the primary
    /// communication with the IBM Network Data Server fails.  
    /// </summary>
    // !!! Do not remove must be used by driver for automatic client rerouting support !!!
    internal class DB2AlternateServer
    {
        #region Private_members
        /// <summary>
        /// These defaults are used only by the parameterless constructor. The two-argument
        /// constructor stores whatever it is given, with no check on the host or the port.
        /// </summary>
        private String m_host = "localhost";
        private int m_port = 446;
        #endregion

        #region Constructors

        internal DB2AlternateServer() { }
        internal DB2AlternateServer(String host, int port)
        {
            m_host = host;
            m_port = port;
        }
        #endregion

        #region Public_properties

        internal String Host
        {
            get { return m_host; }
            set { m_host = value; }
        }

        internal int Port
        {
            get { return m_port; }
            set { m_port = value; }
        }
        #endregion
    }

    /// <summary>
    /// Encapsulates information about a DB2Database. 
    /// </summary>
    internal class DB2ConnectionInfo : CommonConnectionInfo
    {
        internal const string footprint = "$Revision:   1.10  $";

        /// <summary>
        /// Each field mirrors one DB2ConnectionImpl property. Adding a setting means adding a field
        /// here and one line in both backup and restore; otherwise that setting is not carried
        /// across a restore.
        /// </summary>
        private string m_databaseName;
        private string m_collectionId;
        private int m_numberOfSections;
        private System.Data.IsolationLevel m_isolationLevel;
        private string m_grantee;
        private bool m_grantExecute;
        private string m_catalogSchema;
        private string m_defaultQualifier;
        private string m_packageOwner;
        private bool m_createPackage;
        private string m_currentSchema;
        private string m_currentPath;
        private bool m_holdCursor;
        private bool m_deferPrepare;
        private bool m_cacheColumnInfo;
        /// <summary>
        /// Only the reference to the table is kept, not a copy. Entries added to or removed from
        /// the connection's table after backup therefore also appear after restore.
        /// </summary>
        private Hashtable m_columnInfoList;
        private DRDASecMec m_secMec;
        private string m_CharsetFor65535;
        private bool m_useLabels;
        private String m_newPassword;

        /// <summary>
        /// Every field keeps its default value (null, zero, false, or the enum's zero value) until
        /// backup runs. A restore before any backup writes those defaults onto the connection.
        /// </summary>
        internal DB2ConnectionInfo() 
        {
        }       

        /// <summary>
        /// Backup the connection object.
        /// </summary>
        /// <param name="conn">DB2ConnectionImpl object on which to backup</param>
        internal void backup(DB2ConnectionImpl conn)
        {
            
            // This is a field-by-field snapshot taken through the connection's getters. Nothing on
            // the connection is reset, so it keeps its current settings after backup.
            this.m_databaseName = conn.DatabaseName;
            this.m_collectionId = conn.CollectionId;
            this.m_numberOfSections = conn.NumberOfSections;
            this.m_isolationLevel = conn.IsolationLevel;
            this.m_grantee = conn.Grantee;
            this.m_grantExecute = conn.GrantExecute;
            this.m_catalogSchema = conn.CatalogSchema;
            this.m_defaultQualifier = conn.DefaultQualifier;
            this.m_packageOwner = conn.PackageOwner;
            this.m_createPackage = conn.CreatePackage;
            this.m_currentSchema = conn.CurrentSchema;
            this.m_currentPath = conn.CurrentPath;
            this.m_holdCursor = conn.HoldCursor;
            this.m_deferPrepare = conn.DeferPrepare;
            this.m_cacheColumnInfo = conn.CacheColumnInfo;
            this.m_columnInfoList = conn.ColumnInfoList;
            this.m_secMec = conn.SecMec;
            this.m_CharsetFor65535 = conn.CharsetFor65535;
            this.m_useLabels = conn.UseColumnLabelAsName;
            this.m_newPassword = conn.NewPassword;
        }

        /// <summary>
        /// Restore the connection object.
        /// </summary>
        /// <param name="conn">DB2ConnectionImpl object on which to restore</param>
        internal void restore(DB2ConnectionImpl conn)
        {
            // Each value goes back through the connection's property setter, in the same order
            // that backup read them.
            conn.DatabaseName = this.m_databaseName;
            conn.CollectionId = this.m_collectionId;
            conn.NumberOfSections = this.m_numberOfSections;
            conn.IsolationLevel = this.m_isolationLevel;
            conn.Grantee = this.m_grantee;
            conn.GrantExecute = this.m_grantExecute;
            conn.CatalogSchema = this.m_catalogSchema;
            conn.DefaultQualifier = this.m_defaultQualifier;
            conn.PackageOwner = this.m_packageOwner;
            conn.CreatePackage = this.m_createPackage;
            conn.CurrentSchema = this.m_currentSchema;
            conn.CurrentPath = this.m_currentPath;
            conn.HoldCursor = this.m_holdCursor;
            conn.DeferPrepare = this.m_deferPrepare;
            conn.CacheColumnInfo = this.m_cacheColumnInfo;
            // Hands back the same Hashtable instance that backup captured.
            conn.ColumnInfoList = this.m_columnInfoList;
            conn.SecMec = this.m_secMec;
            conn.CharsetFor65535 = this.m_CharsetFor65535;
            conn.UseColumnLabelAsName = this.m_useLabels;
            conn.NewPassword = m_newPassword;
        }
        
    } 
}
