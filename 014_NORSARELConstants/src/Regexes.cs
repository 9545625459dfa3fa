/*
 * Holds regular-expression patterns as plain strings for callers to pass to a regex engine.
 */
namespace NORSAREL.Constants
{
	public static class Regexes
	{
        /// <summary>
        /// RegEx to identify internet scope URLs from other content.
        /// </summary>
        public const string UrlRegex_InternetScope = @"^((https?|ftp)\:(\/){2}|(file\:\/{2,3}))?(((25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?))|(((([a-zA-Z0-9]+)(\.)?)+?)(\.)([a-z]{2}|com|org|net|gov|mil|biz|info|mobi|name|aero|jobs|museum))([\/][\/a-zA-Z0-9\.]*)*?([\/]?(([\?][a-zA-Z0-9]+[\=][a-zA-Z0-9\%\(\)]*)([\&][a-zA-Z0-9]+[\=][a-zA-Z0-9\%\(\)]*)*?))?$";
        /// <summary>
        /// Anchored at both ends, it needs one or more letters, digits, dots, underscores or
        /// hyphens before the @.
        /// </summary>
        public const string EmailRegex = @"^([A-Za-z0-9\._-]+)([@])(([A-Za-z0-9_-]*)(\.*))*$";
    }
}
