using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RalteVex.Prestashop.Resources;

namespace RalteVex.Prestashop.Services
{
    /// <inheritdoc cref="IPrestashopStockService"/>
    public class PrestashopStockService : IPrestashopStockService
    {
        private readonly IPrestashopWebservice _prestashopWebservice;

        public PrestashopStockService(IPrestashopWebservice prestashopWebservice)
        {
            _prestashopWebservice = prestashopWebservice;
        }

        /// <summary>
        /// Returns the single stock record for a product, or for one combination of it;
        /// combinationId 0 addresses the product itself. Throws a 404 "not_found" error when the
        /// shop keeps no stock record for that pair.
        /// </summary>
        public async Task<PrestashopStockAvailable> GetAsync(int productId, int combinationId = 0, int? shopId = null,
            CancellationToken ct = default)
        {
            var filter = new PrestashopQuery()
                .FilterEquals("id_product", productId)
                .FilterEquals("id_product_attribute", combinationId);
            // A null shopId leaves the shop unset on the query, so the request carries no explicit
            // shop.
            filter.ShopId = shopId;

            // Rekord może nie istnieć (np. produkt utworzony bez pozycji magazynowej) - wtedy filtr zwraca listę
            // pustą, więc bierzemy pierwszy element zamiast odpytywać po identyfikatorze.
            var list = await _prestashopWebservice.GetAllAsync<PrestashopStockAvailable>(filter, ct);
            // If the filter matches several records, only the first one is used.
            var stock = list.FirstOrDefault();
            if (stock == null)
            {
                throw new PrestashopApiException("not_found",
                    $"Sklep nie ma stanu magazynowego dla produktu {productId}" +
                    (combinationId > 0 ? $" (kombinacja {combinationId})." : "."), 404);
            }

            return stock;
        }

        /// <summary>
        /// Sets the absolute quantity, not a delta; the record is looked up first, so a missing
        /// stock row fails with the same 404 as GetAsync.
        /// </summary>
        public async Task<PrestashopStockAvailable> UpdateAsync(int productId, int combinationId, int quantity,
            int? shopId = null, CancellationToken ct = default)
        {
            // Stanu produktów rozliczanych z magazynami (advanced stock management) nie da się ustawić
            // bezpośrednio - sprawdzamy flagę depends_on_stock przed zapisem.
            var stock = await GetAsync(productId, combinationId, shopId, ct);
            // Only an explicit true blocks the write; false or null lets the patch go ahead.
            if (stock.DependsOnStock == true)
            {
                throw new PrestashopApiException("depends_on_stock",
                    $"Stan produktu {productId} wynika z magazynów (zaawansowane zarządzanie magazynem) - PrestaShop " +
                    "nie pozwala go ustawić bezpośrednio.", 0);
            }

            // PATCH zamiast PUT: zapisujemy wyłącznie stan, pozostałych pól rekordu nie ruszamy.
            var query = new PrestashopQuery {ShopId = shopId};
            var fields = new Dictionary<string, object>
            {
                ["quantity"] = quantity
            };
            // The patch targets the id of the stock record just read, not the product id.
            return await _prestashopWebservice.PatchAsync<PrestashopStockAvailable>(stock.Id, fields, query, ct);
        }
    }
}
