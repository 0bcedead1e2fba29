namespace RalteVex.Prestashop.Services;

public class PrestashopApiOptions
{
    // Sklepy, z którymi serwer może się łączyć - sprawdza je `PrestashopApiUrl.EnsureAllowed`.
    public List<string> AllowedShopUrls { get; set; } = new();

    /// <summary>
    /// Applied as HttpClient.Timeout; exceeding it raises a "timeout" PrestashopApiException.
    /// </summary>
    public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(100);
}
