// Stand-in for the SlackAPI package's data types: the Web API answers and the objects in them, with
// the members TalraRex (SlackBackupEngine, ShouldSerializeContractResolver) reads, named as the Slack
// Web API's JSON names them, and the serializer settings TalraRex writes its backup files with.
namespace SlackAPI
{
    using System;
    using System.Globalization;
    using Newtonsoft.Json;

    /// <summary>
    /// What every Web API answer carries: ok, and error when not ok.
    /// </summary>
    public class Response
    {
        public bool ok;

        public string error;
    }

    public class AuthTestResponse : Response
    {
        public string team;
    }

    public class UserListResponse : Response
    {
        public User[] members;
    }

    public class ChannelListResponse : Response
    {
        public Channel[] channels;
    }

    public class GroupListResponse : Response
    {
        public Channel[] groups;
    }

    public class DirectMessageConversationListResponse : Response
    {
        public DirectMessageConversation[] ims;
    }

    /// <summary>
    /// One page of a history, newest first; has_more tells that older messages remain.
    /// </summary>
    public class MessageHistory : Response
    {
        public Message[] messages;

        public bool has_more;
    }

    public class AccessTokenResponse : Response
    {
        public string access_token;
    }

    public class User
    {
        public string id;

        public string name;
    }

    public class Channel
    {
        public string id;

        public string name;
    }

    public class DirectMessageConversation
    {
        public string id;

        public string user;
    }

    public class SlackSocketMessage
    {
        public string type;

        public string subtype;
    }

    public class Message : SlackSocketMessage
    {
        public string user;

        public string text;

        /// <summary>
        /// Slack's "seconds.micro" time stamp, as local time.
        /// </summary>
        [JsonConverter(typeof(SlackTimestamp))]
        public DateTime ts;
    }

    /// <summary>
    /// Reads and writes a DateTime as Slack's "seconds.micro" text (seconds since 1970-01-01 UTC).
    /// </summary>
    public class SlackTimestamp : JsonConverter
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static string ToText(DateTime value)
        {
            long ticks = (value.ToUniversalTime() - Epoch).Ticks;
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1:D6}", ticks / TimeSpan.TicksPerSecond, ticks % TimeSpan.TicksPerSecond / 10);
        }

        public static DateTime FromText(string text)
        {
            string[] parts = text.Split('.');
            long ticks = long.Parse(parts[0], CultureInfo.InvariantCulture) * TimeSpan.TicksPerSecond;
            if (parts.Length > 1)
            {
                ticks += long.Parse(parts[1].PadRight(6, '0').Substring(0, 6), CultureInfo.InvariantCulture) * 10;
            }

            return Epoch.AddTicks(ticks).ToLocalTime();
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return FromText(Convert.ToString(reader.Value, CultureInfo.InvariantCulture));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(ToText((DateTime)value));
        }
    }

    public static class Extensions
    {
        /// <summary>
        /// Settings for writing Slack objects as JSON; members without a value are left out.
        /// </summary>
        public static JsonSerializerSettings CreateSettings(object value)
        {
            return new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
        }
    }
}
