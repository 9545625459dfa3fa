/*
 * Holds one fixed folder path, the IIS log folder for W3SVC1.
 */
namespace NORSAREL.Constants
{
    public static class FilePaths
    {
        public const string IisLogPath = @"C:\inetpub\logs\LogFiles\W3SVC1";
    }
}
