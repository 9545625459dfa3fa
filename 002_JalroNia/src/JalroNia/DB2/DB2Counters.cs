 /* ADO.NET DB2Interface Source File, $Revision: 1.2 $ */
namespace JalroNia.DB2
{

    //////////////////////////////////////////////////////////////////////
    //
    // PACKAGE: JalroNia.DB2 (jalronia.db2.jar)
    //
    internal sealed class DB2Counters : Database.Common.CommonCounters
    {
        internal const string footprint = "$Revision:   1.2  $";

        /// <summary>
        /// The one shared instance, assigned once by the static constructor and read-only
        /// afterwards.
        /// </summary>
        public static readonly DB2Counters SingletonInstance;

        /// <summary>
        /// The runtime runs this once, before SingletonInstance is first used, so every caller gets
        /// the same object.
        /// </summary>
        static DB2Counters()
        {
            SingletonInstance = new DB2Counters();
        }

        /// <summary>
        /// Private, so SingletonInstance is the only instance; it calls InitCounters with the DB2
        /// source name and category description.
        /// </summary>
        private DB2Counters()
            : base()
        {
            InitCounters(DB2Strings.SOURCE_NAME, DB2Strings.COUNTER_CATEGORY_DESCRIPTION);
        }
    }
}
