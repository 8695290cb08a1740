/*
 * Holds the message field read from a failed API call's JSON body.
 */
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Sdk.Common
{
    internal class ApiErrorResponse
    {
        [DataMember(Name = "message")]
        public string Message { get; set; }
    }
}
