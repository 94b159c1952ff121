// Stand-in for the MAX host's wiring: module loading, DI, mediation, bearer sign-in, error answers, MVC routes.
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using Asp.Versioning;
using FreeSql;
using MAX.Core.DependencyInjection;
using MAX.Core.Interfaces;
using MAX.Core.Mediation;
using MAX.Framework.Commons;
using MAX.Framework.Dtos;
using MAX.Framework.Mediation;
using MAX.Framework.Security;
using MediatR;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace MAX.Hosting;

public static class ModuleHost
{
    /// <summary>
    /// Initializes and registers the modules by Priority, registers their ITransientDependency
    /// classes, the ORM on ConnectionStrings:Store, the caller, MediatR with each request's
    /// [MediatRBehavior] list, bearer sign-in and the controllers. Returns the modules in order.
    /// </summary>
    public static IReadOnlyList<IStartup> AddModules(this WebApplicationBuilder builder, params IStartup[] modules)
    {
        var services = builder.Services;
        var ordered = modules.OrderBy(m => m.Priority).ToList();
        ordered.ForEach(m => m.Initialize());
        var registrar = new ServiceRegistrar(services);
        ordered.ForEach(m => m.Register(registrar));
        var assemblies = ordered.Select(m => m.GetType().Assembly).Distinct().ToList();
        var types = assemblies.SelectMany(a => a.GetTypes())
            .Where(t => t is { IsClass: true, IsAbstract: false, IsGenericTypeDefinition: false }).ToList();

        foreach (var type in types.Where(typeof(ITransientDependency).IsAssignableFrom))
        {
            services.AddTransient(type);
            foreach (var contract in type.GetInterfaces().Where(i => i != typeof(ITransientDependency)))
                services.AddTransient(contract, type);
        }

        services.AddScoped<ServiceFactory>(provider => provider.GetService!);
        services.AddScoped<IMediator, Mediator>();
        services.AddScoped<UnitOfWorkExecutionContext>();
        foreach (var request in types)
        {
            var behaviors = request.GetCustomAttributes<MediatRBehaviorAttribute>().OrderBy(b => b.Order).ToList();
            if (behaviors.Count == 0) continue;
            var response = request.GetInterfaces().Single(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IRequest<>)).GetGenericArguments()[0];
            foreach (var behavior in behaviors)
                services.AddTransient(typeof(IPipelineBehavior<,>).MakeGenericType(request, response), behavior.BehaviorType.MakeGenericType(request, response));
        }

        var connectionString = builder.Configuration.GetConnectionString("Store") ?? throw new InvalidOperationException("缺少连接字符串 ConnectionStrings:Store");
        services.AddSingleton<IFreeSql>(new MySqlOrm(connectionString));
        services.AddHttpContextAccessor();
        services.AddScoped<ICurrentUser, CurrentUser>();
        services.AddSingleton<OnlineUserStore>();
        services.AddSingleton<IOnlineUserStore>(provider => provider.GetRequiredService<OnlineUserStore>());
        services.AddAuthentication(BearerTokenHandler.SchemeName).AddScheme<AuthenticationSchemeOptions, BearerTokenHandler>(BearerTokenHandler.SchemeName, null);
        services.AddAuthorization();

        var mvc = services.AddControllers(o => o.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true);
        assemblies.ForEach(a => mvc.AddApplicationPart(a));
        services.AddApiVersioning(o =>
        {
            o.DefaultApiVersion = new ApiVersion(1, 0);
            o.AssumeDefaultVersionWhenUnspecified = true;
        }).AddMvc();
        return ordered;
    }

    /// <summary>Error answers, sign-in, the controllers, then each module's Start.</summary>
    public static void UseModules(this WebApplication app, IReadOnlyList<IStartup> modules)
    {
        app.Use(async (context, next) =>
        {
            try
            {
                await next(context);
            }
            catch (AppException e)
            {
                await Answer(context, 400, e.Code, e.Message);
            }
            catch (ValidationException e)
            {
                await Answer(context, 400, 400, e.Message);
            }
            catch (UnauthorizedAccessException e)
            {
                await Answer(context, 401, 401, e.Message);
            }
        });
        app.UseAuthentication();
        app.UseAuthorization();
        app.MapControllers();
        foreach (var module in modules) module.Start(app.Services);
    }

    private static Task Answer(HttpContext context, int status, int code, string message)
    {
        context.Response.StatusCode = status;
        return context.Response.WriteAsJsonAsync(new ApiResult(code, message));
    }
}

/// <summary>The bearer tokens of the signed-in users, kept in memory.</summary>
public sealed class OnlineUserStore : IOnlineUserStore
{
    private readonly ConcurrentDictionary<string, string> users = new();

    /// <summary>Starts a session and returns its token.</summary>
    public string SignIn(string userName)
    {
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
        users[token] = userName;
        return token;
    }

    public string? Find(string token) => users.TryGetValue(token, out var userName) ? userName : null;

    public void SignOut(string userName)
    {
        foreach (var session in users.Where(u => string.Equals(u.Value, userName, StringComparison.OrdinalIgnoreCase)))
            users.TryRemove(session.Key, out _);
    }
}

internal sealed class CurrentUser(IHttpContextAccessor accessor) : ICurrentUser
{
    public bool IsAuthenticated => accessor.HttpContext?.User.Identity?.IsAuthenticated == true;

    public string? UserName => accessor.HttpContext?.User.Identity?.Name;
}

/// <summary>Signs a request in from "Authorization: Bearer &lt;token&gt;".</summary>
internal sealed class BearerTokenHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder, OnlineUserStore store)
    : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
{
    public const string SchemeName = "Bearer";

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var header = Request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return Task.FromResult(AuthenticateResult.NoResult());
        if (store.Find(header[7..].Trim()) is not { } userName) return Task.FromResult(AuthenticateResult.Fail("登录已失效"));
        var principal = new ClaimsPrincipal(new ClaimsIdentity([new Claim(ClaimTypes.Name, userName)], SchemeName));
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(principal, SchemeName)));
    }
}
