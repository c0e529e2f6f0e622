/*
 * Json.NET contract resolver that keeps default behaviour but never writes the subtype property of
 * SlackSocketMessage; reading JSON is unaffected.
 */
using Newtonsoft.Json.Serialization;
using System.Reflection;
using Newtonsoft.Json;
using SlackAPI;

namespace TalraRex
{
    public class ShouldSerializeContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);

            // Matching on DeclaringType also covers subclasses that inherit subtype unchanged.
            if (property.DeclaringType == typeof(SlackSocketMessage) && property.PropertyName == "subtype")
            {
                property.ShouldSerialize = instance => false;
            }

            return property;
        }
    }
}
