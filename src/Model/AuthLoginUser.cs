/*
 * Session record cached per token at login: permission values, user id, and any extra data passed
 * to LoginFinish.
 */
using System.Collections.Generic;

namespace GARMENIA.BasicAuth.Core.Model
{
    public class AuthLoginUser
    {
        public List<string> authoritys { get; set; }
        public string UsersId { get; set; }

        /// <summary>
        /// 可以存放任何数据
        /// </summary>
        public Dictionary<string,object> OtherData { get; set; }
    }
}
