using System;
using System.Data;
using FreeSql;

namespace GARMENIA.BasicAuth.Core.AttributeExt
{
    /// <summary>
    /// 事务特性：方法在TransactionInterceptor开启的工作单元中执行，异常时回滚
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class TransactionAttribute : Attribute
    {
        /// <summary>
        /// 事务传播方式
        /// </summary>
        public Propagation Propagation { get; set; } = Propagation.Required;

        /// <summary>
        /// 隔离级别 为空时使用数据库默认
        /// </summary>
        public IsolationLevel? IsolationLevel { get; set; }
    }
}
