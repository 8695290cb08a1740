/*
 * Data classes for a sharing destination: the parameterless constructor always gives a Destination
 * an empty detail and an empty export category, so the convenience constructor can set the
 * category id directly.
 */
namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    /// <summary>
    /// A place of the cloud library that productions are shared to (a video service account, a folder, ...).
    /// </summary>
    public class Destination
    {
        public Destination()
        {
            Detail = new DestinationDetail();
            ExportCategory = new ExportCategory();
        }

        /// <summary>
        /// Chains to the parameterless constructor first; without that, ExportCategory would be
        /// null and setting CategoryId would throw NullReferenceException.
        /// </summary>
        public Destination(long id, string shortName, int categoryId, string url, byte[] accessToken)
            : this()
        {
            Id = id;
            ShortName = shortName;
            ExportCategory.CategoryId = categoryId;
            Url = url;
            AccessToken = accessToken;
        }

        public long Id { get; set; }

        public string Name { get; set; }

        public string ShortName { get; set; }

        public string Type { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// Stored as raw bytes, while RefreshToken is a string.
        /// </summary>
        public byte[] AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public DestinationDetail Detail { get; set; }

        public ExportCategory ExportCategory { get; set; }
    }

    public class DestinationDetail
    {
        public string Name { get; set; }
    }

    public class ExportCategory
    {
        public int CategoryId { get; set; }
    }
}
