/*
 * Settings view returned to clients; its entity constructor copies the entity's values, leaving
 * out Id and ModifiedByGuid.
 */
using System;
using RalteVex.Prestashop.Entities;

namespace RalteVex.Prestashop.Models;

public class PrestashopIntegrationSettingsVm
{
    public bool Enabled { get; set; }

    public string ShopUrl { get; set; } = "";

    public string ApiKey { get; set; } = "";

    public int? ShopId { get; set; }

    public DateTime? Modified { get; set; }

    public PrestashopIntegrationSettingsVm()
    {
    }

    /// <summary>
    /// x must not be null, since each property is read from it directly.
    /// </summary>
    public PrestashopIntegrationSettingsVm(PrestashopIntegrationSettings x)
    {
        Enabled = x.Enabled;
        ShopUrl = x.ShopUrl;
        ApiKey = x.ApiKey;
        ShopId = x.ShopId;
        Modified = x.Modified;
    }
}
