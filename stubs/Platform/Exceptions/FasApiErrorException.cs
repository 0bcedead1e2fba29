// Stand-in for the platform's API error type (RalteVex.RestfulApiControllers.Exceptions), which is not part of this repository.
namespace RalteVex.RestfulApiControllers.Exceptions;

/// <summary>
/// An error meant for the API caller: RestfulControllerBase answers it with StatusCode and Message.
/// </summary>
public class FasApiErrorException : Exception
{
    public FasApiErrorException(string message, int statusCode) : base(message)
    {
        StatusCode = statusCode;
    }

    public int StatusCode { get; }
}
