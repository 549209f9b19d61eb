using System;
using Newtonsoft.Json.Linq;

namespace MDPush.Extension
{
    internal static class JsonExtension
    {
        /// <summary>The value of key as a bool; false when it is missing or null.</summary>
        public static bool GetBooleanValue(this JObject json, string key)
        {
            var token = json[key];
            return token != null && token.Type != JTokenType.Null && (bool)token;
        }

        /// <summary>The value of key as text; null when it is missing.</summary>
        public static string GetStringValue(this JObject json, string key)
        {
            var token = json[key];
            return token == null ? null : (string)token;
        }

        /// <summary>Milliseconds since 1970-01-01 UTC.</summary>
        public static long ToTotalMilliseconds(this DateTime time)
        {
            return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }
    }
}
