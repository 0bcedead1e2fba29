/*
 * Registers the PrestaShop integration in a service collection. The given or default options
 * become a singleton. A named HttpClient gets the options' timeout and a handler that never
 * follows redirects, recycled every five minutes. The API client and the services are added as
 * transient. The client fetches this HttpClient by HttpClientName, which is why SendAsync reports
 * 3xx answers itself.
 */
using RalteVex.Prestashop.Services;
using Microsoft.Extensions.DependencyInjection;

namespace RalteVex.Prestashop.Setup;

public class PrestashopIntegrationSetup
{
    public void Register(IServiceCollection services, PrestashopApiOptions options = null)
    {
        options ??= new PrestashopApiOptions();
        // This singleton is the options instance that PrestashopApiClient receives through its
        // constructor and passes to EnsureAllowed.
        services.AddSingleton(options);
        // Przekierowania są wyłączone na poziomie handlera - sklep ze złym adresem nie może wysłać nas gdzie indziej.
        services.AddHttpClient(PrestashopApiClient.HttpClientName, client => { client.Timeout = options.Timeout; })
            .ConfigurePrimaryHttpMessageHandler(() => new SocketsHttpHandler { AllowAutoRedirect = false })
            .SetHandlerLifetime(TimeSpan.FromMinutes(5));

        services.AddTransient<IPrestashopIntegrationSettingsService, PrestashopIntegrationSettingsService>();
        services.AddTransient<IPrestashopApiClient, PrestashopApiClient>();
        services.AddTransient<IPrestashopConnectionTestService, PrestashopConnectionTestService>();
        services.AddTransient<IPrestashopWebservice, PrestashopWebservice>();
        services.AddTransient<IPrestashopOrderStatusService, PrestashopOrderStatusService>();
        services.AddTransient<IPrestashopOrderTrackingNumberService, PrestashopOrderTrackingNumberService>();
        services.AddTransient<IPrestashopStockService, PrestashopStockService>();
    }
}
