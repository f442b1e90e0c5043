/*
 * Registers the auth library's services with an Autofac ContainerBuilder. AddBasicAuth adds the
 * core services, most of them as one instance per lifetime scope. AddFreeRepository maps FreeSql's
 * generic repository types to concrete repositories. It also registers controllers, from this
 * library and from any assemblies passed in, behind a TransactionInterceptor proxy. Both methods
 * return the same builder so calls can be chained.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Claims;
using Autofac;
using Autofac.Extras.DynamicProxy;
using FreeSql;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using GARMENIA.BasicAuth.Core.Fileter;
using GARMENIA.BasicAuth.Core.Interceptor;
using GARMENIA.BasicAuth.Core.Model;

namespace GARMENIA.BasicAuth.Core.Extensions
{
    /// <summary>
    /// 添加授权服务
    /// </summary>
    public static class BasicAuthServiceCollectionExtensions
    {

        /// <summary>
        /// 添加Auth验证
        /// </summary>
        /// <returns></returns>
        public static ContainerBuilder AddBasicAuth(this ContainerBuilder builder)
        {

            builder.RegisterType<AuthLoginUser>().InstancePerLifetimeScope();

            builder.RegisterType<TransactionInterceptor>().InstancePerLifetimeScope();

            builder.RegisterType(typeof(UnitOfWorkManager)).InstancePerLifetimeScope();

            builder.RegisterType<BasicAuthResult>().InstancePerLifetimeScope();

            builder.RegisterType<BaseResponse>().InstancePerLifetimeScope();

            // EnableClassInterceptors builds a subclass proxy, so only virtual members can be
            // intercepted. No InterceptedBy is given here, so any interceptors come from
            // attributes on the class. PropertiesAutowired fills its public settable properties
            // from the container.
            builder.RegisterType<MethodBase>().EnableClassInterceptors().InstancePerLifetimeScope().PropertiesAutowired();

            // No lifetime is set, so Autofac makes a new instance on each resolve.
            builder.RegisterType<AuthActionAttribute>().PropertiesAutowired();
            return builder;
        }
        /// <summary>
        /// 将免费的IBaseRepository实现添加到依赖关系注入容器。
        /// </summary>
        /// <param name="builder">依赖注入服务。</param>
        /// <param name="assemblies">从中查找IBaseRepository实现的程序集。</param>
        /// <returns>依赖注入服务。</returns>
        public static ContainerBuilder AddFreeRepository(this ContainerBuilder builder, params System.Reflection.Assembly[] assemblies)
        {
            // Requests with one type argument resolve to GuidRepository and those with two to
            // DefaultRepository, each once per lifetime scope, whether asked for by interface or
            // by base class.
            builder.RegisterGeneric(typeof(GuidRepository<>)).As(typeof(IBaseRepository<>)).InstancePerLifetimeScope();
            builder.RegisterGeneric(typeof(GuidRepository<>)).As(typeof(BaseRepository<>)).InstancePerLifetimeScope();
            builder.RegisterGeneric(typeof(DefaultRepository<,>)).As(typeof(IBaseRepository<,>)).InstancePerLifetimeScope();
            builder.RegisterGeneric(typeof(DefaultRepository<,>)).As(typeof(BaseRepository<,>)).InstancePerLifetimeScope();
            var controllers =
                   typeof(BasicAuthServiceCollectionExtensions).Assembly.GetExportedTypes().
                       Where(type => typeof(ControllerBase).IsAssignableFrom(type)).ToArray();
            // These proxies need TransactionInterceptor in the container, and AddBasicAuth is the
            // call that registers it.
            builder.RegisterTypes(controllers).PropertiesAutowired().EnableClassInterceptors().InterceptedBy(typeof(TransactionInterceptor))
                .InstancePerLifetimeScope();

            // A null or empty assemblies array skips this loop, but the library's own controllers
            // above are still registered.
            if (assemblies?.Any() == true)
                foreach (var assembly in assemblies)
                {
                    //仓储层
                    foreach (var item in assembly.GetTypes().Where(a => !a.IsAbstract && typeof(IBaseRepository).IsAssignableFrom(a)))
                    {
                        // Each concrete IBaseRepository type is registered only as itself, so it
                        // must be requested by its concrete type.
                        builder.RegisterType(item).InstancePerLifetimeScope();
                    }
                    //控制器
                    builder.RegisterTypes(assembly.GetExportedTypes().Where(type => typeof(ControllerBase).IsAssignableFrom(type))
                     .ToArray()).PropertiesAutowired().EnableClassInterceptors().InterceptedBy(typeof(TransactionInterceptor))
                    .InstancePerLifetimeScope();
                }
            return builder;
        }
    }
}
