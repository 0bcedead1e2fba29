/*
 * Maps a shop from the shops endpoint to JSON names: a plain-string name, nullable group and
 * category ids, active and deleted flags, and colour and theme strings, with absent keys left
 * null.
 */
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources;

/// <summary>Shop (e-commerce website), webservice endpoint /api/shops.</summary>
[PrestashopResource("shops", "shop")]
public class PrestashopShop : PrestashopResource
{
    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("id_shop_group")]
    public int? ShopGroupId { get; set; }

    [JsonPropertyName("id_category")]
    public int? CategoryId { get; set; }

    [JsonPropertyName("active")]
    public bool? Active { get; set; }

    [JsonPropertyName("deleted")]
    public bool? Deleted { get; set; }

    [JsonPropertyName("color")]
    public string Color { get; set; }

    [JsonPropertyName("theme_name")]
    public string ThemeName { get; set; }
}
