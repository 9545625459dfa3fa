//---------------------------------------------------------------------
// Represents the license file.
//---------------------------------------------------------------------

namespace MiviTra.License
{
    using System;
    using System.Collections;
    using System.Text;
    using System.IO;
    using System.Reflection;
    using Microsoft.Win32;

    // Represents a license file.
    internal sealed class LicFile
    {


        // Constants

        private const int CURRENT_VERSION_NUMBER = 310;
        /// <summary>
        /// Registry key under HKEY_LOCAL_MACHINE whose LicFileLocation value names a directory;
        /// GetFullLicFilePath uses it as the last place to look for the licence file, and
        /// GetFirstWarnDate keeps the warning-date file there.
        /// </summary>
        private const string LIC_FILE_LOCATION_KEY = "Software\\TalraRa\\Connect for ADO.NET 3.1";
        /// <summary>
        /// Key probed second for an InstallDir value; UnlockProvider tries
        /// DEVELOPER_VALIDATION_KEY2 first, and a developer licence is accepted only if one of the
        /// two keys yields that value.
        /// </summary>
        private const string DEVELOPER_VALIDATION_KEY1 = "Software\\Microsoft\\VSA\\8.0";
        private const string DEVELOPER_VALIDATION_KEY2 = "Software\\Microsoft\\VSA\\8.1";
        /// <summary>
        /// Composite format that Read fills with the company name and then the product name twice,
        /// all taken from the file whose password check failed.
        /// </summary>
        private const string INVALID_PASSWORD = "The TalraRa ADO.NET Data Provider you are attempting to access has been provided to you by {0} for exclusive use with {1}.  You are not licensed to use this provider with any application other than {2}.  If you would like to purchase a provider for some other use, please call TalraRa.";
        /// <summary>
        /// Default licence name, matched case-insensitively as a suffix of assembly resource names
        /// and used as the relative name for disk lookups. Resource-read files get this as their
        /// path, so it is also the name that feeds password encoding.
        /// </summary>
        private const string LIC_FILE_NAME = "JALRONIA.LIC";
        private const string EVAL_EXPIRED = "The TalraRa ADO.NET Data Provider you are attempting to use is an Evaluation copy.  The Evaluation period has now expired.  If you would like to license a provider, please call TalraRa.";
        private const string BETA_EXPIRED = "Beta period has expired.  The provider is not licensed for further use.";
        internal const string NO_LICENSE = "The TalraRa ADO.NET Data Provider you are attempting to use is not licensed.  If you would like to license a provider, please call TalraRa.";
        private const string LIC_FILE_NOT_FOUND = "The license file was not found.";
        private const string LIC_FILE_CORRUPT = "The license file is not valid.";
        private const string LIC_VERSION_BAD = "The license file's format is of the incorrect version.";
        private const string DEVELOPER_FAIL = "The Connect for .NET data provider that you are attempting to use is only licensed for use in a development environment.  Please call TalraRa to obtain an appropriate license for use in a production environment.";
        /// <summary>
        /// Added to the end of most licence error messages; as a verbatim string it starts with a
        /// line break, so the contact text begins on its own line.
        /// </summary>
        internal const string CONTACT_INFO = @"
USA and Canada: 800-555-0100
United Kingdom: Toll-free: 0800 555 0101 or Tel: +44 (0) 5550-000 101 
Benelux: Toll-free: (French) 0800 55 501, Toll-free: (Dutch) 0800 55 502, Toll-free: (Netherlands) 0800 555 0103 or Tel: +32 55 50 01 04
France: Toll-free: 0800 555 105 
Germany: Toll-free: 0800 555 01 06
Japan: Toll-free: 0120 55 5107 or Tel: +81 5 5550 0108
Other Countries: Tel: +44 (0) 5550-000 101 
Internet: www.provider-support.example
";

        /// <summary>
        /// Format number written as the first Int32 by Write and required by Read; it is separate
        /// from CURRENT_VERSION_NUMBER, which selects provider and warning records.
        /// </summary>
        private const int c_licFileVersion = 3;
        /// <summary>
        /// Password used whenever SetOEMLicenseInfo has not supplied one.
        /// </summary>
        private const string DEFAULT_PASSWORD = "LICENSE_PASSWORD_PLACEHOLDER";

