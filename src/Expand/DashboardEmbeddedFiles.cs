/*
 * Writes a resource embedded in this assembly to the HTTP response. The request path is turned
 * into a manifest resource name, and the content type follows the file extension. A missing
 * resource gives a 404 with an empty body.
 */
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GARMENIA.BasicAuth.Core.Expand
{
    /// <summary>
    /// 输出嵌入本程序集的静态文件
    /// </summary>
    public static class DashboardEmbeddedFiles
    {
        /// <summary>
        /// 输出资源 StaticFilesRoot + path('/'换为'.')，不存在时返回404
        /// </summary>
        /// <param name="context"></param>
        /// <param name="path">如 /HttpReportsStaticFiles/auth/index.html</param>
        /// <returns></returns>
        public static async Task IncludeEmbeddedFile(HttpContext context, string path)
        {
            // Resource names use dots between folders, so with root R the path /auth/index.html is
            // looked up as R + ".auth.index.html".
            using (var stream = typeof(DashboardEmbeddedFiles).Assembly.GetManifestResourceStream(StaticConfig.StaticFilesRoot + path.Replace('/', '.')))
            {
                if (stream == null)
                {
                    context.Response.StatusCode = StatusCodes.Status404NotFound;
                    return;
                }
                // The extension is lower-cased first, so .HTML maps like .html; any other
                // extension, such as .png, is sent as application/octet-stream.
                context.Response.ContentType = Path.GetExtension(path).ToLowerInvariant() switch
                {
                    ".html" => "text/html; charset=utf-8",
                    ".js" => "application/javascript; charset=utf-8",
                    ".css" => "text/css; charset=utf-8",
                    _ => "application/octet-stream"
                };
                // The content type has to be set before this copy starts the body.
                await stream.CopyToAsync(context.Response.Body);
            }
        }
    }
}
