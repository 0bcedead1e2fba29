/*
 * Exposes a POST endpoint, limited to the PlatformOperator role, that passes the test input from
 * the request body to IPrestashopConnectionTestService and returns its PrestashopConnectionTestVm
 * through the base controller's ReturnOkResultAsync.
 */
using System.Threading.Tasks;
using RalteVex.Prestashop.Models;
using RalteVex.Prestashop.Services;
using RalteVex.RestfulApiControllers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace RalteVex.Prestashop.Controllers;

[Authorize(Roles = "PlatformOperator")]
public class PrestashopConnectionTestController : RestfulControllerBase<PrestashopConnectionTestController>
{
    private readonly IPrestashopConnectionTestService _prestashopConnectionTestService;

    public PrestashopConnectionTestController(
        ILogger<PrestashopConnectionTestController> logger,
        IPrestashopConnectionTestService prestashopConnectionTestService) : base(logger)
    {
        _prestashopConnectionTestService = prestashopConnectionTestService;
    }

    [HttpPost]
    [Produces(typeof(PrestashopConnectionTestVm))]
    public Task<IActionResult> Post([FromBody] PrestashopConnectionTestIm prestashopConnectionTestIm)
    {
        return ReturnOkResultAsync(async () =>
        {
            // RequestAborted is cancelled when the client disconnects, so the test can stop early
            // instead of running on for a caller that has gone.
            return await _prestashopConnectionTestService.TestAsync(prestashopConnectionTestIm, HttpContext.RequestAborted);
        });
    }
}
