/*
 * Classifies web requests: whether a user agent or IP matches a crawler pattern file, whether a
 * referrer came from a known search engine and what it searched for, and whether a domain is in a
 * fixed set of site names. The methods are independent static checks with no shared state. The
 * spider check rereads the file named by the SpiderUAfile setting on every call.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using System.Collections.Specialized;

using NORSAREL.ExtensionMethods;

namespace NORSAREL.Business.Net
{
    public static class RequestUtils
    {
        /// <summary>
        /// An empty IP throws, but an empty user agent returns false before the IP is examined; a
        /// missing or unset pattern file also gives false.
        /// </summary>
        public static Boolean isSpider (String UserAgent, String IP)
        {
            if (String.IsNullOrEmpty(IP)) throw new ArgumentOutOfRangeException("IP", "Unable to detect spider, this is an invalid Request with no IP address");
            if (String.IsNullOrEmpty(UserAgent)) return false;
            if (!File.Exists(ConfigurationManager.AppSettings["SpiderUAfile"]))
                return false;
            else
            {
                String[] data = File.ReadAllLines(ConfigurationManager.AppSettings["SpiderUAfile"]);
                foreach (String line in data)
                {
                    if (String.IsNullOrEmpty(line)) continue;
                    if (!String.IsNullOrEmpty(UserAgent) && UserAgent.ToLower().Contains(line.ToLower().Trim())) return true;
                    if (IP.Trim().StartsWith(line)) return true;
                }

                return false;
            }
        }


        public static Boolean isSearchEngineReferral(Uri Referrer, out String Engine, out String Query)
        {
            Engine = null;
            Query  = null;

            if (Referrer == null || String.IsNullOrEmpty(Referrer.AbsoluteUri)) return false;
            if (!Referrer.AbsoluteUri.Contains('?')) return false;

            // ParseQueryString on a whole URL would fold the scheme, host and path into the first
            // parameter's name. The value-only dummy pair inserted after '?' absorbs that prefix,
            // so the first real parameter, such as q, keeps its own name.
            NameValueCollection PARAMS = HttpUtility.ParseQueryString(Referrer.AbsoluteUri.Replace("?", "?randomxx-8f8d989af&"));
            String              tag    ="";

            Engine = NORSAREL.ExtensionMethods.URI.GetRootDomain(Referrer).ToLower();

            // The root domain selects the parameter that holds the search text. An unlisted domain
            // leaves tag empty and returns false, with Engine still set to that domain.
            switch (Engine) {
                case "google.com":
                case "live.com":
                case "msn.com":
                case "altavista.com":
                case "search.com":
                case "ask.com":
                case "cuil.com":
                case "bing.com":
                    tag = "q";
                    break;
                case "yahoo.com":
                    tag = "p";
                    break;
                case "lycos.com":
                case "business.com":
                case "aol.com":
                case "netscape.com":
                case "clusty.com":
                    tag = "query";
                    break;
                case "baidu.com":
                    tag = "wd";
                    break;
                default:           break;
            }
            
            if (String.IsNullOrEmpty(tag) || String.IsNullOrEmpty(PARAMS[tag])) return false;

            try
            {
                // For root domain yahoo.com and query ?p=red+shoes, tag is "p" and Query becomes
                // "red shoes"; a decoding exception yields false.
                Query  = HttpUtility.UrlDecode(PARAMS[tag].Trim());
                return true;
            }
            catch
            {
            }
            return false;
        }


        public static Boolean isMyDomain(String domain)
        {
            if (String.IsNullOrEmpty(domain)) throw new ArgumentNullException("domain", "Cannot check mineness of a null domain");

            domain = NORSAREL.ExtensionMethods.URI.GetRootDomain(new Uri(domain));
            
            return (( domain.ToLower().Trim() == "home-site.example" ) ||
                    ( domain.ToLower().Trim() == "epsilon-site.example") ||
                    ( domain.ToLower().Trim() == "alpha-site.example" ) ||
                    ( domain.ToLower().Trim() == "beta-site.example" ) ||
                    ( domain.ToLower().Trim() == "gamma-site.example" ) ||
                    ( domain.ToLower().Trim() == "delta-site.example" ) ||
                    ( domain.ToLower().Trim() == "localhost" ));
        }


        public static Boolean isMyDomain(String domain, Boolean isNeedsFiltering)
        {
            if (String.IsNullOrEmpty(domain)) throw new ArgumentNullException("domain", "Cannot check mineness of a null domain");
            if (!isNeedsFiltering) return isMyDomain(domain); 

            return (( domain.Trim().ToLower().Contains("epsilon-site.example")) ||
                    ( domain.Trim().ToLower().Contains("zeta-site.example" )) ||
                    ( domain.Trim().ToLower().Contains("eta-site.example" )) ||
                    ( domain.Trim().ToLower().Contains("alpha-site.example")) ||
                    ( domain.Trim().ToLower().Contains("beta-site.example")) ||
                    ( domain.Trim().ToLower().Contains("gamma-site.example") )  ||
                    ( domain.Trim().ToLower().Contains("delta-site.example") )  ||
                    ( domain.Trim().ToLower().Contains("localhost") ));
        }
    }
}
