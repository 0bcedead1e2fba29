/*
 * Talks to a PrestaShop webservice over HTTP for any resource type marked with
 * PrestashopResourceAttribute, which supplies the URL segment and the node name. CreateRequest
 * builds an authenticated request from the connection. SendAsync sends it through the named
 * HttpClient and turns any failure into a PrestashopApiException. Resource reads parse JSON
 * through PrestashopJson, while the API root listing is parsed as XML. Create, update and patch
 * send XML built by PrestashopXml and hand the answer to ReadWriteAnswerAsync, which may issue a
 * follow-up GetAsync. Unreadable bodies become unexpected_response or empty_response errors
 * through UnexpectedResponse.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Xml;
using System.Xml.Linq;
using RalteVex.Prestashop.Resources;
using RalteVex.Prestashop.Serialization;

namespace RalteVex.Prestashop.Services;

// Klient HTTP webservice'u PrestaShop. Zapis idzie w XML, odczyt w JSON.
// Adres sklepu przechodzi najpierw przez PrestashopApiUrl.
public class PrestashopImageFile
{
    /// <summary>
    /// These defaults are what GetProductImageAsync falls back to when the response gives no bytes
    /// or no Content-Type.
    /// </summary>
    public byte[] Content { get; set; } = Array.Empty<byte>();
    public string ContentType { get; set; } = "application/octet-stream";
}

public class PrestashopApiClient : IPrestashopApiClient
{
    /// <summary>
    /// PrestashopIntegrationSetup registers the configured HttpClient under this name, and
    /// SendAsync asks the factory for it by the same name, so both must match.
    /// </summary>
    public const string HttpClientName = "PrestashopApi";

    /// <summary>
    /// Caps the shop's own error text that MessageFor appends; longer text is cut and marked with
    /// an ellipsis.
    /// </summary>
    private const int MaxApiMessageLength = 300;

    /// <summary>
    /// The first value of this response header is reported as the PrestaShop version.
    /// </summary>
    private const string VersionHeader = "PSWS-Version";

    private readonly IHttpClientFactory _httpClientFactory;
    private readonly PrestashopApiOptions _options;

    public PrestashopApiClient(IHttpClientFactory httpClientFactory, PrestashopApiOptions? options = null)
    {
        _httpClientFactory = httpClientFactory;
        // These options are passed to PrestashopApiUrl.EnsureAllowed on every request; without
        // injected options a default instance is used, so AllowedShopUrls starts empty.
        _options = options ?? new PrestashopApiOptions();
    }

    public async Task<PrestashopApiInfo> GetApiInfoAsync(PrestashopConnection connection, CancellationToken ct = default)
    {
        // An empty path targets the API root itself, which lists the resources the key can reach.
        using var request = CreateRequest(HttpMethod.Get, connection, path: "", queryString: null);
        var response = await SendAsync(request, ct);
        try
        {
            // A body that is not XML, or that has no api element under its root, raises
            // XmlException and is reported as an unexpected response.
            var apiNode = XDocument.Parse(response.Body).Root?.Element("api")
                ?? throw new XmlException("No <api> node.");
            return new PrestashopApiInfo
            {
                ShopName = apiNode.Attribute("shopName")?.Value,
                PrestashopVersion = response.Version,
                Resources = apiNode.Elements().Select(e => new PrestashopApiResourceAccess
                {
                    Name = e.Name.LocalName,
                    Description = e.Element("description")?.Value.Trim(),
                    Get = IsTrue(e, "get"),
                    Post = IsTrue(e, "post"),
                    Put = IsTrue(e, "put"),
                    Patch = IsTrue(e, "patch"),
                    Delete = IsTrue(e, "delete"),
                    Head = IsTrue(e, "head"),
                }).ToList(),
            };
        }
        catch (XmlException)
        {
            throw UnexpectedResponse(response);
        }
    }

    public async Task<T> GetAsync<T>(
        PrestashopConnection connection, int id, PrestashopQuery? query = null, CancellationToken ct = default)
        where T : PrestashopResource
    {
        var resource = ResourceOf<T>();
        // The id becomes a path segment; for example, ResourceName products and id 7 give
        // products/7. ToQueryString receives the connection's ShopId.
        using var request = CreateRequest(HttpMethod.Get, connection, $"{resource.ResourceName}/{id}", (query ?? new PrestashopQuery()).ToQueryString(connection.ShopId));
        var response = await SendAsync(request, ct);
        var result = ReadSingle<T>(response, resource);
        // A well-formed JSON answer without the record is reported the same way as HTTP 404, with
        // the same code, message and status.
        if (result == null)
        {
            throw new PrestashopApiException("not_found", MessageFor(404, null), 404);
        }

        return result;
    }

    public async Task<List<T>> GetAllAsync<T>(PrestashopConnection connection, PrestashopQuery? query = null, CancellationToken ct = default)
        where T : PrestashopResource
    {
        var resource = ResourceOf<T>();
        using var request = CreateRequest(HttpMethod.Get, connection, resource.ResourceName,
            (query ?? new PrestashopQuery()).ToQueryString(connection.ShopId));
        var response = await SendAsync(request, ct);
        try
        {
            // Malformed JSON in the list answer is turned into an unexpected response error
            // instead of escaping as JsonException.
            return PrestashopJson.ReadList<T>(response.Body, resource.ResourceName);
        }
        catch (JsonException)
        {
            throw UnexpectedResponse(response);
        }
    }

    public async Task<T> CreateAsync<T>(
        PrestashopConnection connection, T resource, PrestashopQuery? query = null, CancellationToken ct = default)
        where T : PrestashopResource
    {
        var resourceInfo = ResourceOf<T>();
        using var request = CreateRequest(HttpMethod.Post, connection, resourceInfo.ResourceName,
            (query ?? new PrestashopQuery()).ToQueryString(connection.ShopId));
        // The new record is written without its id, since the shop assigns one; the stored record
        // is then recovered from the answer.
        request.Content = XmlContent(PrestashopXml.WriteResource(resource, resourceInfo.NodeName, includeId: false));

        var response = await SendAsync(request, ct);
        return await ReadWriteAnswerAsync<T>(connection, response, resourceInfo, knownId: null, query, ct);
    }

    public async Task<T> UpdateAsync<T>(
        PrestashopConnection connection, T resource, PrestashopQuery? query = null, CancellationToken ct = default)
        where T : PrestashopResource
    {
        // The id goes into both the URL and the XML body, so a zero or negative id is rejected
        // before any request is built.
        if (resource.Id <= 0)
        {
            throw new ArgumentException("Update needs the id of an existing resource.", nameof(resource));
        }

        var resourceInfo = ResourceOf<T>();
        using var request = CreateRequest(HttpMethod.Put, connection, $"{resourceInfo.ResourceName}/{resource.Id}",
            (query ?? new PrestashopQuery()).ToQueryString(connection.ShopId));
        request.Content = XmlContent(PrestashopXml.WriteResource(resource, resourceInfo.NodeName, includeId: true));

        var response = await SendAsync(request, ct);
        return await ReadWriteAnswerAsync<T>(connection, response, resourceInfo, knownId: resource.Id, query, ct);
    }

    // Częściowy update: wysyłane są wyłącznie podane pola, reszta zostaje na sklepie.
    public async Task<T> PatchAsync<T>(
        PrestashopConnection connection, int id, IReadOnlyDictionary<string, object?> fields, PrestashopQuery? query = null,
        CancellationToken ct = default)
        where T : PrestashopResource
    {
        if (id <= 0)
        {
            throw new ArgumentException("Patch needs the id of an existing resource.", nameof(id));
        }

        var resourceInfo = ResourceOf<T>();
        using var request = CreateRequest(HttpMethod.Patch, connection, $"{resourceInfo.ResourceName}/{id}",
            (query ?? new PrestashopQuery()).ToQueryString(connection.ShopId));
        // WriteFields receives the node name, the id and the field dictionary, rather than a whole
        // resource object.
        request.Content = XmlContent(PrestashopXml.WriteFields(resourceInfo.NodeName, id, fields));

        var response = await SendAsync(request, ct);
        return await ReadWriteAnswerAsync<T>(connection, response, resourceInfo, knownId: id, query, ct);
    }

    public async Task DeleteAsync<T>(
        PrestashopConnection connection, int id, PrestashopQuery? query = null, CancellationToken ct = default)
        where T : PrestashopResource
    {
        var resource = ResourceOf<T>();
        using var request = CreateRequest(HttpMethod.Delete, connection, $"{resource.ResourceName}/{id}",
            (query ?? new PrestashopQuery()).ToQueryString(connection.ShopId));
        // The answer body is ignored. A failure status still raises from SendAsync, so returning
        // normally means the shop accepted the delete.
        await SendAsync(request, ct);
    }

    public async Task<PrestashopImageFile> GetProductImageAsync(
        PrestashopConnection connection, int productId, int imageId, CancellationToken ct = default)
    {
        using var request = CreateRequest(HttpMethod.Get, connection, $"images/products/{productId}/{imageId}", queryString: null);
        // Binary mode reads a successful body as bytes; an error status is still read as text and
        // raised as an exception.
        var response = await SendAsync(request, ct, binary: true);
        return new PrestashopImageFile
        {
            Content = response.Bytes ?? Array.Empty<byte>(),
            ContentType = response.ContentType ?? "application/octet-stream",
        };
    }

    // Basic auth z kluczem API jako loginem i pustym hasłem - zgodnie z dokumentacją PrestaShop.
    private HttpRequestMessage CreateRequest(HttpMethod method, PrestashopConnection connection, string path, string? queryString)
    {
        // The URI is built from the value EnsureAllowed returns, not from the raw connection URL.
        var shopUrl = PrestashopApiUrl.EnsureAllowed(connection.ShopUrl, _options);
        var uri = PrestashopApiUrl.ApiRoot(shopUrl) + "/" + (path == "" ? "" : path);
        if (!string.IsNullOrEmpty(queryString))
        {
            // The query string is appended only when non-empty, so GetApiInfoAsync and image
            // downloads hit a bare path.
            uri += "?" + queryString;
        }

        var request = new HttpRequestMessage(method, uri);
        // For example, a key " ABC " is trimmed to ABC, suffixed with a colon to ABC:, and encoded
        // as QUJDOg==.
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(connection.ApiKey.Trim() + ":")));
        return request;
    }

    private static StringContent XmlContent(string xml) => new(xml, Encoding.UTF8, "application/xml");

    // POST/PUT/PATCH odsyłają zapisany rekord:
    //  - JSON z pełnym zasobem - zwracamy go bez ponownego pobierania
    //  - XML z identyfikatorem albo nic - bierzemy identyfikator (z odpowiedzi lub znany) i robimy jeden GET
    private async Task<T> ReadWriteAnswerAsync<T>(
        PrestashopConnection connection, ApiResponse response, PrestashopResourceAttribute resource, int? knownId,
        PrestashopQuery? query, CancellationToken ct)
        where T : PrestashopResource
    {
        // Leading whitespace is dropped so that the first character tells JSON from XML.
        var body = response.Body.TrimStart();
        if (body.StartsWith("{"))
        {
            // If the JSON holds no record, control falls through. Because the body is not XML,
            // only knownId can then supply the id.
            var recordResult = ReadSingle<T>(response, resource);
            if (recordResult != null)
            {
                return recordResult;
            }
        }

        // An XML answer gives the id from the resource node and falls back to knownId when that is
        // absent. A create whose answer is empty or carries no id therefore has no id and fails
        // here.
        var id = body.StartsWith("<") ? PrestashopXml.ReadResourceId(body, resource.NodeName) ?? knownId : knownId;
        if (id == null)
        {
            throw UnexpectedResponse(response);
        }

        // The follow-up GET keeps only ShopId and ShopGroupId from the caller's query; a null
        // query leaves both null.
        var followUpQuery = new PrestashopQuery { ShopId = query?.ShopId, ShopGroupId = query?.ShopGroupId };
        return await GetAsync<T>(connection, id.Value, followUpQuery, ct);
    }

    // Pojedynczy zasób z odpowiedzi JSON; brak zasobu to null, zepsuty JSON to nieoczekiwana odpowiedź.
    private static T? ReadSingle<T>(ApiResponse response, PrestashopResourceAttribute resource)
    {
        try
        {
            // A missing record yields null, and each caller decides whether that means not found
            // or a fallback to re-reading.
            return PrestashopJson.ReadSingleOrDefault<T>(response.Body, resource.NodeName, resource.ResourceName);
        }
        catch (JsonException)
        {
            throw UnexpectedResponse(response);
        }
    }

    private async Task<ApiResponse> SendAsync(HttpRequestMessage request, CancellationToken ct, bool binary = false)
    {
        // Clients taken from the factory under HttpClientName carry the timeout and the
        // redirect-free handler set up at registration.
        var http = _httpClientFactory.CreateClient(HttpClientName);
        HttpResponseMessage response;
        try
        {
            response = await http.SendAsync(request, ct);
        }
        catch (HttpRequestException exception)
        {
            // Network-level failures never reach a status code, so StatusCode is 0 and the message
            // names the target host.
            throw new PrestashopApiException("connection_failed", "Nie udało się połączyć ze sklepem PrestaShop (" + request.RequestUri?.Host + "): " + exception.Message, 0);
        }
        catch (TaskCanceledException) when (!ct.IsCancellationRequested)
        {
            throw new PrestashopApiException("timeout", "Sklep PrestaShop nie odpowiedział w wyznaczonym czasie.", 0);
        }

        // Disposing the response happens only after its body is read; the returned ApiResponse
        // holds just the status, strings and bytes already taken from it.
        using (response)
        {
            var statusCode = (int)response.StatusCode;
            // Only the first PSWS-Version value is kept; a missing header leaves the version null.
            var version = response.Headers.TryGetValues(VersionHeader, out var values) ? values.FirstOrDefault() : null;
            var contentType = response.Content.Headers.ContentType?.MediaType;
            if (response.IsSuccessStatusCode && binary)
            {
                var bytes = await response.Content.ReadAsByteArrayAsync(ct);
                return new ApiResponse(statusCode, "", version, contentType, bytes);
            }

            var body = await response.Content.ReadAsStringAsync(ct);
            if (response.IsSuccessStatusCode)
            {
                return new ApiResponse(statusCode, body, version, contentType, Bytes: null);
            }

            // HttpClient nie idzie za przekierowaniem - mówimy o nim wprost.
            if (statusCode is >= (int)HttpStatusCode.MultipleChoices and < (int)HttpStatusCode.BadRequest)
            {
                throw new PrestashopApiException("redirect",
                    $"Sklep przekierowuje zapytanie na {response.Headers.Location} - wpisz w ustawieniach adres, " +
                    "na który prowadzi przekierowanie (np. z https albo z www).", statusCode);
            }

            // Other failures map the status to a code and a Polish message, appending the shop's
            // own error text when ReadErrorMessage finds any.
            throw new PrestashopApiException(ErrorCodeFor(statusCode), MessageFor(statusCode, ReadErrorMessage(body)), statusCode);
        }
    }

    private static PrestashopResourceAttribute ResourceOf<T>() =>
        typeof(T).GetCustomAttribute<PrestashopResourceAttribute>() ?? throw new InvalidOperationException(typeof(T).Name + " needs [PrestashopResource].");

    private static bool IsTrue(XElement element, string attribute) =>
        string.Equals(element.Attribute(attribute)?.Value, "true", StringComparison.OrdinalIgnoreCase);

    // Komunikat błędu z odpowiedzi sklepu - JSON (`errors[].message`) albo XML.
    private static string? ReadErrorMessage(string body)
    {
        var text = body.TrimStart();
        if (text.StartsWith('{'))
        {
            try
            {
                // For example, an errors array holding message " A ", an entry with no message,
                // and message "B" yields "A B", because blank entries are filtered out.
                using var document = JsonDocument.Parse(text);
                if (document.RootElement.TryGetProperty("errors", out var errors) && errors.ValueKind == JsonValueKind.Array)
                {
                    var messages = errors.EnumerateArray()
                        .Select(e => e.TryGetProperty("message", out var m) ? m.ToString().Trim() : "")
                        .Where(m => m != "")
                        .ToList();
                    return messages.Count > 0 ? string.Join(" ", messages) : null;
                }
            }
            catch (JsonException)
            {
                // Malformed JSON, or JSON without an errors array, gives null, so MessageFor falls
                // back to the status text alone.
                return null;
            }

            return null;
        }

        if (text.StartsWith('<'))
        {
            // XML error bodies are parsed by PrestashopXml and their messages joined with spaces
            // in the same way.
            var messages = PrestashopXml.ReadErrorMessages(text);
            return messages.Count > 0 ? string.Join(" ", messages) : null;
        }

        return null;
    }

    /// <summary>
    /// Arms are tried in order, so 503 yields webservice_disabled before the catch-all for 500 and
    /// above. For example, 502 gives server_error and 409 gives http_409.
    /// </summary>
    private static string ErrorCodeFor(int statusCode) => statusCode switch
    {
        (int)HttpStatusCode.Unauthorized => "unauthorized",
        (int)HttpStatusCode.Forbidden => "forbidden",
        (int)HttpStatusCode.NotFound => "not_found",
        (int)HttpStatusCode.MethodNotAllowed => "method_not_allowed",
        (int)HttpStatusCode.BadRequest => "bad_request",
        (int)HttpStatusCode.ServiceUnavailable => "webservice_disabled",
        _ when statusCode >= 500 => "server_error",
        _ => "http_" + statusCode,
    };

    private static string MessageFor(int statusCode, string? apiMessage)
    {
        // The arms follow the same order as ErrorCodeFor: 503 gets its maintenance message and
        // every other 5xx gets the generic server message.
        var message = statusCode switch
        {
            401 => "PrestaShop odrzucił klucz API - klucz jest nieprawidłowy albo wyłączony, albo nie ma dostępu do tego zasobu (panel sklepu: Zaawansowane -> API -> uprawnienia klucza).",
            403 => "Klucz API nie jest przypisany do tego sklepu (multistore) - przypisz go w panelu: Zaawansowane -> API.",
            404 => "Sklep nie ma takiego zasobu (404). Jeśli dotyczy to każdego zapytania, sprawdź adres sklepu i czy serwer obsługuje przyjazne adresy (/api).",
            405 => "Klucz API nie ma uprawnienia do tej metody dla tego zasobu (np. PATCH trzeba zaznaczyć osobno) albo zasób jej nie obsługuje.",
            400 => "PrestaShop odrzucił dane (brak wymaganego pola, pole tylko do odczytu albo błąd walidacji).",
            503 => "Webservice PrestaShop jest wyłączony albo sklep jest w trybie konserwacji (503).",
            _ when statusCode >= 500 => "PrestaShop zgłosił błąd po swojej stronie (nie udało się zapisać albo błąd w module sklepu).",
            _ => $"PrestaShop odpowiedział kodem {statusCode}.",
        };
        if (string.IsNullOrWhiteSpace(apiMessage))
        {
            return message;
        }

        var detail = apiMessage.Trim();
        // For example, a 450-character detail is cut to its first 300 characters plus an ellipsis,
        // 301 characters in all.
        if (detail.Length > MaxApiMessageLength)
        {
            detail = detail[..MaxApiMessageLength] + "…";
        }

        return message + " (" + detail + ")";
    }

    // Odpowiedź, której nie da się odczytać - strona HTML zamiast webservice'u dostaje osobny komunikat.
    private static PrestashopApiException UnexpectedResponse(ApiResponse response)
    {
        // HTML is detected by a leading DOCTYPE or an html tag anywhere in the body, such as a
        // shop front page served instead of the API.
        var html = response.Body.TrimStart().StartsWith("<!DOCTYPE", StringComparison.OrdinalIgnoreCase)
            || response.Body.Contains("<html", StringComparison.OrdinalIgnoreCase);
        // A blank body gets the empty_response code but shares the unreadable-answer message,
        // since it cannot look like HTML.
        return new PrestashopApiException(
            string.IsNullOrWhiteSpace(response.Body) ? "empty_response" : "unexpected_response",
            html
                ? "Pod tym adresem odpowiada strona WWW, a nie webservice PrestaShop - sprawdź adres sklepu."
                : "Sklep PrestaShop zwrócił odpowiedź, której nie da się odczytać.",
            response.StatusCode);
    }

    /// <summary>
    /// Body is empty and Bytes is filled only for successful binary reads; Version and ContentType
    /// come from headers and may be null.
    /// </summary>
    private sealed record ApiResponse(int StatusCode, string Body, string? Version, string? ContentType, byte[]? Bytes);
}
