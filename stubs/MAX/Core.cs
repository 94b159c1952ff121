// Stand-in for the MAX.Core types the modules name: module start-up, DI markers, date helpers, mediation attribute.
using Microsoft.Extensions.DependencyInjection;

namespace MAX.Core.Interfaces
{
    /// <summary>A module's entry point: the host calls Initialize, Register by Priority, then Start once built.</summary>
    public interface IStartup
    {
        int Priority { get; }

        void Initialize();

        void Register(DependencyInjection.IServiceRegistrar registrar);

        void Start(IServiceProvider serviceProvider);
    }
}

namespace MAX.Core.DependencyInjection
{
    /// <summary>Classes marked with it are registered transient, as themselves and as their interfaces.</summary>
    public interface ITransientDependency
    {
    }

    public interface IServiceRegistrar
    {
        void RegisterSingleton<T>(T instance) where T : class;

        void RegisterTransient<TService, TImplementation>() where TService : class where TImplementation : class, TService;
    }

    /// <summary>The registrar over the host's service collection.</summary>
    public sealed class ServiceRegistrar(IServiceCollection services) : IServiceRegistrar
    {
        public void RegisterSingleton<T>(T instance) where T : class => services.AddSingleton(instance);

        public void RegisterTransient<TService, TImplementation>() where TService : class where TImplementation : class, TService =>
            services.AddTransient<TService, TImplementation>();
    }
}

namespace MAX.Core.Helpers
{
    /// <summary>Unix seconds to local time and back.</summary>
    public static class DateHelper
    {
        public static DateTime ConvertFromUnixTimestampInSeconds(long seconds) =>
            DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;

        public static long GetUnixTimestampInSeconds(DateTime time) =>
            new DateTimeOffset(time.Kind == DateTimeKind.Utc ? time : DateTime.SpecifyKind(time, DateTimeKind.Local)).ToUnixTimeSeconds();
    }
}

namespace MAX.Core.Mediation
{
    /// <summary>
    /// Names a pipeline behaviour for the request class it marks. The host closes each one for that
    /// request and registers them in ascending order, so the lowest order runs outermost.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MediatRBehaviorAttribute(Type behaviorType, int order) : Attribute
    {
        public Type BehaviorType { get; } = behaviorType;

        public int Order { get; } = order;
    }
}
