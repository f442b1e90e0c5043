/*
 * Starts an example host for the auth component on Autofac. The component's registrations and the
 * repository registrations go into the container, and FreeSql and EasyCaching are answered by
 * in-memory implementations. The auth middleware then runs ahead of the controllers.
 */
using System;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using EasyCaching.Core;
using EasyCaching.InMemory;
using FreeSql;
using GARMENIA.BasicAuth.Core.Expand;
using GARMENIA.BasicAuth.Core.Extensions;
using GARMENIA.BasicAuth.Core.Filter;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

var builder = WebApplication.CreateBuilder(args);
builder.Host.UseServiceProviderFactory(new AutofacServiceProviderFactory());
builder.Host.ConfigureContainer<ContainerBuilder>(container => container.AddBasicAuth().AddFreeRepository());
builder.Services.AddControllers().AddControllersAsServices();
builder.Services.AddSingleton<IFreeSql>(new InMemoryFreeSql());
builder.Services.AddSingleton<IEasyCachingProvider>(new InMemoryCachingProvider());

var app = builder.Build();
// Init takes the built root container, so it can only run after Build; the tests resolve services
// from this same root.
AuthComponentInit.Init((IContainer)app.Services.GetAutofacRoot());
app.UseAuthHandling(new AuthConfig
{
    Enable = true,
    LoginEffectiveTimeSpan = TimeSpan.FromHours(2),
    TokenFunc = context => context.Request.Headers["token"]
});
app.UseOptionsRequest();
app.UseAuthStaticRequest();
app.MapControllers();
app.Run();
