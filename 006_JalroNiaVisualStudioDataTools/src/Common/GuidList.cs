/*
 * Holds the GUID strings for the data tools package and for the object factory service of each of
 * four database back ends. Being const, they can appear in attribute arguments.
 */
namespace JalroNia.VisualStudio.DataTools.Common
{
    static class GuidList {

        internal const string GuidDataToolsPkgString = "53DB11ED-470E-4685-BBA2-9E82D59C1D45";
        internal const string GuidSQLServerObjectFactoryServiceString = "BD85C54F-53C0-4584-8613-6D3B71E140C9";
        internal const string GuidDB2ObjectFactoryServiceString = "43754971-D5B1-40ee-8C44-BD9CD4BDA2D9";
        internal const string GuidOracleObjectFactoryServiceString = "B5DE5242-64AD-47ab-A276-B14409A938AF";
        internal const string GuidSybaseObjectFactoryServiceString = "3C59DEA2-CAE8-4a34-B65E-076F1FCA63F2";
    };
}
