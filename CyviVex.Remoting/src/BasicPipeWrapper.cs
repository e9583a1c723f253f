/*
 * Wraps one connected pipe stream in callback-based asynchronous text I/O. Read hands back one
 * UTF-8 decoded chunk, Write sends a UTF-8 encoded string, and the Json variants add Newtonsoft
 * serialization on top. FlowServer runs a request/response dialogue by starting each next step
 * from the previous callback. Logging and text conversion go through the static members of
 * SignallingNamedPipes, so its LogHandler must be assigned first.
 */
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
            // A single BeginRead into a buffer sized to the pipe's inbound buffer; the callback
            // gets only what this one read returned.
            var responseb = new byte[Pipe.InBufferSize];
            Pipe.BeginRead(responseb, 0, responseb.Length, ar =>
                {
                    int len;
                    try
                    {
                        len = Pipe.EndRead(ar);
                    }
                    catch (IOException)
                    {
                        // An I/O failure is treated like end of stream, so it reaches the caller
                        // as null below.
                        len = 0;
                    }
                    catch (ObjectDisposedException)
                    {
                        SignallingNamedPipes.LogHandler("Tried to access a closed or diposed pipe");
                        // A disposed pipe ends here without calling cb, so the caller's callback
                        // chain stops.
                        return;
                    }
                    if (len == 0)
                    {
                        // null tells the caller that the other end has gone, so it can recycle the pipe.
                        SignallingNamedPipes.LogHandler("Broken pipe");
                        cb(null);
                        return;
                    }
                    var response = SignallingNamedPipes.StringConvert.FromBytes(responseb, 0, len);
                    cb(response);
                }, null);
        }

        public void ReadJson<T>(Action<T> cb)
        {
            Read(s =>
            {
                // Null input (broken pipe) and unparseable JSON both yield default(T), which is
                // null for the reference types FlowServer reads.
                var value = default(T);
                try
                {
                    if (s != null)
                        value = JsonConvert.DeserializeObject<T>(s);
                }
                catch (JsonException e)
                {
                    SignallingNamedPipes.LogHandler($"Unreadable pipe message: {e.Message}");
                }
                cb(value);
            });
        }
	
        public void Write(string s, Action cb)
        {
            var intstr = SignallingNamedPipes.StringConvert.ToBytes(s);
            Pipe.BeginWrite(intstr, 0, intstr.Length, ar =>
                {
                    try
                    {
                        Pipe.EndWrite(ar);
                    }
                    catch (IOException)
                    {
                        // The read that follows finds the pipe broken and hands the caller null.
                        SignallingNamedPipes.LogHandler("Broken pipe");
                    }
                    catch (ObjectDisposedException)
                    {
                        SignallingNamedPipes.LogHandler("Tried to access a closed or diposed pipe");
                        return;
                    }
                    // Reached after a successful write or an IOException, but not after disposal.
                    cb();
                }, null);
        }
	
        public void WriteJson(object o, Action cb)
        {
            Write(JsonConvert.SerializeObject(o), cb);
        }

        public void Disconnect()
        {
            // Only server-side streams are disconnected; for any other PipeStream this does
            // nothing.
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
