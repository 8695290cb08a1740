/*
 * Passes Read straight to the wrapped stream, returning the bytes read, zero at end of stream; it
 * does not dispose the stream.
 */
using System.IO;

namespace ObsaDex.CloudServices.Api.SystemWrapper
{
    public class ReadOnlyStreamWrap : IReadOnlyStreamWrap
    {
        private readonly Stream _stream;

        public ReadOnlyStreamWrap(Stream stream)
        {
            _stream = stream;
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return _stream.Read(buffer, offset, count);
        }
    }
}
