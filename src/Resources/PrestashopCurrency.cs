/*
 * Models a currency record for the Prestashop XML format. Name, Symbol and Pattern are
 * per-language values. Names is read-only and is therefore never written back.
 */
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources
{
    [PrestashopResource("currencies", "currency")]
    public class PrestashopCurrency : PrestashopResource
    {
        [JsonPropertyName("name")] public PrestashopTranslations Name { get; set; }

        [JsonPropertyName("names")] [PrestashopReadOnly] public PrestashopTranslations Names { get; set; }

        [JsonPropertyName("symbol")] public PrestashopTranslations Symbol { get; set; }
        [JsonPropertyName("iso_code")] public string IsoCode { get; set; }
        /// <summary>
        /// This is kept as a string, so FormatValue passes it through unchanged and any leading
        /// zeros survive.
        /// </summary>
        [JsonPropertyName("numeric_iso_code")] public string NumericIsoCode { get; set; }
        [JsonPropertyName("precision")] public int? Precision { get; set; }
        /// <summary>
        /// FormatValue's decimal format trims trailing zeros, so 1.250000m is sent as 1.25.
        /// </summary>
        [JsonPropertyName("conversion_rate")] public decimal? ConversionRate { get; set; }
        [JsonPropertyName("active")] public bool? Active { get; set; }
        [JsonPropertyName("deleted")] public bool? Deleted { get; set; }
        [JsonPropertyName("unofficial")] public bool? Unofficial { get; set; }
        [JsonPropertyName("modified")] public bool? Modified { get; set; }
        [JsonPropertyName("pattern")] public PrestashopTranslations Pattern { get; set; }
    }
}
