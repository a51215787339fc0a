/*
 * Shared JSON and HttpClient helpers. One settings object, with camel-case property names and an
 * enum converter, is used both for outgoing request bodies and by ReadAs. ReadAs parses a response
 * body and turns Json.NET failures into FenleVikJsonException. Two small methods add default
 * headers to an HttpClient.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using FenleVik.Api.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace FenleVik.Api.Extensions
{
    public static class HttpExtensions
    {
        /// <summary>
        /// A single mutable instance is reused for every call, so any change to it affects all
        /// serialisation that follows.
        /// </summary>
        internal static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            Converters = { new EnumMemberConverter() }
        };

        public static async Task<T> ReadAs<T>(this HttpContent content)
        {
            // Buffering first lets the body be read again later, instead of failing on a stream
            // that has already been consumed.
            await content.LoadIntoBufferAsync().ConfigureAwait(false);
            var json = await content.ReadAsStringAsync().ConfigureAwait(false);
            try
            {
                return JsonConvert.DeserializeObject<T>(json, JsonSettings);
            }
            catch (JsonException e)
            {
                // JsonException is also the base of the JsonSerializationException that
                // EnumMemberConverter throws for an unknown name, so that case is wrapped too.
                throw new FenleVikJsonException(e.Message, e);
            }
        }

        /// <summary>
        /// This changes DefaultRequestHeaders, so it applies to every later request sent through
        /// that client.
        /// </summary>
        public static void AcceptJson(this HttpClient httpClient) =>
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

        /// <summary>
        /// TryAddWithoutValidation accepts user-agent strings that the strict parser would reject,
        /// and it returns false instead of throwing.
        /// </summary>
        public static void WithUserAgent(this HttpClient httpClient, string userAgent) =>
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", userAgent);

        // Like StringEnumConverter (EnumMember value, else name), but enum aliases (CB = CarteBleue) write the first member's value.
        private class EnumMemberConverter : JsonConverter
        {
            /// <summary>
            /// Nullable enums match too, because the type is unwrapped to its underlying enum
            /// first.
            /// </summary>
            public override bool CanConvert(Type objectType) => (Nullable.GetUnderlyingType(objectType) ?? objectType).IsEnum;

            /// <summary>
            /// An enum value with no named field, such as a cast number, matches nothing, and First
            /// then throws InvalidOperationException.
            /// </summary>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
                writer.WriteValue(Name(value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static).First(f => f.GetValue(null).Equals(value))));

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // A JSON null becomes null, which only fits a nullable enum target.
                if (reader.TokenType == JsonToken.Null)
                    return null;
                var type = Nullable.GetUnderlyingType(objectType) ?? objectType;
                // Matching is exact and case-sensitive: for TicketStatus, "ACTIVATED" reads as
                // Activated, while "Activated", "activated" or a numeric token matches no field
                // and throws.
                var field = type.GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => Name(f) == reader.Value?.ToString());
                if (field == null)
                    throw new JsonSerializationException($"Unknown {type.Name} value '{reader.Value}'.");
                return field.GetValue(null);
            }

            /// <summary>
            /// The EnumMember value wins over the field name; members without the attribute use
            /// their declared name.
            /// </summary>
            private static string Name(FieldInfo field) => field.GetCustomAttribute<EnumMemberAttribute>()?.Value ?? field.Name;
        }
    }
}
