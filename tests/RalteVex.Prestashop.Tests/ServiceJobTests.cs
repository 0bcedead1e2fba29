using Microsoft.Extensions.DependencyInjection;
using RalteVex.Prestashop.Models;
using RalteVex.Prestashop.Resources;
using RalteVex.Prestashop.Services;

namespace RalteVex.Prestashop.Tests;

/// <summary>
/// The calls that the platform's other code makes, resolved from the host's services with the
/// integration enabled and pointed at the stand-in shop.
/// </summary>
[Collection(ModuleCollection.Name)]
public class ServiceJobTests : IDisposable
{
    /// <summary>
    /// Each test builds its own host and scope. The constructor enables the integration before any
    /// test call, so the webservice starts enabled.
    /// </summary>
    private readonly ExampleHost _host = new();
    private readonly IServiceScope _scope;
    /// <summary>
    /// Eight hex characters of a fresh Guid prefix every reference. Filters on it keep records left
    /// by other tests in the shared shop out of counts.
    /// </summary>
    private readonly string _tag = Guid.NewGuid().ToString("N")[..8];

    public ServiceJobTests(StandInShop shop)
    {
        _scope = _host.Services.CreateScope();
        Get<IPrestashopIntegrationSettingsService>().Update(new PrestashopIntegrationSettingsUm
        {
            Enabled = true, ShopUrl = shop.Url, ApiKey = StandInShop.ApiKey
        });
    }

    public void Dispose()
    {
        _scope.Dispose();
        _host.Dispose();
    }

    private T Get<T>() => _scope.ServiceProvider.GetRequiredService<T>();

    private IPrestashopWebservice Webservice => Get<IPrestashopWebservice>();

    private Task<PrestashopProduct> CreateProductAsync(string suffix, decimal price) =>
        Webservice.CreateAsync(new PrestashopProduct
        {
            Name = PrestashopTranslations.ForLanguages("Kubek " + suffix, 1).Set(2, "Mug " + suffix),
            Reference = $"{_tag}-{suffix}",
            Price = price,
            Associations = new PrestashopProductAssociations { Categories = new() { new(2), new(5) } }
        });

    private static async Task AssertNotFoundAsync(Func<Task> call) =>
        Assert.Equal("not_found", (await Assert.ThrowsAsync<PrestashopApiException>(call)).ErrorCode);

    [Fact]
    public async Task ApiInfoWhileEnabledAndIntegrationDisabledOtherwise()
    {
        Assert.True(Webservice.IsEnabled());
        var info = await Webservice.GetApiInfoAsync();
        Assert.Equal(StandInShop.Name, info.ShopName);
        Assert.Equal(StandInShop.Version, info.PrestashopVersion);
        Assert.Contains(info.Resources, r => r.Name == "stock_availables" && r.Get && r.Head);

        var settings = Get<IPrestashopIntegrationSettingsService>();
        var saved = settings.Get();
        // URL and key are kept, so the failures come from Enabled alone. Every call, the stock
        // service included, reports integration_disabled.
        settings.Update(new PrestashopIntegrationSettingsUm { Enabled = false, ShopUrl = saved.ShopUrl, ApiKey = saved.ApiKey });
        Assert.False(Webservice.IsEnabled());
        var calls = new Func<Task>[]
        {
            () => Webservice.GetApiInfoAsync(),
            () => Webservice.GetAsync<PrestashopProduct>(1),
            () => Webservice.DeleteAsync<PrestashopProduct>(1),
            () => Webservice.GetProductImageAsync(1, 2),
            () => Get<IPrestashopStockService>().GetAsync(1),
        };
        foreach (var call in calls)
        {
            Assert.Equal("integration_disabled", (await Assert.ThrowsAsync<PrestashopApiException>(call)).ErrorCode);
        }
    }

    [Fact]
    public async Task CreateAnswersWithTheNewId()
    {
        var created = await CreateProductAsync("a", 12.5m);

        Assert.True(created.Id > 0);
        Assert.Equal("Mug a", created.Name.Get(2));
        Assert.Equal(new[] { 2, 5 }, created.Associations.Categories.Select(x => x.Id));
    }

    [Fact]
    public async Task ReadGivesTheTypedRecordOrNotFound()
    {
        var created = await CreateProductAsync("a", 12.5m);

        var read = await Webservice.GetAsync<PrestashopProduct>(created.Id);
        Assert.Equal("Kubek a", read.Name.Get(1));
        Assert.Equal(12.5m, read.Price);
        await AssertNotFoundAsync(() => Webservice.GetAsync<PrestashopProduct>(999999));
    }

