/*
 * Counterpart of IPrestashopApiClient that offers the same resource and image operations without a
 * PrestashopConnection argument, plus IsEnabled and GetConnection. Resource methods stay generic
 * over PrestashopResource and take an optional PrestashopQuery.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using RalteVex.Prestashop.Resources;
using Microsoft.Extensions.Logging;

namespace RalteVex.Prestashop.Services;

public interface IPrestashopWebservice
{
    bool IsEnabled();

    PrestashopConnection GetConnection();

    Task<PrestashopApiInfo> GetApiInfoAsync(CancellationToken ct = default);

    Task<T> GetAsync<T>(int id, PrestashopQuery query = null, CancellationToken ct = default)
        where T : PrestashopResource;

    Task<List<T>> GetAllAsync<T>(PrestashopQuery query = null, CancellationToken ct = default)
        where T : PrestashopResource;

    Task<T> CreateAsync<T>(T resource, PrestashopQuery query = null, CancellationToken ct = default)
        where T : PrestashopResource;

    Task<T> UpdateAsync<T>(T resource, PrestashopQuery query = null, CancellationToken ct = default)
        where T : PrestashopResource;

    /// <summary>
    /// fields maps field names to new values for the resource with this id, so unlike UpdateAsync
    /// no full T instance is needed.
    /// </summary>
    Task<T> PatchAsync<T>(int id, IReadOnlyDictionary<string, object> fields, PrestashopQuery query = null, CancellationToken ct = default)
        where T : PrestashopResource;

    Task DeleteAsync<T>(int id, PrestashopQuery query = null, CancellationToken ct = default)
        where T : PrestashopResource;

    Task<PrestashopImageFile> GetProductImageAsync(int productId, int imageId, CancellationToken ct = default);
}
