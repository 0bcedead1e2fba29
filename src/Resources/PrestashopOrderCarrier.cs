/*
 * Gives one carrier entry of an order a JSON shape, linking it by OrderId, CarrierId and
 * OrderInvoiceId, with weight and both shipping-cost forms as decimal?.
 */
using System;
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources
{
    [PrestashopResource("order_carriers", "order_carrier")]
    public class PrestashopOrderCarrier : PrestashopResource
    {
        [JsonPropertyName("id_order")]
        public int? OrderId { get; set; }

        [JsonPropertyName("id_carrier")]
        public int? CarrierId { get; set; }

        [JsonPropertyName("id_order_invoice")]
        public int? OrderInvoiceId { get; set; }

        [JsonPropertyName("weight")]
        public decimal? Weight { get; set; }

        [JsonPropertyName("shipping_cost_tax_excl")]
        public decimal? ShippingCostTaxExcl { get; set; }

        [JsonPropertyName("shipping_cost_tax_incl")]
        public decimal? ShippingCostTaxIncl { get; set; }

        /// <summary>
        /// A string, so tracking numbers with letters or leading zeros stay intact.
        /// </summary>
        [JsonPropertyName("tracking_number")]
        public string? TrackingNumber { get; set; }

        [JsonPropertyName("date_add")]
        public DateTime? DateAdd { get; set; }
    }
}