    [Fact]
    public async Task ListFiltersSortsPagesAndPicksFields()
    {
        var cheap = await CreateProductAsync("cheap", 5);
        var middle = await CreateProductAsync("middle", 15);
        var dear = await CreateProductAsync("dear", 25);
        // Every list query is narrowed to this test's references.
        PrestashopQuery Mine() => new PrestashopQuery().FilterStartsWith("reference", _tag);

        // The range 10 to 30 drops the product at 5 and descending puts 25 before 15. Fields
        // limits the answer to id and price, so Name stays null.
        var sorted = await Webservice.GetAllAsync<PrestashopProduct>(
            Mine().FilterBetween("price", 10, 30).SortBy("price", descending: true).Fields("id", "price"));
        Assert.Equal(new[] { dear.Id, middle.Id }, sorted.Select(x => x.Id));
        Assert.Null(sorted[0].Name);

        // Ascending prices are 5, 15, 25. Page(1, 1) returning the middle one means one record is
        // skipped and one taken.
        var paged = await Webservice.GetAllAsync<PrestashopProduct>(Mine().SortBy("price").Page(1, 1));
        Assert.Equal(middle.Id, Assert.Single(paged).Id);

        // The contains match ignores case and finds "Mug cheap" in language 2.
        Assert.Equal(cheap.Id, Assert.Single(await Webservice.GetAllAsync<PrestashopProduct>(Mine().FilterContains("name", "MUG CHE"))).Id);
        Assert.Equal(2, (await Webservice.GetAllAsync<PrestashopProduct>(Mine().FilterAnyOf("id", new object[] { cheap.Id, dear.Id }))).Count);
        Assert.Empty(await Webservice.GetAllAsync<PrestashopProduct>(Mine().FilterEquals("price", 7)));
    }

    [Fact]
    public async Task UpdateSendsTheWholeRecord()
    {
        var product = await CreateProductAsync("a", 12.5m);
        product.Price = 20;
        product.Name.Set(1, "Kubek duży");

        // The whole record is sent, so the untouched language 2 name survives the update.
        var updated = await Webservice.UpdateAsync(product);

        Assert.Equal(product.Id, updated.Id);
        Assert.Equal(20m, (await Webservice.GetAsync<PrestashopProduct>(product.Id)).Price);
        Assert.Equal("Kubek duży", updated.Name.Get(1));
        Assert.Equal("Mug a", updated.Name.Get(2));
    }

    [Fact]
    public async Task PatchChangesOnlyTheNamedFields()
    {
        var product = await CreateProductAsync("a", 12.5m);

        // Only price is sent, and the reference read back afterwards is unchanged.
        var patched = await Webservice.PatchAsync<PrestashopProduct>(product.Id, new Dictionary<string, object> { ["price"] = 9.99m });

        Assert.Equal(9.99m, patched.Price);
        Assert.Equal("Kubek a", patched.Name.Get(1));
        Assert.Equal($"{_tag}-a", (await Webservice.GetAsync<PrestashopProduct>(product.Id)).Reference);
    }

    [Fact]
    public async Task DeleteRemovesTheRecord()
    {
        var product = await CreateProductAsync("a", 12.5m);

        await Webservice.DeleteAsync<PrestashopProduct>(product.Id);

        await AssertNotFoundAsync(() => Webservice.GetAsync<PrestashopProduct>(product.Id));
        // Deleting an already deleted record also reports not_found.
        await AssertNotFoundAsync(() => Webservice.DeleteAsync<PrestashopProduct>(product.Id));
    }

