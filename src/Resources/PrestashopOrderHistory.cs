/*
 * Gives one order state entry a JSON shape, linking an order, an order state and an employee by
 * bare ids, plus the time it was added; absent keys stay null.
 */
using System;
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources
{
    [PrestashopResource("order_histories", "order_history")]
    public class PrestashopOrderHistory : PrestashopResource
    {
        [JsonPropertyName("id_order")]
        public int? OrderId { get; set; }

        [JsonPropertyName("id_order_state")]
        public int? OrderStateId { get; set; }

        [JsonPropertyName("id_employee")]
        public int? EmployeeId { get; set; }

        [JsonPropertyName("date_add")]
        public DateTime? DateAdd { get; set; }
    }
}
