using System.Text.Json;
using RalteVex.Prestashop.Resources;
using RalteVex.Prestashop.Serialization;

namespace RalteVex.Prestashop.Tests;

public class PrestashopJsonTests
{
    [Fact]
    public void ReadsNumbersFlagsAndDatesInTheirLenientForms()
    {
        var stock = PrestashopJson.ReadSingle<PrestashopStockAvailable>(
            """{"stock_available": {"id": "4", "quantity": "3.000000", "depends_on_stock": " TRUE ", "out_of_stock": "", "location": ""}}""",
            "stock_available");
        Assert.Equal(4, stock.Id);
        Assert.Equal(3, stock.Quantity);
        Assert.True(stock.DependsOnStock);
        Assert.Null(stock.OutOfStock);
        Assert.Equal("", stock.Location);

        var order = PrestashopJson.ReadSingle<PrestashopOrder>(
            """{"order": {"id": 9, "total_paid": "12.50", "valid": "0", "gift": 2, "recyclable": false, "invoice_date": "0000-00-00 00:00:00", "date_add": "2024-05-01 13:45:00", "date_upd": "2024-05-02"}}""",
            "order");
        Assert.Equal(12.50m, order.TotalPaid);
        Assert.False(order.Valid);
        Assert.True(order.Gift);
        Assert.False(order.Recyclable);
        Assert.Null(order.InvoiceDate);
        Assert.Equal(new DateTime(2024, 5, 1, 13, 45, 0), order.DateAdd);
        Assert.Equal(new DateTime(2024, 5, 2), order.DateUpd);
    }

    [Theory]
    [InlineData("""{"order": {"total_paid": "abc"}}""")]
    [InlineData("""{"order": {"valid": "yes"}}""")]
    [InlineData("""{"order": {"date_add": "someday"}}""")]
    [InlineData("""{"order": {"total_paid": {}}}""")]
    public void UnreadableValuesFailTheRead(string body)
    {
        Assert.ThrowsAny<JsonException>(() => PrestashopJson.ReadSingle<PrestashopOrder>(body, "order"));
    }

    [Theory]
    [InlineData("""[{"id": 1}, {"id": 2}]""", 2)]
    [InlineData("""{"products": [{"id": 1}]}""", 1)]
    [InlineData("""{"Products": [{"id": 1}]}""", 1)]
    [InlineData("""{"products": ""}""", 0)]
    [InlineData("""{}""", 0)]
    public void ReadsEachListShape(string body, int count)
    {
        Assert.Equal(count, PrestashopJson.ReadList<PrestashopProduct>(body, "products").Count);
    }

    [Theory]
    [InlineData("""{"errors": []}""")]
    [InlineData("""42""")]
    public void RefusesOtherListShapes(string body)
    {
        Assert.Throws<JsonException>(() => PrestashopJson.ReadList<PrestashopProduct>(body, "products"));
    }

    [Fact]
    public void SingleReadTakesTheNodeOrTheFirstListItem()
    {
        Assert.Equal(5, PrestashopJson.ReadSingleOrDefault<PrestashopProduct>("""{"PRODUCT": {"id": "5"}}""", "product", "products").Id);
        Assert.Equal(6, PrestashopJson.ReadSingleOrDefault<PrestashopProduct>("""{"products": [{"id": 6}, {"id": 7}]}""", "product", "products").Id);
        Assert.Null(PrestashopJson.ReadSingleOrDefault<PrestashopProduct>("""[]""", "product", "products"));
        Assert.Throws<JsonException>(() => PrestashopJson.ReadSingle<PrestashopProduct>("""{"products": []}""", "product"));
        Assert.Throws<JsonException>(() => PrestashopJson.ReadSingle<PrestashopProduct>("""{"product": null}""", "product"));
    }

    [Fact]
    public void ReadsTranslationsAndAssociations()
    {
        var product = PrestashopJson.ReadSingle<PrestashopProduct>(
            """{"product": {"name": [{"id": "1", "value": "Kubek"}, {"id": 2, "value": "Mug"}], "description": "Opis", "associations": {"categories": [{"id": "2"}, {"id": "5"}]}}}""",
            "product");

        Assert.Equal("Mug", product.Name.Get(2));
        Assert.Null(product.Name.Get(3));
        Assert.Equal("Opis", product.Description.Get(3));
        Assert.Equal(new[] { 2, 5 }, product.Associations.Categories.Select(x => x.Id));
        Assert.Throws<JsonException>(() => PrestashopJson.ReadSingle<PrestashopProduct>("""{"product": {"name": 5}}""", "product"));
    }
}
