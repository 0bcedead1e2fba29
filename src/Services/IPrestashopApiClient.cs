/*
 * Contract for PrestaShop Web Service calls in which every method takes the PrestashopConnection
 * to use, so one client can serve whichever shop a caller supplies. Resource methods are generic
 * over PrestashopResource types and accept an optional PrestashopQuery that defaults to null.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using RalteVex.Prestashop.Resources;
using Microsoft.Extensions.DependencyInjection;

namespace RalteVex.Prestashop.Services;

/// <summary>
/// HTTP client wrapper around PrestaShop Web Service resources.
/// </summary>
public interface IPrestashopApiClient
{
    Task<PrestashopApiInfo> GetApiInfoAsync(PrestashopConnection connection, CancellationToken ct = default);

    Task<T> GetAsync<T>(PrestashopConnection connection, int id, PrestashopQuery query = null, CancellationToken ct = default)
        where T : PrestashopResource;

    Task<List<T>> GetAllAsync<T>(PrestashopConnection connection, PrestashopQuery query = null, CancellationToken ct = default)
        where T : PrestashopResource;

    Task<T> CreateAsync<T>(PrestashopConnection connection, T resource, PrestashopQuery query = null, CancellationToken ct = default)
        where T : PrestashopResource;

    /// <summary>
    /// UpdateAsync takes a whole resource, whereas PatchAsync takes only an id and a map of field
    /// names to values.
    /// </summary>
    Task<T> UpdateAsync<T>(PrestashopConnection connection, T resource, PrestashopQuery query = null, CancellationToken ct = default)
        where T : PrestashopResource;

    Task<T> PatchAsync<T>(PrestashopConnection connection, int id, IReadOnlyDictionary<string, object> fields, PrestashopQuery query = null, CancellationToken ct = default)
        where T : PrestashopResource;

    Task DeleteAsync<T>(PrestashopConnection connection, int id, PrestashopQuery query = null, CancellationToken ct = default)
        where T : PrestashopResource;

    /// <summary>
    /// Images are addressed by product id and image id together and come back as a
    /// PrestashopImageFile rather than as a resource.
    /// </summary>
    Task<PrestashopImageFile> GetProductImageAsync(PrestashopConnection connection, int productId, int imageId, CancellationToken ct = default);
}
