// Stand-in for the platform's controller base (RalteVex.RestfulApiControllers), which is not part of this repository.
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using RalteVex.RestfulApiControllers.Exceptions;

namespace RalteVex.RestfulApiControllers;

/// <summary>
/// Base of the module's REST controllers: routes them under api/[controller] and turns the result
/// of a call into 200, a FasApiErrorException into its status code and any other exception into 500.
/// </summary>
[ApiController]
[Route("api/[controller]")]
public abstract class RestfulControllerBase<TController> : ControllerBase
{
    private readonly ILogger<TController> _logger;

    protected RestfulControllerBase(ILogger<TController> logger)
    {
        _logger = logger;
    }

    protected IActionResult ReturnOkResult<T>(Func<T> func)
    {
        try
        {
            return Ok(func());
        }
        catch (Exception e)
        {
            return ErrorResult(e);
        }
    }

    protected async Task<IActionResult> ReturnOkResultAsync<T>(Func<Task<T>> func)
    {
        try
        {
            return Ok(await func());
        }
        catch (Exception e)
        {
            return ErrorResult(e);
        }
    }

    private IActionResult ErrorResult(Exception e)
    {
        if (e is FasApiErrorException apiError)
        {
            return StatusCode(apiError.StatusCode, new { message = apiError.Message });
        }

        _logger.LogError(e, "Unhandled error in {Controller}.", typeof(TController).Name);
        return StatusCode(500, new { message = "Wystąpił nieoczekiwany błąd serwera." });
    }
}
