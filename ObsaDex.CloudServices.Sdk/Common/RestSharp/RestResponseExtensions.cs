/*
 * Turns REST responses into text by decoding the raw body as UTF-8. It builds error strings by
 * first reading that body as a JSON error object with a message, and otherwise reports the status
 * and the raw body.
 */
using System.IO;
using System.Text;
using RestSharp.Portable;
using Newtonsoft.Json;

namespace ObsaDex.CloudServices.Sdk.Common.RestSharp
{
    public static class RestResponseExtensions
    {
        public static string Content(this IRestResponse response)
        {
        if (response.RawBytes.Length < 1)
        {
            return string.Empty;
        }

            return Encoding.UTF8.GetString(response.RawBytes, 0, response.RawBytes.Length);
        }

        public static string ToErrorString(this IRestResponse response) => GetErrorString(response);

        /// <summary>
        /// Parses the decoded body text with Newtonsoft's JsonSerializer into T; malformed JSON
        /// throws a JsonException, which GetErrorString catches.
        /// </summary>
        private static T Deserialize<T>(IRestResponse response) where T : new()
        {
        using (var stringReader = new StringReader(response.Content()))
        {
            var serializer = new JsonSerializer();
            return (T)serializer.Deserialize(new JsonTextReader(stringReader), typeof(T));
        }
    }

        public static string GetErrorString(IRestResponse response)
        {
            try
            {
                var errorResponse = Deserialize<ApiErrorResponse>(response);
                // A valid JSON object with no message field still lands here, so the text carries
                // an empty message.
                if (errorResponse != null)
                {
                    return $"API failure occurred. errorMesage: {errorResponse.Message} " +
                        $"statusCode: {response.StatusCode} statusDescription: {response.StatusDescription}";
                }
            }
            catch (JsonException)
            {
            }

            // Reached when the body is not valid JSON or deserializes to null; the raw body text
            // is appended so the failure can still be diagnosed.
            return $"API failure occurred. apiCallStatus: {response.StatusCode} " +
                $"and status description: {response.StatusDescription}. statusDescription: {response.StatusDescription} content of response: {response.Content()}";
        }
    }
}
