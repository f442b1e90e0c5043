// Stand-in for the part of the GARMENIA.Library utility library that the component calls.
using System;
using System.Security.Cryptography;
using System.Text;

namespace GARMENIA.Library
{
    public static class CodeCommon
    {
        /// <summary>
        /// MD5 of the string's UTF-8 bytes, as 32 lower-case hex digits.
        /// </summary>
        public static string GetMD5WithString(string str)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(str))).ToLowerInvariant();
        }
    }
}
