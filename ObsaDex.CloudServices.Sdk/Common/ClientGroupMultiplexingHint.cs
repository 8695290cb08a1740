/*
 * Supplies a multiplexing hint as a header name and value pair, where the value is the client
 * group with a fixed prefix.
 */
namespace ObsaDex.CloudServices.Sdk.Common
{
    public class ClientGroupMultiplexingHint : IMultiplexingHint
    {
        private const string _clientGroupPrefix = "clientgroup_";

        private static readonly string _multiplexingHintHeaderName = "tscmultiplexinghint";

        private readonly string _clientGroup;

        public ClientGroupMultiplexingHint(string clientGroup)
        {
            _clientGroup = clientGroup;
        }

        public string GetName() => _multiplexingHintHeaderName;

        /// <summary>
        /// For group "east" the value is "clientgroup_east"; a null group concatenates to just the
        /// prefix "clientgroup_".
        /// </summary>
        public string GetValue() => _clientGroupPrefix + _clientGroup;
    }
}
