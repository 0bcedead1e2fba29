using RalteVex.Prestashop.Services;

namespace RalteVex.Prestashop.Tests;

public class PrestashopQueryTests
{
    /// <summary>
    /// The expected strings are compared after unescaping so brackets, pipes and percent signs read
    /// literally. Only EscapesKeysAndValues checks the raw encoding.
    /// </summary>
    private static string Decoded(PrestashopQuery query, int? defaultShopId = null) =>
        Uri.UnescapeDataString(query.ToQueryString(defaultShopId));

    [Fact]
    public void WritesEachFilterFormSortAndPage()
    {
        var query = new PrestashopQuery()
            .FilterEquals("active", true)
            .FilterAnyOf("id", new object[] { 1, 2, 3 })
            .FilterBetween("price", 1.5m, 10)
            .FilterContains("name", "mug")
            .FilterStartsWith("reference", "AB")
            .SortBy("name")
            .SortBy("id", descending: true)
            .Page(20, 10);

        // Output format and display always lead. Filters follow in call order, then the sorts
        // joined in one list, then limit. The two Page arguments appear in call order as 20,10.
        // Contains wraps the value as %[..]% and starts-with as [..]%.
        Assert.Equal(
            "output_format=JSON&display=full&filter[active]=[1]&filter[id]=[1|2|3]&filter[price]=[1.5,10]"
            + "&filter[name]=%[mug]%&filter[reference]=[AB]%&sort=[name_ASC,id_DESC]&limit=20,10",
            Decoded(query));
    }

    [Fact]
    public void LimitWithoutOffsetAndFieldsAndParametersGoLast()
    {
        var query = new PrestashopQuery { Limit = 5 }.Fields("id", "current_state").WithParameter("sendemail", "1");

        // A Limit without an offset writes a single number. Extra parameters come after the limit.
        Assert.Equal("output_format=JSON&display=[id,current_state]&limit=5&sendemail=1", Decoded(query));
    }

    [Fact]
    public void ShopComesFromTheQueryBeforeTheDefault()
    {
        // id_shop is written last. A shop set on the query wins over the default, and with
        // neither, no id_shop is written at all.
        Assert.EndsWith("&id_shop=3", Decoded(new PrestashopQuery(), defaultShopId: 3));
        Assert.EndsWith("&id_shop=7", Decoded(new PrestashopQuery().InShop(7), defaultShopId: 3));
        Assert.DoesNotContain("id_shop", Decoded(new PrestashopQuery()));
    }

    [Fact]
    public void DateFiltersAndDateSortTurnOnDateParameter()
    {
        // FilterSince uses 2999-12-31 23:59:59 as its open upper bound. DateTime filter values or
        // a date_add sort append date=1, and plain ids and numbers do not.
        var since = new DateTime(2024, 5, 1, 13, 45, 0);
        Assert.Equal(
            "output_format=JSON&display=full&filter[date_upd]=[2024-05-01 13:45:00,2999-12-31 23:59:59]&date=1",
            Decoded(new PrestashopQuery().FilterSince("date_upd", since)));
        Assert.EndsWith("&date=1", Decoded(new PrestashopQuery().FilterBetween("invoice_date", since, since)));
        Assert.EndsWith("&date=1", Decoded(new PrestashopQuery().SortBy("date_add")));
        Assert.DoesNotContain("date=1", Decoded(new PrestashopQuery().SortBy("id").FilterEquals("id", 1)));
    }

    [Fact]
    public void EscapesKeysAndValues()
    {
        // Brackets, percent signs, spaces and ampersands are encoded in both the key and the
        // value.
        Assert.Equal(
            "output_format=JSON&display=full&filter%5Bname%5D=%25%5Ba%20%26%20b%5D%25",
            new PrestashopQuery().FilterContains("name", "a & b").ToQueryString(null));
    }

    [Theory]
    [InlineData("a,b")]
    [InlineData("a|b")]
    [InlineData("[a")]
    [InlineData("a]")]
    public void RefusesValuesThatTheFilterSyntaxCannotCarry(string value)
    {
        // Commas, pipes and brackets are the filter syntax's own separators. Such values are
        // refused when the filter is built.
        Assert.Throws<ArgumentException>(() => new PrestashopQuery().FilterEquals("name", value));
    }
}
