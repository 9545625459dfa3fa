using System;

namespace NORSAREL.ExtensionMethods
{
    /// <summary>
    /// Helpers for addresses of requests and referrers.
    /// </summary>
    public static class URI
    {
        /// <summary>
        /// The last two labels of the host name, so "www.google.com" gives "google.com". A host
        /// with one label ("localhost") or an IP address is returned as it is.
        /// </summary>
        public static string GetRootDomain(Uri uri)
        {
            if (uri == null) throw new ArgumentNullException("uri");
            if (uri.HostNameType != UriHostNameType.Dns) return uri.Host;

            string[] labels = uri.Host.Split('.');
            if (labels.Length < 2) return uri.Host;
            return labels[labels.Length - 2] + "." + labels[labels.Length - 1];
        }
    }
}
