/*
 * Holds one address record for the Prestashop XML format. PrestashopXml takes each property's
 * JsonPropertyName as its element name and writes the value with FormatValue. Every field is
 * nullable, and a null property is skipped on write. An update built from a partly filled object
 * therefore sends only the fields that were set.
 */
using System;
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources
{
    [PrestashopResource("addresses", "address")]
    public class PrestashopAddress : PrestashopResource
    {
        /// <summary>
        /// The id_customer, id_manufacturer, id_supplier and id_warehouse keys are plain numbers.
        /// Nothing here checks that only one of them is set or that they point at existing records.
        /// </summary>
        [JsonPropertyName("id_customer")] public int? CustomerId { get; set; }
        [JsonPropertyName("id_manufacturer")] public int? ManufacturerId { get; set; }
        [JsonPropertyName("id_supplier")] public int? SupplierId { get; set; }
        [JsonPropertyName("id_warehouse")] public int? WarehouseId { get; set; }
        [JsonPropertyName("id_country")] public int? CountryId { get; set; }
        [JsonPropertyName("id_state")] public int? StateId { get; set; }
        [JsonPropertyName("alias")] public string Alias { get; set; }
        [JsonPropertyName("company")] public string Company { get; set; }
        [JsonPropertyName("firstname")] public string FirstName { get; set; }
        [JsonPropertyName("lastname")] public string LastName { get; set; }
        [JsonPropertyName("vat_number")] public string VatNumber { get; set; }
        [JsonPropertyName("address1")] public string Address1 { get; set; }
        [JsonPropertyName("address2")] public string Address2 { get; set; }
        [JsonPropertyName("postcode")] public string Postcode { get; set; }
        [JsonPropertyName("city")] public string City { get; set; }
        [JsonPropertyName("other")] public string Other { get; set; }
        [JsonPropertyName("phone")] public string Phone { get; set; }
        [JsonPropertyName("phone_mobile")] public string PhoneMobile { get; set; }
        [JsonPropertyName("dni")] public string Dni { get; set; }
        /// <summary>
        /// FormatValue writes this as 1 or 0, and a null value leaves the element out.
        /// </summary>
        [JsonPropertyName("deleted")] public bool? Deleted { get; set; }
        [JsonPropertyName("date_add")] public DateTime? DateAdd { get; set; }
        [JsonPropertyName("date_upd")] public DateTime? DateUpd { get; set; }
    }
}
