/*
 * Holds the authentication configuration in a static field and serves an embedded dashboard UI for
 * requests under the /auth path. UseAuthHandling only stores the config and returns the same
 * builder. The filter and login code read that static field, so UseAuthHandling must run before
 * any request reaches them. The middleware passes every other request unchanged to the next
 * delegate.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using GARMENIA.BasicAuth.Core.Expand;
using GARMENIA.BasicAuth.Core.Filter;

namespace GARMENIA.BasicAuth.Core.Extensions
{
    public static class AuthHandlingExtensions
    {

        /// <summary>
        /// Shared by every request; stays null until UseAuthHandling runs.
        /// </summary>
        public static AuthConfig _authConfig;
        public static IApplicationBuilder UseAuthHandling(this IApplicationBuilder builder, AuthConfig authConfig)
        {
            _authConfig = authConfig;
            return builder;
        }
    }
    public class AuthStaticExtensions
    {
        private readonly RequestDelegate _next;
        private readonly IWebHostEnvironment _web;
        public AuthStaticExtensions(RequestDelegate next, IWebHostEnvironment webHostEnvironment)
        {
            _next = next;
            _web = webHostEnvironment;
        }
        public async Task Invoke(HttpContext context)
        {
            string requestUrl = context.Request.Path.Value;
            // Matching exactly /auth or the /auth/ prefix keeps paths such as /authx out of this
            // branch.
            if (requestUrl.Equals("/auth", System.StringComparison.InvariantCultureIgnoreCase) || requestUrl.StartsWith("/auth/", System.StringComparison.InvariantCultureIgnoreCase))
            {
                // A dot is taken as a file extension: /auth/app.js maps to the UI root plus
                // /auth/app.js, while /auth or /auth/users falls back to the index page.
                if (requestUrl.Contains("."))
                {
                    requestUrl = $"{StaticConfig.StaticUIRoot}{requestUrl}";
                }
                else
                {
                    requestUrl = $"{StaticConfig.StaticUIRoot}/auth/index.html";
                }
                await DashboardEmbeddedFiles.IncludeEmbeddedFile(context, requestUrl);
            }
            else
            {
                await _next(context);
            }
        }


    }

}
