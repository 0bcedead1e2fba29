/*
 * Forwards each webservice operation to IPrestashopApiClient and fetches the enabled connection
 * from the settings service on every call. Every operation goes through GetConnection.
 * GetConnection throws PrestashopApiException with code "integration_disabled" when the settings
 * return no connection, so an operation fails before any request is made. IsEnabled answers the
 * same question without throwing.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using RalteVex.Prestashop.Resources;

namespace RalteVex.Prestashop.Services
{
    /// <inheritdoc cref="IPrestashopWebservice"/>
    public class PrestashopWebservice : IPrestashopWebservice
    {
        private readonly IPrestashopIntegrationSettingsService _settingsService;
        private readonly IPrestashopApiClient _prestashopApiClient;

        public PrestashopWebservice(IPrestashopIntegrationSettingsService settingsService,
            IPrestashopApiClient prestashopApiClient)
        {
            _settingsService = settingsService;
            _prestashopApiClient = prestashopApiClient;
        }

        public bool IsEnabled()
        {
            // This class keeps no copy of the connection, so each call uses whatever the settings
            // service returns at that moment.
            return _settingsService.GetEnabledConnectionOrNull() != null;
        }

        public PrestashopConnection GetConnection()
        {
            // The exception carries status 0, which tells it apart from errors that carry an HTTP
            // status, such as the 404 "not_found" from the stock service.
            return _settingsService.GetEnabledConnectionOrNull()
                   ?? throw new PrestashopApiException("integration_disabled",
                       "Integracja z PrestaShop jest wyłączona albo nie ma adresu sklepu lub klucza API - włącz ją " +
                       "w panelu (Ustawienia platformy -> Integracje -> PrestaShop).", 0);
        }

        public Task<PrestashopApiInfo> GetApiInfoAsync(CancellationToken ct = default)
        {
            // GetConnection runs before the client call and the method is not async, so a disabled
            // integration throws straight to the caller instead of through the returned Task. The
            // same holds for the forwarding methods below.
            return _prestashopApiClient.GetApiInfoAsync(GetConnection(), ct);
        }

        public Task<T> GetAsync<T>(int id, PrestashopQuery query = null, CancellationToken ct = default)
            where T : PrestashopResource
        {
            return _prestashopApiClient.GetAsync<T>(GetConnection(), id, query, ct);
        }

        public Task<List<T>> GetAllAsync<T>(PrestashopQuery query = null, CancellationToken ct = default)
            where T : PrestashopResource
        {
            return _prestashopApiClient.GetAllAsync<T>(GetConnection(), query, ct);
        }

        public Task<T> CreateAsync<T>(T resource, PrestashopQuery query = null, CancellationToken ct = default)
            where T : PrestashopResource
        {
            return _prestashopApiClient.CreateAsync(GetConnection(), resource, query, ct);
        }

        public Task<T> UpdateAsync<T>(T resource, PrestashopQuery query = null, CancellationToken ct = default)
            where T : PrestashopResource
        {
            return _prestashopApiClient.UpdateAsync(GetConnection(), resource, query, ct);
        }

        public Task<T> PatchAsync<T>(int id, IReadOnlyDictionary<string, object> fields,
            PrestashopQuery query = null, CancellationToken ct = default)
            where T : PrestashopResource
        {
            // Sends only the given fields for the record with this id; the stock service uses it
            // to write "quantity" alone.
            return _prestashopApiClient.PatchAsync<T>(GetConnection(), id, fields, query, ct);
        }

        public Task DeleteAsync<T>(int id, PrestashopQuery query = null, CancellationToken ct = default)
            where T : PrestashopResource
        {
            return _prestashopApiClient.DeleteAsync<T>(GetConnection(), id, query, ct);
        }

        public Task<PrestashopImageFile> GetProductImageAsync(int productId, int imageId, CancellationToken ct = default)
        {
            return _prestashopApiClient.GetProductImageAsync(GetConnection(), productId, imageId, ct);
        }
    }
}
