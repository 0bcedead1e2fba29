/*
 * Tests a connection to a PrestaShop shop and returns a view model for the form. TestAsync merges
 * the form input with the saved settings, stops early with a hint when the address or key is
 * missing, and validates the address through PrestashopApiUrl.EnsureAllowed. It then asks the API
 * client for shop info and summarises the shop name, version and resource permissions in a
 * message. A rejected address or a failed API call surfaces as a PrestashopApiException, and its
 * text becomes the result message.
 */
using RalteVex.Prestashop.Models;

namespace RalteVex.Prestashop.Services;

public class PrestashopConnectionTestService : IPrestashopConnectionTestService
{
    private readonly IPrestashopIntegrationSettingsService _settingsService;
    private readonly IPrestashopApiClient _prestashopApiClient;
    private readonly PrestashopApiOptions _options;

    public PrestashopConnectionTestService(
        IPrestashopIntegrationSettingsService settingsService,
        IPrestashopApiClient prestashopApiClient,
        PrestashopApiOptions? options = null)
    {
        _settingsService = settingsService;
        _prestashopApiClient = prestashopApiClient;
        _options = options ?? new PrestashopApiOptions();
    }

    public async Task<PrestashopConnectionTestVm> TestAsync(PrestashopConnectionTestIm im, CancellationToken ct = default)
    {
        // adres i klucz bez danych wysłanych z formularza biorą się z zapisanej konfiguracji
        PrestashopIntegrationSettingsVm settings = _settingsService.Get();
        // A blank form field falls back to the saved value, so the stored key can be tested
        // without sending it again; the saved key only goes to the saved address, never to another.
        string shopUrl = string.IsNullOrWhiteSpace(im.ShopUrl) ? settings.ShopUrl : im.ShopUrl.Trim();
        string apiKey = string.IsNullOrWhiteSpace(im.ApiKey)
            ? (string.Equals(shopUrl, settings.ShopUrl, StringComparison.OrdinalIgnoreCase) ? settings.ApiKey : "")
            : im.ApiKey.Trim();

        // ApiUrl starts as the unvalidated address so the early-return messages still show what
        // was checked; after validation it is replaced with the API root.
        var result = new PrestashopConnectionTestVm { ApiUrl = shopUrl };
        // This is reached when the form field is blank and no address has been saved.
        if (string.IsNullOrWhiteSpace(shopUrl))
        {
            result.Message = "Podaj adres sklepu (np. https://sklep.pl).";
            return result;
        }

        if (string.IsNullOrWhiteSpace(apiKey))
        {
            result.Message = "Podaj klucz API PrestaShop (panel sklepu: Zaawansowane -> API).";
            return result;
        }

        try
        {
            // EnsureAllowed throws PrestashopApiException for a malformed address or one outside
            // the allow-list; the catch below turns it into the result message.
            string normalizedShop = PrestashopApiUrl.EnsureAllowed(shopUrl, _options);
            result.ApiUrl = PrestashopApiUrl.ApiRoot(normalizedShop);

            // The saved ShopId is sent even when the address comes from the form.
            PrestashopApiInfo info = await _prestashopApiClient.GetApiInfoAsync(
                new PrestashopConnection(normalizedShop, apiKey, settings.ShopId), ct);

            result.Success = true;
            result.ShopName = info.ShopName;
            result.PrestashopVersion = info.PrestashopVersion;
            result.Resources = info.Resources
                .Select(x => new PrestashopConnectionTestResourceVm(x))
                .ToList();
            // The message is built only after Resources is filled, because BuildSuccessMessage
            // counts permissions from it.
            result.Message = BuildSuccessMessage(result);
        }
        catch (PrestashopApiException e)
        {
            // Only PrestashopApiException is caught; any other exception propagates to the caller.
            result.Message = e.Message;
        }

        return result;
    }

    private static string BuildSuccessMessage(PrestashopConnectionTestVm result)
    {
        string shop = string.IsNullOrWhiteSpace(result.ShopName) ? "Sklep" : $"Sklep „{result.ShopName}”";
        string version = string.IsNullOrWhiteSpace(result.PrestashopVersion) ? "" : $", PrestaShop {result.PrestashopVersion}";
        // A resource counts as readable only with Get, and as writable with any one of Post, Put,
        // Patch or Delete. A resource with Get and Put counts in both totals.
        int readable = result.Resources.Count(x => x.Get);
        int writable = result.Resources.Count(x => x.Post || x.Put || x.Patch || x.Delete);
        string message = $"Połączenie działa. {shop}{version}. Klucz ma odczyt {readable} i zapis {writable} zasobów.";

        // Lists the core resources that are absent or present without Get; names are compared
        // case-sensitively. A key that reads everything except customers adds " Brak odczytu:
        // customers.".
        var missing = CoreResources
            .Where(name => !result.Resources.Any(x => x.Name == name && x.Get))
            .ToList();
        if (missing.Count > 0)
        {
            message += " Brak odczytu: " + string.Join(", ", missing) + ".";
        }

        return message;
    }

    /// <summary>
    /// Zasoby, których odczyt sprawdza test połączenia.
    /// </summary>
    public static readonly IReadOnlyList<string> CoreResources = new[]
    {
        "orders", "order_states", "order_histories",
        "products", "combinations", "stock_availables",
        "customers", "addresses"
    };
}
