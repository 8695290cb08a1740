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

        /// <summary>
        /// Reads until count bytes are read or the stream ends; returns the number read.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            var total = 0;
            int read;
            while (total < count && (read = _stream.Read(buffer, offset + total, count - total)) > 0)
            {
                total += read;
            }

            return total;
        }
    }
}
