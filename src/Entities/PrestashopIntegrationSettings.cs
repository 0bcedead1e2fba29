/*
 * Stored settings record: on/off flag, shop address, API key, optional shop id, and last change
 * time and changer.
 */
using System;

namespace RalteVex.Prestashop.Entities;

public class PrestashopIntegrationSettings
{
    public int Id { get; set; }

    public bool Enabled { get; set; }

    public string ShopUrl { get; set; } = "";

    public string ApiKey { get; set; } = "";

    public int? ShopId { get; set; }

    public DateTime? Modified { get; set; }

    public Guid? ModifiedByGuid { get; set; }
}
