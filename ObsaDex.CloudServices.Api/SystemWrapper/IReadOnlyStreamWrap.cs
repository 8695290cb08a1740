/*
 * Exposes a stream's Read alone, with Stream.Read's arguments and return.
 */
namespace ObsaDex.CloudServices.Api.SystemWrapper
{
    public interface IReadOnlyStreamWrap
    {
        int Read(byte[] buffer, int offset, int count);
    }
}
