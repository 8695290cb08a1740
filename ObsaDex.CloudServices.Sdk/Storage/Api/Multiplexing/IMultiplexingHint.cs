/*
 * A header name and value pair that implementations supply as a multiplexing hint.
 */
namespace ObsaDex.CloudServices.Sdk.Common
{
    public interface IMultiplexingHint
    {
        string GetName();

        string GetValue();
    }
}
