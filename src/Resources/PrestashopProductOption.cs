/*
 * Maps an attribute group from the product_options endpoint: multilingual name and public name, a
 * colour-group flag, a group type string and a position, plus an associations block listing its
 * values by id.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources;

/// <summary>
/// Option group used for product attributes / combinations
/// (/api/product_options): Color, Size, ...
/// </summary>
[PrestashopResource("product_options", "product_option")]
public class PrestashopProductOption : PrestashopResource
{
    [JsonPropertyName("name")]
    public PrestashopTranslations Name { get; set; }

    [JsonPropertyName("public_name")]
    public PrestashopTranslations PublicName { get; set; }

    [JsonPropertyName("is_color_group")]
    public bool? IsColorGroup { get; set; }

    [JsonPropertyName("group_type")]
    public string GroupType { get; set; }

    [JsonPropertyName("position")]
    public int? Position { get; set; }

    [JsonPropertyName("associations")]
    public PrestashopProductOptionAssociations Associations { get; set; }
}

public class PrestashopProductOptionAssociations
{
    /// <summary>
    /// Items are bare id references with the singular node name product_option_value; the list is
    /// null when the key is absent.
    /// </summary>
    [PrestashopAssociationItem("product_option_value")]
    [JsonPropertyName("product_option_values")]
    public List<PrestashopIdReference> ProductOptionValues { get; set; }
}
