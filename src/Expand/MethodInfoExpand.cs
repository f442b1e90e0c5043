/*
 * Adds a MethodInfo extension that tells whether a method carries a given attribute type.
 */
using System;
using System.Reflection;

namespace GARMENIA.BasicAuth.Core.Expand
{
    public static class MethodInfoExpand
    {
        /// <summary>
        /// 方法切面是否包含某个特性
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="methodInfo"></param>
        /// <returns></returns>
        public static bool HasAttribute<T>(this MethodInfo methodInfo) where T : Attribute
        {
            // GetCustomAttribute returns null when the attribute is absent, which fails the
            // is-test.
            return methodInfo.GetCustomAttribute(typeof(T)) is T;
        }
    }
}
