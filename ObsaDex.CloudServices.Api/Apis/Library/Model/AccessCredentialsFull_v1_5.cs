namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    /// <summary>
    /// The credentials a destination's sign-in hands back.
    /// </summary>
    public class AccessCredentialsFull_v1_5
    {
        /// <summary>
        /// Both tokens are plain strings here, while Destination keeps its access token as a byte
        /// array.
        /// </summary>
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }
    }
}
