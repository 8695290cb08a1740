namespace ObsaDex.CloudServices.Api
{
    /// <summary>
    /// The cloud services' default base URLs, used when a client is given none.
    /// </summary>
    public static class ApiUrls
    {
        /// <summary>
        /// static readonly rather than const, so other assemblies read the value at run time
        /// instead of copying it in at build.
        /// </summary>
        public static readonly string StorageBaseUrl = "https://storage.obsadex.com/";

        public static readonly string PresentationBaseUrl = "https://present.obsadex.com/";
    }
}
