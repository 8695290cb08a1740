namespace ObsaDex.CloudServices.Api.Apis.Errors
{
    /// <summary>
    /// Marks an error whose message is meant to be shown to the user as it is.
    /// </summary>
    public interface IDisplayErrorMessage
    {
    }
}
