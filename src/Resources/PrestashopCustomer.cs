/*
 * Gives a customer record a JSON shape: each property's JsonPropertyName sets the snake_case key
 * it uses, and the group links sit in a nested PrestashopCustomerAssociations object. Every
 * property is nullable, so when deserializing, a key missing from the JSON leaves its property
 * null rather than a default such as 0 or false. The class attribute pairs a plural name with a
 * singular one, and the association attribute repeats that pattern with "groups" and "group".
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources
{
    /// <summary>
    /// Where a key is shortened or prefixed, the property name differs from it, so look up fields
    /// by their JsonPropertyName strings: "id_gender" is GenderId and "passwd" is Password.
    /// </summary>
    [PrestashopResource("customers", "customer")]
    public class PrestashopCustomer : PrestashopResource
    {
        [JsonPropertyName("firstname")]
        public string? FirstName { get; set; }

        [JsonPropertyName("lastname")]
        public string? LastName { get; set; }

        [JsonPropertyName("email")]
        public string? Email { get; set; }

        [JsonPropertyName("passwd")]
        public string? Password { get; set; }

        /// <summary>
        /// JSON {"id_gender": 1} sets GenderId to 1, while a body without the key leaves it null,
        /// not 0.
        /// </summary>
        [JsonPropertyName("id_gender")]
        public int? GenderId { get; set; }

        [JsonPropertyName("birthday")]
        public DateTime? Birthday { get; set; }

        [JsonPropertyName("company")]
        public string? Company { get; set; }

        [JsonPropertyName("siret")]
        public string? Siret { get; set; }

        [JsonPropertyName("ape")]
        public string? Ape { get; set; }

        [JsonPropertyName("website")]
        public string? Website { get; set; }

        [JsonPropertyName("newsletter")]
        public bool? Newsletter { get; set; }

        [JsonPropertyName("newsletter_date_add")]
        public DateTime? NewsletterDateAdd { get; set; }

        [JsonPropertyName("ip_registration_newsletter")]
        public string? IpRegistrationNewsletter { get; set; }

        [JsonPropertyName("optin")]
        public bool? Optin { get; set; }

        /// <summary>
        /// A decimal keeps base-10 amounts exact, so 0.1 does not pick up the binary rounding a
        /// double would.
        /// </summary>
        [JsonPropertyName("outstanding_allow_amount")]
        public decimal? OutstandingAllowAmount { get; set; }

        [JsonPropertyName("show_public_prices")]
        public bool? ShowPublicPrices { get; set; }

        [JsonPropertyName("id_risk")]
        public int? RiskId { get; set; }

        [JsonPropertyName("max_payment_days")]
        public int? MaxPaymentDays { get; set; }

        [JsonPropertyName("active")]
        public bool? Active { get; set; }

        [JsonPropertyName("deleted")]
        public bool? Deleted { get; set; }

        [JsonPropertyName("note")]
        public string? Note { get; set; }

        [JsonPropertyName("is_guest")]
        public bool? IsGuest { get; set; }

        [JsonPropertyName("id_shop")]
        public int? ShopId { get; set; }

        [JsonPropertyName("id_shop_group")]
        public int? ShopGroupId { get; set; }

        [JsonPropertyName("id_default_group")]
        public int? DefaultGroupId { get; set; }

        [JsonPropertyName("id_lang")]
        public int? LanguageId { get; set; }

        [JsonPropertyName("secure_key")]
        public string? SecureKey { get; set; }

        /// <summary>
        /// Typed as a string, unlike the DateTime? fields here, so the text is kept as received and
        /// never parsed as a date.
        /// </summary>
        [JsonPropertyName("last_passwd_gen")]
        public string? LastPasswordGeneration { get; set; }

        [JsonPropertyName("reset_password_token")]
        public string? ResetPasswordToken { get; set; }

        [JsonPropertyName("reset_password_validity")]
        public DateTime? ResetPasswordValidity { get; set; }

        [JsonPropertyName("date_add")]
        public DateTime? DateAdd { get; set; }

        [JsonPropertyName("date_upd")]
        public DateTime? DateUpd { get; set; }

        [JsonPropertyName("associations")]
        public PrestashopCustomerAssociations? Associations { get; set; }
    }

    public class PrestashopCustomerAssociations
    {
        /// <summary>
        /// The JSON list is plural ("groups") and the item name is singular ("group"); each entry
        /// is a PrestashopIdReference, not a full group object.
        /// </summary>
        [PrestashopAssociationItem("group")]
        [JsonPropertyName("groups")]
        public List<PrestashopIdReference>? Groups { get; set; }
    }
}
