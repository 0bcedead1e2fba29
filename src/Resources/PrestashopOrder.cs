/*
 * Gives an order and its line items a JSON shape. PrestashopOrder holds ids of related records,
 * money totals as decimal? and a nested PrestashopOrderAssociations whose OrderRows list is marked
 * PrestashopReadOnly. Each PrestashopOrderRow is a flat item with its own Id, product ids, names,
 * codes and prices.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources
{
    /// <summary>
    /// Links to other records are bare int? ids such as CustomerId and CartId; nothing here loads
    /// or checks the records they point to.
    /// </summary>
    [PrestashopResource("orders", "order")]
    public class PrestashopOrder : PrestashopResource
    {
        [JsonPropertyName("reference")]
        public string? Reference { get; set; }

        [JsonPropertyName("id_address_delivery")]
        public int? DeliveryAddressId { get; set; }

        [JsonPropertyName("id_address_invoice")]
        public int? InvoiceAddressId { get; set; }

        [JsonPropertyName("id_cart")]
        public int? CartId { get; set; }

        [JsonPropertyName("id_currency")]
        public int? CurrencyId { get; set; }

        [JsonPropertyName("id_lang")]
        public int? LanguageId { get; set; }

        [JsonPropertyName("id_customer")]
        public int? CustomerId { get; set; }

        [JsonPropertyName("id_carrier")]
        public int? CarrierId { get; set; }

        /// <summary>
        /// Holds an order state as a number, not an object; the key "current_state" has no id_
        /// prefix, though the property name adds Id.
        /// </summary>
        [JsonPropertyName("current_state")]
        public int? CurrentStateId { get; set; }

        [JsonPropertyName("module")]
        public string? Module { get; set; }

        [JsonPropertyName("payment")]
        public string? Payment { get; set; }

        [JsonPropertyName("id_shop")]
        public int? ShopId { get; set; }

        [JsonPropertyName("id_shop_group")]
        public int? ShopGroupId { get; set; }

        [JsonPropertyName("secure_key")]
        public string? SecureKey { get; set; }

        [JsonPropertyName("recyclable")]
        public bool? Recyclable { get; set; }

        [JsonPropertyName("gift")]
        public bool? Gift { get; set; }

        [JsonPropertyName("gift_message")]
        public string? GiftMessage { get; set; }

        [JsonPropertyName("mobile_theme")]
        public bool? MobileTheme { get; set; }

        /// <summary>
        /// Totals come as plain, tax-included and tax-excluded values under separate keys. Each is
        /// stored as received and none is computed from the others, so whoever sets them must keep
        /// them consistent.
        /// </summary>
        [JsonPropertyName("total_discounts")]
        public decimal? TotalDiscounts { get; set; }

        [JsonPropertyName("total_discounts_tax_incl")]
        public decimal? TotalDiscountsTaxIncl { get; set; }

        [JsonPropertyName("total_discounts_tax_excl")]
        public decimal? TotalDiscountsTaxExcl { get; set; }

        [JsonPropertyName("total_paid")]
        public decimal? TotalPaid { get; set; }

        [JsonPropertyName("total_paid_tax_incl")]
        public decimal? TotalPaidTaxIncl { get; set; }

        [JsonPropertyName("total_paid_tax_excl")]
        public decimal? TotalPaidTaxExcl { get; set; }

        [JsonPropertyName("total_paid_real")]
        public decimal? TotalPaidReal { get; set; }

        [JsonPropertyName("total_products")]
        public decimal? TotalProducts { get; set; }

        [JsonPropertyName("total_products_wt")]
        public decimal? TotalProductsWithTax { get; set; }

        [JsonPropertyName("total_shipping")]
        public decimal? TotalShipping { get; set; }

        [JsonPropertyName("total_shipping_tax_incl")]
        public decimal? TotalShippingTaxIncl { get; set; }

        [JsonPropertyName("total_shipping_tax_excl")]
        public decimal? TotalShippingTaxExcl { get; set; }

        [JsonPropertyName("carrier_tax_rate")]
        public decimal? CarrierTaxRate { get; set; }

        [JsonPropertyName("total_wrapping")]
        public decimal? TotalWrapping { get; set; }

        [JsonPropertyName("total_wrapping_tax_incl")]
        public decimal? TotalWrappingTaxIncl { get; set; }

        [JsonPropertyName("total_wrapping_tax_excl")]
        public decimal? TotalWrappingTaxExcl { get; set; }

        /// <summary>
        /// RoundMode and RoundType are raw ints; no enum here gives their values meaning.
        /// </summary>
        [JsonPropertyName("round_mode")]
        public int? RoundMode { get; set; }

        [JsonPropertyName("round_type")]
        public int? RoundType { get; set; }

        [JsonPropertyName("conversion_rate")]
        public decimal? ConversionRate { get; set; }

        /// <summary>
        /// Invoice and delivery numbers are int?, so a missing key gives null rather than 0.
        /// </summary>
        [JsonPropertyName("invoice_number")]
        public int? InvoiceNumber { get; set; }

        [JsonPropertyName("invoice_date")]
        public DateTime? InvoiceDate { get; set; }

        [JsonPropertyName("delivery_number")]
        public int? DeliveryNumber { get; set; }

        [JsonPropertyName("delivery_date")]
        public DateTime? DeliveryDate { get; set; }

        [JsonPropertyName("valid")]
        public bool? Valid { get; set; }

        [JsonPropertyName("shipping_number")]
        public string? ShippingNumber { get; set; }

        [JsonPropertyName("note")]
        public string? Note { get; set; }

        [JsonPropertyName("date_add")]
        public DateTime? DateAdd { get; set; }

        [JsonPropertyName("date_upd")]
        public DateTime? DateUpd { get; set; }

        [JsonPropertyName("associations")]
        public PrestashopOrderAssociations? Associations { get; set; }
    }

    public class PrestashopOrderAssociations
    {
        /// <summary>
        /// In this file, only the order rows are marked PrestashopReadOnly, and unlike the
        /// id-reference lists elsewhere, each entry is a full PrestashopOrderRow.
        /// </summary>
        [PrestashopReadOnly]
        [PrestashopAssociationItem("order_row")]
        [JsonPropertyName("order_rows")]
        public List<PrestashopOrderRow>? OrderRows { get; set; }
    }

    public class PrestashopOrderRow
    {
        /// <summary>
        /// Id is the only non-nullable property in these types: a row parsed without an "id" key
        /// gets 0, which looks the same as an explicit 0.
        /// </summary>
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("product_id")]
        public int? ProductId { get; set; }

        /// <summary>
        /// The key "product_attribute_id" maps to CombinationId, the same mapping
        /// PrestashopOrderDetail uses.
        /// </summary>
        [JsonPropertyName("product_attribute_id")]
        public int? CombinationId { get; set; }

        [JsonPropertyName("product_quantity")]
        public int? Quantity { get; set; }

        [JsonPropertyName("product_name")]
        public string? ProductName { get; set; }

        [JsonPropertyName("product_reference")]
        public string? ProductReference { get; set; }

        [JsonPropertyName("product_ean13")]
        public string? ProductEan13 { get; set; }

        [JsonPropertyName("product_isbn")]
        public string? ProductIsbn { get; set; }

        [JsonPropertyName("product_upc")]
        public string? ProductUpc { get; set; }

        /// <summary>
        /// Prices are decimal? so amounts keep their exact base-10 digits; a row has one
        /// product_price plus unit prices with and without tax.
        /// </summary>
        [JsonPropertyName("product_price")]
        public decimal? ProductPrice { get; set; }

        [JsonPropertyName("id_customization")]
        public int? CustomizationId { get; set; }

        [JsonPropertyName("unit_price_tax_incl")]
        public decimal? UnitPriceTaxIncl { get; set; }

        [JsonPropertyName("unit_price_tax_excl")]
        public decimal? UnitPriceTaxExcl { get; set; }
    }
}
