/*
 * Supplies a multiplexing hint as a header name and value pair, where the value is the client id
 * with a fixed prefix.
 */
namespace ObsaDex.CloudServices.Sdk.Common
{
    public class ClientIdMultiplexingHint : IMultiplexingHint
    {
        private const string _clientIdPrefix = "clientid_";

        private static readonly string _multiplexingHintHeaderName = "tscmultiplexinghint";

        private readonly string _clientId;

        public ClientIdMultiplexingHint(string clientId)
        {
            _clientId = clientId;
        }

        public string GetName() => _multiplexingHintHeaderName;

        /// <summary>
        /// For id "42" the value is "clientid_42"; a null id yields only "clientid_".
        /// </summary>
        public string GetValue() => _clientIdPrefix + _clientId;
    }
}