    [Fact]
    public async Task ProductImageGivesBytesAndContentType()
    {
        var image = await Webservice.GetProductImageAsync(1, 2);

        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 }, image.Content);
        Assert.Equal("image/png", image.ContentType);
        await AssertNotFoundAsync(() => Webservice.GetProductImageAsync(1, 3));
    }

    [Fact]
    public async Task OrderStateAddsAHistoryOnceAndRefusesBadIds()
    {
        var order = await Webservice.CreateAsync(new PrestashopOrder { Reference = _tag, CurrentStateId = 1 });
        var orderStatus = Get<IPrestashopOrderStatusService>();

        // A state change creates one history row. Repeating the same state returns null and adds
        // none, while order id 0 or a negative state is refused with ArgumentException.
        var history = await orderStatus.UpdateAsync(order.Id, 3);

        Assert.True(history.Id > 0);
        Assert.Equal(order.Id, history.OrderId);
        Assert.Equal(3, (await Webservice.GetAsync<PrestashopOrder>(order.Id)).CurrentStateId);
        Assert.Null(await orderStatus.UpdateAsync(order.Id, 3, sendEmail: false));
        Assert.Single(await Webservice.GetAllAsync<PrestashopOrderHistory>(new PrestashopQuery().FilterEquals("id_order", order.Id)));
        await Assert.ThrowsAsync<ArgumentException>(() => orderStatus.UpdateAsync(0, 3));
        await Assert.ThrowsAsync<ArgumentException>(() => orderStatus.UpdateAsync(order.Id, -1));
    }

    [Fact]
    public async Task TrackingNumberPatchesTheFirstCarrierRow()
    {
        var order = await Webservice.CreateAsync(new PrestashopOrder { Reference = _tag });
        var first = await Webservice.CreateAsync(new PrestashopOrderCarrier { OrderId = order.Id, CarrierId = 4 });
        var second = await Webservice.CreateAsync(new PrestashopOrderCarrier { OrderId = order.Id, CarrierId = 5 });
        var tracking = Get<IPrestashopOrderTrackingNumberService>();

        // The number is trimmed and goes on the first carrier row created for the order, leaving
        // the second untouched. An order with no carrier row gives not_found, and a blank number
        // gives ArgumentException.
        var patched = await tracking.UpdateAsync(order.Id, " PL123 ");

        Assert.Equal(first.Id, patched.Id);
        Assert.Equal("PL123", patched.TrackingNumber);
        Assert.Equal(4, patched.CarrierId);
        Assert.Null((await Webservice.GetAsync<PrestashopOrderCarrier>(second.Id)).TrackingNumber);
        var withoutCarrier = await Webservice.CreateAsync(new PrestashopOrder { Reference = _tag });
        await AssertNotFoundAsync(() => tracking.UpdateAsync(withoutCarrier.Id, "PL123"));
        await Assert.ThrowsAsync<ArgumentException>(() => tracking.UpdateAsync(order.Id, " "));
    }

    private async Task<int> CreateStockAsync(int combinationId, int quantity, bool dependsOnStock = false)
    {
        // The remainder lies in -999999..999999, so Abs cannot overflow and ids fall in
        // 1000..1000999. The same tag always gives the same product, so rows made in one test
        // share it.
        int productId = Math.Abs(_tag.GetHashCode() % 1_000_000) + 1000;
        await Webservice.CreateAsync(new PrestashopStockAvailable
        {
            ProductId = productId, CombinationId = combinationId, Quantity = quantity, DependsOnStock = dependsOnStock
        });
        return productId;
    }

    [Fact]
    public async Task StockReadGivesTheRowOrNotFound()
    {
        // Combination 0 is the row read when no combination is given. An absent combination gives
        // not_found.
        await CreateStockAsync(0, 5);
        int productId = await CreateStockAsync(7, 2);
        var stock = Get<IPrestashopStockService>();

        Assert.Equal(2, (await stock.GetAsync(productId, 7)).Quantity);
        Assert.Equal(5, (await stock.GetAsync(productId)).Quantity);
        await AssertNotFoundAsync(() => stock.GetAsync(productId, 8));
    }

    [Fact]
    public async Task StockSetPatchesTheQuantityUnlessItDependsOnStock()
    {
        int productId = await CreateStockAsync(0, 5);
        // A row that depends on stock refuses a quantity set with depends_on_stock and keeps its
        // quantity of 1.
        await CreateStockAsync(3, 1, dependsOnStock: true);
        var stock = Get<IPrestashopStockService>();

        var updated = await stock.UpdateAsync(productId, 0, 12);

        Assert.Equal(12, updated.Quantity);
        Assert.Equal(12, (await stock.GetAsync(productId)).Quantity);
        var refused = await Assert.ThrowsAsync<PrestashopApiException>(() => stock.UpdateAsync(productId, 3, 9));
        Assert.Equal("depends_on_stock", refused.ErrorCode);
        Assert.Equal(1, (await stock.GetAsync(productId, 3)).Quantity);
    }
}
