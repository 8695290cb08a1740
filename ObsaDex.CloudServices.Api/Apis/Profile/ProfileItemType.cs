namespace ObsaDex.CloudServices.Api.Apis.Profile
{
    /// <summary>
    /// How a <see cref="ProfileItem"/>'s raw value is to be read.
    /// </summary>
    public enum ProfileItemType
    {
        /// <summary>
        /// The only member, and so also the default (0).
        /// </summary>
        String
    }
}
