/*
 * Models a country record for the Prestashop XML format. Name is the only per-language field;
 * every other field is a single nullable value that is left out of the XML when null.
 */
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources
{
    [PrestashopResource("countries", "country")]
    public class PrestashopCountry : PrestashopResource
    {
        [JsonPropertyName("name")] public PrestashopTranslations Name { get; set; }
        [JsonPropertyName("iso_code")] public string IsoCode { get; set; }
        [JsonPropertyName("id_zone")] public int? ZoneId { get; set; }
        [JsonPropertyName("id_currency")] public int? CurrencyId { get; set; }
        /// <summary>
        /// CallPrefix is an int, so it is written as a plain number in invariant culture.
        /// </summary>
        [JsonPropertyName("call_prefix")] public int? CallPrefix { get; set; }
        [JsonPropertyName("active")] public bool? Active { get; set; }
        [JsonPropertyName("contains_states")] public bool? ContainsStates { get; set; }
        [JsonPropertyName("need_identification_number")] public bool? NeedIdentificationNumber { get; set; }
        [JsonPropertyName("need_zip_code")] public bool? NeedZipCode { get; set; }
        [JsonPropertyName("zip_code_format")] public string ZipCodeFormat { get; set; }
        [JsonPropertyName("display_tax_label")] public bool? DisplayTaxLabel { get; set; }
    }
}
