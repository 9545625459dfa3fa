/*
 * Defines internal license codes: an edition number with explicit values 1 to 7 plus Unlimited at
 * 999, and two three-member enums with implicit values 0 to 2.
 */
namespace MiviTra.License
{
    #region Enum Definitions
    internal enum LicenseEdition : int
    { 
        Edition1 = 1,
        Edition2 = 2,
        Edition3 = 3,
        Edition4 = 4,
        Edition5 = 5,
        Edition6 = 6,
        Edition7 = 7,
        Unlimited = 999
    }

    internal enum LicenseKind
    { 
        Option0,
        Option1,
        Option2
    }

    internal enum LicenseState
    { 
        Option0,
        Option1,
        Option2
    }
    #endregion
}
