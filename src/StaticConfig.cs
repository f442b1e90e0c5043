/*
 * Shared constants: the cache key prefix for login sessions, and the root names used when serving
 * the embedded UI files.
 */
namespace GARMENIA.BasicAuth.Core
{
    public class StaticConfig
    {
        public const string authKey = "Login_";
        public const string StaticFilesRoot = "GARMENIA.BasicAuth.Core";
        public const string StaticUIRoot = "/HttpReportsStaticFiles";
    }
}
