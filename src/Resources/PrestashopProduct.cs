/*
 * Maps a product from the products endpoint to JSON property names, with multilingual texts held
 * as PrestashopTranslations lists. Fields marked PrestashopReadOnly, on the product and in its
 * associations, only carry a marker that takes effect where reflection reads it; nothing in these
 * types acts on it. Linked records sit in PrestashopProductAssociations, where each list names the
 * singular node of its items through PrestashopAssociationItem. Most items are bare id references,
 * while features, stock rows and bundle items add further ids or a quantity.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources;

/// <summary>
/// Product as it comes back from GET /api/products/{id}.
///
/// Numeric fields are nullable so that an entity can be fetched, edited and
/// posted back without silently overwriting values with defaults.
/// </summary>
[PrestashopResource("products", "product")]
public class PrestashopProduct : PrestashopResource
{
    [JsonPropertyName("name")]
    public PrestashopTranslations Name { get; set; }

    [JsonPropertyName("reference")]
    public string Reference { get; set; }

    [JsonPropertyName("supplier_reference")]
    public string SupplierReference { get; set; }

    [JsonPropertyName("ean13")]
    public string Ean13 { get; set; }

    [JsonPropertyName("isbn")]
    public string Isbn { get; set; }

    [JsonPropertyName("upc")]
    public string Upc { get; set; }

    [JsonPropertyName("mpn")]
    public string Mpn { get; set; }

    /// <summary>
    /// Both product_type and type are mapped as separate raw strings; neither is checked or kept in
    /// step with the other here.
    /// </summary>
    [JsonPropertyName("product_type")]
    public string ProductType { get; set; }

    [JsonPropertyName("type")]
    public string Type { get; set; }

    [JsonPropertyName("active")]
    public bool? Active { get; set; }

    /// <summary>
    /// Decimal keeps prices exact through a read and write back; under default serializer options a
    /// JSON string such as "19.90" will not bind to it and throws.
    /// </summary>
    [JsonPropertyName("price")]
    public decimal? Price { get; set; }

    [JsonPropertyName("wholesale_price")]
    public decimal? WholesalePrice { get; set; }

    [JsonPropertyName("id_tax_rules_group")]
    public int? TaxRulesGroupId { get; set; }

    [JsonPropertyName("ecotax")]
    public decimal? Ecotax { get; set; }

    [JsonPropertyName("on_sale")]
    public bool? OnSale { get; set; }

    [JsonPropertyName("online_only")]
    public bool? OnlineOnly { get; set; }

    [JsonPropertyName("unity")]
    public string Unity { get; set; }

    [JsonPropertyName("unit_price")]
    public decimal? UnitPrice { get; set; }

    [JsonPropertyName("unit_price_ratio")]
    public decimal? UnitPriceRatio { get; set; }

    [JsonPropertyName("additional_shipping_cost")]
    public decimal? AdditionalShippingCost { get; set; }

    [JsonPropertyName("id_category_default")]
    public int? DefaultCategoryId { get; set; }

    [JsonPropertyName("id_manufacturer")]
    public int? ManufacturerId { get; set; }

    [JsonPropertyName("id_supplier")]
    public int? SupplierId { get; set; }

    [JsonPropertyName("id_shop_default")]
    public int? DefaultShopId { get; set; }

    [JsonPropertyName("id_default_image")]
    public int? DefaultImageId { get; set; }

    [JsonPropertyName("id_default_combination")]
    public int? DefaultCombinationId { get; set; }

    [JsonPropertyName("cache_default_attribute")]
    public int? CacheDefaultAttribute { get; set; }

    /// <summary>
    /// PrestashopReadOnly is set here and on the next three properties, but JsonPropertyName still
    /// maps them, so System.Text.Json reads and writes them like any other field unless code acting
    /// on the marker drops them.
    /// </summary>
    [PrestashopReadOnly]
    [JsonPropertyName("position_in_category")]
    public int? PositionInCategory { get; set; }

    [PrestashopReadOnly]
    [JsonPropertyName("quantity")]
    public int? Quantity { get; set; }

    [PrestashopReadOnly]
    [JsonPropertyName("manufacturer_name")]
    public string ManufacturerName { get; set; }

    [PrestashopReadOnly]
    [JsonPropertyName("new")]
    public bool? New { get; set; }

    [JsonPropertyName("minimal_quantity")]
    public int? MinimalQuantity { get; set; }

    [JsonPropertyName("low_stock_threshold")]
    public int? LowStockThreshold { get; set; }

    [JsonPropertyName("low_stock_alert")]
    public bool? LowStockAlert { get; set; }

    [JsonPropertyName("location")]
    public string Location { get; set; }

    [JsonPropertyName("width")]
    public decimal? Width { get; set; }

    [JsonPropertyName("height")]
    public decimal? Height { get; set; }

    [JsonPropertyName("depth")]
    public decimal? Depth { get; set; }

    [JsonPropertyName("weight")]
    public decimal? Weight { get; set; }

    [JsonPropertyName("quantity_discount")]
    public bool? QuantityDiscount { get; set; }

    [JsonPropertyName("cache_is_pack")]
    public bool? CacheIsPack { get; set; }

    [JsonPropertyName("cache_has_attachments")]
    public bool? CacheHasAttachments { get; set; }

    [JsonPropertyName("is_virtual")]
    public bool? IsVirtual { get; set; }

    [JsonPropertyName("state")]
    public int? State { get; set; }

    [JsonPropertyName("additional_delivery_times")]
    public int? AdditionalDeliveryTimes { get; set; }

    [JsonPropertyName("delivery_in_stock")]
    public PrestashopTranslations DeliveryInStock { get; set; }

    [JsonPropertyName("delivery_out_stock")]
    public PrestashopTranslations DeliveryOutStock { get; set; }

    /// <summary>
    /// Customizable, TextFields and UploadableFiles are typed int?, unlike the boolean flags, so a
    /// JSON true or false here fails to bind.
    /// </summary>
    [JsonPropertyName("customizable")]
    public int? Customizable { get; set; }

    [JsonPropertyName("text_fields")]
    public int? TextFields { get; set; }

    [JsonPropertyName("uploadable_files")]
    public int? UploadableFiles { get; set; }

    [JsonPropertyName("redirect_type")]
    public string RedirectType { get; set; }

    [JsonPropertyName("id_type_redirected")]
    public int? RedirectedTypeId { get; set; }

    [JsonPropertyName("available_for_order")]
    public bool? AvailableForOrder { get; set; }

    /// <summary>
    /// System.Text.Json binds DateTime only from ISO 8601 strings under default options; a value in
    /// another layout throws JsonException unless a converter is added.
    /// </summary>
    [JsonPropertyName("available_date")]
    public DateTime? AvailableDate { get; set; }

    [JsonPropertyName("show_condition")]
    public bool? ShowCondition { get; set; }

    [JsonPropertyName("condition")]
    public string Condition { get; set; }

    [JsonPropertyName("show_price")]
    public bool? ShowPrice { get; set; }

    [JsonPropertyName("indexed")]
    public bool? Indexed { get; set; }

    [JsonPropertyName("visibility")]
    public string Visibility { get; set; }

    [JsonPropertyName("advanced_stock_management")]
    public bool? AdvancedStockManagement { get; set; }

    [JsonPropertyName("pack_stock_type")]
    public int? PackStockType { get; set; }

    /// <summary>
    /// Description and the texts after it are multilingual: a JSON string reads as one entry under
    /// language id 0, but on write every list becomes an array of id/value objects.
    /// </summary>
    [JsonPropertyName("description")]
    public PrestashopTranslations Description { get; set; }

    [JsonPropertyName("description_short")]
    public PrestashopTranslations DescriptionShort { get; set; }

    [JsonPropertyName("link_rewrite")]
    public PrestashopTranslations LinkRewrite { get; set; }

    [JsonPropertyName("meta_title")]
    public PrestashopTranslations MetaTitle { get; set; }

    [JsonPropertyName("meta_description")]
    public PrestashopTranslations MetaDescription { get; set; }

    [JsonPropertyName("meta_keywords")]
    public PrestashopTranslations MetaKeywords { get; set; }

    [JsonPropertyName("available_now")]
    public PrestashopTranslations AvailableNow { get; set; }

    [JsonPropertyName("available_later")]
    public PrestashopTranslations AvailableLater { get; set; }

    /// <summary>
    /// DateAdd and DateUpd follow the same ISO 8601 binding rule as AvailableDate.
    /// </summary>
    [JsonPropertyName("date_add")]
    public DateTime? DateAdd { get; set; }

    [JsonPropertyName("date_upd")]
    public DateTime? DateUpd { get; set; }

    /// <summary>
    /// Null when the JSON has no associations key; each list inside is likewise null, not empty,
    /// when its own key is absent.
    /// </summary>
    [JsonPropertyName("associations")]
    public PrestashopProductAssociations Associations { get; set; }
}

/// <summary>
/// Each list carries the singular node name of its items in PrestashopAssociationItem beside the
/// plural JSON name, so both forms are known for one property.
/// </summary>
public class PrestashopProductAssociations
{
    [PrestashopAssociationItem("category")]
    [JsonPropertyName("categories")]
    public List<PrestashopIdReference> Categories { get; set; }

    [PrestashopAssociationItem("image")]
    [JsonPropertyName("images")]
    public List<PrestashopIdReference> Images { get; set; }

    [PrestashopAssociationItem("combination")]
    [JsonPropertyName("combinations")]
    public List<PrestashopIdReference> Combinations { get; set; }

    [PrestashopAssociationItem("product_option_value")]
    [JsonPropertyName("product_option_values")]
    public List<PrestashopIdReference> ProductOptionValues { get; set; }

    [PrestashopAssociationItem("product_feature")]
    [JsonPropertyName("product_features")]
    public List<PrestashopProductFeatureReference> ProductFeatures { get; set; }

    [PrestashopAssociationItem("tag")]
    [JsonPropertyName("tags")]
    public List<PrestashopIdReference> Tags { get; set; }

    /// <summary>
    /// Stock rows are the only association marked read-only.
    /// </summary>
    [PrestashopReadOnly]
    [PrestashopAssociationItem("stock_available")]
    [JsonPropertyName("stock_availables")]
    public List<PrestashopStockAvailableReference> StockAvailables { get; set; }

    [PrestashopAssociationItem("attachment")]
    [JsonPropertyName("attachments")]
    public List<PrestashopIdReference> Attachments { get; set; }

    /// <summary>
    /// Accessories and ProductBundle share the item node name product, so that name alone does not
    /// tell the two lists apart; their JSON names and item types differ.
    /// </summary>
    [PrestashopAssociationItem("product")]
    [JsonPropertyName("accessories")]
    public List<PrestashopIdReference> Accessories { get; set; }

    [PrestashopAssociationItem("product")]
    [JsonPropertyName("product_bundle")]
    public List<PrestashopProductBundleItem> ProductBundle { get; set; }
}

/// <summary>
/// Id is a non-nullable int and becomes 0 when the key is missing, while the feature value id may
/// be absent and then stays null.
/// </summary>
public class PrestashopProductFeatureReference
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("id_feature_value")]
    public int? FeatureValueId { get; set; }
}

/// <summary>
/// CombinationId is nullable, so a row without an id_product_attribute key is told apart from one
/// holding 0.
/// </summary>
public class PrestashopStockAvailableReference
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("id_product_attribute")]
    public int? CombinationId { get; set; }
}

/// <summary>
/// Bundle entry: a product id plus an optional combination id and quantity; missing optional keys
/// stay null.
/// </summary>
public class PrestashopProductBundleItem
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("id_product_attribute")]
    public int? CombinationId { get; set; }

    [JsonPropertyName("quantity")]
    public int? Quantity { get; set; }
}
