/*
 * Action filter that runs HTML sanitization over request-bound action arguments before the action
 * executes. String arguments are replaced with sanitized text. Class-typed arguments are walked by
 * reflection: their readable and writable string properties are rewritten in place, and the walk
 * recurses into nested class properties and list elements. Nothing happens after the action.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System;
using System.Collections.Generic;
using GARMENIA.BasicAuth.Core.Model;

namespace GARMENIA.BasicAuth.Core.Filters
{
    /// <summary>
    /// XSS 过滤器
    /// </summary>
    public class XSSFieldFilterAttribute : Attribute, IActionFilter
    {
        private XSS xss;

        public XSSFieldFilterAttribute()
        {
            xss = new XSS();
        }
        /// <summary>
        /// 方法执行后
        /// </summary>
        /// <param name="context"></param>
        public void OnActionExecuted(ActionExecutedContext context)
        {
        }

        /// <summary>
        /// 方法执行前
        /// </summary>
        /// <param name="context"></param>
        public void OnActionExecuting(ActionExecutingContext context)
        {
            var parameters = context.ActionDescriptor.Parameters;
            foreach (var p in parameters)
            {
                // Only parameters bound from the request that have a non-null value are touched;
                // parameters from other binding sources are skipped.
                if (p.BindingInfo?.BindingSource?.IsFromRequest == true && context.ActionArguments.TryGetValue(p.Name, out var argument) && argument != null)
                {
                    if (p.ParameterType.Equals(typeof(string)))
                    {
                        context.ActionArguments[p.Name] = xss.Filter(context.ActionArguments[p.Name].ToString());
                    }
                    else if (p.ParameterType.IsClass)
                    {
                        // The return value is ignored because the object is changed in place and
                        // the same reference stays in ActionArguments.
                        ModelFieldFilter(p.Name, p.ParameterType, context.ActionArguments[p.Name]);
                    }
                }
            }
        }

        object ModelFieldFilter(string key, Type t, object obj)
        {
            if (obj != null)
            {
                // Lists are detected by type name, so List<T> (named List`1) takes this branch. A
                // List<string> is sanitized element by element, and other lists of reference types
                // are recursed into per item. Value-type lists such as List<int> do not match
                // IEnumerable<object> and are left alone.
                if (t.Name.StartsWith("List"))
                {
                    if (obj is List<string> strs)
                    {
                        for (int i = 0; i < strs.Count; i++)
                        {
                            if (strs[i] != null) strs[i] = xss.Filter(strs[i]);
                        }
                    }
                    else if (obj is IEnumerable<object> objl)
                    {
                        foreach (var item in objl)
                        {
                            ModelFieldFilter("", item.GetType(), item);
                        }
                    }

                }
                else
                {
                    var ps = t.GetProperties();
                    foreach (var p in ps)
                    {
                        if (p.CanRead && p.CanWrite)
                        {
                            if (p.PropertyType.Equals(typeof(string)) && p.GetValue(obj) != null)
                            {
                                var originalHtml = p.GetValue(obj).ToString();
                                p.SetValue(obj, xss.Filter(originalHtml));
                            }
                            else if (p.PropertyType.IsClass && p.GetValue(obj) != null)
                            {
                                // The nested object is recursed into and written back; the helper
                                // returns the same object, so the reference is kept.
                                p.SetValue(obj, ModelFieldFilter(p.Name, p.PropertyType, p.GetValue(obj)));
                            }
                        }
                    }
                }
            }
            return obj;


        }
    }
}
