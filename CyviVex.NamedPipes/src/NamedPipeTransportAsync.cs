/*
 * Sends one UTF-8 request string over a named pipe client and returns the server's full response
 * message. The pipe is created and connected on first use and kept for later requests. After a
 * failed connect it is discarded, so the next call starts afresh. Its pipe and response buffer are
 * plain fields; PooledPipeTransport pops an instance per request and pushes it back afterwards.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using CyviVex.Common;
using Serilog;
using CyviVex.ECAPI;
using CyviVex.Remoting;

namespace CyviVex.NamedPipes
{
    public class NamedPipeTransportAsync : PropertyNotifier, IEcapiRawTransport
    {
        public NamedPipeTransportAsync(PipePrefix prefix, string suffix)
        {
            _prefix = prefix;
            _suffix = suffix;
        }

        public async Task<string> RequestAsync(Guid token, string request)
        {
            if (_disposed)
            {
                // Returns an error object as the response string rather than throwing.
                return "{\"error_code\": 9002, \"error_message\": \"Attempting to use disposed NamedPipe\"}";
            }

            await Connect();

            var msg = StringConvert.ToBytes(request);
            await _pipe.WriteAsync(msg, 0, msg.Length);
            // The buffer is reused across requests and reallocated only when it is missing or
            // smaller than the pipe's in-buffer.
            if (_responseBuffer == null || _responseBuffer.Length < _pipe.InBufferSize)
            {
                _responseBuffer = new byte[_pipe.InBufferSize];
            }

            var count = await _pipe.ReadAsync(_responseBuffer, 0, _responseBuffer.Length);
            if (count == 0)
            {
                throw new IOException("Broken Pipe");
            }

            // Fast path: a reply that fits one read is decoded straight from the buffer without
            // being copied into a stream.
            if (_pipe.IsMessageComplete)
            {
                return StringConvert.FromBytes(_responseBuffer, 0, count);
            }

            // Otherwise the first chunk and each later one are appended until the message is
            // complete; a zero-byte read means the server closed the pipe.
            using (var response = new MemoryStream())
            {
                response.Write(_responseBuffer, 0, count);
                do
                {
                    count = await _pipe.ReadAsync(_responseBuffer, 0, _responseBuffer.Length);
                    if (count == 0)
                    {
                        throw new IOException("Broken Pipe");
                    }
                    response.Write(_responseBuffer, 0, count);
                } while (!_pipe.IsMessageComplete);

                var bytes = response.ToArray();
                return StringConvert.FromBytes(bytes, 0, bytes.Length);
            }
        }

        public void Dispose()
        {
            if (_disposed)
            {
                Log.Warning("Trying to dispose a pipe that is already disposed!");
                return;
            }
            Disconnect();
            _disposed = true;
            _responseBuffer = null;
            GC.SuppressFinalize(this);
        }

        private async Task Connect()
        {
            if (_pipe == null)
            {
                var name = Remoting.Remoting.PipePrefixToString(_prefix) + _suffix;
                _pipe = new NamedPipeClientStream(
                    ".",
                    name,
                    PipeDirection.InOut,
                    PipeOptions.Asynchronous);
            }
            if (!_pipe.IsConnected)
            {
                try
                {
                    await _pipe.ConnectAsync();

                }
                catch (Exception e)
                {
                    Log.Error("Failed to connect pipe: {0}", e);
                    // Dropping the failed pipe makes the next Connect create a new one.
                    Disconnect();
                    throw;
                }
            }

            // Set on every call; message read mode needs a connected pipe, so it comes after
            // ConnectAsync.
            _pipe.ReadMode = PipeTransmissionMode.Message;
        }

        void Disconnect()
        {
            _pipe?.Dispose();
            _pipe = null;
        }

        private readonly PipePrefix _prefix;
        private readonly string _suffix;
        private bool _disposed;
        private NamedPipeClientStream _pipe;
        private byte[] _responseBuffer;
    }
}
