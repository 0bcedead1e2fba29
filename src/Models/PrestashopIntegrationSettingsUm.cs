/*
 * Update input for the settings, without id or modification fields.
 */
namespace RalteVex.Prestashop.Models;

public class PrestashopIntegrationSettingsUm
{
    public bool Enabled { get; set; }

    public string ShopUrl { get; set; } = "";

    public string ApiKey { get; set; } = "";

    public int? ShopId { get; set; }
}
