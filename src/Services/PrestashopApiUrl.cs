namespace RalteVex.Prestashop.Services;

/// <summary>
/// Normalizacja i zabezpieczenie adresu sklepu. To nie jest kosmetyka:
/// adres i klucz wpisuje użytkownik, a klucz PrestaShop do żądania
/// dołączany jest automatycznie. Jeśli konfiguracja podaje listę adresów
/// (PrestashopApiOptions.AllowedShopUrls), dopuszczone są tylko adresy z tej listy.
/// </summary>
public static class PrestashopApiUrl
{
    /// <summary>
    /// Normalizuje i sprawdza adres sklepu. Rzuca wyjątkiem, gdy adres jest błędny
    /// albo nie znajduje się na liście dozwolonych.
    /// </summary>
    public static string EnsureAllowed(string? shopUrl, PrestashopApiOptions? options = null)
    {
        // Failing normalization and a URL outside the allowed list raise the same
        // "invalid_shop_url" code, so callers handle both alike.
        if (!TryNormalize(shopUrl, out string normalized))
        {
            throw new PrestashopApiException(
                "invalid_shop_url",
                "Adres sklepu musi być pełnym adresem https (np. https://sklep.pl) bez parametrów, fragmentu i danych logowania.",
                0);
        }

        IReadOnlyList<string> allowed = AllowedShopUrls(options);
        if (allowed.Count > 0 && !allowed.Contains(normalized, StringComparer.OrdinalIgnoreCase))
        {
            throw new PrestashopApiException(
                "invalid_shop_url",
                $"Adres sklepu „{normalized}” nie jest dozwolony. Dopuszczalne adresy: {string.Join(", ", allowed)}.",
                0);
        }

        return normalized;
    }

    public static bool IsAllowed(string? shopUrl, PrestashopApiOptions? options = null)
    {
        if (!TryNormalize(shopUrl, out string normalized))
        {
            return false;
        }

        IReadOnlyList<string> allowed = AllowedShopUrls(options);
        // Same rule as EnsureAllowed, but returns false instead of throwing.
        return allowed.Count == 0 || allowed.Contains(normalized, StringComparer.OrdinalIgnoreCase);
    }

    public static IReadOnlyList<string> AllowedShopUrls(PrestashopApiOptions? options = null)
    {
        var result = new List<string>();
        // Configured entries that fail normalization are silently dropped, and duplicates that
        // differ only in case or trailing "/api" collapse into one.
        foreach (string raw in options?.AllowedShopUrls ?? Enumerable.Empty<string>())
        {
            if (TryNormalize(raw, out string normalized)
                && !result.Contains(normalized, StringComparer.OrdinalIgnoreCase))
            {
                result.Add(normalized);
            }
        }

        return result;
    }

    /// <summary>Adres główny webservice: „{sklep}/api" - identyfikatory zasobów dopisuje się do niego.</summary>
    public static string ApiRoot(string normalizedShopUrl)
    {
        return normalizedShopUrl + "/api";
    }

    private static bool TryNormalize(string? shopUrl, out string normalized)
    {
        normalized = "";
        if (string.IsNullOrWhiteSpace(shopUrl) || !Uri.TryCreate(shopUrl.Trim(), UriKind.Absolute, out Uri? uri))
        {
            return false;
        }

        // Only https is accepted, except plain http on a loopback host. User info, query and
        // fragment are rejected because the API key is appended to this address.
        if ((uri.Scheme != Uri.UriSchemeHttps && !(uri.Scheme == Uri.UriSchemeHttp && uri.IsLoopback))
            || !string.IsNullOrEmpty(uri.UserInfo) || !string.IsNullOrEmpty(uri.Query) || !string.IsNullOrEmpty(uri.Fragment))
        {
            return false;
        }

        // sklep bywa podawany z ukośnikiem albo z "/api" na końcu -
        // oba są ucinane, żeby nie trafić między identyfikatory zasobów
        string path = uri.GetLeftPart(UriPartial.Path).TrimEnd('/');
        if (path.EndsWith("/api", StringComparison.OrdinalIgnoreCase))
        {
            path = path[..^"/api".Length];
        }

        normalized = path;
        return true;
    }
}
