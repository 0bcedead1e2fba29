/*
 * Gives a single order line its own record, with more fields than the embedded PrestashopOrderRow.
 * It links back to its order, invoice, warehouse and shop by id and carries quantities,
 * reductions, tax data, download data and price totals. All values are nullable, so a partial JSON
 * body leaves absent fields null. Tax links sit in a nested associations list marked
 * PrestashopReadOnly, each entry an id reference.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources
{
    /// <summary>
    /// Product fields repeat those of PrestashopOrderRow under the same keys, such as
    /// "product_attribute_id" mapped to CombinationId, so code reading either type can match them
    /// key by key.
    /// </summary>
    [PrestashopResource("order_details", "order_detail")]
    public class PrestashopOrderDetail : PrestashopResource
    {
        [JsonPropertyName("id_order")]
        public int? OrderId { get; set; }

        [JsonPropertyName("id_order_invoice")]
        public int? OrderInvoiceId { get; set; }

        [JsonPropertyName("id_warehouse")]
        public int? WarehouseId { get; set; }

        [JsonPropertyName("id_shop")]
        public int? ShopId { get; set; }

        [JsonPropertyName("product_id")]
        public int? ProductId { get; set; }

        [JsonPropertyName("product_attribute_id")]
        public int? CombinationId { get; set; }

        [JsonPropertyName("id_customization")]
        public int? CustomizationId { get; set; }

        [JsonPropertyName("product_name")]
        public string? ProductName { get; set; }

        /// <summary>
        /// Ordered, in-stock, returned, refunded and reinjected counts are separate ints; nothing
        /// here stops a refunded count of 3 from exceeding an ordered count of 2.
        /// </summary>
        [JsonPropertyName("product_quantity")]
        public int? ProductQuantity { get; set; }

        [JsonPropertyName("product_quantity_in_stock")]
        public int? ProductQuantityInStock { get; set; }

        [JsonPropertyName("product_quantity_return")]
        public int? ProductQuantityReturn { get; set; }

        [JsonPropertyName("product_quantity_refunded")]
        public int? ProductQuantityRefunded { get; set; }

        [JsonPropertyName("product_quantity_reinjected")]
        public int? ProductQuantityReinjected { get; set; }

        [JsonPropertyName("product_price")]
        public decimal? ProductPrice { get; set; }

        /// <summary>
        /// ReductionPercent and the ReductionAmount fields are stored separately, and this class
        /// applies neither to ProductPrice.
        /// </summary>
        [JsonPropertyName("reduction_percent")]
        public decimal? ReductionPercent { get; set; }

        [JsonPropertyName("reduction_amount")]
        public decimal? ReductionAmount { get; set; }

        [JsonPropertyName("reduction_amount_tax_incl")]
        public decimal? ReductionAmountTaxIncl { get; set; }

        [JsonPropertyName("reduction_amount_tax_excl")]
        public decimal? ReductionAmountTaxExcl { get; set; }

        [JsonPropertyName("group_reduction")]
        public decimal? GroupReduction { get; set; }

        /// <summary>
        /// ProductQuantityDiscount is a decimal? while DiscountQuantityApplied further down is an
        /// int?, so the two hold different kinds of value.
        /// </summary>
        [JsonPropertyName("product_quantity_discount")]
        public decimal? ProductQuantityDiscount { get; set; }

        [JsonPropertyName("product_ean13")]
        public string? ProductEan13 { get; set; }

        [JsonPropertyName("product_isbn")]
        public string? ProductIsbn { get; set; }

        [JsonPropertyName("product_upc")]
        public string? ProductUpc { get; set; }

        [JsonPropertyName("product_mpn")]
        public string? ProductMpn { get; set; }

        [JsonPropertyName("product_reference")]
        public string? ProductReference { get; set; }

        [JsonPropertyName("product_supplier_reference")]
        public string? ProductSupplierReference { get; set; }

        [JsonPropertyName("product_weight")]
        public decimal? ProductWeight { get; set; }

        [JsonPropertyName("id_tax_rules_group")]
        public int? TaxRulesGroupId { get; set; }

        /// <summary>
        /// The tax computation method is a raw int with no enum attached here.
        /// </summary>
        [JsonPropertyName("tax_computation_method")]
        public int? TaxComputationMethod { get; set; }

        [JsonPropertyName("ecotax")]
        public decimal? Ecotax { get; set; }

        [JsonPropertyName("ecotax_tax_rate")]
        public decimal? EcotaxTaxRate { get; set; }

        [JsonPropertyName("discount_quantity_applied")]
        public int? DiscountQuantityApplied { get; set; }

        /// <summary>
        /// The download fields hold a hash string, a count and a deadline; the class neither
        /// generates nor checks any of them.
        /// </summary>
        [JsonPropertyName("download_hash")]
        public string? DownloadHash { get; set; }

        [JsonPropertyName("download_nb")]
        public int? DownloadNb { get; set; }

        [JsonPropertyName("download_deadline")]
        public DateTime? DownloadDeadline { get; set; }

        [JsonPropertyName("unit_price_tax_incl")]
        public decimal? UnitPriceTaxIncl { get; set; }

        [JsonPropertyName("unit_price_tax_excl")]
        public decimal? UnitPriceTaxExcl { get; set; }

        /// <summary>
        /// Totals are stored, not derived: a quantity of 2 at a unit price of 10.00 leaves
        /// TotalPriceTaxExcl unset, not 20.00, unless the caller sets it.
        /// </summary>
        [JsonPropertyName("total_price_tax_incl")]
        public decimal? TotalPriceTaxIncl { get; set; }

        [JsonPropertyName("total_price_tax_excl")]
        public decimal? TotalPriceTaxExcl { get; set; }

        [JsonPropertyName("total_shipping_price_tax_excl")]
        public decimal? TotalShippingPriceTaxExcl { get; set; }

        [JsonPropertyName("total_shipping_price_tax_incl")]
        public decimal? TotalShippingPriceTaxIncl { get; set; }

        [JsonPropertyName("purchase_supplier_price")]
        public decimal? PurchaseSupplierPrice { get; set; }

        [JsonPropertyName("original_product_price")]
        public decimal? OriginalProductPrice { get; set; }

        [JsonPropertyName("original_wholesale_price")]
        public decimal? OriginalWholesalePrice { get; set; }

        [JsonPropertyName("total_refunded_tax_excl")]
        public decimal? TotalRefundedTaxExcl { get; set; }

        [JsonPropertyName("total_refunded_tax_incl")]
        public decimal? TotalRefundedTaxIncl { get; set; }

        [JsonPropertyName("associations")]
        public PrestashopOrderDetailAssociations? Associations { get; set; }
    }

    public class PrestashopOrderDetailAssociations
    {
        /// <summary>
        /// Tax entries are id references with item name "tax"; like the order rows in
        /// PrestashopOrderAssociations, this list is marked PrestashopReadOnly.
        /// </summary>
        [PrestashopReadOnly]
        [PrestashopAssociationItem("tax")]
        [JsonPropertyName("taxes")]
        public List<PrestashopIdReference>? Taxes { get; set; }
    }
}