        // Fields

        private static bool s_providerUnlocked;
        /// <summary>
        /// Cached answer of UnlockProvider: true when the chosen licence is server, developer,
        /// evaluation or beta. Once set it stays set for the process.
        /// </summary>
        private static bool s_serverLicense;

        //CPU violation statics
        private static bool s_cpuCountViolation;
        /// <summary>
        /// Processor count seen at unlock time; it is filled only when CPU enforcement applies.
        /// </summary>
        private static int s_actualCpuCount;
        private static int s_licensedCpuCount;
        /// <summary>
        /// Grace period in ticks, set only when a violation is recorded; GetCpuViolationAction
        /// compares the time since the first warning against it.
        /// </summary>
        private static long s_cpuViolationGraceTicks;
        /// <summary>
        /// Starts as Unknown; GetCpuViolationAction moves it to Obtained or Failed on its first
        /// call, and never back.
        /// </summary>
        private static LicFirstWarnDateState s_firstWarnState;
        private static long s_firstWarnDate;
        /// <summary>
        /// Ticks of the last warning handed out; zero means none yet, which makes the next call
        /// with a known first date warn at once.
        /// </summary>
        private static long s_lastWarnDate;

        //statics for OEM provider case
        private static string s_oemLicPassword;
        private static string s_oemLicFile;
        private static System.Reflection.Assembly s_callingAssembly;

        /// <summary>
        /// Only the file-name part of this path, via FileName, enters password encoding. A file
        /// must therefore be read under the same name it was written with, ignoring case, or the
        /// password check fails.
        /// </summary>
        private String m_path;
        private String m_companyName;
        private String m_productName;
        private String m_serialNumber;
        /// <summary>
        /// Holds LicProvider entries in file order; Write stores them in this order and the lookup
        /// methods scan it linearly.
        /// </summary>
        private ArrayList m_licenseProviders;

        // Constructors
        internal LicFile(String path)
        {
            m_path = path;
            // Empty strings rather than null, so Write can run before the properties are set.
            m_companyName = String.Empty;
            m_productName = String.Empty;
            m_serialNumber = String.Empty;
            m_licenseProviders = new ArrayList();
        }

        // Methods

        internal void Write(string password)
        {
            // FileMode.Create replaces any existing file, so the whole licence is rewritten each
            // time.
            FileStream stream = new FileStream(m_path, FileMode.Create, FileAccess.Write, FileShare.Write);
            BinaryWriter writer = new BinaryWriter(stream);

            // The layout is: format Int32, three length-prefixed strings, a count of encoded
            // password Int32s followed by those Int32s, then a provider count followed by each
            // provider's own record. Read(Stream) consumes the same order.
            writer.Write(c_licFileVersion);
            writer.Write(m_companyName);
            writer.Write(m_productName);
            writer.Write(m_serialNumber);

            // Only the encoded form is stored; Read checks a password by encoding the candidate
            // the same way and comparing the two.
            int[] encryptedPassword = encryptPassword(password);
            writer.Write(encryptedPassword.Length);
            foreach (int value in encryptedPassword)
            {
                writer.Write(value);
            }

            writer.Write(m_licenseProviders.Count);
            foreach (LicProvider provider in m_licenseProviders)
            {
                provider.Write(writer);
            }

            // Flushes the BinaryWriter buffer before both objects are closed, so no bytes are
            // lost.
            writer.Flush();
            writer.Close();
            stream.Close();
        }

