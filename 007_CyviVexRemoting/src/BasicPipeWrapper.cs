using System;
using System.IO;
using System.IO.Pipes;
using Newtonsoft.Json;

namespace CyviVex.Remoting
{
    /**
     * Simple class representing a raw connection to each server.
     */
    public class BasicPipeWrapper
    {
        public PipeStream Pipe { get; private set; }

        public BasicPipeWrapper(PipeStream pipe)
        {
            Pipe = pipe;
        }

        public void Read(Action<string> cb)
        {
            var responseb = new byte[Pipe.InBufferSize];
            Pipe.BeginRead(responseb, 0, responseb.Length, ar =>
                {
                    var len = Pipe.EndRead(ar);
                    if (len == 0)
                        throw new IOException("Broken pipe");
                    var response = SignallingNamedPipes.StringConvert.FromBytes(responseb, 0, len);
                    cb(response);
                }, null);
        }

        public void ReadJson<T>(Action<T> cb)
        {
            Read(s => cb(JsonConvert.DeserializeObject<T>(s)));
        }
	
        public void Write(string s, Action cb)
        {
            var intstr = SignallingNamedPipes.StringConvert.ToBytes(s);
            Pipe.BeginWrite(intstr, 0, intstr.Length, ar =>
                {
                    Pipe.EndWrite(ar);
                    cb();
                }, null);
        }
	
        public void WriteJson(object o, Action cb)
        {
            Write(JsonConvert.SerializeObject(o), cb);
        }

        public void Disconnect()
        {
            var stream = Pipe as NamedPipeServerStream;
            if (stream != null)
            {
                try
                {
                    stream.Disconnect();
                }
                catch (ObjectDisposedException)
                {
                    // This will throw if the other end hangs up really fast - it's a race condition
                    SignallingNamedPipes.LogHandler("Tried to access a closed or diposed pipe");
                }
            }
        }
    }
}
