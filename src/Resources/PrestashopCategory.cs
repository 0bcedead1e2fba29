/*
 * Models a category record for the Prestashop XML format, mapping properties to element names
 * through JsonPropertyName. PrestashopXml.FieldsOf drops fields marked PrestashopReadOnly, so
 * those are never written. Null fields are skipped as well. Associations is passed to the separate
 * associations writer instead of being written as a plain value.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources
{
    [PrestashopResource("categories", "category")]
    public class PrestashopCategory : PrestashopResource
    {
        [JsonPropertyName("name")] public PrestashopTranslations Name { get; set; }
        [JsonPropertyName("id_parent")] public int? ParentId { get; set; }
        [JsonPropertyName("active")] public bool? Active { get; set; }
        [JsonPropertyName("id_shop_default")] public int? DefaultShopId { get; set; }
        [JsonPropertyName("is_root_category")] public bool? IsRootCategory { get; set; }
        [JsonPropertyName("position")] public int? Position { get; set; }
        /// <summary>
        /// PrestashopReadOnly keeps LevelDepth and ProductsCountRecursive out of the written XML,
        /// so setting them has no effect on a create or update.
        /// </summary>
        [JsonPropertyName("level_depth")]
        [PrestashopReadOnly] public int? LevelDepth { get; set; }

        [JsonPropertyName("nb_products_recursive")]
        [PrestashopReadOnly] public int? ProductsCountRecursive { get; set; }

        // Language aware descriptive fields.
        [JsonPropertyName("description")] public PrestashopTranslations Description { get; set; }

        [JsonPropertyName("additional_description")]
        public PrestashopTranslations AdditionalDescription { get; set; }

        /// <summary>
        /// LinkRewrite holds one slug per language. It is written as language elements unless it
        /// has a single entry with LanguageId 0.
        /// </summary>
        [JsonPropertyName("link_rewrite")] public PrestashopTranslations LinkRewrite { get; set; }
        [JsonPropertyName("meta_title")] public PrestashopTranslations MetaTitle { get; set; }
        [JsonPropertyName("meta_description")] public PrestashopTranslations MetaDescription { get; set; }
        [JsonPropertyName("meta_keywords")] public PrestashopTranslations MetaKeywords { get; set; }
        [JsonPropertyName("date_add")] public DateTime? DateAdd { get; set; }
        [JsonPropertyName("date_upd")] public DateTime? DateUpd { get; set; }
        /// <summary>
        /// Both lists in PrestashopCategoryAssociations are read-only. A non-null Associations is
        /// therefore written as an empty associations element with no children.
        /// </summary>
        [JsonPropertyName("associations")] public PrestashopCategoryAssociations Associations { get; set; }
    }

    public class PrestashopCategoryAssociations
    {
        // Read back only, the category tree is set through the child side id_parent field.
        [JsonPropertyName("categories")]
        [PrestashopReadOnly]
        [PrestashopAssociationItem("category")]
        public List<PrestashopIdReference> Categories { get; set; }

        [JsonPropertyName("products")]
        [PrestashopReadOnly]
        [PrestashopAssociationItem("product")]
        public List<PrestashopIdReference> Products { get; set; }
    }
}
