using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using RalteVex.Interfaces.Repository;
using RalteVex.Prestashop.Entities;
using RalteVex.Prestashop.Models;

namespace RalteVex.Prestashop.Tests;

[Collection(ModuleCollection.Name)]
public class HttpJobTests : IDisposable
{
    private const string Settings = "/api/PrestashopIntegrationSettings";
    private const string ConnectionTest = "/api/PrestashopConnectionTest";

    private readonly StandInShop _shop;
    private readonly ExampleHost _host = new();

    public HttpJobTests(StandInShop shop)
    {
        _shop = shop;
    }

    public void Dispose() => _host.Dispose();

    private object ValidSettings(string shopUrl = null) =>
        new { enabled = true, shopUrl = shopUrl ?? _shop.Url + "/api/", apiKey = StandInShop.ApiKey, shopId = 1 };

    [Fact]
    public async Task ReadSettingsGivesEmptyOnesBeforeTheFirstSaveThenTheSavedOnes()
    {
        var client = _host.Operator();

        // Before any save the read still answers 200 (GetFromJsonAsync would throw otherwise) with
        // empty settings: Enabled false, ShopUrl "" and no Modified time.
        var empty = await client.GetFromJsonAsync<PrestashopIntegrationSettingsVm>(Settings);
        Assert.False(empty.Enabled);
        Assert.Equal("", empty.ShopUrl);
        Assert.Null(empty.Modified);

        (await ExampleHost.SaveAsync(client, ValidSettings())).EnsureSuccessStatusCode();
        var saved = await client.GetFromJsonAsync<PrestashopIntegrationSettingsVm>(Settings);
        Assert.True(saved.Enabled);
        Assert.Equal(_shop.Url, saved.ShopUrl);
        Assert.Equal(StandInShop.ApiKey, saved.ApiKey);
    }

    [Fact]
    public async Task SaveSettingsNormalizesTheAddressAndKeepsTheUser()
    {
        var response = await ExampleHost.SaveAsync(_host.Operator(), ValidSettings());

        response.EnsureSuccessStatusCode();
        var saved = await response.Content.ReadFromJsonAsync<PrestashopIntegrationSettingsVm>();
        Assert.Equal(_shop.Url, saved.ShopUrl);
        Assert.Equal(1, saved.ShopId);
        Assert.NotNull(saved.Modified);
        // The repositories are registered as scoped, so a scope is needed; the entity is read
        // straight from the database to check that the id from the X-User-Id header was stored.
        using var scope = _host.Services.CreateScope();
        var entity = scope.ServiceProvider.GetRequiredService<IReadOnlyRepository<PrestashopIntegrationSettings>>()
            .GetData(x => true).Single();
        Assert.Equal(ExampleHost.UserId, entity.ModifiedByGuid);
    }

