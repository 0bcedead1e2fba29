/*
 * Models a carrier record for the Prestashop XML format. Element names come from each
 * JsonPropertyName, and nullable fields that are left unset are skipped on write. Delay is the one
 * field here that can carry a text per language, and PrestashopXml.WriteValue decides how it is
 * written.
 */
using System;
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources
{
    [PrestashopResource("carriers", "carrier")]
    public class PrestashopCarrier : PrestashopResource
    {
        [JsonPropertyName("id_reference")] public int? ReferenceId { get; set; }

        // Single language on the wire.
        [JsonPropertyName("name")] public string Name { get; set; }
        /// <summary>
        /// A Delay with one entry whose LanguageId is 0 is written as plain text. Any other content
        /// becomes one language element per entry, each with an id attribute, so ids 1 and 2 give
        /// two language children.
        /// </summary>
        [JsonPropertyName("delay")] public PrestashopTranslations Delay { get; set; }
        [JsonPropertyName("active")] public bool? Active { get; set; }
        [JsonPropertyName("deleted")] public bool? Deleted { get; set; }
        [JsonPropertyName("is_free")] public bool? IsFree { get; set; }
        [JsonPropertyName("url")] public string Url { get; set; }
        [JsonPropertyName("id_tax_rules_group")] public int? TaxRulesGroupId { get; set; }
        [JsonPropertyName("shipping_handling")] public bool? ShippingHandling { get; set; }
        [JsonPropertyName("shipping_external")] public bool? ShippingExternal { get; set; }
        [JsonPropertyName("range_behavior")] public bool? RangeBehavior { get; set; }
        [JsonPropertyName("shipping_method")] public int? ShippingMethod { get; set; }
        [JsonPropertyName("max_width")] public int? MaxWidth { get; set; }
        [JsonPropertyName("max_height")] public int? MaxHeight { get; set; }
        [JsonPropertyName("max_depth")] public int? MaxDepth { get; set; }
        /// <summary>
        /// This is a decimal, which FormatValue writes in invariant culture with no trailing zeros,
        /// so 2.500m goes out as 2.5.
        /// </summary>
        [JsonPropertyName("max_weight")] public decimal? MaxWeight { get; set; }
        [JsonPropertyName("grade")] public int? Grade { get; set; }
        [JsonPropertyName("is_module")] public bool? IsModule { get; set; }
        [JsonPropertyName("external_module_name")] public string ExternalModuleName { get; set; }
        [JsonPropertyName("need_range")] public bool? NeedRange { get; set; }
        [JsonPropertyName("position")] public int? Position { get; set; }
    }
}
