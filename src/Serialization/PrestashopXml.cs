using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Xml;
using System.Xml.Linq;
using RalteVex.Prestashop.Resources;

namespace RalteVex.Prestashop.Serialization
{
    /// <summary>
    /// Converts Prestashop model classes in and out of the XML wire format:
    /// <code><![CDATA[<?xml version="1.0" encoding="UTF-8"?><prestashop><node><field>value</field></node></prestashop>]]></code>
    /// <para>
    /// The serializer is reflection driven: it walks over the properties of the model types and picks
    /// up the <see cref="JsonPropertyNameAttribute"/> of each property, which yields exactly the
    /// snake_case element names of the Prestashop schema (<c>id_customer</c>, <c>date_add</c>, ...).
    /// Properties without that attribute fall back to the snake_case form of their name.
    /// </para>
    /// <para>
    /// Properties marked <see cref="PrestashopReadOnlyAttribute"/> or <see cref="JsonIgnoreAttribute"/>
    /// as well as null properties are skipped. A positive <c>id</c> property is emitted only on request,
    /// see <see cref="WriteResource"/> for the primary key handling.
    /// </para>
    /// </summary>
    public static class PrestashopXml
    {
        /// <summary>
        /// Declared on the root of every written document, so that xlink attributes can be used
        /// anywhere below it.
        /// </summary>
        public const string XlinkNamespace = "http://www.w3.org/1999/xlink";

        /// <summary>
        /// Holds one field list per model type, built once and then shared across threads. GetOrAdd
        /// may run the factory twice under a race, but both runs build the same list, so either
        /// result is fine.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, List<(string Name, PropertyInfo Property)>> FieldCache =
            new ConcurrentDictionary<Type, List<(string Name, PropertyInfo Property)>>();

        #region Serialization

        /// <summary>
        /// Writes a model as a complete Prestashop document.
        /// <para>
        /// <paramref name="includeId"/> decides whether a positive <c>id</c> property is emitted.
        /// Pass <c>false</c> when creating a resource, where the shop assigns the id itself, and
        /// <c>true</c> when updating an existing one.
        /// </para>
        /// </summary>
        public static string WriteResource(PrestashopResource resource, string nodeName, bool includeId)
        {
            // Only top-level ids are filtered by includeId. Ids inside association items are
            // always written.
            return Write(nodeName, writer => WriteObject(writer, resource, includeId));
        }

        /// <summary>
        /// Writes an arbitrary <c>{ "field_name" : value }</c> dictionary together with the given
        /// <paramref name="id"/> as a complete Prestashop document. An <c>id</c> entry inside the
        /// dictionary is ignored. Typed values (DateTime, bool, numbers) are converted with
        /// <see cref="FormatValue"/>, null values become empty elements.
        /// </summary>
        public static string WriteFields(string nodeName, int id, IReadOnlyDictionary<string, object> fields)
        {
            // Unlike WriteResource, the id here is always emitted, even when it is 0 or negative.
            return Write(nodeName, writer =>
            {
                // The id is written first, so a caller's "id" entry cannot produce a second id
                // element.
                writer.WriteElementString("id", id.ToString(CultureInfo.InvariantCulture));
                foreach (var (name, value) in fields)
                {
                    if (name == "id") continue;
                    // A null value is passed through and becomes an empty element, not a skipped
                    // one.
                    WriteValue(writer, name, value);
                }
            });
        }

        /// <summary>
        /// Converts a value into the string used inside the XML wire format. Booleans become
        /// <c>0</c>/<c>1</c>, dates use the Prestashop date-time format
        /// (<c>yyyy-MM-dd HH:mm:ss</c>), numbers are written in invariant culture.
        /// </summary>
        public static string FormatValue(object value)
        {
            // The arm order matters. DateTime, decimal, double and float are all IFormattable and
            // would otherwise hit the generic arm. The "0.############" pattern gives at most 12
            // decimals, no exponent and no trailing zeros: 12.50m becomes "12.5", 3m becomes "3",
            // and 1e-13 rounds to "0". Enums are sent as their numeric value. DateTime is
            // formatted as-is, with no time zone conversion.
            return value switch
            {
                string s => s,
                bool b => b ? "1" : "0",
                DateTime dt => dt.ToString(PrestashopJson.DateTimeFormat, CultureInfo.InvariantCulture),
                decimal d => d.ToString("0.############", CultureInfo.InvariantCulture),
                double d => d.ToString("0.############", CultureInfo.InvariantCulture),
                float f => f.ToString("0.############", CultureInfo.InvariantCulture),
                Enum e => Convert.ToInt64(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture),
                IFormattable formattable => formattable.ToString(null, CultureInfo.InvariantCulture),
                _ => value.ToString() ?? ""
            };
        }

