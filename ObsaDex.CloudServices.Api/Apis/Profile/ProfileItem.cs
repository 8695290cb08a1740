using System;
using Newtonsoft.Json;

namespace ObsaDex.CloudServices.Api.Apis.Profile
{
    public class ProfileItem
    {
        /// <summary>
        /// An explanation of how the value field should be deserialized
        /// </summary>
        /// <value>Represents the type of the Value field</value>
        public ProfileItemType Type { get; set; }

        /// <summary>
        /// The value from the ProfileItem. To get typed data call AsType&lt;T&gt;();
        /// </summary>
        public string RawValue { get; set; }

        public ProfileItem(string value, ProfileItemType type)
        {
            RawValue = value;
            Type = type;
        }

        /// <summary>
        /// With no type given, the value is marked as a plain string.
        /// </summary>
        public ProfileItem(string value)
        {
            RawValue = value;
            Type = ProfileItemType.String;
        }

        /// <summary>
        /// Parses the profile value to the type specified.  Currently works with string type or JSON serializable types. All other types will most likely fail
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T AsType<T>() where T : class
        {
            // Strings are returned as stored, since plain text is not valid JSON and would fail to
            // deserialize.
            if (typeof(T) == typeof(string))
            {
                return RawValue as T;
            }
            // All other types rely on RawValue holding JSON that matches the shape of T.
            return JsonConvert.DeserializeObject<T>(RawValue);
        }
    }
}
