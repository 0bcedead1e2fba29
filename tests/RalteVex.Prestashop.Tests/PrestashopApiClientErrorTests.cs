using System.Net;
using System.Text;
using RalteVex.Prestashop.Resources;
using RalteVex.Prestashop.Services;

namespace RalteVex.Prestashop.Tests;

/// <summary>
/// Answers that the stand-in shop never gives, handed to the module's client by a fixed handler.
/// </summary>
public class PrestashopApiClientErrorTests
{
    private static readonly PrestashopConnection Connection = new("https://sklep.pl", "TestKey0123456789abcdefghijklmno");

    private sealed class FixedAnswer : HttpMessageHandler, IHttpClientFactory
    {
        private readonly Func<HttpResponseMessage> _answer;

        public FixedAnswer(Func<HttpResponseMessage> answer) => _answer = answer;

        public HttpClient CreateClient(string name) => new(this, disposeHandler: false);

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct) =>
            Task.FromResult(_answer());
    }

    private static PrestashopApiClient Client(HttpStatusCode status, string body, string contentType = "application/json") =>
        new(new FixedAnswer(() =>
        {
            var response = new HttpResponseMessage(status) { Content = new StringContent(body, Encoding.UTF8, contentType) };
            if (status == HttpStatusCode.MovedPermanently)
            {
                response.Headers.Location = new Uri("https://www.sklep.pl/api/products/1");
            }
            return response;
        }));

    [Theory]
    [InlineData(HttpStatusCode.Unauthorized, "", "unauthorized", "PrestaShop odrzucił klucz API")]
    [InlineData(HttpStatusCode.NotFound, """{"errors":[{"code":404,"message":"No product"}]}""", "not_found", "Sklep nie ma takiego zasobu (404).")]
    [InlineData(HttpStatusCode.ServiceUnavailable, "<prestashop><errors><error><message>Maintenance</message></error></errors></prestashop>", "webservice_disabled", "Webservice PrestaShop jest wyłączony")]
    [InlineData(HttpStatusCode.MovedPermanently, "", "redirect", "Sklep przekierowuje zapytanie na https://www.sklep.pl/api/products/1")]
    public async Task FailureStatusesBecomeCodesAndMessages(HttpStatusCode status, string body, string code, string message)
    {
        var error = await Assert.ThrowsAsync<PrestashopApiException>(() => Client(status, body).GetAsync<PrestashopProduct>(Connection, 1));

        Assert.Equal(code, error.ErrorCode);
        Assert.Equal((int)status, error.StatusCode);
        Assert.StartsWith(message, error.Message);
    }

    [Fact]
    public async Task ShopDetailIsAppendedAndCut()
    {
        var detailed = await Assert.ThrowsAsync<PrestashopApiException>(() =>
            Client(HttpStatusCode.InternalServerError, """{"errors":[{"message":"A"},{"message":""},{"message":"B"}]}""")
                .GetAsync<PrestashopProduct>(Connection, 1));
        Assert.Equal("server_error", detailed.ErrorCode);
        Assert.Equal("PrestaShop zgłosił błąd po swojej stronie (nie udało się zapisać albo błąd w module sklepu). (A B)", detailed.Message);

        var cut = await Assert.ThrowsAsync<PrestashopApiException>(() =>
            Client(HttpStatusCode.BadRequest, $$"""{"errors":[{"message":"{{new string('x', 1000)}}"}]}""")
                .GetAsync<PrestashopProduct>(Connection, 1));
        Assert.EndsWith(" (" + new string('x', 300) + "…)", cut.Message);
    }

    [Theory]
    [InlineData("<!DOCTYPE html><html><body>Sklep</body></html>", "unexpected_response", "Pod tym adresem odpowiada strona WWW")]
    [InlineData("{not json", "unexpected_response", "Sklep PrestaShop zwrócił odpowiedź, której nie da się odczytać.")]
    [InlineData("   ", "empty_response", "Sklep PrestaShop zwrócił odpowiedź, której nie da się odczytać.")]
    public async Task UnreadableAnswersAreReported(string body, string code, string message)
    {
        var client = Client(HttpStatusCode.OK, body, "text/html");

        foreach (var call in new Func<Task>[]
                 {
                     () => client.GetAllAsync<PrestashopProduct>(Connection),
                     () => client.GetApiInfoAsync(Connection),
                     () => client.GetAsync<PrestashopProduct>(Connection, 1),
                 })
        {
            var error = await Assert.ThrowsAsync<PrestashopApiException>(call);
            Assert.Equal(code, error.ErrorCode);
            Assert.StartsWith(message, error.Message);
        }
    }

    [Fact]
    public async Task CreateWithoutARecordOrIdInTheAnswerIsUnexpected()
    {
        var error = await Assert.ThrowsAsync<PrestashopApiException>(() =>
            Client(HttpStatusCode.Created, "").CreateAsync(Connection, new PrestashopProduct()));

        Assert.Equal("empty_response", error.ErrorCode);
    }

    [Fact]
    public async Task ConnectionIsCheckedBeforeAnyRequest()
    {
        var client = new PrestashopApiClient(new FixedAnswer(() => throw new InvalidOperationException("sent")),
            new PrestashopApiOptions { AllowedShopUrls = { "https://inny.pl" } });

        var error = await Assert.ThrowsAsync<PrestashopApiException>(() => client.GetApiInfoAsync(Connection));
        Assert.Equal("invalid_shop_url", error.ErrorCode);
        await Assert.ThrowsAsync<ArgumentException>(() => client.UpdateAsync(Connection, new PrestashopProduct()));
        await Assert.ThrowsAsync<ArgumentException>(() => client.PatchAsync<PrestashopProduct>(Connection, 0, new Dictionary<string, object>()));
    }
}
