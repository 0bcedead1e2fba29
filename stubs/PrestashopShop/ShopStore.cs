// Stand-in for a PrestaShop shop's webservice: the records that it is sent, kept in memory for each resource.
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace PrestashopShop;

public class ShopStore
{
    private readonly object _lock = new();
    private readonly Dictionary<string, Table> _tables = new();

    /// <summary>
    /// Fields of a written resource node: a plain element is a string, an element of
    /// &lt;language id="n"&gt; children a list of id/value pairs, &lt;associations&gt; an object of
    /// lists of items. The id is left out: it comes from the store or the address.
    /// </summary>
    public static JsonObject ReadFields(XElement node)
    {
        var fields = new JsonObject();
        foreach (var element in node.Elements().Where(e => e.Name.LocalName != "id"))
        {
            fields[element.Name.LocalName] = element.Name.LocalName == "associations" ? ReadAssociations(element) : ReadValue(element);
        }

        return fields;
    }

    private static JsonObject ReadAssociations(XElement associations) =>
        new(associations.Elements().Select(list => Field(list.Name.LocalName, new JsonArray(list.Elements()
            .Select(item => (JsonNode?)new JsonObject(item.Elements().Select(value => Field(value.Name.LocalName, value.Value))))
            .ToArray()))));

    private static JsonNode ReadValue(XElement element) =>
        element.Elements("language").Any()
            ? new JsonArray(element.Elements("language").Select(language => (JsonNode?)new JsonObject
            {
                ["id"] = (string?)language.Attribute("id") ?? "",
                ["value"] = language.Value
            }).ToArray())
            : JsonValue.Create(element.Value);

    public List<JsonObject> All(string resource)
    {
        lock (_lock)
        {
            return _tables.TryGetValue(resource, out var table)
                ? table.Records.Values.Select(Copy).ToList()
                : new List<JsonObject>();
        }
    }

    public (string Node, JsonObject Record)? Find(string resource, int id)
    {
        lock (_lock)
        {
            return _tables.TryGetValue(resource, out var table) && table.Records.TryGetValue(id, out var record)
                ? (table.Node, Copy(record))
                : null;
        }
    }

    public JsonObject Create(string resource, string node, JsonObject fields)
    {
        lock (_lock)
        {
            if (!_tables.TryGetValue(resource, out var table))
            {
                _tables[resource] = table = new Table();
            }

            table.Node = node;
            int id = table.NextId++;
            var record = table.Records[id] = WithId(id, fields);

            // Adding an order history moves its order to the history's state, as a shop does.
            if (resource == "order_histories"
                && _tables.TryGetValue("orders", out var orders)
                && int.TryParse((string?)fields["id_order"], out int orderId)
                && orders.Records.TryGetValue(orderId, out var order))
            {
                order["current_state"] = fields["id_order_state"]?.DeepClone();
            }

            return Copy(record);
        }
    }

    /// <summary>
    /// PUT replaces the record's fields (merge false), PATCH changes only the fields sent (merge true).
    /// Null when there is no such record.
    /// </summary>
    public JsonObject? Write(string resource, int id, string node, JsonObject fields, bool merge)
    {
        lock (_lock)
        {
            if (!_tables.TryGetValue(resource, out var table) || !table.Records.TryGetValue(id, out var record))
            {
                return null;
            }

            table.Node = node;
            if (merge)
            {
                SetFields(record, fields);
            }
            else
            {
                table.Records[id] = record = WithId(id, fields);
            }

            return Copy(record);
        }
    }

    public bool Delete(string resource, int id)
    {
        lock (_lock)
        {
            return _tables.TryGetValue(resource, out var table) && table.Records.Remove(id);
        }
    }

    private static JsonObject WithId(int id, JsonObject fields) => SetFields(new JsonObject { ["id"] = id }, fields);

    private static JsonObject SetFields(JsonObject record, JsonObject fields)
    {
        foreach (var (name, value) in fields)
        {
            record[name] = value?.DeepClone();
        }

        return record;
    }

    private static JsonObject Copy(JsonObject record) => (JsonObject)record.DeepClone();

    private static KeyValuePair<string, JsonNode?> Field(string name, JsonNode? value) => new(name, value);

    private sealed class Table
    {
        public string Node = "";
        public int NextId = 1;
        public readonly SortedDictionary<int, JsonObject> Records = new();
    }
}