        /// <summary>
        /// The body callback runs inside the &lt;prestashop&gt;&lt;nodeName&gt; wrapper and must
        /// leave its own elements balanced.
        /// </summary>
        private static string Write(string nodeName, Action<XmlWriter> writeBody)
        {
            // A stream rather than a StringWriter keeps the XML declaration at encoding="UTF-8"
            // instead of utf-16.
            using var stream = new MemoryStream();
            // UTF8Encoding(false) writes no byte order mark, so the decoded string does not start
            // with U+FEFF.
            var settings = new XmlWriterSettings
            {
                Encoding = new UTF8Encoding(false),
                Indent = false
            };
            // The writer must be disposed, which flushes it, before the stream is read below.
            // Otherwise the buffer may still be incomplete.
            using (var writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("prestashop");
                // Writes the xmlns:xlink namespace declaration on the root element.
                writer.WriteAttributeString("xmlns", "xlink", null, XlinkNamespace);
                writer.WriteStartElement(nodeName);
                writeBody(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            // The XML is decoded back to a string, so callers receive text rather than bytes.
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        /// <summary>
        /// Null properties are never written. A field therefore cannot be cleared by setting it to
        /// null, only omitted.
        /// </summary>
        private static void WriteObject(XmlWriter writer, object model, bool includeId)
        {
            foreach (var (name, property) in FieldsOf(model.GetType()))
            {
                var value = property.GetValue(model);
                if (value == null) continue;

                // "id" is matched by wire name, not by property name, so a property mapped to "id"
                // is treated as the primary key.
                if (name == "id")
                {
                    // Only a boxed int matches here, which covers both int and int? with a value.
                    // An id of 0 or less is never emitted.
                    if (includeId && value is int id && id > 0)
                    {
                        writer.WriteElementString("id", id.ToString(CultureInfo.InvariantCulture));
                    }
                    continue;
                }

                if (name == "associations")
                {
                    // A non-null associations object always writes the wrapper, even when every
                    // list inside it is read-only or null. The result is then an empty
                    // <associations/>.
                    WriteAssociations(writer, value);
                    continue;
                }

                WriteValue(writer, name, value);
            }
        }

        /// <summary>
        /// Each list becomes
        /// &lt;name&gt;&lt;childNodeName&gt;...&lt;/childNodeName&gt;&lt;/name&gt;. Read-only lists
        /// never get here because FieldsOf filters them out.
        /// </summary>
        private static void WriteAssociations(XmlWriter writer, object associations)
        {
            writer.WriteStartElement("associations");
            foreach (var (name, property) in FieldsOf(associations.GetType()))
            {
                // Null lists are skipped entirely. An empty list still writes an empty wrapper
                // element.
                if (!(property.GetValue(associations) is IEnumerable items)) continue;

                // Throws before anything is written for this list, so the writer is left
                // mid-document. The caller gets the exception, not partial XML.
                var childNodeName = property.GetCustomAttribute<PrestashopAssociationItemAttribute>()?.NodeName
                                    ?? throw new InvalidOperationException(
                                        $"{associations.GetType().Name}.{property.Name} needs [PrestashopAssociationItem].");
                writer.WriteStartElement(name);
                foreach (var item in items)
                {
                    writer.WriteStartElement(childNodeName);

                    // Association items are flat objects of scalar values (PrestashopIdReference
                    // and the like), emit every non null property of them as an element.
                    foreach (var (itemName, itemProperty) in FieldsOf(item.GetType()))
                    {
                        var itemValue = itemProperty.GetValue(item);
                        if (itemValue == null) continue;
                        WriteValue(writer, itemName, itemValue);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Always writes exactly one element. A null value gives an empty element.
        /// </summary>
        private static void WriteValue(XmlWriter writer, string name, object value)
        {
            writer.WriteStartElement(name);
            if (value is PrestashopTranslations translations)
            {
                // A single entry with language 0 marks a field without languages and is written as
                // plain text. An empty translation set falls through to the loop and yields an
                // empty element.
                if (translations.Count == 1 && translations[0].LanguageId == 0)
                {
                    // Language agnostic field, written as a single value.
                    writer.WriteString(translations[0].Value ?? "");
                }
                else
                {
                    foreach (var translation in translations)
                    {
                        // Multiple languages are written as one <language id="n"> child per entry,
                        // in collection order.
                        writer.WriteStartElement("language");
                        writer.WriteAttributeString("id",
                            translation.LanguageId.ToString(CultureInfo.InvariantCulture));
                        writer.WriteString(translation.Value ?? "");
                        writer.WriteEndElement();
                    }
                }
            }
            else if (value != null)
            {
                writer.WriteString(FormatValue(value));
            }
            writer.WriteEndElement();
        }

        #endregion

        #region Deserialization

        /// <summary>
        /// Extracts all <c>&lt;error&gt;</c> / <c>&lt;message&gt;</c> texts from a Prestashop error document,
        /// e.g. <c>&lt;prestashop&gt;&lt;errors&gt;&lt;error&gt;&lt;code&gt;42&lt;/code&gt;&lt;message&gt;not found&lt;/message&gt;&lt;/error&gt;&lt;/errors&gt;&lt;/prestashop&gt;</c>.
        /// Returns an empty list for a body that isn't XML.
        /// </summary>
        public static List<string> ReadErrorMessages(string body)
        {
            // Only XmlException is caught. A null body throws ArgumentNullException.
            try
            {
                // Errors without a non-blank <message> are dropped, so a list with no entries can
                // also mean the error elements carried no text.
                return XDocument.Parse(body)
                    .Descendants("error")
                    .Select(e => e.Element("message")?.Value.Trim() ?? "")
                    .Where(m => m != "")
                    .ToList();
            }
            catch (XmlException)
            {
                // A body that is not XML, such as an HTML error page, yields no messages rather
                // than failing.
                return new List<string>();
            }
        }

        /// <summary>
        /// Reads the new primary key from the POST response body,
        /// Prestashop answers with the created document, e.g.
        /// <c>&lt;prestashop&gt;&lt;customer&gt;&lt;id&gt;42&lt;/id&gt;...&lt;/customer&gt;&lt;/prestashop&gt;</c>
        /// . Returns <c>null</c> for a body without an id element.
        /// </summary>
        public static int? ReadResourceId(string body, string nodeName)
        {
            // The root element's own name is not checked, only its <nodeName> child and that
            // child's <id>.
            try
            {
                // A missing element passes null to TryParse, which returns false, so null is
                // returned. A non-integer or out-of-range id gives null as well.
                return int.TryParse(
                    XDocument.Parse(body).Root?.Element(nodeName)?.Element("id")?.Value,
                    NumberStyles.Integer,
                    CultureInfo.InvariantCulture,
                    out var id)
                    ? id
                    : null;
            }
            catch (XmlException)
            {
                // A body that is not XML also yields null.
                return null;
            }
        }

        #endregion

        #region Reflection metadata

        /// <summary>
        /// Inherited properties come first, because the OrderBy is stable and sorts base-declared
        /// members ahead of the type's own. Within each group, reflection order is kept. This
        /// decides the element order on the wire.
        /// </summary>
        private static IEnumerable<(string Name, PropertyInfo Property)> FieldsOf(Type type)
        {
            return FieldCache.GetOrAdd(type, t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .OrderBy(p => p.DeclaringType == t ? 1 : 0)
                .Where(p => p.CanRead
                            && p.GetCustomAttribute<JsonIgnoreAttribute>() == null
                            && p.GetCustomAttribute<PrestashopReadOnlyAttribute>() == null)
                .Select(p => (
                    Name: p.GetCustomAttribute<JsonPropertyNameAttribute>()?.Name
                          ?? JsonNamingPolicy.SnakeCaseLower.ConvertName(p.Name),
                    Property: p))
                .ToList());
        }

        #endregion
    }
}
