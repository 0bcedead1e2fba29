/*
 * Reads and writes stock for a product. GetAsync defaults the combination id to 0, UpdateAsync
 * requires it, and the shop id is optional in both.
 */
using System.Threading;
using System.Threading.Tasks;
using RalteVex.Prestashop.Resources;

namespace RalteVex.Prestashop.Services;

public interface IPrestashopStockService
{
    Task<PrestashopStockAvailable> GetAsync(int productId, int combinationId = 0, int? shopId = null, CancellationToken ct = default);

    Task<PrestashopStockAvailable> UpdateAsync(int productId, int combinationId, int quantity, int? shopId = null, CancellationToken ct = default);
}
