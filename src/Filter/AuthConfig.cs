using System;
using Microsoft.AspNetCore.Http;
namespace GARMENIA.BasicAuth.Core.Filter
{
    /// <summary>
    /// TokenFunc is invoked on every checked request. LoginError is the failure count that locks an
    /// account: with 5, the fifth failure locks.
    /// </summary>
    public class AuthConfig
    {
        /// <summary>
        /// 获取Token函数
        /// </summary>
        public Func<HttpContext, string> TokenFunc { get; set; }
        /// <summary>
        /// 登录状态有效期
        /// </summary>
        public TimeSpan LoginEffectiveTimeSpan { get; set; }
        /// <summary>
        /// 获取是否启动
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// 是否滑动续期
        /// </summary>
        public bool SlidingExpire { get; set; } = true;
        /// <summary>
        /// 登陆错误次数
        /// </summary>
        public int LoginError { get; set; } = 5;
    }
}
