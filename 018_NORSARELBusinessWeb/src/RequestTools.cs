using System;
using System.Linq;
using System.Collections.Specialized;
using System.Web;

namespace NORSAREL.Business.Web
{
    /// <summary>
    /// Collection of methods for easy access to certain Request
    /// properties.
    /// </summary>
    public class RequestTools
    {
        /// <remarks>
        /// Knowing whether a user was referred by a search engine enables
        /// a website, when it knows a little information about the search
        /// engine being used, to capture that search query.  This can be
        /// used, then, to give users within the site more personalized
        /// experience depending upon what they were originally searching
        /// for.
        /// </remarks>
        public static bool isSearchEngineReferral(System.Uri Referrer, out string Engine, out string Query)
        {
            // Both out values are cleared first so they are set on every path, including the throw
            // and the early false return.
            Engine = null;
            Query = null;

            // param referrer is required
            if (Referrer == null || string.IsNullOrEmpty(Referrer.AbsoluteUri))
                throw new ArgumentNullException("Referrer");

            // must have query as well
            if (!Referrer.AbsoluteUri.Contains('?'))
                return false;

            // convert to querystring
            System.Collections.Specialized.NameValueCollection qs = System.Web.HttpUtility.ParseQueryString(Referrer.AbsoluteUri.Replace("?", "?randomxx-8f8d989af&"));

            // determine query for each known engine
            string queryParam = "";
            // Engine keeps the lowercased root domain even when the method returns false, so
            // callers can read it for referrers that are not recognised.
            Engine = NORSAREL.ExtensionMethods.URI.GetRootDomain(Referrer).ToLower();
            switch (Engine)
            {
                // These engines all carry the search terms in the "q" parameter.
                case "google.com":
                case "live.com":
                case "msn.com":
                case "altavista.com":
                case "search.com":
                case "ask.com":
                case "cuil.com":
                case "bing.com":
                    queryParam = "q";
                    break;

                case "yahoo.com":
                    queryParam = "p";
                    break;

                case "lycos.com":
                case "business.com":
                case "aol.com":
                case "netscape.com":
                case "clusty.com":
                    queryParam = "query";
                    break;

                case "baidu.com":
                    queryParam = "wd";
                    break;
            }

            // An unlisted domain leaves queryParam empty, and an empty or absent search value
            // counts as no referral.
            if (string.IsNullOrEmpty(queryParam) || string.IsNullOrEmpty(qs[queryParam]))
                return false;

            // success
            if (Engine.Contains('.'))
                Engine = Engine.Substring(0, Engine.IndexOf('.'));

            // Engine is cut at its first dot, so "google.com" becomes "google". The search value
            // is trimmed before it is URL-decoded.
            Query = System.Web.HttpUtility.UrlDecode(qs[queryParam].Trim());
            return true;
        }
    }
}
