/*
 * Adds OptionsRequestMiddleware and AuthStaticExtensions to the request pipeline; each runs at the
 * place where its Use call is made.
 */
using Microsoft.AspNetCore.Builder;

namespace GARMENIA.BasicAuth.Core.Extensions
{
    public static class RequestMiddlewareExtensions
    {
        public static IApplicationBuilder UseOptionsRequest(this IApplicationBuilder app)
        {
            return app.UseMiddleware<OptionsRequestMiddleware>();
        }

        public static IApplicationBuilder UseAuthStaticRequest(this IApplicationBuilder app)
        {
            return app.UseMiddleware<AuthStaticExtensions>();
        }
    }
}
