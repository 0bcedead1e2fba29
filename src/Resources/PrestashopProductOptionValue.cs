using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources;

/// <summary>Option value (/api/product_option_values): Red, M, ...</summary>
[PrestashopResource("product_option_values", "product_option_value")]
public class PrestashopProductOptionValue : PrestashopResource
{
    /// <summary>The attribute group this value belongs to.</summary>
    [JsonPropertyName("id_attribute_group")]
    public int? ProductOptionId { get; set; }

    /// <summary>
    /// The value's group is set through ProductOptionId, mapped to "id_attribute_group".
    /// </summary>
    [JsonPropertyName("name")]
    public PrestashopTranslations Name { get; set; }

    [JsonPropertyName("color")]
    public string Color { get; set; }

    [JsonPropertyName("position")]
    public int? Position { get; set; }
}
