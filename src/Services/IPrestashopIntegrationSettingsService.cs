/*
 * Get and Update return the settings view; GetEnabledConnectionOrNull returns a
 * PrestashopConnection or null.
 */
using System;
using RalteVex.Prestashop.Models;

namespace RalteVex.Prestashop.Services;

public interface IPrestashopIntegrationSettingsService
{
    PrestashopIntegrationSettingsVm Get();

    PrestashopIntegrationSettingsVm Update(PrestashopIntegrationSettingsUm um, Guid? modifiedByGuid = null);

    PrestashopConnection GetEnabledConnectionOrNull();
}