    [Fact]
    public async Task SaveSettingsRefusesInvalidInputAndChangesNothing()
    {
        var client = _host.Operator();
        (await ExampleHost.SaveAsync(client, ValidSettings())).EnsureSuccessStatusCode();
        // Kept as raw JSON, so a change to any field, Modified included, fails the last assertion.
        var before = await client.GetStringAsync(Settings);

        // Each body is valid but for one field: a non-https address, a key that is not 32
        // characters, or shop id 0; each must give 400 with a message starting with the given
        // text.
        var invalid = new (object Body, string Message)[]
        {
            (ValidSettings("http://sklep.pl"), "Adres sklepu musi być pełnym adresem https"),
            (new { enabled = true, shopUrl = "https://sklep.pl", apiKey = "too-short", shopId = 1 }, "Klucz API PrestaShop ma dokładnie 32 znaki"),
            (new { enabled = true, shopUrl = "https://sklep.pl", apiKey = StandInShop.ApiKey, shopId = 0 }, "Identyfikator sklepu (id_shop) musi być większy od zera"),
        };
        foreach (var (body, message) in invalid)
        {
            var response = await ExampleHost.SaveAsync(client, body);
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.StartsWith(message, (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("message").GetString());
        }

        Assert.Equal(before, await client.GetStringAsync(Settings));
    }

    [Fact]
    public async Task SaveSettingsRefusesAnAddressOutsideTheAllowList()
    {
        using var host = _host.WithWebHostBuilder(b => b.UseSetting("Prestashop:AllowedShopUrls:0", "https://sklep.pl"));
        var client = ExampleHost.SignedIn(host.CreateClient(), "PlatformOperator");

        var refused = await ExampleHost.SaveAsync(client, ValidSettings("https://inny.pl"));
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        Assert.Contains("nie jest dozwolony", await refused.Content.ReadAsStringAsync());
        Assert.Equal("", (await client.GetFromJsonAsync<PrestashopIntegrationSettingsVm>(Settings)).ShopUrl);
        (await ExampleHost.SaveAsync(client, ValidSettings("https://sklep.pl/api"))).EnsureSuccessStatusCode();
    }

    [Fact]
    public async Task ConnectionTestReadsTheShopAndNamesTheCoreResourcesTheKeyCannotRead()
    {
        var response = await _host.Operator().PostAsJsonAsync(ConnectionTest, new { shopUrl = _shop.Url, apiKey = StandInShop.ApiKey });

        var result = await response.Content.ReadFromJsonAsync<PrestashopConnectionTestVm>();
        Assert.True(result.Success);
        Assert.Equal(StandInShop.Name, result.ShopName);
        Assert.Equal(StandInShop.Version, result.PrestashopVersion);
        Assert.Equal(_shop.Url + "/api", result.ApiUrl);
        // The stub marks every method true for each listed resource, so orders reports both Get
        // and Patch.
        Assert.Contains(result.Resources, r => r.Name == "orders" && r.Get && r.Patch);
        // The fixture leaves customers and addresses out of Shop:Resources, so the stub answers
        // 401 for them and the message must end by naming both, in that order.
        Assert.EndsWith("Brak odczytu: customers, addresses.", result.Message);
    }

    [Fact]
    public async Task ConnectionTestFallsBackToTheSavedSettingsOrAsksForThem()
    {
        var client = _host.Operator();
        // This host has saved nothing yet, so a blank address (one space) and an empty key leave
        // nothing to fall back on, and the answer asks for the address.
        var asked = await (await client.PostAsJsonAsync(ConnectionTest, new { shopUrl = " ", apiKey = "" }))
            .Content.ReadFromJsonAsync<PrestashopConnectionTestVm>();
        Assert.False(asked.Success);
        Assert.StartsWith("Podaj adres sklepu", asked.Message);

        (await ExampleHost.SaveAsync(client, ValidSettings())).EnsureSuccessStatusCode();
        var saved = await (await client.PostAsJsonAsync(ConnectionTest, new { shopUrl = "", apiKey = "" }))
            .Content.ReadFromJsonAsync<PrestashopConnectionTestVm>();
        Assert.True(saved.Success);
        Assert.Equal(StandInShop.Name, saved.ShopName);

        // another address gets no saved key, even when it leads to the same shop
        var elsewhere = await (await client.PostAsJsonAsync(ConnectionTest,
                new { shopUrl = _shop.Url.Replace("127.0.0.1", "localhost"), apiKey = "" }))
            .Content.ReadFromJsonAsync<PrestashopConnectionTestVm>();
        Assert.False(elsewhere.Success);
        Assert.StartsWith("Podaj klucz API", elsewhere.Message);
    }

    [Fact]
    public async Task ConnectionTestReportsAWrongKey()
    {
        var response = await _host.Operator().PostAsJsonAsync(ConnectionTest,
            new { shopUrl = _shop.Url, apiKey = "WrongKey0123456789abcdefghijklmn" });

        var result = await response.Content.ReadFromJsonAsync<PrestashopConnectionTestVm>();
        // A rejected key is not an HTTP error: the answer is 200, with Success false and no
        // resources.
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.False(result.Success);
        Assert.StartsWith("PrestaShop odrzucił klucz API", result.Message);
        Assert.Empty(result.Resources);
    }

    [Fact]
    public async Task ControllersWantASignedInOperator()
    {
        // The anonymous client sends no X-User-Id, so it is not signed in and gets 401; the Reader
        // client is signed in but lacks PlatformOperator, so it gets 403.
        var anonymous = _host.CreateClient();
        var user = ExampleHost.SignedIn(_host.CreateClient(), "Reader");

        Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.GetAsync(Settings)).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await user.GetAsync(Settings)).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await ExampleHost.SaveAsync(user, ValidSettings())).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await user.PostAsJsonAsync(ConnectionTest, new { })).StatusCode);
        Assert.Equal("", (await _host.Operator().GetFromJsonAsync<PrestashopIntegrationSettingsVm>(Settings)).ShopUrl);
    }
}
