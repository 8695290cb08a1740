namespace ObsaDex.CloudServices.Api.Models
{
    /// <summary>
    /// One chunk of an upload: its index and size in bytes.
    /// </summary>
    public class ChunkMetadata
    {
        public long Index { get; set; }

        /// <summary>
        /// This is an int, so a single chunk is limited to int.MaxValue bytes, while Index is a
        /// long.
        /// </summary>
        public int SizeInBytes { get; set; }
    }
}
