using System;
using Database.Common;


namespace JalroNia.DB2 
{

/// <summary>
/// This class provide a Trace facility for debugging
/// </summary>
public class DB2Trace 
{ 
    internal const string SourceRevision = "$Revision:   1.18.2.0  $";
    private const string BuildNumber = "0001";

    /// <summary>
    /// Enable/Disable tracing to this Object class.
    /// </summary>
    public static int EnableTrace
    {
        get
        {
            return TraceLogger.Level;
        }
        set
        {
            TraceLogger.SetTraceLevel(value);
        }
    }

    /// <summary>
    /// This method is marked Obsoleted.
    /// This method is preserved for compatibility purpose.
    /// </summary>
    [Obsolete]
    public static void DumpFootprints()
    {
        System.Console.WriteLine("Sample Vendor Connect.NET DB2 Provider");
        System.Console.WriteLine("DumpFootprints is Obsolete.");
    }
}

}
