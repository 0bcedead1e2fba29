/*
 * Gives a payment record a JSON shape. It is tied to its order by the OrderReference string rather
 * than a numeric order id, with amount and conversion rate as decimal? and card details as plain
 * strings.
 */
using System;
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources
{
    [PrestashopResource("order_payments", "order_payment")]
    public class PrestashopOrderPayment : PrestashopResource
    {
        [JsonPropertyName("order_reference")]
        public string? OrderReference { get; set; }

        [JsonPropertyName("id_currency")]
        public int? CurrencyId { get; set; }

        [JsonPropertyName("amount")]
        public decimal? Amount { get; set; }

        [JsonPropertyName("payment_method")]
        public string? PaymentMethod { get; set; }

        [JsonPropertyName("conversion_rate")]
        public decimal? ConversionRate { get; set; }

        [JsonPropertyName("transaction_id")]
        public string? TransactionId { get; set; }

        [JsonPropertyName("card_number")]
        public string? CardNumber { get; set; }

        [JsonPropertyName("card_brand")]
        public string? CardBrand { get; set; }

        /// <summary>
        /// Card expiration is a string, so the format in the JSON is kept as is and never parsed as
        /// a date.
        /// </summary>
        [JsonPropertyName("card_expiration")]
        public string? CardExpiration { get; set; }

        [JsonPropertyName("card_holder")]
        public string? CardHolder { get; set; }

        [JsonPropertyName("id_employee")]
        public int? EmployeeId { get; set; }

        [JsonPropertyName("date_add")]
        public DateTime? DateAdd { get; set; }
    }
}
