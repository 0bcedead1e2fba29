using System.Net.Http.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using PrestashopShop;

namespace RalteVex.Prestashop.Tests;

/// <summary>
/// The tests that start hosts run one after another: the stand-in shop once, on a free loopback port.
/// </summary>
[CollectionDefinition(Name)]
public class ModuleCollection : ICollectionFixture<StandInShop>
{
    public const string Name = "module";
}

public sealed class StandInShop : IAsyncLifetime
{
    /// <summary>
    /// Exactly 32 characters, the length the settings validation demands.
    /// </summary>
    public const string ApiKey = "TestKey0123456789abcdefghijklmno";
    public const string Name = "Sklep testowy";
    public const string Version = "8.1.7";

    private WebApplication _app;

    public string Url { get; private set; } = "";

    public string ImagesPath { get; } = Directory.CreateTempSubdirectory("prestashop-images").FullName;

    public async Task InitializeAsync()
    {
        Directory.CreateDirectory(Path.Combine(ImagesPath, "1"));
        // Product 1's image 2 as a .png file, where the stub's image route looks for it:
        // {ImagesPath}/1/2.png.
        await File.WriteAllBytesAsync(Path.Combine(ImagesPath, "1", "2.png"), new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
        // customers and addresses are left out, so the connection test has core resources to name.
        _app = ShopProgram.Build(new[]
        {
            "--urls=http://127.0.0.1:0", $"--Shop:ApiKey={ApiKey}", $"--Shop:Name={Name}", $"--Shop:Version={Version}",
            "--Shop:Resources=orders,order_states,order_histories,order_carriers,products,combinations,stock_availables,images",
            $"--Shop:ImagesPath={ImagesPath}"
        });
        // Port 0 lets the system pick a free port; after StartAsync, Urls holds the address
        // actually bound, which becomes Url.
        await _app.StartAsync();
        Url = _app.Urls.Single();
    }

    public async Task DisposeAsync()
    {
        await _app.DisposeAsync();
        Directory.Delete(ImagesPath, recursive: true);
    }
}

/// <summary>
/// The example host with a database file of its own.
/// </summary>
public class ExampleHost : WebApplicationFactory<Program>
{
    /// <summary>
    /// Static, so every host and client in the run signs in as the same user, which the save test
    /// compares with the stored ModifiedByGuid.
    /// </summary>
    public static readonly Guid UserId = Guid.NewGuid();

    private readonly string _database = Path.Combine(Path.GetTempPath(), $"prestashop-{Guid.NewGuid():N}.db");

    /// <summary>
    /// The header handler splits the roles on commas and trims them, so this gives Reader and
    /// PlatformOperator.
    /// </summary>
    public HttpClient Operator() => SignedIn(CreateClient(), "Reader, PlatformOperator");

    public static HttpClient SignedIn(HttpClient client, string roles)
    {
        client.DefaultRequestHeaders.Add("X-User-Id", UserId.ToString());
        client.DefaultRequestHeaders.Add("X-User-Roles", roles);
        return client;
    }

    public static Task<HttpResponseMessage> SaveAsync(HttpClient client, object settings) =>
        client.PutAsJsonAsync("/api/PrestashopIntegrationSettings", settings);

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // Pooling is off so that no pooled connection keeps the file open when Dispose deletes it.
        builder.UseSetting("ConnectionStrings:Example", $"Data Source={_database};Pooling=False");
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        File.Delete(_database);
    }
}
