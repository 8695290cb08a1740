namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    /// <summary>
    /// Which destinations a listing returns.
    /// </summary>
    public enum CloudDestinationType
    {
        /// <summary>
        /// First member, so an unset value (0) means All.
        /// </summary>
        All,
        Folder
    }
}
