/*
 * Castle DynamicProxy interceptor that wraps methods marked with TransactionAttribute in a FreeSql
 * unit of work. Propagation and isolation level come from that attribute. The call runs inside the
 * unit of work, which is committed after success. It is rolled back when the call or its returned
 * task throws, and the exception is rethrown. Methods without the attribute proceed unchanged.
 */
using Castle.DynamicProxy;
using FreeSql;
using System;
using System.Reflection;
using System.Threading.Tasks;
using GARMENIA.BasicAuth.Core.AttributeExt;
using GARMENIA.BasicAuth.Core.Expand;

namespace GARMENIA.BasicAuth.Core.Interceptor
{
    public class TransactionInterceptor : IInterceptor
    {
        private UnitOfWorkManager _uowManager { get; }

        // 通过构造函数注入
        public TransactionInterceptor(UnitOfWorkManager uowManager)
        {
            _uowManager = uowManager;
        }

        // 拦截处理
        public void Intercept(IInvocation invocation)
        {
            // MethodInvocationTarget is the method on the target class, so an attribute placed on
            // the implementation rather than the interface is still seen; the interface method is
            // used when it is null.
            var method = invocation.MethodInvocationTarget ?? invocation.Method;
            // 判断是否存在TransactionAttribute事务标签特性
            if (method.HasAttribute<TransactionAttribute>())
            {
                using (var unitOfWork = BeginTransaction(method))
                {
                    try
                    {
                        invocation.Proceed();
                        // 异步调用
                        if (invocation.ReturnValue is Task task)
                        {
                            // An async result is waited on synchronously, so the commit happens
                            // only after the task finishes and a faulted task reaches the catch
                            // for rollback; this blocks the calling thread until then.
                            task.ConfigureAwait(false).GetAwaiter().GetResult();
                        }
                        CommitTransaction(unitOfWork);
                    }
                    catch (Exception)
                    {
                        RollbackTransaction(unitOfWork);
                        throw;
                    }
                }
            }
            else
            {
                invocation.Proceed();
            }
        }

        // 判断异步方法
        private static bool IsAsyncMethod(MethodInfo method)
        {
            return (method.ReturnType == typeof(Task) || (method.ReturnType.IsGenericType && method.ReturnType.GetGenericTypeDefinition() == typeof(Task<>)));
        }

        // 开始事务
        private IUnitOfWork BeginTransaction(MethodInfo methodInfo)
        {
            var transaction = methodInfo.GetCustomAttribute<TransactionAttribute>();
            return _uowManager.Begin(transaction.Propagation, transaction.IsolationLevel);
        }


        // 提交事务
        private void CommitTransaction(IUnitOfWork unitOfWork)
        {
            unitOfWork.Commit();
        }

        // 回滚事务
        private void RollbackTransaction(IUnitOfWork unitOfWork)
        {
            unitOfWork.Rollback();
        }
    }
}
