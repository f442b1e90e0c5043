/*
 * Lets IsNullOrWhiteSpace be called as an extension, even on a null string reference.
 */
using System.Security.Cryptography;

namespace GARMENIA.BasicAuth.Core.Expand
{
    public static class StringExpand
    {
        public static bool IsNullOrWhiteSpace(this string str)
        {
            return string.IsNullOrWhiteSpace(str);
        }
    }
}
