/*
 * Returns the client IP, preferring the first X-Forwarded-For entry over the connection's remote
 * address.
 */
using Microsoft.AspNetCore.Http;
using System.Linq;

namespace GARMENIA.BasicAuth.Core.Extensions
{
    public static class HttpContextConnectionExtensions
    {
        public static string GetClientUserIp(this HttpContext context)
        {
            var ip = context.Request.Headers["X-Forwarded-For"].FirstOrDefault()?.Split(',')[0].Trim();

            if (string.IsNullOrEmpty(ip))
                ip = context.Connection.RemoteIpAddress.ToString();

            return ip;
        }
    }
}
