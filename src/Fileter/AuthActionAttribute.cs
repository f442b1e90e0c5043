/*
 * Action filter that looks up a request's token in the EasyCaching store and, when given a
 * permission value, checks that value against the cached permission list. It reads the static
 * config set by UseAuthHandling and throws if that has not run. On success it copies the user id
 * and extra data into the injected AuthLoginUser, may renew the cache entry, and runs the action.
 * Otherwise it ends the request with 401 or 403 and a reason header, and the action is skipped.
 */
using EasyCaching.Core;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using GARMENIA.BasicAuth.Core.Extensions;
using GARMENIA.BasicAuth.Core.Model;

namespace GARMENIA.BasicAuth.Core.Fileter
{
    /// <summary>
    /// 认证 过滤器
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class AuthActionAttribute : ActionFilterAttribute
    {
        IEasyCachingProvider _IEasyCachingProvider;
        private AuthLoginUser authUsers;
        /// <summary>
        /// 权限值 为空是则只判断是否登录
        /// </summary>
        private string authvalue = null;
        /// <summary>
        /// A null or whitespace-only permission value leaves authvalue null, so the filter then
        /// only checks that the user is logged in.
        /// </summary>
        public AuthActionAttribute(IEasyCachingProvider easyCachingProvider, AuthLoginUser authUsers, string authvalue = null)
        {
            if (!string.IsNullOrWhiteSpace(authvalue))
            {
                this.authvalue = authvalue.Trim();
            }
            this.authUsers = authUsers;
            _IEasyCachingProvider = easyCachingProvider;
        }
        public async override Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            if (AuthHandlingExtensions._authConfig == null) throw new Exception("认证配置尚未初始化 请在执行app.UseAuthHandling()");
            // When the config is disabled, or the action is not a controller action, the filter
            // just calls next.
            if (AuthHandlingExtensions._authConfig.Enable && context.ActionDescriptor is ControllerActionDescriptor)
            {
                string token = AuthHandlingExtensions._authConfig.TokenFunc.Invoke(context.HttpContext);
                if (string.IsNullOrEmpty(token))
                {
                    context.HttpContext.Response.StatusCode = 401;
                    context.HttpContext.Response.Headers.Add("yfjkauth", "not exists token");
                    return;
                }
                // The key is the session prefix plus the raw token, the same key LoginFinish
                // writes.
                string key = StaticConfig.authKey + token;
                if (await _IEasyCachingProvider.ExistsAsync(key))
                {
                    var data = await _IEasyCachingProvider.GetAsync<AuthLoginUser>(key);
                    //上下文 赋值 userid
                    authUsers.UsersId = data.Value?.UsersId;
                    authUsers.OtherData = data.Value?.OtherData;
                    if (!string.IsNullOrWhiteSpace(authvalue))
                    {//如果值不为空则进行权限验证
                        // The match is exact and case-sensitive against the cached list.
                        if (!data.HasValue || !data.Value.authoritys.Contains(authvalue))
                        {
                            context.HttpContext.Response.StatusCode = 403;
                            context.HttpContext.Response.Headers.Add("yfjkauth", "Permission denied");
                            return;
                        }
                    }
                    // Sliding renewal rewrites the same record with the full
                    // LoginEffectiveTimeSpan, so each authorized call pushes the expiry forward.
                    if (AuthHandlingExtensions._authConfig.SlidingExpire && data.HasValue) await _IEasyCachingProvider.SetAsync(key, data.Value, AuthHandlingExtensions._authConfig.LoginEffectiveTimeSpan);
                    await next();
                    return;
                }
                context.HttpContext.Response.StatusCode = 401;
                context.HttpContext.Response.Headers.Add("yfjkauth", "token expired");
                return;
            }
            await next();
        }
    }
}