        /// <summary>
        /// Opens the file at m_path and maps a missing file or folder to LIC_FILE_NOT_FOUND; any
        /// other open error reaches the caller unchanged.
        /// </summary>
        internal void Read(string password)
        {
            Stream stream;
            // try opening stream
            try
            {
                stream = new FileStream(m_path, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (FileNotFoundException)
            {
                throw new InvalidOperationException(LIC_FILE_NOT_FOUND);
            }
            catch (DirectoryNotFoundException )
            {
                throw new InvalidOperationException(LIC_FILE_NOT_FOUND);
            }

            // The finally block closes the file even when parsing or the password check throws.
            try
            {
                Read(stream, password);
            }
            finally
            {
                stream.Close();
            }
        }

        internal void Read(Stream stream, string password)
        {
            // Parses the Write layout from any stream, such as a manifest resource; fields are
            // filled as they are read.
            BinaryReader reader = new BinaryReader(stream);
            int[] encryptedPassword = null;

            try
            {
                int version = reader.ReadInt32();
                if (c_licFileVersion != version)
                {
                    throw new InvalidOperationException(LIC_VERSION_BAD);
                }

                m_companyName = reader.ReadString();
                m_productName = reader.ReadString();
                m_serialNumber = reader.ReadString();

                // This length prefix sizes the array; a damaged value fails below and is reported
                // as a corrupt file.
                int encryptedPasswordLength = reader.ReadInt32();
                encryptedPassword = new int[encryptedPasswordLength];
                for (int i = 0; i < encryptedPasswordLength; ++i)
                {
                    encryptedPassword[i] = reader.ReadInt32();
                }

                int numLicenses = reader.ReadInt32();
                for (int i = 0; i < numLicenses; i++)
                {
                    LicProvider provider = new LicProvider();
                    // Each provider reads its own record, so the provider count must match what
                    // Write stored.
                    provider.Read(reader);
                    m_licenseProviders.Add(provider);
                }
            }
            catch (Exception)
            {
                // Any failure while parsing, such as the stream ending early, reaches callers only
                // as LIC_FILE_CORRUPT.
                throw new InvalidOperationException(LIC_FILE_CORRUPT);
            }
            finally
            {
                // Closing the BinaryReader also closes the underlying stream, so callers cannot
                // reuse a stream passed here.
                reader.Close();
            }

         

            // The password is checked only after the whole file has been parsed. On a mismatch the
            // message names the company and product stored in the file.
            if (!verifyPassword(password, encryptedPassword))
            {
                string inputString = String.Format(INVALID_PASSWORD, m_companyName, m_productName, m_productName);
                throw new InvalidOperationException(inputString + CONTACT_INFO);
            }
        }

        /// <summary>
        /// Strips any directories, so a full disk path and a bare resource name with the same file
        /// name encode passwords alike.
        /// </summary>
        private string FileName {
            get
            {
                return Path.GetFileName(m_path);
            }
        }


        /// <summary>
        /// The provider version that UnlockProvider callers pass in is compared against this, and
        /// GetFirstWarnDate keys warning records by it.
        /// </summary>
        internal static int CurrentVersionNumber
        {
            get
            {
                return CURRENT_VERSION_NUMBER;
            }
        }

        /// <summary>
        /// Finds and reads a licence in this order. In the OEM case, the calling assembly's
        /// resources are searched first. Otherwise, with no name given, the default name is
        /// searched. Either way the entry assembly's resources come next, and finally the disk
        /// through GetFullLicFilePath. When a name is given without OEM settings, the search goes
        /// straight to disk.
        /// </summary>
        internal static LicFile GetLicenseData(String licFileName, string password)
        {
            LicFile licFile = null;
            Stream licStream = null;

            String fileNameSearchString = null;
            // Once set, the OEM file name overrides the licFileName argument for both the resource
            // search and the disk path.
            if (s_oemLicFile != null)
            {
                // OEM Provider case
                fileNameSearchString = s_oemLicFile.ToUpper();
                licFileName = s_oemLicFile;
                if (s_callingAssembly != null)
                {
                    try
                    {
                        string[] manifestStreamNames = s_callingAssembly.GetManifestResourceNames();
                        foreach (string name in manifestStreamNames)
                        {
                            // Suffix match on upper-cased names: a resource named
                            // "App.Res.JALRONIA.LIC" matches the search string "JALRONIA.LIC".
                            if (name.ToUpper().EndsWith(fileNameSearchString))
                            {
                                licStream = s_callingAssembly.GetManifestResourceStream(name);
                                break;
                            }
                        }
                    }
                    catch
                    {
                        // ignore problems with getting the license from the
                        // specified assembly here.  It will suffice to rely on
                        // FileLoadException() catch clause below.
                    }
                }
            }
            else if (licFileName == null || licFileName == String.Empty)
            {
                // Only with an empty name does the search include resources; an explicit non-OEM
                // name leaves fileNameSearchString null and skips them.
                fileNameSearchString = LIC_FILE_NAME;
            }

            // if we don't find the OEM license file in the calling assembly's
            // mainifest, then check in the entry (known) calling assembly
            if (licStream == null && fileNameSearchString != null)
            {
                // GetEntryAssembly can be null, for example when the process was not started from
                // a managed executable; the resource search is then skipped.
                try
                {
                    Assembly entryPoint = Assembly.GetEntryAssembly();
                    if (entryPoint != null)
                    {
                        string[] manifestStreamNames = entryPoint.GetManifestResourceNames();
                        foreach (string name in manifestStreamNames)
                        {
                            if (name.ToUpper().EndsWith(fileNameSearchString))
                            {
                                licStream = entryPoint.GetManifestResourceStream(name);
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    // silently consume exception for now, it is most likely
                    // that the license file will not be in the resource
                    // manifest and an exception will be thrown.  In this case,
                    // we just consume it now and continue on to the next case
                    // of hard drive search
                }
            }

            if (licStream != null)
            {
                // The upper-cased search name becomes the path, and so the name used to check the
                // password.
                licFile = new LicFile(fileNameSearchString);
                licFile.Read(licStream, password);
            } 
            else
            {
                // Disk fallback; a missing file is reported by Read as LIC_FILE_NOT_FOUND.
                string fileLocation = GetFullLicFilePath(licFileName);
                licFile = new LicFile(fileLocation);
                licFile.Read(password);
            }

            return licFile;
        }

        // Reads and checks (format, password) the licence file before a connection asks for the
        // provider to be unlocked: JALRONIA.LIC carried in the calling assembly's resources, else
        // the file GetLicenseData finds (OEM file, entry assembly, local directory, registry
        // location). Throws InvalidOperationException with the licence error when there is none or
        // it is not valid.
        internal static LicFile Verify(Assembly callingAssembly)
        {
            // The same OEM-or-default rule as UnlockProvider, so a licence Verify accepts also
            // passes there.
            string password = (s_oemLicPassword != null) ? s_oemLicPassword : DEFAULT_PASSWORD;
            // With an OEM file set, the calling assembly is not searched here; GetLicenseData
            // handles OEM files instead.
            if (s_oemLicFile == null && callingAssembly != null)
            {
                foreach (string name in callingAssembly.GetManifestResourceNames())
                {
                    if (name.ToUpper().EndsWith(LIC_FILE_NAME))
                    {
                        LicFile licFile = new LicFile(LIC_FILE_NAME);
                        licFile.Read(callingAssembly.GetManifestResourceStream(name), password);
                        return licFile;
                    }
                }
            }
            // An empty name makes GetLicenseData search for the default file.
            return GetLicenseData(String.Empty, password);
        }

        /// <summary>
        /// Rooted paths are returned without checking that they exist. Relative or empty names
        /// default to JALRONIA.LIC and are resolved against the current directory. If nothing
        /// exists there, the name is joined to the registry directory, and Read reports a missing
        /// file.
        /// </summary>
        internal static string GetFullLicFilePath(string file)
        {
            // 1) Test the file as it was passed in.
            // 2) Test the same file in local directory.
            // 3) Use the file in the registry.

            if (Path.IsPathRooted(file))
            {
                // Rooted paths skip the defaulting and the registry step.
                return file;
            }

            if (file == null || file == String.Empty)
            {
                file = LIC_FILE_NAME;
            }

            // Resolved against the process's current working directory, which may differ from the
            // application folder.
            String absoluteFile = Path.GetFullPath(file);

            if (System.IO.File.Exists(absoluteFile))
            {
                return absoluteFile;
            }

            try
            {
                // OpenSubKey returns null for a missing key, and the GetValue call on it then
                // throws; the catch turns that into LIC_FILE_NOT_FOUND.
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(LIC_FILE_LOCATION_KEY);
                absoluteFile = (String)regKey.GetValue("LicFileLocation");
            }
            catch (Exception)
            {
                throw new InvalidOperationException(LIC_FILE_NOT_FOUND);
            }

            // Example: a LicFileLocation of "C:\Lic" with the default name gives
            // "C:\Lic\JALRONIA.LIC".
            absoluteFile = Path.Combine(absoluteFile, file);

            // Do not check for file's existance here.  Catch a file load failure after we try to load it.
            return absoluteFile;
        }

        /// <summary>
        /// True only after an UnlockProvider call found more processors than the licence allows; it
        /// is never cleared.
        /// </summary>
        internal static bool IsCpuViolation
        {
            get
            {
                return s_cpuCountViolation;
            }
        }

        internal static int ActualCpuCount
        {
            get 
            {
                return s_actualCpuCount;
            }
        }

        /// <summary>
        /// The larger of the licence's CPU count and its installed-machine processor count,
        /// recorded when a violation is found.
        /// </summary>
        internal static int LicensedCpuCount
        {
            get
            {
                return s_licensedCpuCount;
            }
        }

        internal static bool Unlocked
        {
            get
            {
                return s_providerUnlocked;
            }
        }

        /// <summary>
        /// Runs the licence check at most once successfully per process and returns whether a
        /// server-class licence was found. Every failure throws InvalidOperationException with a
        /// message to show the user.
        /// </summary>
        internal static bool UnlockProvider(
            String licFileName,
            int version,
            LicProviderType providerType)
        {
            // Fast path after a success: the cached result is returned and no file is read.
            if (s_providerUnlocked)
            {
                // The provider has been unlocked already. There is no reason to check license file.
                return s_serverLicense;
            }

            // For embedded providers, don't do licensing checks unless it's an OEM provider
            if ((providerType == LicProviderType.SequeLink) || (providerType == LicProviderType.Pervasive))
            {
                // Embedded provider types without OEM settings return without unlocking, so every
                // call takes this branch again.
                if (s_oemLicPassword == null)
                {
                    return s_serverLicense;
                }
            }

            // OEM providers supply their own password; standard licensed
            // providers use the built-in default password.
            string password;
            if (s_oemLicPassword != null)
            {
                password = s_oemLicPassword;
            }
            else
            {
                password = DEFAULT_PASSWORD;
            }

            // Any lookup or read error propagates from here as InvalidOperationException.
            LicFile licFile = GetLicenseData(licFileName, password);

            // Takes the exact version, or else the highest version above it; null falls through to
            // NO_LICENSE.
            LicProvider provider = licFile.GetLicenseProvider(version, providerType);
            if (provider != null)
            {
                // s_serverLicense is set before the developer and expiry checks, so it stays true
                // even if one of them throws below.
                if (provider.IsServer || provider.IsDeveloper || provider.IsEvaluation || provider.IsBeta)
                {
                    s_serverLicense = true;
                }

                // To distinguish whether a developer version license is actually on a development machine or not,
                // we check if the visual studio install path is in the registry or not.
                if (provider.IsDeveloper)
                {
                    String location = null;
                    try
                    {
                        // A registry access error and an absent InstallDir value give the same
                        // DEVELOPER_FAIL message.
                        RegistryKey regKey = Registry.LocalMachine.OpenSubKey(DEVELOPER_VALIDATION_KEY2);
                        if (regKey != null)
                        {
                            location = (String)regKey.GetValue("InstallDir");
                        }

                        if (location == null)
                        {
                            regKey = Registry.LocalMachine.OpenSubKey(DEVELOPER_VALIDATION_KEY1);
                            if (regKey != null)
                            {
                                location = (String)regKey.GetValue("InstallDir");
                            }
                        }

                    }
                    catch (Exception)
                    {
                        throw new InvalidOperationException(DEVELOPER_FAIL + CONTACT_INFO);
                    }

                    if (location == null)
                    {
                        throw new InvalidOperationException(DEVELOPER_FAIL + CONTACT_INFO);
                    }
                }

                // cpu enforcement is turned off for beta and evaluation, and also
                // for oem providers
                if (s_oemLicPassword == null &&
                    !provider.IsEvaluation && !provider.IsBeta)
                {
                    // We do cpu licensing here.  First we find out 
                    // how many cpu's are present on the current
                    // machine. If this number is less than the license
                    // data says then we're ok and provider is
                    // licensed.  We compare against two numbers from the
                    // license: 1) the number of installed cpu's on the
                    // installed machine, and 2) the number of licensed
                    // cpu's.

                    s_actualCpuCount = Environment.ProcessorCount;
                    // A violation needs the actual count to exceed both licence counts. Example: 8
                    // processors with CPUCount 2 and installed count 4 is a violation, and 4 is
                    // recorded as licensed; with installed count 8 it is not.
                    if (s_actualCpuCount > provider.ProcessorCountOnInstalledMachine &&
                        s_actualCpuCount > provider.CPUCount)
                    {
                        s_cpuCountViolation = true;
                        s_licensedCpuCount = Math.Max(provider.CPUCount,
                            provider.ProcessorCountOnInstalledMachine);
                        // 864000000000 is ticks per day (10,000,000 per second × 86,400 seconds),
                        // so 30 grace days gives 25,920,000,000,000 ticks.
                        s_cpuViolationGraceTicks = provider.CpuViolationGraceDays * 864000000000L;
                    }
                }

                // CPUCount > 0 means the provider is licensed.
                if ((provider.CPUCount > 0) || provider.IsEvalValid || provider.IsBetaValid)
                {
                    // Unlock the provider to use it. This avoids checking, repeatedly.
                    s_providerUnlocked = true;
                    // A CPU violation does not block unlocking; it is only recorded for
                    // GetCpuViolationAction.
                    return s_serverLicense;
                }
                else if (provider.IsEvaluation)
                {
                    throw new InvalidOperationException(EVAL_EXPIRED + CONTACT_INFO);
                }
                else if (provider.IsBeta)
                {
                    throw new InvalidOperationException(BETA_EXPIRED);
                }

            }

            // Reached when no matching provider exists, or when one exists with a zero CPU count
            // and is not evaluation or beta.
            throw new InvalidOperationException(NO_LICENSE + CONTACT_INFO);
        }

        /// <summary>
        /// Decides per call whether to warn, do nothing, or fail, from how long it has been since
        /// the first warning. Warnings are daily early on, hourly in the last five days of grace,
        /// and an error from the end of grace on. State lives in statics, so intervals count across
        /// calls in the process.
        /// </summary>
        internal static LicCpuViolationAction GetCpuViolationAction(LicProviderType providerType)
        {
            // The first warning date is fetched once; a failure is remembered and never retried.
            if (s_firstWarnState == LicFirstWarnDateState.Unknown)
            {
                try
                {
                    s_firstWarnDate = GetFirstWarnDate(providerType);
                    s_firstWarnState = LicFirstWarnDateState.Obtained;
                }
                catch (Exception)
                {
                    // Without a first date there is no end of grace, so this state only ever
                    // warns, at most hourly, and never returns Error.
                    s_firstWarnState = LicFirstWarnDateState.Failed;
                    DateTime now = DateTime.Now;
                    s_lastWarnDate = now.Ticks;

                    return LicCpuViolationAction.Warn;
                }
            }

            long currentTicks = DateTime.Now.Ticks;
            if (s_firstWarnState == LicFirstWarnDateState.Failed)
            {
                // Not really sure why the warning gets issued more often when we can't get the initial
                // warning date, but this is what the native code does.  I think it is a bug, but I'll
                // maintain the behavior here to put it in the same state as the native code.
                if (currentTicks - s_lastWarnDate >= 60*60000*10000L)
                {
                    // 60*60000*10000 ticks is one hour (60 minutes × 60,000 ms × 10,000 ticks per
                    // ms).
                    s_lastWarnDate = currentTicks;
                    return LicCpuViolationAction.Warn;
                }

                return LicCpuViolationAction.None;
            }


            // Time since the first warning recorded on this machine, which can lie before this
            // process started.
            long trial = currentTicks - s_firstWarnDate;
            // With 30 grace days and a first warning 30 or more days ago, every call returns Error
            // from here on.
            if (trial >= s_cpuViolationGraceTicks)
            {
                return LicCpuViolationAction.Error;
            }

            // The first call with a known date always warns and starts the interval clock.
            if (s_lastWarnDate == 0)
            {
                s_lastWarnDate = currentTicks;
                return LicCpuViolationAction.Warn;
            }

            long elapsed = currentTicks - s_lastWarnDate;
            // 7200 minutes is five days; with 30 grace days, this hourly window starts on day 25.
            // If the grace period is shorter than five days, the threshold is negative and
            // warnings are hourly from the start.
            if (trial >= s_cpuViolationGraceTicks - 7200L*60000*10000L)
            {
                if (elapsed >= 60*60000*10000L)
                {
                    s_lastWarnDate = currentTicks;
                    return LicCpuViolationAction.Warn;
                }

                return LicCpuViolationAction.None;
            }

            // 1440 minutes is one day, so warnings are daily before the last five days.
            if (elapsed >= 1440L*60000*10000L)
            {
                s_lastWarnDate = currentTicks;
                return LicCpuViolationAction.Warn;
            }

            return LicCpuViolationAction.None;
        }

        /// <summary>
        /// Reads or creates the warning-date file in the registry licence directory and returns the
        /// stored first-warning ticks for this version and type. It throws if the key is missing,
        /// which the caller treats as Failed.
        /// </summary>
        private static long GetFirstWarnDate(LicProviderType providerType)
        {
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(LIC_FILE_LOCATION_KEY);
            string location = (String)regKey.GetValue("LicFileLocation");

            // The file lives beside the licence, so the first-warning date persists across
            // processes and restarts.
            LicWhineFile whineFile = new LicWhineFile(location);

            // Read whine file if it already exists, create new whine file
            // object if file doesn't exist
            if (whineFile.Exists)
            {
                whineFile.Read();
            }

            // Records are keyed by CURRENT_VERSION_NUMBER plus provider type; each type keeps its
            // own grace clock.
            LicWhineProvider provider = whineFile.Find(CURRENT_VERSION_NUMBER, providerType);

            // if the whine provider we're looking for doesn't exist, create it,
            // add it, and write the file
            if (provider == null)
            {
                // A new record stores the current time, so the grace period starts at the first
                // violation check for this version and type.
                provider = new LicWhineProvider();
                provider.FirstWhineDate = DateTime.Now.Ticks;
                provider.ProviderVersion = CURRENT_VERSION_NUMBER;
                provider.ProviderType = providerType;
                whineFile.Add(provider);
                // Written at once so that later processes find the same start date.
                whineFile.Write();
            }

            return provider.FirstWhineDate;
        }

        /// <summary>
        /// Returns what SetOEMLicenseInfo stored; both values are null until it is called.
        /// </summary>
        internal static void GetOEMLicenseInfo(out string licFileName, out string licFilePassword)
        {
            licFileName = s_oemLicFile;
            licFilePassword = s_oemLicPassword;
        }

        /// <summary>
        /// Must run before Verify, GetLicenseData or a first UnlockProvider call to take effect. A
        /// non-null password replaces the default, turns off CPU enforcement and subjects embedded
        /// provider types to the check. A non-null file name redirects the search to that name.
        /// </summary>
        internal static void SetOEMLicenseInfo(string licFileName, string licFilePassword, System.Reflection.Assembly callingAssembly)
        {
            s_oemLicFile = licFileName;
            s_oemLicPassword = licFilePassword;
            s_callingAssembly = callingAssembly;
        }

        internal String CompanyName
        {
            get
            {
                return m_companyName;
            }
            set
            {
                m_companyName = value;
            }
        }

        internal String ProductName
        {
            get
            {
                return m_productName;
            }
            set
            {
                m_productName = value;
            }
        }

        internal String SerialNumber
        {
            get
            {
                return m_serialNumber;
            }
            set
            {
                m_serialNumber = value;
            }
        }

        // Find the license with the specified interface version. If not found,
        // find one with larger interface version.
        internal LicProvider GetLicenseProvider(int version, LicProviderType providerType)
        {
            // Tracks the highest version above the requested one. Example: a request for 310 with
            // entries 320 and 400 returns 400, an entry of 310 returns that entry at once, and
            // only 300 returns null.
            LicProvider largerProvider = null;

            foreach (LicProvider provider in m_licenseProviders)
            {
                if (provider.ProviderType == providerType)
                {
                    // An exact match wins right away, even if a higher version comes later in the
                    // list.
                    if (version == provider.Version)
                    {
                        return provider;
                    }
                    else if (version < provider.Version)
                    {
                        if (largerProvider == null)
                        {
                            largerProvider = provider;
                        }
                        else if (provider.Version > largerProvider.Version)
                        {
                            largerProvider = provider;
                        }
                    }
                }
            }

            return largerProvider;
        }

        internal LicProvider GetLicenseProvider(LicProviderType providerType)
        {
            // Highest version for the type regardless of any requested version; on equal versions
            // the earlier entry is kept.
            LicProvider maxProvider = null;

            foreach (LicProvider provider in m_licenseProviders)
            {
                if (provider.ProviderType == providerType)
                {
                    if (maxProvider == null)
                    {
                        maxProvider = provider;
                    }
                    else if (maxProvider.Version < provider.Version)
                    {
                        maxProvider = provider;
                    }
                }
            }

            return maxProvider;
        }

        /// <summary>
        /// Appends without checking for duplicates; the exact-version lookup returns the first
        /// match in list order.
        /// </summary>
        internal void AddLicenseProvider(LicProvider license)
        {
            m_licenseProviders.Add(license);
        }

        /// <summary>
        /// The live list, not a copy; changes made through it are what Write stores.
        /// </summary>
        internal ArrayList Licenses
        {
            get
            {
                return m_licenseProviders;
            }
        }

        /*
         * Licence file password
         */

        private int[] encryptPassword(String password)
        {
            // Code page 65001 is UTF-8, used for both the file name and the password.
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding(65001); // utf-8
            byte[] str1 = enc.GetBytes(FileName.ToUpper());

            // The multiplier is 3 plus the byte sum of the upper-cased file name. For JALRONIA.LIC
            // the bytes sum to 854, giving 857.
            int multiplier = 3;
            foreach (byte value in str1)
            {
                multiplier += value;
            }

            byte[] str2 = enc.GetBytes(password);
            int[] encryptedStr2 = new int[str2.Length];

            // Bytes are taken from last to first; each is multiplied by the current multiplier,
            // and even positions are negated. With multiplier m, "AB" yields [-66m, 1105m],
            // because the multiplier becomes 17m for the second byte.
            for (int i = 0; i < str2.Length; i++)
            {
                int it = (int)str2[str2.Length - (i + 1)];
                it *= multiplier;
                if ((i%2) == 0)
                    it *= -1;
                encryptedStr2[i] = it;
                // The multiplier grows 17-fold per byte; both encoding and verification run this
                // same arithmetic, so their outputs match for equal input.
                multiplier *= 17;
            }

            return encryptedStr2;
        }

        /// <summary>
        /// Re-encodes the candidate using this instance's FileName and requires the same length and
        /// equal elements in order.
        /// </summary>
        private bool verifyPassword(String password, int[] encryptedPassword)
        {
            int[] encryptedPassword2 = encryptPassword(password);
            if (encryptedPassword2.Length != encryptedPassword.Length)
            {
                return false;
            }

            for (int i = 0; i < encryptedPassword2.Length; i++)
            {
                if (encryptedPassword2[i] != encryptedPassword[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
