/*
 * Maps a specific price from the specific_prices endpoint to JSON names. Every scope id, the
 * price, the quantity threshold, the reduction fields and the validity dates are nullable, so keys
 * missing from the JSON stay null rather than becoming 0.
 */
using System;
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources;

/// <summary>Specific price (/api/specific_prices).</summary>
[PrestashopResource("specific_prices", "specific_price")]
public class PrestashopSpecificPrice : PrestashopResource
{
    [JsonPropertyName("id_product")]
    public int? ProductId { get; set; }

    [JsonPropertyName("id_product_attribute")]
    public int? CombinationId { get; set; }

    [JsonPropertyName("id_shop")]
    public int? ShopId { get; set; }

    [JsonPropertyName("id_shop_group")]
    public int? ShopGroupId { get; set; }

    [JsonPropertyName("id_cart")]
    public int? CartId { get; set; }

    [JsonPropertyName("id_currency")]
    public int? CurrencyId { get; set; }

    [JsonPropertyName("id_country")]
    public int? CountryId { get; set; }

    [JsonPropertyName("id_group")]
    public int? GroupId { get; set; }

    [JsonPropertyName("id_customer")]
    public int? CustomerId { get; set; }

    [JsonPropertyName("id_specific_price_rule")]
    public int? SpecificPriceRuleId { get; set; }

    /// <summary>
    /// Price and Reduction bind from JSON numbers as decimals; ReductionType further down stays a
    /// raw string and is not checked against any set of values.
    /// </summary>
    [JsonPropertyName("price")]
    public decimal? Price { get; set; }

    [JsonPropertyName("from_quantity")]
    public int? FromQuantity { get; set; }

    [JsonPropertyName("reduction")]
    public decimal? Reduction { get; set; }

    [JsonPropertyName("reduction_tax")]
    public int? ReductionTax { get; set; }

    [JsonPropertyName("reduction_type")]
    public string ReductionType { get; set; }

    /// <summary>
    /// From and To bind only from ISO 8601 strings under default serializer options.
    /// </summary>
    [JsonPropertyName("from")]
    public DateTime? From { get; set; }

    [JsonPropertyName("to")]
    public DateTime? To { get; set; }
}
