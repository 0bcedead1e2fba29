namespace RalteVex.Prestashop.Services;

// Błąd rozmowy ze sklepem PrestaShop.
public class PrestashopApiException : Exception
{
    public PrestashopApiException(string errorCode, string message, int statusCode) : base(message)
    {
        ErrorCode = errorCode;
        // A status of 0 marks failures that happened before any HTTP response arrived.
        StatusCode = statusCode;
    }

    // Maszynowy kod błędu, na przykład `not_found`, `unauthorized`, `forbidden`, `server_error`.
    public string ErrorCode { get; }

    // Status HTTP, 0 jak nie doszło nawet do odpowiedzi.
    public int StatusCode { get; }
}
