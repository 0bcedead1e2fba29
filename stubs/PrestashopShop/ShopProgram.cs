// Stand-in for a PrestaShop shop's webservice, which can't be had here: answers over plain http what
// the module's PrestashopApiClient sends, keeping in memory the records that it is sent.
using System.Text;
using System.Text.Json.Nodes;
using System.Xml;
using System.Xml.Linq;

namespace PrestashopShop;

public static class ShopProgram
{
    private static readonly string[] Methods = { "get", "put", "post", "patch", "delete", "head" };

    public static void Main(string[] args)
    {
        Build(args).Run();
    }

    /// <summary>
    /// Builds the shop from its settings (section "Shop"), so that a test can start it on a port of its own.
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var app = builder.Build();
        var settings = app.Configuration.GetSection("Shop");
        string apiKey = settings["ApiKey"] ?? "";
        string[] resources = (settings["Resources"] ?? "").Split(',',
            StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        string imagesPath = Path.Combine(app.Environment.ContentRootPath, settings["ImagesPath"] ?? "images");
        var store = new ShopStore();

        app.Use(async (context, next) =>
        {
            context.Response.Headers["PSWS-Version"] = settings["Version"] ?? "";
            if (!IsAuthorized(context.Request, apiKey))
            {
                context.Response.Headers.WWWAuthenticate = "Basic realm=\"Webservice\"";
                await Error(401, "Authentication key is empty or invalid.").ExecuteAsync(context);
                return;
            }

            // The first segment after /api/ names the resource; one outside Shop:Resources answers 401.
            string[] segments = context.Request.Path.Value?.Split('/', StringSplitOptions.RemoveEmptyEntries) ?? [];
            if (segments is ["api", var resource, ..] && !resources.Contains(resource))
            {
                await Error(401, $"The key has no permission for the resource {resource}.").ExecuteAsync(context);
                return;
            }

            try
            {
                await next();
            }
            catch (Exception e) when (e is FormatException or XmlException)
            {
                await Error(400, e.Message).ExecuteAsync(context);
            }
        });

        // Every listed resource is shown with all six methods set to true, whereas a PrestaShop
        // shop reports for each resource only the methods its key is allowed.
        app.MapGet("/api", () => Results.Content(
            new XDocument(new XElement("prestashop", new XElement("api",
                new XAttribute("shopName", settings["Name"] ?? ""),
                resources.Select(r => new XElement(r, Methods.Select(m => new XAttribute(m, "true"))))))).ToString(),
            "text/xml", Encoding.UTF8));

        app.MapGet("/api/images/products/{productId:int}/{imageId:int}", (int productId, int imageId) =>
        {
            foreach (var (extension, contentType) in new[] { ("jpg", "image/jpeg"), ("png", "image/png") })
            {
                string path = Path.Combine(imagesPath, productId.ToString(), $"{imageId}.{extension}");
                if (File.Exists(path))
                {
                    return Results.File(File.ReadAllBytes(path), contentType);
                }
            }

            return Error(404, $"No image {imageId} for product {productId}.");
        });

        app.MapGet("/api/{resource}", (string resource, HttpRequest request) =>
        {
            var records = ShopQuery.Apply(store.All(resource), request.Query).ToList();
            return records.Count == 0
                ? Json(new JsonArray(), 200)
                : Json(new JsonObject { [resource] = new JsonArray(records.ToArray<JsonNode?>()) }, 200);
        });

        app.MapGet("/api/{resource}/{id:int}", (string resource, int id, HttpRequest request) =>
            store.Find(resource, id) is { } found ? Record(found.Node, ShopQuery.Display(found.Record, request.Query), 200)
            : NotFound(resource, id));

        app.MapPost("/api/{resource}", async (string resource, HttpRequest request) =>
        {
            var node = await ReadBodyAsync(request);
            return Record(node.Name.LocalName, store.Create(resource, node.Name.LocalName, ShopStore.ReadFields(node)), 201);
        });

        app.MapPut("/api/{resource}/{id:int}", (string resource, int id, HttpRequest request) =>
            WriteAsync(resource, id, request, merge: false));
        app.MapPatch("/api/{resource}/{id:int}", (string resource, int id, HttpRequest request) =>
            WriteAsync(resource, id, request, merge: true));

        app.MapDelete("/api/{resource}/{id:int}", (string resource, int id) =>
            store.Delete(resource, id) ? Results.Ok() : NotFound(resource, id));

        return app;

        async Task<IResult> WriteAsync(string resource, int id, HttpRequest request, bool merge)
        {
            var node = await ReadBodyAsync(request);
            var record = store.Write(resource, id, node.Name.LocalName, ShopStore.ReadFields(node), merge);
            return record == null ? NotFound(resource, id) : Record(node.Name.LocalName, record, 200);
        }
    }

    /// <summary>
    /// HTTP Basic with the key as user name and an empty password.
    /// </summary>
    private static bool IsAuthorized(HttpRequest request, string apiKey)
    {
        // Only the Authorization header is read; a key given as the ws_key query parameter, which
        // a PrestaShop shop also accepts, is refused here.
        string? header = request.Headers.Authorization;
        if (apiKey == "" || header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        try
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(header[6..].Trim())) == apiKey + ":";
        }
        catch (FormatException)
        {
            return false;
        }
    }

    /// <summary>
    /// The resource node of a written document: &lt;prestashop&gt;&lt;{node}&gt;…&lt;/{node}&gt;&lt;/prestashop&gt;.
    /// </summary>
    private static async Task<XElement> ReadBodyAsync(HttpRequest request)
    {
        string body = await new StreamReader(request.Body).ReadToEndAsync();
        return XDocument.Parse(body).Root?.Elements().FirstOrDefault()
               ?? throw new FormatException("The body has no resource node.");
    }

    private static IResult Record(string node, JsonObject record, int statusCode) =>
        Json(new JsonObject { [node] = record }, statusCode);

    /// <summary>
    /// Records, lists and errors always come back as JSON here, whatever output format is asked
    /// for, unlike a PrestaShop shop, which answers in XML unless JSON is requested.
    /// </summary>
    private static IResult Json(JsonNode json, int statusCode) =>
        Results.Content(json.ToJsonString(), "application/json", Encoding.UTF8, statusCode);

    private static IResult NotFound(string resource, int id) =>
        Error(404, $"No {resource} with id {id}.");

    private static IResult Error(int code, string message) =>
        Json(new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["code"] = code, ["message"] = message }) }, code);
}
