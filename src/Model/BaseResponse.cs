/*
 * Fluent response envelope with a numeric status, a message and a payload; each setter mutates the
 * instance and returns it for chaining. Success, ParameterAbnormal and NoData change state when
 * read. For that reason they are hidden from both System.Text.Json and Newtonsoft.Json. If a
 * serializer read them, status and message would change and extra fields would appear.
 */
using System.Text.Json.Serialization;
using GARMENIA.BasicAuth.Core.Model;
using GARMENIA.Library;

namespace GARMENIA.BasicAuth.Core.Model
{
    public class BaseResponse
    {
        /// <summary>
        /// 1是成功,-1是失败
        /// </summary>
        public int status { get; protected set; }
        /// <summary>
        /// 返回描述
        /// </summary>
        public string message { get; protected set; }
        /// <summary>
        /// 返回数据
        /// </summary>
        public object results { get; protected set; }

        /// <summary>
        /// 设置成功
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public BaseResponse Success
        {
            get
            {
                // Success always overwrites any earlier message with the success text, unlike
                // Return, which keeps an existing message.
                status = 1;
                message = "请求成功";
                return this;
            }
        }
        /// <summary>
        /// 向客户端返回参数非法
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public BaseResponse ParameterAbnormal
        {
            get
            {
                Return(100);
                return this;
            }
        }
        /// <summary>
        /// 向客户端返回无数据(状态码200)
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public BaseResponse NoData
        {
            get
            {
                // Code 200 here is an application status meaning no data, set in the body rather
                // than on the HTTP response.
                Return(200);
                return this;
            }

        }
        /// <summary>
        /// 返回-1
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public BaseResponse Fail(string msg = null)
        {
            // The default failure text replaces only null; an empty string is kept as given.
            status = -1;
            message = msg ?? "请求失败";
            return this;

        }
        /// <summary>
        /// 设置status
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public BaseResponse Status(int status)
        {
            this.status = status;
            return this;
        }
        /// <summary>
        /// 设置 message
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public BaseResponse Message(string message)
        {
            this.message = message;
            return this;
        }
        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public BaseResponse Result(object result)
        {
            results = result;
            return this;
        }
        /// <summary>
        /// 根据状态码返回对应的数据
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public BaseResponse Return(int code)
        {
            status = code;
            // Default text is filled in only while message is empty, so an earlier message wins:
            // Fail("x") then Return(100) gives status 100 with message "x".
            if (string.IsNullOrWhiteSpace(message))
            {
                message = code switch
                {
                    -1 => "失败",
                    1 => "成功",
                    2 => "接口当前不可用",
                    200 => "无数据",
                    100 => "参数非法",
                    101 => "用户名或密码错误",
                    400 => "Token expiration",
                    401 => "Unauthorize access",
                    _ => message,
                };
            }
            return this;
        }
        public BaseResponse StatusCode(int statuscode)
        {
            return this;
        }
    }
}
