namespace MiviTra.License
{
    using System;
    using System.Reflection;

    /// <summary>
    /// The licence check of the pooled-connection providers. It asks LicFile, which reads the
    /// licence file (JALRONIA.LIC) and its LicProvider entries: without a licence that unlocks the
    /// provider it throws, so a connection that is not internal cannot be opened.
    /// </summary>
    internal static class LicenseManager
    {
        /// <summary>
        /// True once a licence has unlocked the provider in this process.
        /// </summary>
        internal static bool IsLicenseValidated()
        {
            return LicFile.Unlocked;
        }

        /// <summary>
        /// The product version a licence entry must be for.
        /// </summary>
        internal static int GetProductId()
        {
            return LicFile.CurrentVersionNumber;
        }

        /// <summary>
        /// Unlocks the provider with the licence file at licensePath (empty: the default places).
        /// Returns true for a server licence; throws InvalidOperationException when there is no
        /// valid licence.
        /// </summary>
        internal static bool ValidateLicense(string licensePath, int productId, LicProviderType providerType)
        {
            return LicFile.UnlockProvider(licensePath, productId, providerType);
        }

        /// <summary>
        /// The OEM licence set by SetOemLicenseInfo (its file name), or null when none is set.
        /// </summary>
        internal static string GetLicenseInfo()
        {
            string licFileName;
            string licFilePassword;
            LicFile.GetOEMLicenseInfo(out licFileName, out licFilePassword);
            return licFileName;
        }

        /// <summary>
        /// Checks the licence file before a connection asks for the provider to be unlocked: the
        /// file carried in the calling assembly's resources, else the default places. Throws
        /// InvalidOperationException (the licence error) when there is none or it is not valid.
        /// </summary>
        internal static void VerifyLicense(Assembly callingAssembly)
        {
            LicFile.Verify(callingAssembly);
        }

        /// <summary>
        /// The number of rows a bulk copy may read (0: no limit). The licence file holds no row
        /// limit; the licence itself is checked when the connection opens.
        /// </summary>
        internal static int GetRowLimit()
        {
            return 0;
        }

        internal static bool IsCpuCountRestricted()
        {
            return LicFile.IsCpuViolation;
        }

        /// <summary>
        /// What a licence with fewer CPUs than the machine has asks for: a warning or a refusal.
        /// </summary>
        internal static LicCpuViolationAction CheckCpuCount(LicProviderType providerType)
        {
            return LicFile.GetCpuViolationAction(providerType);
        }

        internal static int GetCpuCount()
        {
            return LicFile.ActualCpuCount;
        }

        internal static int GetLicensedCpuCount()
        {
            return LicFile.LicensedCpuCount;
        }

        /// <summary>
        /// An OEM licence: the file is looked for in the calling assembly's resources and opened
        /// with the OEM's password.
        /// </summary>
        internal static void SetOemLicenseInfo(string licFileName, string licFilePassword, Assembly callingAssembly)
        {
            LicFile.SetOEMLicenseInfo(licFileName, licFilePassword, callingAssembly);
        }
    }
}
