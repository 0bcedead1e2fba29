/*
 * Models a product combination for the Prestashop XML format. ProductId ties it to its product,
 * and Associations ties it to option values and images. Scalar fields become elements named by
 * JsonPropertyName, and null ones are left out. The two association lists are written as wrapper
 * elements holding one child element per item.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources
{
    [PrestashopResource("combinations", "combination")]
    public class PrestashopCombination : PrestashopResource
    {
        [JsonPropertyName("id_product")] public int? ProductId { get; set; }
        [JsonPropertyName("reference")] public string Reference { get; set; }
        [JsonPropertyName("supplier_reference")] public string SupplierReference { get; set; }
        [JsonPropertyName("ean13")] public string Ean13 { get; set; }
        [JsonPropertyName("isbn")] public string Isbn { get; set; }
        [JsonPropertyName("upc")] public string Upc { get; set; }
        [JsonPropertyName("mpn")] public string Mpn { get; set; }
        /// <summary>
        /// Prices, ecotax, weight and unit price impact are decimals. They are written in invariant
        /// culture with up to twelve decimals and no trailing zeros, so 19.90m becomes 19.9.
        /// </summary>
        [JsonPropertyName("wholesale_price")] public decimal? WholesalePrice { get; set; }
        [JsonPropertyName("price")] public decimal? Price { get; set; }
        [JsonPropertyName("ecotax")] public decimal? Ecotax { get; set; }
        [JsonPropertyName("weight")] public decimal? Weight { get; set; }
        [JsonPropertyName("unit_price_impact")] public decimal? UnitPriceImpact { get; set; }
        [JsonPropertyName("minimal_quantity")] public int? MinimalQuantity { get; set; }
        [JsonPropertyName("low_stock_threshold")] public int? LowStockThreshold { get; set; }
        [JsonPropertyName("low_stock_alert")] public bool? LowStockAlert { get; set; }
        [JsonPropertyName("default_on")] public bool? DefaultOn { get; set; }
        [JsonPropertyName("available_date")] public DateTime? AvailableDate { get; set; }

        [JsonPropertyName("available_now")] public PrestashopTranslations AvailableNow { get; set; }
        [JsonPropertyName("available_later")] public PrestashopTranslations AvailableLater { get; set; }

        [JsonPropertyName("associations")] public PrestashopCombinationAssociations Associations { get; set; }
    }

    /// <summary>
    /// Each list must keep its PrestashopAssociationItem attribute, or writing throws
    /// InvalidOperationException. A null list is skipped, while an empty list produces an empty
    /// wrapper element such as an empty images element.
    /// </summary>
    public class PrestashopCombinationAssociations
    {
        [JsonPropertyName("product_option_values")]
        [PrestashopAssociationItem("product_option_value")]
        public List<PrestashopIdReference> ProductOptionValues { get; set; }

        [JsonPropertyName("images")]
        [PrestashopAssociationItem("image")]
        public List<PrestashopIdReference> Images { get; set; }
    }
}
