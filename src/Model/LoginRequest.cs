namespace GARMENIA.BasicAuth.Core.Model
{
    /// <summary>
    /// 登陆
    /// </summary>
    public class LoginRequest
    {
        /// <summary>
        /// 用户名
        /// </summary>
        public string u { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string p { get; set; }
    }
}
