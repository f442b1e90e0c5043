/*
 * Answers CORS preflight OPTIONS requests itself with 204 and no body. It echoes the request's
 * Origin and Access-Control-Request-Headers back as the allowed values; every other method goes on
 * to the next middleware. Because of the early return, nothing after it in the pipeline sees an
 * OPTIONS request.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GARMENIA.BasicAuth.Core.Extensions
{
    /// <summary>
    /// 跨域预检：OPTIONS请求直接返回204，其它请求继续执行
    /// </summary>
    public class OptionsRequestMiddleware
    {
        private readonly RequestDelegate _next;

        public OptionsRequestMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            if (HttpMethods.IsOptions(context.Request.Method))
            {
                var headers = context.Response.Headers;
                headers["Access-Control-Allow-Origin"] = context.Request.Headers["Origin"];
                headers["Access-Control-Allow-Methods"] = "GET, POST, PUT, DELETE, OPTIONS";
                headers["Access-Control-Allow-Headers"] = context.Request.Headers["Access-Control-Request-Headers"];
                context.Response.StatusCode = StatusCodes.Status204NoContent;
                return;
            }
            await _next(context);
        }
    }
}
