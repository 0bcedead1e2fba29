/*
 * Gives a manufacturer record a JSON shape, with localized text fields typed as
 * PrestashopTranslations and address links held in a nested associations object. Among the
 * manufacturer's own properties, only LinkRewrite carries PrestashopReadOnly.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources
{
    [PrestashopResource("manufacturers", "manufacturer")]
    public class PrestashopManufacturer : PrestashopResource
    {
        [JsonPropertyName("name")]
        public string? Name { get; set; }

        [JsonPropertyName("active")]
        public bool? Active { get; set; }

        /// <summary>
        /// This is the only property in the class marked PrestashopReadOnly, so whatever handling
        /// that attribute brings applies here and not to Name or the translated fields.
        /// </summary>
        [PrestashopReadOnly]
        [JsonPropertyName("link_rewrite")]
        public string? LinkRewrite { get; set; }

        [JsonPropertyName("description")]
        public PrestashopTranslations? Description { get; set; }

        [JsonPropertyName("short_description")]
        public PrestashopTranslations? ShortDescription { get; set; }

        [JsonPropertyName("meta_title")]
        public PrestashopTranslations? MetaTitle { get; set; }

        [JsonPropertyName("meta_description")]
        public PrestashopTranslations? MetaDescription { get; set; }

        [JsonPropertyName("meta_keywords")]
        public PrestashopTranslations? MetaKeywords { get; set; }

        [JsonPropertyName("date_add")]
        public DateTime? DateAdd { get; set; }

        [JsonPropertyName("date_upd")]
        public DateTime? DateUpd { get; set; }

        [JsonPropertyName("associations")]
        public PrestashopManufacturerAssociations? Associations { get; set; }
    }

    public class PrestashopManufacturerAssociations
    {
        /// <summary>
        /// Each entry is an id reference with item name "address", not a full address object.
        /// </summary>
        [PrestashopAssociationItem("address")]
        [JsonPropertyName("addresses")]
        public List<PrestashopIdReference>? Addresses { get; set; }
    }
}
