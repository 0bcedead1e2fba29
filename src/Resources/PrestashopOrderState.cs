/*
 * Maps an order state from the order_states endpoint to JSON property names. Name and template are
 * multilingual lists, and every flag is a nullable bool, so a key missing from the JSON stays null
 * instead of reading as false.
 */
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources;

/// <summary>Order state (/api/order_states).</summary>
[PrestashopResource("order_states", "order_state")]
public class PrestashopOrderState : PrestashopResource
{
    [JsonPropertyName("name")]
    public PrestashopTranslations Name { get; set; }

    [JsonPropertyName("template")]
    public PrestashopTranslations Template { get; set; }

    [JsonPropertyName("send_email")]
    public bool? SendEmail { get; set; }

    [JsonPropertyName("module_name")]
    public string ModuleName { get; set; }

    [JsonPropertyName("invoice")]
    public bool? Invoice { get; set; }

    [JsonPropertyName("color")]
    public string Color { get; set; }

    [JsonPropertyName("logable")]
    public bool? Logable { get; set; }

    [JsonPropertyName("shipped")]
    public bool? Shipped { get; set; }

    [JsonPropertyName("unremovable")]
    public bool? Unremovable { get; set; }

    [JsonPropertyName("delivery")]
    public bool? Delivery { get; set; }

    [JsonPropertyName("hidden")]
    public bool? Hidden { get; set; }

    [JsonPropertyName("paid")]
    public bool? Paid { get; set; }

    [JsonPropertyName("pdf_delivery")]
    public bool? PdfDelivery { get; set; }

    [JsonPropertyName("pdf_invoice")]
    public bool? PdfInvoice { get; set; }

    /// <summary>
    /// Deleted is read like the other flags; nothing here filters out records where it is true.
    /// </summary>
    [JsonPropertyName("deleted")]
    public bool? Deleted { get; set; }
}
