using RalteVex.Prestashop.Services;

namespace RalteVex.Prestashop.Tests;

public class PrestashopApiUrlTests
{
    [Theory]
    [InlineData("https://sklep.pl", "https://sklep.pl")]
    [InlineData(" https://sklep.pl/ ", "https://sklep.pl")]
    [InlineData("https://sklep.pl/api", "https://sklep.pl")]
    [InlineData("https://sklep.pl/shop/API/", "https://sklep.pl/shop")]
    [InlineData("http://127.0.0.1:5081/api/", "http://127.0.0.1:5081")]
    [InlineData("http://localhost:8080", "http://localhost:8080")]
    public void NormalizesAcceptedAddresses(string input, string expected)
    {
        Assert.Equal(expected, PrestashopApiUrl.EnsureAllowed(input));
        Assert.True(PrestashopApiUrl.IsAllowed(input));
    }

    [Theory]
    [InlineData("")]
    [InlineData("sklep.pl")]
    [InlineData("http://sklep.pl")]
    [InlineData("ftp://sklep.pl")]
    [InlineData("https://user:pass@sklep.pl")]
    [InlineData("https://sklep.pl/?ws_key=abc")]
    [InlineData("https://sklep.pl/#top")]
    public void RefusesOtherAddresses(string input)
    {
        var error = Assert.Throws<PrestashopApiException>(() => PrestashopApiUrl.EnsureAllowed(input));
        Assert.Equal("invalid_shop_url", error.ErrorCode);
        Assert.False(PrestashopApiUrl.IsAllowed(input));
    }

    [Fact]
    public void AllowListIsNormalizedAndEnforced()
    {
        var options = new PrestashopApiOptions
        {
            AllowedShopUrls = { "https://sklep.pl/api/", "https://SKLEP.pl", "not a url" }
        };

        Assert.Equal(new[] { "https://sklep.pl" }, PrestashopApiUrl.AllowedShopUrls(options));
        Assert.Equal("https://sklep.pl", PrestashopApiUrl.EnsureAllowed("https://SKLEP.pl/", options));
        var error = Assert.Throws<PrestashopApiException>(() => PrestashopApiUrl.EnsureAllowed("https://inny.pl", options));
        Assert.Contains("https://sklep.pl", error.Message);
        Assert.False(PrestashopApiUrl.IsAllowed("https://inny.pl", options));
        Assert.Equal("https://sklep.pl/api", PrestashopApiUrl.ApiRoot("https://sklep.pl"));
    }
}
