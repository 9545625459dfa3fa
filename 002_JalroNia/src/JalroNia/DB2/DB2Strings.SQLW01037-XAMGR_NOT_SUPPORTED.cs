/*
 * Exposes message texts as read-only static properties of the partial DB2Strings class, one
 * property per resource key. Each getter passes its own name as the key to the class's
 * ResourceManager, together with resourceCulture. The text returned therefore depends on the
 * culture that field holds at the moment of the read; when it is null, ResourceManager uses the
 * current UI culture. Nothing is cached in these properties, so every read performs a fresh
 * lookup. A change to resourceCulture takes effect on the next access. A key that no searched
 * culture contains yields null rather than an exception, and callers receive that null unchanged.
 */
using System.Resources;

namespace JalroNia.DB2 
{
internal partial class DB2Strings 
{
    /// <summary>
    /// The string literal, not the property name, is what must match an entry in the resource data.
    /// Renaming only the property keeps the lookup working. Changing the literal without a matching
    /// resource entry makes the getter return null.
    /// </summary>
    internal static string SQLW01037
    {
        get
        {
            // GetString searches the given culture, then its parent cultures, then the neutral
            // resources, and returns the first match. It throws MissingManifestResourceException
            // only when no usable resource set can be found at all.
            return ResourceManager.GetString("SQLW01037", resourceCulture);
        }
    }
    internal static string SQLW01057
    {
        get
        {
            // resourceCulture is read from static state shared by every caller, so setting it
            // switches the texts returned by all of these properties, on every thread, at once.
            return ResourceManager.GetString("SQLW01057", resourceCulture);
        }
    }
    internal static string SQLW01138
    {
        get
        {
            // ResourceManager lookups may be made from several threads at the same time, so these
            // getters need no locking of their own.
            return ResourceManager.GetString("SQLW01138", resourceCulture);
        }
    }
    internal static string SQLW01140
    {
        get
        {
            return ResourceManager.GetString("SQLW01140", resourceCulture);
        }
    }
    internal static string SQLW01165
    {
        get
        {
            return ResourceManager.GetString("SQLW01165", resourceCulture);
        }
    }
    internal static string SQLW01166
    {
        get
        {
            return ResourceManager.GetString("SQLW01166", resourceCulture);
        }
    }
    internal static string SQLW01167
    {
        get
        {
            return ResourceManager.GetString("SQLW01167", resourceCulture);
        }
    }
    internal static string SQLW01179
    {
        get
        {
            return ResourceManager.GetString("SQLW01179", resourceCulture);
        }
    }
    internal static string SQLW01244
    {
        get
        {
            return ResourceManager.GetString("SQLW01244", resourceCulture);
        }
    }
    internal static string SQLW01440
    {
        get
        {
            return ResourceManager.GetString("SQLW01440", resourceCulture);
        }
    }
    internal static string SQLW01474
    {
        get
        {
            return ResourceManager.GetString("SQLW01474", resourceCulture);
        }
    }
    internal static string SQLW01475
    {
        get
        {
            return ResourceManager.GetString("SQLW01475", resourceCulture);
        }
    }
    internal static string SQLW01478
    {
        get
        {
            return ResourceManager.GetString("SQLW01478", resourceCulture);
        }
    }
    internal static string SQLW01479
    {
        get
        {
            return ResourceManager.GetString("SQLW01479", resourceCulture);
        }
    }
    internal static string SQLW01530
    {
        get
        {
            return ResourceManager.GetString("SQLW01530", resourceCulture);
        }
    }
    internal static string SQLW01580
    {
        get
        {
            return ResourceManager.GetString("SQLW01580", resourceCulture);
        }
    }
    internal static string SQLW01594
    {
        get
        {
            return ResourceManager.GetString("SQLW01594", resourceCulture);
        }
    }
    internal static string SQLW01615
    {
        get
        {
            return ResourceManager.GetString("SQLW01615", resourceCulture);
        }
    }
    internal static string SQLW01758
    {
        get
        {
            return ResourceManager.GetString("SQLW01758", resourceCulture);
        }
    }
    internal static string SQLW01759
    {
        get
        {
            return ResourceManager.GetString("SQLW01759", resourceCulture);
        }
    }
    internal static string SQLW01821
    {
        get
        {
            return ResourceManager.GetString("SQLW01821", resourceCulture);
        }
    }
    internal static string SQLW01824
    {
        get
        {
            return ResourceManager.GetString("SQLW01824", resourceCulture);
        }
    }
    internal static string SQLW02314
    {
        get
        {
            return ResourceManager.GetString("SQLW02314", resourceCulture);
        }
    }
    /// <summary>
    /// Unlike StringResolver.ResolveString, which omits the culture and falls back to CommonStrings
    /// and then to the key itself, this getter has no fallback beyond ResourceManager's own chain
    /// of cultures.
    /// </summary>
    internal static string SQLW03601
    {
        get
        {
            return ResourceManager.GetString("SQLW03601", resourceCulture);
        }
    }
    internal static string SQLW03602
    {
        get
        {
            return ResourceManager.GetString("SQLW03602", resourceCulture);
        }
    }
    internal static string SQLW07035
    {
        get
        {
            return ResourceManager.GetString("SQLW07035", resourceCulture);
        }
    }
    internal static string SQLW08009
    {
        get
        {
            return ResourceManager.GetString("SQLW08009", resourceCulture);
        }
    }
    internal static string SQLW08010
    {
        get
        {
            return ResourceManager.GetString("SQLW08010", resourceCulture);
        }
    }
    internal static string SQLW08012
    {
        get
        {
            return ResourceManager.GetString("SQLW08012", resourceCulture);
        }
    }
    internal static string SQLW08013
    {
        get
        {
            return ResourceManager.GetString("SQLW08013", resourceCulture);
        }
    }
    internal static string SQLW08017
    {
        get
        {
            return ResourceManager.GetString("SQLW08017", resourceCulture);
        }
    }
    internal static string SQLW08018
    {
        get
        {
            return ResourceManager.GetString("SQLW08018", resourceCulture);
        }
    }
    internal static string SQLW08020
    {
        get
        {
            return ResourceManager.GetString("SQLW08020", resourceCulture);
        }
    }
    internal static string SQLW08021
    {
        get
        {
            return ResourceManager.GetString("SQLW08021", resourceCulture);
        }
    }
    internal static string SQLW20059
    {
        get
        {
            return ResourceManager.GetString("SQLW20059", resourceCulture);
        }
    }
    internal static string SQLW20090
    {
        get
        {
            return ResourceManager.GetString("SQLW20090", resourceCulture);
        }
    }
    internal static string SQLW20109
    {
        get
        {
            return ResourceManager.GetString("SQLW20109", resourceCulture);
        }
    }
    internal static string SQLW20114
    {
        get
        {
            return ResourceManager.GetString("SQLW20114", resourceCulture);
        }
    }
    internal static string SQLW20140
    {
        get
        {
            return ResourceManager.GetString("SQLW20140", resourceCulture);
        }
    }
    internal static string SQLW20149
    {
        get
        {
            return ResourceManager.GetString("SQLW20149", resourceCulture);
        }
    }
    internal static string SQLW20156
    {
        get
        {
            return ResourceManager.GetString("SQLW20156", resourceCulture);
        }
    }
    internal static string SQLW20159
    {
        get
        {
            return ResourceManager.GetString("SQLW20159", resourceCulture);
        }
    }
    internal static string SQLW20160
    {
        get
        {
            return ResourceManager.GetString("SQLW20160", resourceCulture);
        }
    }
    internal static string SQLW20161
    {
        get
        {
            return ResourceManager.GetString("SQLW20161", resourceCulture);
        }
    }
    internal static string SQLW20169
    {
        get
        {
            return ResourceManager.GetString("SQLW20169", resourceCulture);
        }
    }
    internal static string SQLW20173
    {
        get
        {
            return ResourceManager.GetString("SQLW20173", resourceCulture);
        }
    }
    internal static string SQLW20189
    {
        get
        {
            return ResourceManager.GetString("SQLW20189", resourceCulture);
        }
    }
    internal static string SQLW20206
    {
        get
        {
            return ResourceManager.GetString("SQLW20206", resourceCulture);
        }
    }
    internal static string SQLW20225
    {
        get
        {
            return ResourceManager.GetString("SQLW20225", resourceCulture);
        }
    }
    internal static string SQLW30101
    {
        get
        {
            return ResourceManager.GetString("SQLW30101", resourceCulture);
        }
    }
    /// <summary>
    /// From here on the keys are descriptive names instead of numbered codes. The lookup is
    /// identical, and so are the null-on-missing behaviour and the dependence on resourceCulture.
    /// </summary>
    internal static string SSL_AUTH_FAILED
    {
        get
        {
            return ResourceManager.GetString("SSL_AUTH_FAILED", resourceCulture);
        }
    }
    internal static string TARGET_NOT_SUPPORTED
    {
        get
        {
            return ResourceManager.GetString("TARGET_NOT_SUPPORTED", resourceCulture);
        }
    }
    internal static string THREEPARTNAME_NOT_SUPPORTED
    {
        get
        {
            return ResourceManager.GetString("THREEPARTNAME_NOT_SUPPORTED", resourceCulture);
        }
    }
    internal static string TOO_FEW_COMMAND_OBJECTS
    {
        get
        {
            return ResourceManager.GetString("TOO_FEW_COMMAND_OBJECTS", resourceCulture);
        }
    }
    internal static string TOO_MANY_COMMAND_OBJECTS
    {
        get
        {
            return ResourceManager.GetString("TOO_MANY_COMMAND_OBJECTS", resourceCulture);
        }
    }
    internal static string UID_INVALID
    {
        get
        {
            return ResourceManager.GetString("UID_INVALID", resourceCulture);
        }
    }
    internal static string UID_MISSING
    {
        get
        {
            return ResourceManager.GetString("UID_MISSING", resourceCulture);
        }
    }
    internal static string UID_REVOKED
    {
        get
        {
            return ResourceManager.GetString("UID_REVOKED", resourceCulture);
        }
    }
    internal static string UNEXPECTED_COLUMN_OR_PARAMETER_TYPE
    {
        get
        {
            return ResourceManager.GetString("UNEXPECTED_COLUMN_OR_PARAMETER_TYPE", resourceCulture);
        }
    }
    internal static string UNEXPECTED_PROVIDER_ERROR
    {
        get
        {
            return ResourceManager.GetString("UNEXPECTED_PROVIDER_ERROR", resourceCulture);
        }
    }
    internal static string UNHANDLED_CODEPOINT
    {
        get
        {
            return ResourceManager.GetString("UNHANDLED_CODEPOINT", resourceCulture);
        }
    }
    internal static string UNSUPPORTED_AUTHENTICATION_METHOD
    {
        get
        {
            return ResourceManager.GetString("UNSUPPORTED_AUTHENTICATION_METHOD", resourceCulture);
        }
    }
    internal static string UNSUPPORTED_CERTIFICATE_STORE_LOCATION
    {
        get
        {
            return ResourceManager.GetString("UNSUPPORTED_CERTIFICATE_STORE_LOCATION", resourceCulture);
        }
    }
    internal static string UNSUPPORTED_ENLIST_BEHAVIOR
    {
        get
        {
            return ResourceManager.GetString("UNSUPPORTED_ENLIST_BEHAVIOR", resourceCulture);
        }
    }
    internal static string UNSUPPORTED_ISOLATION_LEVEL
    {
        get
        {
            return ResourceManager.GetString("UNSUPPORTED_ISOLATION_LEVEL", resourceCulture);
        }
    }
    internal static string USER_CANCELED_OPERATION
    {
        get
        {
            return ResourceManager.GetString("USER_CANCELED_OPERATION", resourceCulture);
        }
    }
    internal static string XA_EXCEPTION
    {
        get
        {
            return ResourceManager.GetString("XA_EXCEPTION", resourceCulture);
        }
    }
    internal static string XAMGR_NOT_SUPPORTED
    {
        get
        {
            // As with every getter above, null here means that neither resourceCulture, its parent
            // cultures nor the neutral resources contain this key. Code that uses the text as a
            // format string would then fail at that call rather than here.
            return ResourceManager.GetString("XAMGR_NOT_SUPPORTED", resourceCulture);
        }
    }
}
}
