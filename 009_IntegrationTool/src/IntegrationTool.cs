/*
 * Registers data-provider assemblies with the installed Visual Studio 2005, 2008 and 2010 IDEs
 * through HKLM registry keys, and can remove those registrations again. Main gets the install
 * folder from checkLicense, which also fills the shared ProviderPresent list, and finds each IDE's
 * InstallDir through checkVisualStudio. It then makes one pass per registry view: the native view,
 * and also Wow6432Node on 64-bit Windows. Each pass either installs for every detected IDE or
 * follows the /Action: and /VSList: arguments. UpdateIntegrationTool and
 * UninstallWithIntegrationTool call WriteRegistry or RemoveRegistry once per provider and launch
 * helper executables, reading the static Platform and PlatformNumber that Main sets before each
 * pass.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;



namespace IntegrationTool
{

    class IntegrationTool
    {

        /// <summary>
        /// Parallel to VS_regVersion by index: 0 is 2005 with registry version 8.0, 1 is 2008 with
        /// 9.0, and 2 is 2010 with 10.0. Main's VSpath array and the VSList branches rely on these
        /// three positions.
        /// </summary>
        private static String[] supportedVS_versions = { "2005" , "2008" , "2010" };
        /// <summary>
        /// Subkey names under Software\Microsoft\VisualStudio. The index that picks an entry here
        /// also picks the matching slot in VSpath, so adding a version means growing VSpath in Main
        /// and adding a VSList branch as well.
        /// </summary>
        private static String[] VS_regVersion = { "8.0" , "9.0" , "10.0" };

        /// <summary>
        /// Used both in the registry key name that checkLicense opens and as the /Revision:
        /// argument and the ProductVersion value written during install.
        /// </summary>
        private static String ADONET_VERSION = "3.5";
        /// <summary>
        /// WriteRegistry and RemoveRegistry take an index into this array, and the same index
        /// selects RegEntry and FactoryService. All three arrays must therefore keep the same order
        /// and length. The loops use the literal 4 rather than the array length.
        /// </summary>
        private static String[] ProviderList = { "DB2" , "Oracle" , "SQLServer" , "Sybase" };
        /// <summary>
        /// Comma-separated provider assembly names built by checkLicense. For example, with only
        /// the DB2 and SQLServer DLLs present it becomes
        /// ProviderPrefix.DB2,ProviderPrefix.SQLServer. Main passes it as /ProviderList: to the
        /// machine-config helper.
        /// </summary>
        private static String ProviderPresent = "";
        /// <summary>
        /// Joined with a dot to each ProviderList name to form assembly file names, MSDTC XADLL
        /// value names and the InvariantName value.
        /// </summary>
        private static String ProviderPrefix = "JalroNia";
        /// <summary>
        /// Provider GUID strings without braces, one per ProviderList entry in the same order. They
        /// are used as subkey names under DataProviders and SupportingProviders.
        /// </summary>
        private static String[] RegEntry = { "4C265A67-0C8E-48d1-A97F-462FC80AF696" , "8A881BD0-083F-4d7d-8FA1-5BB701321245" , "CFFDE449-2534-4c5c-828F-D7539645255D" , "026A99CB-39F4-4454-9A19-702F000E8333" };
        /// <summary>
        /// Braced GUID strings, one per ProviderList entry. Each is written as the provider's
        /// FactoryService value and is also the subkey name under Services.
        /// </summary>
        private static String[] FactoryService = { "{43754971-D5B1-40ee-8C44-BD9CD4BDA2D9}" , "{B5DE5242-64AD-47ab-A276-B14409A938AF}" , "{BD85C54F-53C0-4584-8613-6D3B71E140C9}" , "{3C59DEA2-CAE8-4a34-B65E-076F1FCA63F2}" };
        /// <summary>
        /// Path segment inserted right after Software\\ in every registry path built by the
        /// helpers. It is empty for the native view and Wow6432Node\\ for the 32-bit view. Main
        /// assigns it at the start of each pass.
        /// </summary>
        private static String Platform = "";
        /// <summary>
        /// Either 64 or 32; it selects the net20\\&lt;n&gt;-bit folder in the helper-DLL path
        /// written to MSDTC XADLL.
        /// </summary>
        private static String PlatformNumber = "";
        private static String tempPath;
        /// <summary>
        /// Trace log shared by every method. Main opens it before calling any helper and closes it
        /// only when the whole body completes.
        /// </summary>
        private static TextWriter tw2;

        /// <summary>
        /// With no arguments, installs for every detected IDE in each registry view, runs the
        /// machine-config helper, and shows one message at the end. With arguments, reads /Action:
        /// and an optional /VSList: and installs or uninstalls for the chosen IDEs in each view.
        /// Exceptions escaping the body are written to IntegrationLog.txt in the temp folder.
        /// </summary>
        static void Main(String[] args)
        {
            // One slot per supported IDE in supportedVS_versions order. A null slot means the
            // install and uninstall helpers skip that IDE.
            String[] VSpath = {null, null,null};
            String licPath = null;
            // Number of registry passes: 1 by default, 2 when 64-bit Windows is detected below.
            int platform = 1;
            String arg;
            String action = null;
            String VSList = "";
            int start = 0;
            int val = 0;
            int index = 0;
            // ProviderPresent is only ever appended to by checkLicense, so it is cleared here
            // before that call.
            ProviderPresent = "";
            try
            {
                tempPath = System.IO.Path.GetTempPath();
                // A StreamWriter created from a path replaces any existing file, so the trace
                // holds only the latest run.
                tw2 = new StreamWriter(tempPath + "\\IntegrationLog2.txt");
                tw2.WriteLine("in the code");
                // ProgramFiles(x86) is defined only on 64-bit Windows, so its presence adds the
                // second pass for the Wow6432Node view.
                if (System.Environment.GetEnvironmentVariable("ProgramFiles(x86)") != null)
                {
                    platform = 2;
                }
                // Returns the folder holding the license file, or null. It also fills
                // ProviderPresent as a side effect.
                licPath = checkLicense(ADONET_VERSION);
                // A plain run without a license location exits quietly. With arguments the run
                // continues so uninstall can proceed, and install is stopped later when licPath is
                // null.
                if (licPath == null && args.Length == 0)
                {
                    return;
                }
                tw2.Write(" licpath ---------- ");
                tw2.WriteLine(licPath);
                // Fills all three slots from the registry. A non-empty /VSList: argument later
                // clears them and refills only the listed ones.
                for (int j = 0; j < VSpath.Length; j++)
                {
                    VSpath[j] = checkVisualStudio(supportedVS_versions[j],VS_regVersion[j]);
                }
                for (int j = 0; j < VSpath.Length; j++)
                {
                    tw2.WriteLine(VSpath[j]);
                }
                // Example on 64-bit Windows: pass 0 has Platform empty and PlatformNumber 64, and
                // pass 1 has Platform Wow6432Node\\ and PlatformNumber 32. On 32-bit Windows the
                // single pass has Platform empty and PlatformNumber 32.
                for (int j = 0; j < platform; j++)
                {
                    if (j == 0)
                    {
                        Platform = "";
                        if (platform == 2)
                        {
                            PlatformNumber = "64";

                        }
                        else
                        {
                            PlatformNumber = "32";
                        }
                    }
                    else
                    {
                        Platform = "Wow6432Node\\";
                        PlatformNumber = "32";
                    }
                    tw2.Write(" j = ");
                    tw2.WriteLine(j);
                    tw2.Write("platform = ");
                    tw2.WriteLine(Platform);
                    tw2.Write("platform number = ");
                    tw2.WriteLine(PlatformNumber);
                    // The no-argument path runs the full install, then calls the machine-config
                    // helper once for each IDE slot.
                    if (args.Length == 0){
                        tw2.WriteLine(" args null ---------- ");
                        UpdateIntegrationTool(licPath, VSpath);
                        System.Diagnostics.Process process = new System.Diagnostics.Process();
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.UseShellExecute = false;
                        // Runs for all three slots whether or not that IDE was found. Only the
                        // last slot adds /Version:10.0. The Process object is reused, and
                        // WaitForExit keeps the runs one after another.
                        for (int i1 = 0; i1 < VSpath.Length; i1++)
                        {
                        //             Install
                            arg = "/Action:install  /Revision:" + ADONET_VERSION + "   /ProviderList:" + ProviderPresent;
                        if (i1 + 1 == VSpath.Length)
                            {
                                arg = "/Action:install  /Revision:" + ADONET_VERSION + "   /Version:10.0  /ProviderList:" + ProviderPresent;
                            }
                            // Only the native pass on 64-bit Windows adds /Platform:64. The
                            // Wow6432Node pass and 32-bit Windows omit it.
                            if (j == 0 && platform > 1)
                            {
                                arg += "  /Platform:64";
                            }
                            tw2.Write(" calling MachineConfig ---------- ");
                            tw2.WriteLine(arg);
                            process.StartInfo.Arguments = arg;
                            // licPath is used as a folder prefix with no separator added, so the
                            // stored LicFileLocation is expected to end with one.
                            process.StartInfo.FileName = licPath + "tools\\MachineConfigSil.exe";

                        process.Start();
                        process.WaitForExit();
                        }
                        // Shows the message once, after the last pass: pass 0 on 32-bit Windows,
                        // pass 1 on 64-bit.
                        if ((platform == 1 && j == 0) || (platform == 2 && j == 1))
                        {
                            MessageBox.Show("Integration Done", "Message");
                        }
                        
                    }
                    else
                    {
                        tw2.Write(" args not null ---------- ");
                        // Arguments are matched by prefix, and anything else is ignored. A later
                        // /Action: or /VSList: replaces an earlier one. Parsing repeats on each
                        // pass with the same result.
                        for (int i1 = 0; i1 < args.Length; i1++)
                        {
                            arg = args[i1];
                            if (arg.StartsWith("/Action:"))
                            {
                                // Takes the text after the first colon, so /Action:uninstall gives
                                // uninstall.
                                action = arg.Substring(arg.IndexOf(':') + 1);
                            }
                            else
                                if (arg.StartsWith("/VSList:"))
                                {
                                    // val starts positive so the token loop below runs at least
                                    // once. After that it holds the position of the next comma, or
                                    // -1 once the last token has been read.
                                    val = 1;
                                    VSList = arg.Substring(arg.IndexOf(':') + 1);
                                    int prev = 0;
                                    start = 0;
                                    // A non-empty list clears every auto-detected path so only the
                                    // named IDEs are processed. An empty /VSList: keeps the
                                    // auto-detected paths.
                                    if (!VSList.Equals(""))
                                    {
                                        for (int h = 0; h < VSpath.Length; h++)
                                        {
                                        VSpath[h] = null;
                                        }
                                    }
                                    // Splits on commas, reading at most three tokens. Example with
                                    // VSList2005,VS2010 written as VS2005,VS2010 (13 chars): the
                                    // comma is found at 6, the token is Substring(0,6) = VS2005,
                                    // and start becomes 7. Next, no comma is found, index = 13-7 =
                                    // 6, the token is VS2010, and val = -1 ends the loop.
                                    for (int h = 0; h < 3 && val > 0; h++)
                                    {
                                        val = VSList.IndexOf(',', start);
                                        prev = start;
                                        if (val < 0)
                                        {
                                            index = VSList.Length - start;
                                        }
                                        else
                                        {
                                            index = val - start;
                                            start = val + 1;
                                        }
                                        // Tokens must match exactly, so surrounding spaces or
                                        // lower case match nothing. A listed IDE that is not
                                        // installed stays null.
                                        if (VSList.Substring(prev, index).Equals("VS2005"))
                                        {
                                            VSpath[0] = checkVisualStudio(supportedVS_versions[0], VS_regVersion[0]);
                                        }
                                        else
                                            if (VSList.Substring(prev, index).Equals("VS2008"))
                                            {
                                                VSpath[1] = checkVisualStudio(supportedVS_versions[1], VS_regVersion[1]);
                                            }
                                            else
                                                if (VSList.Substring(prev, index).Equals("VS2010"))
                                                {
                                                    VSpath[2] = checkVisualStudio(supportedVS_versions[2], VS_regVersion[2]);
                                                }
                                    }
                                }
                        }
                        tw2.WriteLine(action);
                        for (int h = 0; h < VSpath.Length; h++)
                        {
                            tw2.WriteLine(VSpath[h]);
                        }
                        // Any action other than install goes to the uninstall helper. Because this
                        // sits inside the platform loop, it runs once per registry pass with that
                        // pass's Platform.
                        if (action.Equals("install"))
                        {
                            if (licPath == null)
                            {
                                return;
                            }
                            // With arguments the machine-config helper is not run. Only the
                            // registry and template steps take place.
                            UpdateIntegrationTool(licPath, VSpath);
                        }
                        else
                        {
                            UninstallWithIntegrationTool(licPath, VSpath);
                        }
                    }
                }
                tw2.Close();
            }
            catch (Exception e)
            {
                // Each logged exception replaces the contents of IntegrationLog.txt, so only the
                // last one is kept.
                tempPath = System.IO.Path.GetTempPath();
                TextWriter tw = new StreamWriter(tempPath + "\\IntegrationLog.txt");
                tw.WriteLine(e.ToString());
                tw.Close();
            }
        }

        /// <summary>
        /// Reverses UpdateIntegrationTool for the current Platform view. It removes the MSDTC XADLL
        /// values, then for each found IDE deletes the package key, calls RemoveRegistry for all
        /// four providers, runs the template helper four times and runs devenv /setup. licPath can
        /// be null on this path because Main does not check it before uninstalling.
        /// </summary>
        private static void UninstallWithIntegrationTool(String licPath, String[] VSpath)
        {
            Microsoft.Win32.RegistryKey key;
            Microsoft.Win32.RegistryKey mastekey = null;
            int i;
            String str = null;
            Process process;
            String tempPath;
            TextWriter tw;
            try
            {
                tw2.Write(" uninstall function ---------- ");
                // Removes the helper-DLL value for all four providers, whether or not they were
                // installed. Passing false makes DeleteValue ignore a missing value. If the XADLL
                // key itself is absent, the loop stops.
                for (int j = 0; j < 4; j++)
                {
                    mastekey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + Platform + "Microsoft\\MSDTC\\XADLL", true);
                    if (mastekey == null)
                    {
                        break;
                    }
                    mastekey.DeleteValue(ProviderPrefix + "." + ProviderList[j] + "Helper.dll", false);
                    mastekey.Close();

                }
                for (i = 0; i < VSpath.Length; i++)
                {
                    if (VSpath[i] != null)
                    {
                        tw2.WriteLine(VSpath[i]);
                        
                        // Opened only to test that the key exists, because DeleteSubKeyTree throws
                        // when the key is missing.
                        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + Platform+ "Microsoft\\VisualStudio\\" + VS_regVersion[i] + "\\Packages\\{53DB11ED-470E-4685-BBA2-9E82D59C1D45}");
                        if (key != null)
                        {
                            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree("Software\\" + Platform+ "Microsoft\\VisualStudio\\" + VS_regVersion[i] + "\\Packages\\{53DB11ED-470E-4685-BBA2-9E82D59C1D45}");
                        }

                        // Unlike install, which checks which provider DLLs exist, this calls
                        // RemoveRegistry for every provider index.
                        for (int j = 0; j < 4; j++)
                        {
                            RemoveRegistry(licPath, supportedVS_versions[i], VS_regVersion[i], j);
                        }
                        // For registry version 8.0 the version argument is a literal 8; other IDEs
                        // pass the string itself, such as 9.0. The third argument is 1 here and 0
                        // in UpdateIntegrationTool, which is the only difference between the two
                        // calls. Each path is quoted, with a backslash before the closing quote.
                        if (VS_regVersion[i].Equals("8.0"))
                        {
                            str = "\"" + licPath + "\\\"  CSharp  1   Item  32  8  \"" + VSpath[i] + "\\\"";
                        }
                        else
                        {
                            str = "\"" + licPath + "\\\"  CSharp   1   Item    32   " + VS_regVersion[i] + "  \"" + VSpath[i] + "\\\"";
                        }
                        tw2.Write(" copytemplate ---------- ");
                        tw2.WriteLine(str);
                        
                        // One Process object is reused for the four template runs and devenv. None
                        // of these Start calls waits for exit, so the runs can overlap, unlike the
                        // machine-config runs in Main.
                        process = new System.Diagnostics.Process();
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.Arguments = str;
                        process.StartInfo.FileName = licPath + "tools\\CopyTemplatesSil.exe";
                        process.Start();
                        if (VS_regVersion[i].Equals("8.0"))
                        {
                            str = "\"" + licPath + "\\\"  VisualBasic  1   Item  32  8  \"" + VSpath[i] + "\\\"";
                        }
                        else
                        {
                            str = "\"" + licPath + "\\\"  VisualBasic   1   Item    32   " + VS_regVersion[i] + "  \"" + VSpath[i] + "\\\"";
                        }
                        tw2.Write(" copytemplate ---------- ");
                        tw2.WriteLine(str);
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.Arguments = str;
                        process.StartInfo.FileName = licPath + "tools\\CopyTemplatesSil.exe";
                        process.Start();

                        if (VS_regVersion[i].Equals("8.0"))
                        {
                            str = "\"" + licPath + "\\\"  CSharp  1   Project  32  8  \"" + VSpath[i] + "\\\"";
                        }
                        else
                        {
                            str = "\"" + licPath + "\\\"  CSharp   1   Project    32   " + VS_regVersion[i] + "  \"" + VSpath[i] + "\\\"";
                        }
                        tw2.Write(" copytemplate ---------- ");
                        tw2.WriteLine(str);
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.Arguments = str;
                        process.StartInfo.FileName = licPath + "tools\\CopyTemplatesSil.exe";
                        process.Start();

                        if (VS_regVersion[i].Equals("8.0"))
                        {
                            str = "\"" + licPath + "\\\"  VisualBasic  1   Project  32  8  \"" + VSpath[i] + "\\\"";
                        }
                        else
                        {
                            str = "\"" + licPath + "\\\"  VisualBasic   1   Project    32   " + VS_regVersion[i] + "  \"" + VSpath[i] + "\\\"";
                        }
                        tw2.Write(" copytemplate ---------- ");
                        tw2.WriteLine(str);
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.Arguments = str;
                        process.StartInfo.FileName = licPath + "tools\\CopyTemplatesSil.exe";
                        process.Start();
                        tw2.Write(" copytemplate ---------- ");
                        tw2.WriteLine(str);
                        // InstallDir is used as a folder prefix, so devenv.exe is appended
                        // directly. /setup makes the IDE pick up the changed package
                        // registrations.
                        str = VSpath[i] + "devenv.exe";
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.Arguments = "/setup";
                        process.StartInfo.FileName = str;
                        process.Start();
                } 
            }
            }
            catch (Exception e)
            {
                // The exception goes both to IntegrationLog.txt, which is overwritten, and to the
                // shared trace.
                tempPath = System.IO.Path.GetTempPath();
                tw = new StreamWriter(tempPath + "\\IntegrationLog.txt");
                tw.WriteLine(e.ToString());
                tw.Close();
                tw2.Write(" exception ---------- ");
                tw2.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Installs for the current Platform view. It first adds MSDTC XADLL values for each
        /// provider DLL found in licPath. Then, for each found IDE, it creates the package key and
        /// its Toolbox subkey, calls WriteRegistry for each present provider, runs the template
        /// helper four times with 0 as the third argument, and runs devenv /setup.
        /// </summary>
        private static void UpdateIntegrationTool(String licPath, String[] VSpath)
        {
            Microsoft.Win32.RegistryKey key;
            Microsoft.Win32.RegistryKey mastekey = null;
            int i;
            String str = null;
            Process process;
            String tempPath;
            TextWriter tw;
            try
            {
                tw2.WriteLine(" licpath = " + licPath);
                // Only providers whose assembly exists in licPath get an XADLL value. Example:
                // pass 0 on 64-bit Windows with the DB2 DLL present sets
                // ProviderPrefix.DB2Helper.dll to
                // licPath\\net20\\64-bit\\ProviderPrefix.DB2Helper.dll.
                for (int j = 0; j < 4; j++)
                {
                    tw2.WriteLine(licPath + "\\" + ProviderPrefix + "." + ProviderList[j] + ".dll");
                    tw2.WriteLine(System.IO.File.Exists(licPath + "\\" + ProviderPrefix + "." + ProviderList[j] + ".dll"));
                    if (System.IO.File.Exists(licPath + "\\" + ProviderPrefix + "." + ProviderList[j] + ".dll"))
                    {
                        // Opened writable each time. If MSDTC\\XADLL is missing, the loop stops
                        // for the remaining providers, but the IDE steps below still run.
                        mastekey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + Platform + "Microsoft\\MSDTC\\XADLL", true);
                        tw2.WriteLine("Software\\" + Platform + "Microsoft\\MSDTC\\XADLL");
                        tw2.WriteLine("masterkey " + mastekey);
                        if (mastekey == null)
                        {
                            break;
                        }
                        mastekey.SetValue(ProviderPrefix + "." + ProviderList[j] + "Helper.dll", licPath + "\\net20\\" + PlatformNumber + "-bit\\" + ProviderPrefix + "." + ProviderList[j] + "Helper.dll");
                        tw2.WriteLine("MSDTC  XADLL " + ProviderPrefix + "." + ProviderList[j] + "Helper.dll", licPath + "\\net20\\" + PlatformNumber + "-bit\\" + ProviderPrefix + "." + ProviderList[j] + "Helper.dll");
                        mastekey.Close();
                    }
                }
                for (i = 0; i < VSpath.Length; i++)
                {
                    if (VSpath[i] != null)
                    {

                        // The IDE's version key must exist in this registry view. If it does not,
                        // the loop ends and any later IDE slots are skipped as well.
                        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VS_regVersion[i]);
                        tw2.WriteLine("inside for Software\\" + Platform + "Microsoft\\VisualStudio\\" + VS_regVersion[i]);

                        if (key == null)
                        {
                            break;
                        }
                        // CreateSubKey opens the key if it already exists, so a repeated install
                        // overwrites these values instead of failing.
                        mastekey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VS_regVersion[i] + "\\Packages\\{53DB11ED-470E-4685-BBA2-9E82D59C1D45}");
                        if (mastekey == null)
                        {
                            tw2.WriteLine("Null Masterkey!");
                            break;
                        }
                        // Codebase points at the data-tools assembly in licPath. ID is stored as a
                        // DWORD because an int is passed. The empty-name value is the key's
                        // default value.
                        mastekey.SetValue("ProductName", "Connect for ADO.NET");
                        mastekey.SetValue("CompanyName", "Progress TalraRa");
                        mastekey.SetValue("Class", "JalroNia.VisualStudio.DataTools.Common.DataPackage");
                        mastekey.SetValue("InprocServer32", "mscoree.dll");
                        mastekey.SetValue("Codebase", licPath + "JalroNia.VisualStudio.DataTools.dll");
                        mastekey.SetValue("ProductVersion", ADONET_VERSION);
                        mastekey.SetValue("MinEdition", "Standard");
                        mastekey.SetValue("", "Connect for ADO.NET");
                        mastekey.SetValue("ID", 106);
                        mastekey.Close();
                        // Toolbox subkey of the same package key. Default Items is written as the
                        // DWORD 2.
                        mastekey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VS_regVersion[i] + "\\Packages\\{53DB11ED-470E-4685-BBA2-9E82D59C1D45}\\Toolbox");
                        if (mastekey == null)
                        {
                            tw2.WriteLine("Null Masterkey!");
                            break;
                        }
                        mastekey.SetValue("Default Items", 2);
                        mastekey.Close();
                        // Per-provider IDE registration, again done only for providers whose
                        // assembly is present in licPath.
                        for (int j = 0; j < 4; j++)
                        {
                            if (System.IO.File.Exists(licPath + "\\" + ProviderPrefix + "." + ProviderList[j] + ".dll"))
                            {
                                WriteRegistry(licPath, supportedVS_versions[i], VS_regVersion[i], j);
                            }
                        }
                        // Four template runs: C# and Visual Basic, each for Item and Project. For
                        // 8.0 the version argument is a literal 8; the others pass the registry
                        // version string. The Process object is reused, and the Start calls do not
                        // wait for exit.
                        if (VS_regVersion[i].Equals("8.0"))
                        {
                            str = "\"" + licPath + "\\\"  CSharp  0   Item  32  8  \"" + VSpath[i] + "\\\"";
                        }
                        else
                        {
                            str = "\"" + licPath + "\\\"  CSharp   0   Item    32   " + VS_regVersion[i] + "  \"" + VSpath[i] + "\\\"";
                        }

                        process = new System.Diagnostics.Process();
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.Arguments = str;
                        process.StartInfo.FileName = licPath + "tools\\CopyTemplatesSil.exe";
                        process.Start();
                            tw2.WriteLine(str);

                        if (VS_regVersion[i].Equals("8.0"))
                        {
                            str = "\"" + licPath + "\\\"  VisualBasic  0   Item  32  8  \"" + VSpath[i] + "\\\"";
                        }
                        else
                        {
                            str = "\"" + licPath + "\\\"  VisualBasic   0   Item    32   " + VS_regVersion[i] + "  \"" + VSpath[i] + "\\\"";
                        }
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.Arguments = str;
                        process.StartInfo.FileName = licPath + "tools\\CopyTemplatesSil.exe";
                        process.Start();
                        tw2.WriteLine(str);

                        if (VS_regVersion[i].Equals("8.0"))
                        {
                            str = "\"" + licPath + "\\\"  CSharp  0   Project  32  8  \"" + VSpath[i] + "\\\"";
                        }
                        else
                        {
                            str = "\"" + licPath + "\\\"  CSharp   0   Project    32   " + VS_regVersion[i] + "  \"" + VSpath[i] + "\\\"";
                        }
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.Arguments = str;
                        process.StartInfo.FileName = licPath + "tools\\CopyTemplatesSil.exe";
                        process.Start();
                        tw2.WriteLine(str);

                        if (VS_regVersion[i].Equals("8.0"))
                        {
                            str = "\"" + licPath + "\\\"  VisualBasic  0   Project  32  8  \"" + VSpath[i] + "\\\"";
                        }
                        else
                        {
                            str = "\"" + licPath + "\\\"  VisualBasic   0   Project    32   " + VS_regVersion[i] + "  \"" + VSpath[i] + "\\\"";
                        }
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.Arguments = str;
                        process.StartInfo.FileName = licPath + "tools\\CopyTemplatesSil.exe";
                        process.Start();
                        tw2.WriteLine(str);
                        // devenv.exe in the InstallDir folder, run with /setup once the registry
                        // and template steps for this IDE have been started.
                        str = VSpath[i] + "devenv.exe";
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.Arguments = "/setup";
                        process.StartInfo.FileName = str;
                        process.Start();



                    }
                }
            }
            catch (Exception e)
            {
                // Only IntegrationLog.txt gets the exception here, and it replaces any earlier
                // contents.
                tempPath = System.IO.Path.GetTempPath();
                tw = new StreamWriter(tempPath + "\\IntegrationLog.txt");
                tw.WriteLine(e.ToString());
                tw.Close();
            }
        }

        /// <summary>
        /// Writes one provider's entries under the IDE key of the current Platform view. index
        /// selects ProviderList, RegEntry and FactoryService together. After each key is created, a
        /// null result is logged to the trace and the method returns, skipping every later step.
        /// Exceptions, such as denied registry access, go to both logs. licPath is read only for
        /// Codebase, and VStudio is not read.
        /// </summary>
        private static void WriteRegistry(String licPath, String VStudio, String VStudioReg, int index)
        {
            Microsoft.Win32.RegistryKey masterKey;
            Microsoft.Win32.RegistryKey mastekey;
            String tempPath;
            TextWriter tw;
            try
            {
                // Returns when the IDE has no key in this view, so nothing is created for an
                // absent IDE.
                mastekey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg);
                if (mastekey == null)
                {
                    return;
                }
                // Only SQLServer and Oracle add an empty subkey under a fixed data-source GUID.
                // The subkey is named by that provider's own RegEntry value (index 2 and 1).
                if (ProviderList[index].Equals("SQLServer"))
                {
                    masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataSources\\{067EA0D9-BA62-43f7-9106-34930C60C528}\\SupportingProviders\\{CFFDE449-2534-4c5c-828F-D7539645255D}");
                    if (masterKey == null)
                    {
                        tw2.WriteLine("Null Masterkey!");
                        return;
                    }
                    masterKey.Close();
                }
                if (ProviderList[index].Equals("Oracle"))
                {
                    masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataSources\\{E5E86CD6-6454-4fdd-910F-DC5DFC73EB45}\\SupportingProviders\\{8A881BD0-083F-4d7d-8FA1-5BB701321245}");
                    if (masterKey == null)
                    {
                        tw2.WriteLine("Null Masterkey!");
                        return;
                    }
                    masterKey.Close();
                }
                // The provider's main key. The display values pair a resource name with the
                // resources assembly name, for example DB2_ShortDisplayName with the data-tools
                // resources assembly.
                masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataProviders\\{" + RegEntry[index] + "}");
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }
                tw2.WriteLine("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataProviders\\{" + RegEntry[index] + "}");
                masterKey.SetValue("ShortDisplayName", ProviderList[index] + "_ShortDisplayName, JalroNia.VisualStudio.DataTools.Resources");
                masterKey.SetValue("Description", ProviderList[index] + "_Description, JalroNia.VisualStudio.DataTools.Resources");
                masterKey.SetValue("InvariantName", ProviderPrefix + "." + ProviderList[index] + "");
                masterKey.SetValue("Technology", "{77AB9A9D-78B9-4ba7-91AC-873F5338F1D2}");
                masterKey.SetValue("Codebase", licPath + "JalroNia.VisualStudio.DataTools.dll");
                masterKey.SetValue("FactoryService", FactoryService[index]);
                masterKey.SetValue("DisplayName", ProviderList[index] + "_DisplayName, JalroNia.VisualStudio.DataTools.Resources");
                masterKey.SetValue("", "Progress TalraRa Connect for ADO.NET " + ProviderList[index] + " Provider");
                masterKey.Close();
                // The SupportedObjects parent is created before its children, although
                // CreateSubKey would also create any missing parent.
                masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataProviders\\{" + RegEntry[index] + "}\\SupportedObjects");
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }

                // Each object key's default value is a type name that repeats the provider name.
                // For Oracle it ends in Oracle.OracleDataConnectionUIControl. The identifier,
                // comparer, object, source-information and view keys further down are created
                // empty.
                masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataProviders\\{" + RegEntry[index] + "}\\SupportedObjects\\DataConnectionUIControl");
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }
                masterKey.SetValue("", "JalroNia.VisualStudio.DataTools." + ProviderList[index] + "." + ProviderList[index] + "DataConnectionUIControl"); 
                masterKey.Close();
                masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataProviders\\{" + RegEntry[index] + "}\\SupportedObjects\\DataConnectionSupport");
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }
                masterKey.SetValue("", "JalroNia.VisualStudio.DataTools." + ProviderList[index] + "." + ProviderList[index] + "DataConnectionSupport");
                masterKey.Close();
                masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataProviders\\{" + RegEntry[index] + "}\\SupportedObjects\\DataConnectionProperties"); 
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }
                masterKey.SetValue("", "JalroNia.VisualStudio.DataTools." + ProviderList[index] + "." + ProviderList[index] + "ConnectionProperties");
                masterKey.Close();
                masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataProviders\\{" + RegEntry[index] + "}\\SupportedObjects\\DataConnectionPromptDialog"); 
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }
                masterKey.SetValue("", "JalroNia.VisualStudio.DataTools." + ProviderList[index] + "." + ProviderList[index] + "DataConnectionPromptDialog"); 
                masterKey.Close();
                masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataProviders\\{" + RegEntry[index] + "}\\SupportedObjects\\DataObjectIdentifierConverter"); 
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }
                masterKey.Close();
                masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataProviders\\{" + RegEntry[index] + "}\\SupportedObjects\\DataObjectIdentifierResolver"); 
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }
                masterKey.Close();
                masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataProviders\\{" + RegEntry[index] + "}\\SupportedObjects\\DataObjectItemComparer"); 
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }
                masterKey.Close();
                masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataProviders\\{" + RegEntry[index] + "}\\SupportedObjects\\DataObjectSupport"); 
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }
                masterKey.Close();
                masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataProviders\\{" + RegEntry[index] + "}\\SupportedObjects\\DataSourceInformation"); 
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }
                masterKey.Close();
                masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataProviders\\{" + RegEntry[index] + "}\\SupportedObjects\\DataViewSupport"); 
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }
                masterKey.Close();
                // The Services subkey, named by FactoryService[index], gets as its default value
                // the same package GUID that UpdateIntegrationTool uses for its Packages key.
                masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\Services"); 
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }
                masterKey.Close();
                masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\Services\\" + FactoryService[index]); 
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }
                masterKey.SetValue("", "{53DB11ED-470E-4685-BBA2-9E82D59C1D45}");
                masterKey.SetValue("Name", "Progress TalraRa " + ProviderList[index] + " Provider Object Factory");
                masterKey.Close();

                // Data-source entry shared by all providers. Each call rewrites its name and
                // DefaultProvider, which is the same string as RegEntry[2] in braces, and adds
                // this provider under SupportingProviders.
                masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataSources"); 
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }
                masterKey.Close();
                masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataSources\\{5CEF5A98-D5EF-4cf2-9CF8-8182784D7EA5}"); 
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }
                masterKey.SetValue("", "Progress TalraRa");
                masterKey.SetValue("DefaultProvider", "{CFFDE449-2534-4c5c-828F-D7539645255D}");
                masterKey.Close();
                masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataSources\\{5CEF5A98-D5EF-4cf2-9CF8-8182784D7EA5}\\SupportingProviders"); 
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }
                masterKey.Close();
                masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataSources\\{5CEF5A98-D5EF-4cf2-9CF8-8182784D7EA5}\\SupportingProviders\\{" + RegEntry[index] + "}"); 
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }
                masterKey.Close();
                // Menus is opened rather than created, so an IDE without a Menus key stops here
                // before the InstalledProducts step. The package GUID is written as a value name.
                masterKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\Menus", true);
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }
                masterKey.SetValue("{53DB11ED-470E-4685-BBA2-9E82D59C1D45}", ",1000,2");
                masterKey.Close();
                // InstalledProducts entry naming the same package GUID. UseInterface is stored as
                // the DWORD 1.
                masterKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\InstalledProducts\\DataPackage");
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }
                masterKey.SetValue("Package", "{53DB11ED-470E-4685-BBA2-9E82D59C1D45}");
                masterKey.SetValue("UseInterface", 1);
                masterKey.Close();
            }
            catch (Exception e)
            {
                // The message goes to the shared trace and the full exception to
                // IntegrationLog.txt.
                tw2.WriteLine(e.Message);
                tempPath = System.IO.Path.GetTempPath();
                tw = new StreamWriter(tempPath + "\\IntegrationLog.txt");
                tw.WriteLine(e.ToString());
                tw.Close();
            }
        }

        /// <summary>
        /// Mirrors WriteRegistry for one provider index in the current Platform view; licPath and
        /// VStudio are not read. The shared data-source key, the Menus value and the
        /// InstalledProducts entry are removed on every call, so removing any one provider removes
        /// them for all providers.
        /// </summary>
        private static void RemoveRegistry(String licPath, String VStudio, String VStudioReg, int index)
        {
            Microsoft.Win32.RegistryKey masterKey;
            Microsoft.Win32.RegistryKey mastekey;
            String tempPath;
            TextWriter tw;
            try
            {
                mastekey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg);
                if (mastekey == null)
                {
                    return;
                }
                if (ProviderList[index].Equals("SQLServer"))
                {
                    // Passing false makes DeleteSubKey ignore a missing key. DeleteSubKey does
                    // throw if the key has subkeys, and the leaf keys removed this way have none.
                    Microsoft.Win32.Registry.LocalMachine.DeleteSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataSources\\{067EA0D9-BA62-43f7-9106-34930C60C528}\\SupportingProviders\\{CFFDE449-2534-4c5c-828F-D7539645255D}",false);
                }
                if (ProviderList[index].Equals("Oracle"))
                {
                    Microsoft.Win32.Registry.LocalMachine.DeleteSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataSources\\{E5E86CD6-6454-4fdd-910F-DC5DFC73EB45}\\SupportingProviders\\{8A881BD0-083F-4d7d-8FA1-5BB701321245}",false);
                }
                // Tested first because DeleteSubKeyTree throws when the key is missing. This
                // removes the provider key together with all its SupportedObjects.
                mastekey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataProviders\\{" + RegEntry[index] + "}");
                if (mastekey != null)
                {
                    Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataProviders\\{" + RegEntry[index] + "}");
                }
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\Services\\" + FactoryService[index], false);
                // The whole shared data-source key is removed, including the SupportingProviders
                // entries of the other providers.
                mastekey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataSources\\{5CEF5A98-D5EF-4cf2-9CF8-8182784D7EA5}");
                if (mastekey != null)
                {
                    Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\DataSources\\{5CEF5A98-D5EF-4cf2-9CF8-8182784D7EA5}");
                }
                // DeleteValue without a false flag throws when the value is gone, for example on
                // the second provider call after the first one removed it. The catch then logs the
                // exception, and the InstalledProducts step is skipped for that call.
                masterKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\Menus", true);
                if (masterKey == null)
                {
                    tw2.WriteLine("Null Masterkey!");
                    return;
                }
                masterKey.DeleteValue("{53DB11ED-470E-4685-BBA2-9E82D59C1D45}");
                masterKey.Close();
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKey("Software\\" + Platform + "Microsoft\\VisualStudio\\" + VStudioReg + "\\InstalledProducts\\DataPackage", false);
            }
            catch (Exception e)
            {
                tw2.WriteLine(e.Message);
                tempPath = System.IO.Path.GetTempPath();
                tw = new StreamWriter(tempPath + "\\IntegrationLog.txt");
                tw.WriteLine(e.ToString());
                tw.Close();
            }
        }

        /// <summary>
        /// Returns the IDE's InstallDir for the given registry version, or null when the version
        /// key is missing or reading fails. VStudio is not read, and the Platform field is ignored,
        /// so both passes get the same answer.
        /// </summary>
        private static String checkVisualStudio(String VStudio,String VStudioReg)
        {
            String VSpath = null;
            Microsoft.Win32.RegistryKey key;
            String val;
            String tempPath;
            TextWriter tw;
            try
            {
                VSpath = null;
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\VisualStudio\\" + VStudioReg);
                if (key == null)
                {
                    return null;
                }
                // If the native key exists but lacks InstallDir, 64-bit Windows falls back to the
                // Wow6432Node key. Without ProgramFiles(x86), null is returned.
                val = (String)key.GetValue("InstallDir");
                if (val == null)
                {
                    if (System.Environment.GetEnvironmentVariable("ProgramFiles(x86)") != null)
                    {
                        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\Microsoft\\VisualStudio\\" + VStudioReg);
                        if (key == null)
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                } 
                // Reads InstallDir from whichever key was chosen above. If the fallback key also
                // lacks it, ToString throws and the catch returns null.
                VSpath = key.GetValue("InstallDir").ToString();
                return VSpath;
            }
            catch (Exception e)
            {
                // A failure is logged to IntegrationLog.txt and treated like a missing IDE.
                tempPath = System.IO.Path.GetTempPath();
                tw = new StreamWriter(tempPath + "\\IntegrationLog.txt");
                tw.WriteLine(e.ToString());
                tw.Close();
                return null;
            }
        }

        /// <summary>
        /// Opens the product registry key for version and reads LicFileLocation. If the license
        /// file is in that folder, it returns the folder and appends each provider assembly found
        /// there to ProviderPresent. Otherwise, or on any exception, it returns null.
        /// </summary>
        private static String checkLicense(String version)
        {
            String licPath = null, licpathtemp;
            Microsoft.Win32.RegistryKey key;
            int i;
            String tempPath;
            TextWriter tw;
            try
            {
                licPath = null;
                // Reads the native registry view only, whatever pass Main is about to run.
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\TalraRa\\Connect for ADO.NET " + version);
                if (key == null)
                {
                    return null;
                }
                // A missing value makes ToString throw, and the catch returns null. The value is
                // used as a directory prefix with no separator added, so it must already end with
                // one.
                licPath = key.GetValue("LicFileLocation").ToString();
                if (licPath == null)
                {
                    return null;
                }
                licpathtemp = licPath;
                licPath += "JalroNia.Lic";
                if (System.IO.File.Exists(licPath))
                {
                    // Appends to ProviderPresent rather than resetting it. Example: with the DB2
                    // and Oracle DLLs present, the list becomes
                    // ProviderPrefix.DB2,ProviderPrefix.Oracle.
                    for (i = 0; i < 4; i++)
                    {
                        licPath = licpathtemp + ProviderPrefix + "." + ProviderList[i] + ".dll";
                        if (System.IO.File.Exists(licPath))
                        {
                            if (ProviderPresent.Equals(""))
                            {
                                ProviderPresent = ProviderPrefix + "." + ProviderList[i];
                            }
                            else
                            {
                                ProviderPresent = ProviderPresent + "," + ProviderPrefix + "." + ProviderList[i];
                            }
                        }
                    }
                    // Returns the folder, not the license file path that licPath last held.
                    return licpathtemp; 
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                // Every failure here is logged and reported as null, which Main treats the same as
                // a missing license.
                tempPath = System.IO.Path.GetTempPath();
                tw = new StreamWriter(tempPath + "\\IntegrationLog.txt");
                tw.WriteLine(e.ToString());
                tw.Close();
                return null;
            }
        }
    }
}
