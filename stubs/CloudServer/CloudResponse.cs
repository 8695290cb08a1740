// Stand-in for the ObsaDex cloud services: a handler's answer (status, content type, body).
using System.Text;
using Newtonsoft.Json;

namespace ObsaDex.Stubs
{
    public sealed class CloudResponse
    {
        public CloudResponse(int status, string contentType, byte[] body)
        {
            Status = status;
            ContentType = contentType;
            Body = body ?? new byte[0];
        }

        public int Status { get; }

        public string ContentType { get; }

        public byte[] Body { get; }

        /// <summary>The Location header of a redirect, or null.</summary>
        public string Location { get; set; }

        public static CloudResponse Json(int status, object value) =>
            new CloudResponse(status, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));

        /// <summary>An error with the {"message": ...} body the clients read.</summary>
        public static CloudResponse Error(int status, string message) => Json(status, new { message });

        public static CloudResponse Empty(int status) => new CloudResponse(status, "text/plain", null);
    }
}
