/*
 * Gives a language record nullable properties mapped to keys such as "iso_code" and "is_rtl",
 * under the plural "languages" and singular "language"; absent keys leave properties null.
 */
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources
{
    [PrestashopResource("languages", "language")]
    public class PrestashopLanguage : PrestashopResource
    {
        [JsonPropertyName("name")]
        public string? Name { get; set; }

        [JsonPropertyName("iso_code")]
        public string? IsoCode { get; set; }

        [JsonPropertyName("locale")]
        public string? Locale { get; set; }

        [JsonPropertyName("language_code")]
        public string? LanguageCode { get; set; }

        [JsonPropertyName("active")]
        public bool? Active { get; set; }

        [JsonPropertyName("is_rtl")]
        public bool? IsRtl { get; set; }

        /// <summary>
        /// Both date formats are plain strings; nothing here parses or applies them.
        /// </summary>
        [JsonPropertyName("date_format_lite")]
        public string? DateFormatLite { get; set; }

        [JsonPropertyName("date_format_full")]
        public string? DateFormatFull { get; set; }
    }
}
