/*
 * Mutable holder for a success flag, message and result, with chaining setters; MethodBase reuses
 * one instance, so every call changes the same object.
 */
namespace GARMENIA.BasicAuth.Core.Model
{
    public class BasicAuthResult
    {

        /// <summary>
        /// 是否成功
        /// </summary>
        public bool success { get; set; }
        /// <summary>
        /// 错误描述
        /// </summary>
        public string message { get; set; }

        public object result { get; set; }

        /// <summary>
        /// 设置错误信息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public BasicAuthResult Fail(string message = null)
        {
            // Calling Fail with no argument sets message to null, not to a default text.
            this.message = message;
            success = false;
            return this;
        }

        /// <summary>
        /// 设置成功
        /// </summary>
        /// <returns></returns>
        public BasicAuthResult Success()
        {
            // Only the flag changes; message and result keep their current values.
            success = true;
            return this;
        }
        public BasicAuthResult Result(object re)
        {
            result = re;
            return this;
        }
    }
}
