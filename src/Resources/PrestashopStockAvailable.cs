/*
 * Maps a stock row from the stock_availables endpoint: product, combination, shop and shop group
 * ids, a quantity, a stock dependency flag, an out-of-stock integer and a location string, with
 * missing keys left null.
 */
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources;

/// <summary>
/// Stock availability row (/api/stock_availables).
/// </summary>
[PrestashopResource("stock_availables", "stock_available")]
public class PrestashopStockAvailable : PrestashopResource
{
    [JsonPropertyName("id_product")]
    public int? ProductId { get; set; }

    [JsonPropertyName("id_product_attribute")]
    public int? CombinationId { get; set; }

    [JsonPropertyName("id_shop")]
    public int? ShopId { get; set; }

    [JsonPropertyName("id_shop_group")]
    public int? ShopGroupId { get; set; }

    [JsonPropertyName("quantity")]
    public int? Quantity { get; set; }

    [JsonPropertyName("depends_on_stock")]
    public bool? DependsOnStock { get; set; }

    /// <summary>
    /// OutOfStock is kept as the integer sent; no meaning is attached to its values here.
    /// </summary>
    [JsonPropertyName("out_of_stock")]
    public int? OutOfStock { get; set; }

    [JsonPropertyName("location")]
    public string Location { get; set; }
}
