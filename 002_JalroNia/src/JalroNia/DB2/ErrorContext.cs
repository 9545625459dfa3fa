using System;

namespace JalroNia.DB2
{
    /// <summary>
    /// The package section a statement runs in (what the older DRDAPkgNamCsn holds: the database,
    /// collection and package names, the consistency token and the section number, as PKGNAMCSN
    /// carries them), and the instance id of the query open in it (QRYINSID).
    /// </summary>
    internal sealed class ErrorContext
    {
        internal readonly string DatabaseName;
        internal readonly string CollectionId;
        internal readonly string PackageName;
        internal readonly int SectionNumber;
        internal readonly byte[] ConsistencyToken;
        internal byte[] QueryInstanceId;

        internal ErrorContext(string databaseName, string collectionId, string packageName, int sectionNumber, byte[] consistencyToken)
        {
            DatabaseName = databaseName;
            CollectionId = collectionId;
            PackageName = packageName;
            SectionNumber = sectionNumber;
            ConsistencyToken = consistencyToken;
        }

        /// <summary>The query opened in the section has ended: its instance id goes.</summary>
        internal void CloseQuery()
        {
            QueryInstanceId = null;
        }
    }
}
