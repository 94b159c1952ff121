/*
 * Registers one ready-built PddTokenClient as a singleton whose HttpClient times out after 30
 * seconds. During Start, it overrides that client's ApiRoot from the Shops:ShopApiRoot setting
 * when the setting is present.
 */
using MAX.Core.DependencyInjection;
using MAX.Core.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Store.Shops.Services;

namespace Store.Shops
{
    public class Startup : IStartup
    {
         public int Priority => 0;

        public void Initialize()
        {
        }

        public void Register(IServiceRegistrar registrar)
        {
            // Only one instance is built, so its HttpClient lives as long as the application and
            // the 30-second timeout applies to each attempt.
            registrar.RegisterSingleton<PddTokenClient>(new PddTokenClient(new HttpClient { Timeout = TimeSpan.FromSeconds(30) }));
        }

         public void Start(IServiceProvider serviceProvider)
        {
            // The subsystem's root address is a setting; without one the client keeps its default.
            var apiRoot = serviceProvider.GetRequiredService<IConfiguration>()["Shops:ShopApiRoot"];
            // The setting must end with '/', because GetResult concatenates the path onto it
            // directly. A root ending in "shop" plus "list?userName=a" would yield "shoplist?...".
            if (!string.IsNullOrWhiteSpace(apiRoot)) serviceProvider.GetRequiredService<PddTokenClient>().ApiRoot = apiRoot;
        }                        
    }
}
