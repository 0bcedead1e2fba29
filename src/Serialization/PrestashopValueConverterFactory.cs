/*
 * Maps each supported primitive type to one shared LenientConverter built from a parse function
 * and a write function. On read, the converter turns a null, string, number or boolean token into
 * text, makes blank text null (except for string) and hands it to that type's parse function.
 * Dates go through PrestashopJson.ParseDate. On write, null becomes JSON null and any other value
 * goes through the type's writer, so dates come out in PrestashopJson.DateTimeFormat. CanConvert
 * and CreateConverter both read the same static dictionary, so a type is handled only if it has an
 * entry there.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Serialization
{
    /// <summary>
    /// Pobłażliwy konwerter wartości prostych. PrestaShop zwraca liczby, flagi i daty raz jako liczby, raz jako
    /// tekst, a brak wartości jako pusty ciąg - konwerter przyjmuje każdą z tych postaci.
    /// </summary>
    public class PrestashopValueConverterFactory : JsonConverterFactory
    {
        /// <summary>
        /// Each parse function receives null for a JSON null or for blank text. Non-nullable types
        /// turn that null into 0, false or DateTime.MinValue, while nullable types keep it; for
        /// example a blank "quantity" reads as 0 into int but as null into int?.
        /// </summary>
        private static readonly Dictionary<Type, JsonConverter> Converters =
            new Dictionary<Type, JsonConverter>
            {
                [typeof(int)] = new LenientConverter<int>(
                    t => t == null ? 0 : ParseInt(t),
                    (w, v) => w.WriteNumberValue(v)),
                [typeof(int?)] = new LenientConverter<int?>(
                    t => t == null ? null : ParseInt(t),
                    WriteNullable<int>((w, v) => w.WriteNumberValue(v))),

                [typeof(long)] = new LenientConverter<long>(
                    t => t == null ? 0L : ParseLong(t),
                    (w, v) => w.WriteNumberValue(v)),
                [typeof(long?)] = new LenientConverter<long?>(
                    t => t == null ? null : ParseLong(t),
                    WriteNullable<long>((w, v) => w.WriteNumberValue(v))),

                [typeof(decimal)] = new LenientConverter<decimal>(
                    t => t == null ? 0m : ParseDecimal(t),
                    (w, v) => w.WriteNumberValue(v)),
                [typeof(decimal?)] = new LenientConverter<decimal?>(
                    t => t == null ? null : ParseDecimal(t),
                    WriteNullable<decimal>((w, v) => w.WriteNumberValue(v))),

                [typeof(double)] = new LenientConverter<double>(
                    t => t == null ? 0d : (double)ParseDecimal(t),
                    (w, v) => w.WriteNumberValue(v)),

                [typeof(bool)] = new LenientConverter<bool>(
                    t => t != null && ParseBool(t),
                    (w, v) => w.WriteBooleanValue(v)),
                [typeof(bool?)] = new LenientConverter<bool?>(
                    t => t == null ? null : ParseBool(t),
                    WriteNullable<bool>((w, v) => w.WriteBooleanValue(v))),

                [typeof(DateTime)] = new LenientConverter<DateTime>(
                    t =>
                    {
                        // ParseDate returns null for null input and for zero dates such as
                        // "0000-00-00 00:00:00", which the next line maps to DateTime.MinValue.
                        var date = PrestashopJson.ParseDate(t);
                        return date ?? DateTime.MinValue;
                    },
                    (w, v) => w.WriteStringValue(v.ToString(PrestashopJson.DateTimeFormat,
                        CultureInfo.InvariantCulture))),
                [typeof(DateTime?)] = new LenientConverter<DateTime?>(
                    PrestashopJson.ParseDate,
                    WriteNullable<DateTime>((w, v) => w.WriteStringValue(
                        v.ToString(PrestashopJson.DateTimeFormat, CultureInfo.InvariantCulture)))),

                [typeof(string)] = new LenientConverter<string>(
                    t => t,
                    (w, v) => w.WriteStringValue(v),
                    emptyIsNull: false),
            };

        public override bool CanConvert(Type typeToConvert) => Converters.ContainsKey(typeToConvert);

        /// <summary>
        /// Every request gets the same instance from the dictionary; each converter holds only
        /// readonly delegates, so sharing it keeps no per-call state.
        /// </summary>
        public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options) =>
            Converters[typeToConvert];

        /// <summary>
        /// Lifts a writer for T to T?, so an empty int? is written as null and 5 as 5.
        /// </summary>
        private static Action<Utf8JsonWriter, T?> WriteNullable<T>(Action<Utf8JsonWriter, T> write) where T : struct =>
            (writer, value) =>
            {
                if (value.HasValue)
                {
                    write(writer, value.Value);
                }
                else
                {
                    writer.WriteNullValue();
                }
            };

        /// <summary>
        /// Tries a plain integer first, then falls back to decimal parsing, so "12.0" and "1e2"
        /// read as 12 and 100, and the cast truncates "12.9" to 12. A value outside int's range
        /// makes the cast throw OverflowException rather than JsonException.
        /// </summary>
        private static int ParseInt(string text)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value)
                ? value
                : (int)ParseDecimal(text);
        }

        private static long ParseLong(string text)
        {
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value)
                ? value
                : (long)ParseDecimal(text);
        }

        /// <summary>
        /// NumberStyles.Float with the invariant culture accepts a sign, a dot and an exponent but
        /// no group separators, so "3,5" or "1,000" throw JsonException.
        /// </summary>
        private static decimal ParseDecimal(string text)
        {
            return decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
                ? value
                : throw new JsonException($"\"{text}\" is not a number.");
        }

        /// <summary>
        /// Text is trimmed and lower-cased before matching, so " TRUE " counts as true. Any other
        /// number is a flag that is set unless it is zero, e.g. "2" is true and "0.00" false; words
        /// such as "yes" throw.
        /// </summary>
        private static bool ParseBool(string text)
        {
            var normalized = text.Trim().ToLowerInvariant();
            switch (normalized)
            {
                case "1":
                case "true":
                    return true;
                case "0":
                case "false":
                case "":
                    return false;
                default:
                    return decimal.TryParse(normalized, NumberStyles.Float, CultureInfo.InvariantCulture,
                        out var flag)
                        ? flag != 0
                        : throw new JsonException($"\"{text}\" is not a flag.");
            }
        }

        /// <inheritdoc cref="JsonConverter{T}"/>
        private sealed class LenientConverter<T> : JsonConverter<T>
        {
            private readonly Func<string, T> _parse;
            private readonly Action<Utf8JsonWriter, T> _write;
            /// <summary>
            /// When false, blank text reaches the parse function unchanged instead of becoming
            /// null; only the string converter passes false.
            /// </summary>
            private readonly bool _emptyIsNull;

            public LenientConverter(Func<string, T> parse, Action<Utf8JsonWriter, T> write, bool emptyIsNull = true)
            {
                _parse = parse;
                _write = write;
                _emptyIsNull = emptyIsNull;
            }

            /// <summary>
            /// Makes the serializer pass JSON null to Read and null values to Write for every type
            /// here, so the parse functions decide what null becomes.
            /// </summary>
            public override bool HandleNull => true;

            /// <summary>
            /// Number tokens keep their raw text, so 1.50 arrives as "1.50" and is parsed by the
            /// type's own rules; objects and arrays throw JsonException.
            /// </summary>
            public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                // Każdy token sprowadzamy do tekstu, bo PrestaShop podaje te same pola raz jako liczby, raz jako
                // ciągi znaków.
                var text = reader.TokenType switch
                {
                    JsonTokenType.Null => null,
                    JsonTokenType.String => reader.GetString(),
                    JsonTokenType.Number => Encoding.UTF8.GetString(reader.HasValueSequence
                        ? reader.ValueSequence.ToArray()
                        : reader.ValueSpan.ToArray()),
                    JsonTokenType.True => "1",
                    JsonTokenType.False => "0",
                    _ => throw new JsonException(
                        $"Unexpected {reader.TokenType} for a {typeof(T).Name} value.")
                };

                // Pusty ciąg jest prawdziwą wartością dla tekstu, a dla liczb, flag i dat oznacza brak wartości.
                if (!_emptyIsNull)
                {
                    // Strings keep the token's text as is: "" stays empty, whitespace is kept and
                    // JSON null gives null.
                    return _parse(text);
                }

                // Blank text becomes null and other text is trimmed, so " 7 " parses as 7, while "
                // " reads as 0 for int or null for int?.
                return _parse(string.IsNullOrWhiteSpace(text) ? null : text.Trim());
            }

            public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
            {
                if (value == null)
                {
                    writer.WriteNullValue();
                }
                else
                {
                    _write(writer, value);
                }
            }
        }
    }
}
