/*
 * Lets PlatformOperator users read and replace the PrestaShop integration settings over GET and
 * PUT, each delegating to IPrestashopIntegrationSettingsService inside the base controller's
 * ReturnOkResult. PUT also passes the caller's user id as a Guid, or null when that id is absent
 * or unparsable.
 */
using System;
using System.Security.Claims;
using RalteVex.Prestashop.Models;
using RalteVex.Prestashop.Services;
using RalteVex.RestfulApiControllers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace RalteVex.Prestashop.Controllers;

[Authorize(Roles = "PlatformOperator")]
public class PrestashopIntegrationSettingsController : RestfulControllerBase<PrestashopIntegrationSettingsController>
{
    private readonly IPrestashopIntegrationSettingsService _prestashopIntegrationSettingsService;

    public PrestashopIntegrationSettingsController(
        ILogger<PrestashopIntegrationSettingsController> logger,
        IPrestashopIntegrationSettingsService prestashopIntegrationSettingsService) : base(logger)
    {
        _prestashopIntegrationSettingsService = prestashopIntegrationSettingsService;
    }

    [HttpGet]
    [Produces(typeof(PrestashopIntegrationSettingsVm))]
    public IActionResult Get()
    {
        return ReturnOkResult(() =>
        {
            return _prestashopIntegrationSettingsService.Get();
        });
    }

    [HttpPut]
    [Produces(typeof(PrestashopIntegrationSettingsVm))]
    public IActionResult Put([FromBody] PrestashopIntegrationSettingsUm prestashopIntegrationSettingsUm)
    {
        return ReturnOkResult(() =>
        {
            return _prestashopIntegrationSettingsService.Update(prestashopIntegrationSettingsUm, GetCurrentUserGuidOrNull());
        });
    }

    private Guid? GetCurrentUserGuidOrNull()
    {
        var userGuidString = User?.FindFirstValue(ClaimTypes.NameIdentifier);
        // Guid.TryParse returns false for a null or malformed value, such as a missing
        // NameIdentifier claim or a value like "admin", so Update receives null instead of this
        // method throwing; the null-conditional on User likewise covers a missing principal.
        return Guid.TryParse(userGuidString, out var guid) ? guid : null;
    }
}
