// Stand-in for Autofac.Extras.DynamicProxy (not served here): class interceptors on Castle's
// ProxyGenerator for Autofac registrations.
using System;
using System.Linq;
using Autofac.Builder;
using Autofac.Features.Scanning;
using Castle.DynamicProxy;

namespace Autofac.Extras.DynamicProxy
{
    public static class RegistrationExtensions
    {
        const string InterceptorsKey = "Autofac.Extras.DynamicProxy.Interceptors";

        static readonly ProxyGenerator generator = new ProxyGenerator();

        /// <summary>
        /// Each scanned type is handed out as a class proxy.
        /// </summary>
        public static IRegistrationBuilder<TLimit, ScanningActivatorData, TRegistrationStyle> EnableClassInterceptors<TLimit, TRegistrationStyle>(this IRegistrationBuilder<TLimit, ScanningActivatorData, TRegistrationStyle> registration)
        {
            registration.ActivatorData.ConfigurationActions.Add((t, rb) => rb.EnableClassInterceptors());
            return registration;
        }

        /// <summary>
        /// The type is handed out as a class proxy whose virtual methods run through the
        /// interceptors named by InterceptedBy, resolved from the same scope.
        /// </summary>
        public static IRegistrationBuilder<TLimit, TConcreteReflectionActivatorData, TRegistrationStyle> EnableClassInterceptors<TLimit, TConcreteReflectionActivatorData, TRegistrationStyle>(this IRegistrationBuilder<TLimit, TConcreteReflectionActivatorData, TRegistrationStyle> registration)
            where TConcreteReflectionActivatorData : ConcreteReflectionActivatorData
        {
            var data = registration.ActivatorData;
            data.ImplementationType = generator.ProxyBuilder.CreateClassProxyType(data.ImplementationType, Type.EmptyTypes, ProxyGenerationOptions.Default);
            registration.OnPreparing(e =>
            {
                var types = e.Component.Metadata.TryGetValue(InterceptorsKey, out var value) ? (Type[])value : Type.EmptyTypes;
                var interceptors = types.Select(t => (IInterceptor)e.Context.Resolve(t)).ToArray();
                e.Parameters = e.Parameters.Prepend(new TypedParameter(typeof(IInterceptor[]), interceptors));
            });
            return registration;
        }

        /// <summary>
        /// Names the interceptor services, called after EnableClassInterceptors.
        /// </summary>
        public static IRegistrationBuilder<TLimit, TActivatorData, TStyle> InterceptedBy<TLimit, TActivatorData, TStyle>(this IRegistrationBuilder<TLimit, TActivatorData, TStyle> builder, params Type[] interceptorServiceTypes)
        {
            if (builder.ActivatorData is ScanningActivatorData scanning)
            {
                scanning.ConfigurationActions.Add((t, rb) => rb.InterceptedBy(interceptorServiceTypes));
                return builder;
            }
            var metadata = builder.RegistrationData.Metadata;
            metadata[InterceptorsKey] = (metadata.TryGetValue(InterceptorsKey, out var value) ? (Type[])value : Type.EmptyTypes).Concat(interceptorServiceTypes).ToArray();
            return builder;
        }
    }
}
