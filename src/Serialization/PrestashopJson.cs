using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Serialization
{
    /// <summary>
    /// Parsowanie plików JSON zwracanych przez webservice PrestaShop.
    /// </summary>
    /// <remarks>
    /// Webservice opakowuje zasoby w węzły nazwane od zasobu (<c>categories</c>, <c>category</c>, ...); pola zasobu
    /// pozostają w kluczach będących ich nazwami technicznymi.
    /// </remarks>
    public static class PrestashopJson
    {
        /// <summary>
        /// Czas obsługiwany przez PrestaShop - zawsze strefa serwera: API nie ma adnotacji strefy w odpowiedzi i nie
        /// przyjmuje jej w zapytaniach.
        /// </summary>
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Opcje serializacji z konwerterem wartości PrestaShop.
        /// </summary>
        public static readonly JsonSerializerOptions Options = CreateOptions();

        /// <summary>
        /// Odczytuje pojedynczy zasób: jeśli odpowiedź ma węzeł o podanej nazwie będący obiektem, zwraca go;
        /// w przeciwnym razie bierze pierwszy element listy zasobów (albo wartość domyślną, gdy lista jest pusta).
        /// </summary>
        public static T ReadSingleOrDefault<T>(string body, string nodeName, string resourceName)
        {
            using var document = JsonDocument.Parse(body);
            var root = document.RootElement;
            // A single resource wins only when the node is an object; an array or scalar under
            // that name falls through to list parsing by resourceName.
            if (root.ValueKind == JsonValueKind.Object && TryGetNode(root, nodeName, out var node) &&
                node.ValueKind == JsonValueKind.Object)
            {
                return node.Deserialize<T>(Options);
            }

            // The body is parsed a second time here; a response matching none of the list shapes
            // throws instead of returning the default.
            return ReadList<T>(body, resourceName).FirstOrDefault();
        }

        /// <summary>
        /// Odczytuje pojedynczy zasób z węzła o podanej nazwie; brak węzła albo pusty węzeł kończy się wyjątkiem.
        /// </summary>
        public static T ReadSingle<T>(string body, string nodeName)
        {
            using var document = JsonDocument.Parse(body);
            var root = document.RootElement;
            if (root.ValueKind == JsonValueKind.Object && TryGetNode(root, nodeName, out var node))
            {
                // A JSON null node deserializes to null and is turned into an exception, so
                // callers never receive null.
                return node.Deserialize<T>(Options) ?? throw new JsonException($"Empty \"{nodeName}\" node.");
            }

            throw new JsonException($"The response has no \"{nodeName}\" node.");
        }

        /// <summary>
        /// Odczytuje listę zasobów:
        ///  - tablica na najwyższym poziomie jest listą,
        ///  - węzeł z nazwą zasobu zawierający tablicę jest listą, a węzeł bez tablicy - pustą listą,
        ///  - pusty obiekt jest pustą listą,
        ///  - każda inna odpowiedź kończy się wyjątkiem.
        /// </summary>
        public static List<T> ReadList<T>(string body, string resourceName)
        {
            using var document = JsonDocument.Parse(body);
            var root = document.RootElement;

            if (root.ValueKind == JsonValueKind.Array)
            {
                // A top-level JSON null cannot reach here, but the fallback keeps the result
                // non-null.
                return root.Deserialize<List<T>>(Options) ?? new List<T>();
            }

            if (root.ValueKind == JsonValueKind.Object)
            {
                if (TryGetNode(root, resourceName, out var node))
                {
                    // A node that is present but not an array, for example an empty string or
                    // object, counts as an empty list rather than an error.
                    return node.ValueKind == JsonValueKind.Array
                        ? node.Deserialize<List<T>>(Options) ?? new List<T>()
                        : new List<T>();
                }

                // Brak wyników wraca jako pusty obiekt ({}).
                if (!root.EnumerateObject().Any())
                {
                    return new List<T>();
                }
            }

            throw new JsonException($"The response has no \"{resourceName}\" list.");
        }

        /// <summary>
        /// Tries the exact name first because that lookup is cheap, then falls back to a
        /// case-insensitive scan. With duplicate keys that differ only in case, the first one in
        /// document order wins.
        /// </summary>
        private static bool TryGetNode(JsonElement root, string nodeName, out JsonElement node)
        {
            if (root.TryGetProperty(nodeName, out node))
            {
                return true;
            }

            foreach (var property in root.EnumerateObject())
            {
                if (string.Equals(property.Name, nodeName, StringComparison.OrdinalIgnoreCase))
                {
                    node = property.Value;
                    return true;
                }
            }

            return false;
        }

        private static JsonSerializerOptions CreateOptions()
        {
            return new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                // PrestaShop zwraca niemal wszystko w cudzysłowie - także identyfikatory i liczby.
                NumberHandling = JsonNumberHandling.AllowReadingFromString,
                Converters = {new PrestashopValueConverterFactory()}
            };
        }

        /// <summary>
        /// Null means no date. Text that fits no format throws a JsonException, so a malformed date
        /// fails the whole deserialization.
        /// </summary>
        internal static DateTime? ParseDate(string text)
        {
            // Pusta data PrestaShop ("0000-00-00 ...") oznacza brak wartości.
            if (string.IsNullOrWhiteSpace(text) || text.StartsWith("0000-00-00", StringComparison.Ordinal))
            {
                return null;
            }

            // Exact formats are tried first so "2024-05-01 13:45:00" and "2024-05-01" parse the
            // same way regardless of culture. The result has DateTimeKind.Unspecified and is never
            // converted between time zones.
            if (DateTime.TryParseExact(text, new[] {DateTimeFormat, "yyyy-MM-dd"}, CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out var date))
            {
                return date;
            }

            // The invariant-culture fallback accepts other layouts, for example ISO 8601 with a
            // "T".
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                ? date
                : throw new JsonException($"\"{text}\" is not a PrestaShop date.");
        }
    }
}
