/*
 * Gives flow code string and JSON messaging over an existing pipe stream: each write sends one
 * UTF-8 message, and each read gathers one whole message. The wrapper does not dispose the stream.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CyviVex.NamedPipes
{
    public class PipeWrapper
    {
        private readonly PipeStream _pipe;

        public PipeWrapper(PipeStream pipe)
        {
            _pipe = pipe;
        }

        public PipeWrapper(Remoting.BasicPipeWrapper wrapper) : this(wrapper.Pipe)
        {
        }

        public async Task<string> Read()
        {
            // A message larger than the pipe's in-buffer is read in parts until the message is complete.
            var msg = new byte[_pipe.InBufferSize];
            using (var all = new MemoryStream())
            {
                do
                {
                    var count = await _pipe.ReadAsync(msg, 0, msg.Length);
                    if (count == 0)
                    {
                        // A zero-byte read means the other end has closed the pipe.
                        throw new IOException("Broken pipe");
                    }
                    all.Write(msg, 0, count);
                } while (!_pipe.IsMessageComplete);
                // GetBuffer avoids a copy, but its array can be longer than the data, so only
                // all.Length bytes are decoded.
                return StringConvert.FromBytes(all.GetBuffer(), 0, (int)all.Length);
            }
        }

        public async Task<T> ReadJson<T>()
        {
            var str = await Read();
            // Deserializes exactly one message, so the sender must write each JSON value as a
            // single message.
            return JsonConvert.DeserializeObject<T>(str);
        }

        public async Task Write(string message)
        {
            var msg = StringConvert.ToBytes(message);
            await _pipe.WriteAsync(msg, 0, msg.Length);
        }

        public async Task WriteJson(object o)
        {
            var str = JsonConvert.SerializeObject(o);
            await Write(str);
        }
    }
}
