/*
 * Sends and receives one-shot JSON signals over named pipes that are named per user. A client
 * opens the pipe, writes one UTF-8 SignalRequest and closes it. The Server keeps a pool of inbound
 * byte-mode pipe instances, reads each connection to end of stream, dispatches on the "type" field
 * to an ISignalHandler, then disconnects and re-arms the instance. The static LogHandler, set by
 * the Server constructor, and StringConvert are shared with BasicPipeWrapper, so
 * BasicPipeWrapper's logging also depends on LogHandler being assigned.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyviVex.Remoting
{
    public class SignallingNamedPipes
    {
        public const string Prefix = "CyviVex.Breeze2.Signalling";
        private const int ConnectionTimeout = 5000; // milliseconds

        static string GetPipeName(string name)
        {
            // Example: name "App" yields "CyviVex.Breeze2.Signalling.App-" followed by the base64
            // SID, so each user gets a distinct pipe.
            return Prefix + "." + name + "-" + Remoting.GetSidAsBase64();
        }

        static void SendRequest(SignalRequest request, string name)
        {
            try
            {
                // Disposing the client at the end of the using block closes the pipe, which ends
                // the server's read loop.
                using (var client = new NamedPipeClientStream(".", GetPipeName(name), PipeDirection.Out))
                {
                    // Waits up to ConnectionTimeout (5 s) for a server instance to accept the
                    // connection.
                    client.Connect(ConnectionTimeout);
                    // Default Newtonsoft output writes the enum as a number, e.g.
                    // {"type":0,"args":{...}}, which Connected converts back with
                    // ToObject<Signals>.
                    var bytes = StringConvert.ToBytes(JsonConvert.SerializeObject(request));
                    client.Write(bytes, 0, bytes.Length);
                }
            }
            catch (TimeoutException)
            {
                LogHandler("Timed out connecting to named pipe");
            }
            catch (Exception e)
            {
                LogHandler($"Named pipe threw exception {e}");
            }
        }

        public static void OpenExisting(OpenExistingArgs args)
        {
            LogHandler("Signalling existing with old method");
            // Targets the pipe that a Server constructed with name "App" listens on.
            SendRequest(new SignalRequest{Type = Signals.OpenExisting, Args = args}, "App");
        }

        public class Server : IDisposable
        {
            /// <summary>
            /// Read by both Run and Dispose; it also sets the instance limit for the pipe name.
            /// </summary>
            public static int NumberOfPipes = 10;
            string _name;
            ISignalHandler _handler;
            NamedPipeServerStream[] _pipes;
            private bool _disposed;

            public Server(string name, ISignalHandler handler, Logger logger)
            {
                _name = GetPipeName(name);
                _handler = handler;
                // Overwrites the shared static logger for the whole class, including
                // BasicPipeWrapper's use of it.
                LogHandler = logger;
            }

            public void Run()
            {
                _pipes = new NamedPipeServerStream[NumberOfPipes];
                for (var i = 0; i < NumberOfPipes; i++)
                {
                    // Inbound byte mode: the server only reads, and the end of a message is the
                    // client closing its side.
                    _pipes[i] = new NamedPipeServerStream(
                        _name,
                        PipeDirection.In,
                        NumberOfPipes,
                        PipeTransmissionMode.Byte,
                        PipeOptions.Asynchronous
                    );
                    RunPipe(i);
                }
            }

            void RunPipe(int index)
            {
                var pipe = _pipes[index];
                try
                {
                    // Each completion goes to Connected with the slot index, so the same stream
                    // can be re-armed there.
                    pipe.BeginWaitForConnection(ar => { Connected(ar, index); }, null);
                }
                catch (ObjectDisposedException e)
                {
                    if (!_disposed)
                        LogHandler($"Named pipe error: {e}");
                }
            }

            void Connected(IAsyncResult ar, int index)
            {
                var pipe = _pipes[index];
                try
                {
                    // Disposal of the stream shows up here as ObjectDisposedException or
                    // NullReferenceException; during shutdown these end the callback without
                    // logging.
                    pipe.EndWaitForConnection(ar);
                }
                catch (Exception e) when (e is ObjectDisposedException || e is NullReferenceException)
                {
                    if (!_disposed)
                        LogHandler($"Named pipe error: {e}");
                    return;
                }
                string response;
                try
                {
                    using (var ms = new MemoryStream())
                    {
                        var responseb = new byte[16384];
                        int rlen;
                        // Reads synchronously in chunks of up to 16384 bytes until Read returns 0,
                        // which happens once the client has closed.
                        while ((rlen = pipe.Read(responseb, 0, responseb.Length)) > 0)
                            ms.Write(responseb, 0, rlen);
                        // A connection that closes without sending anything is treated as a broken
                        // pipe and handled by the catch below.
                        if (ms.Length == 0)
                            throw new IOException("Broken Pipe: " + _name);
                        response = StringConvert.FromBytes(ms.ToArray(), 0, (int)ms.Length);
                    }
                }
                catch (Exception e)
                {
                    // During shutdown the slot is abandoned rather than re-armed.
                    if (_disposed)
                        return;
                    LogHandler($"Named pipe error: {e}");
                    try
                    {
                        pipe.Disconnect();
                    }
                    catch (Exception de)
                    {
                        LogHandler($"Named pipe error: {de}");
                    }
                    // A read failure re-arms the slot without invoking the handler.
                    RunPipe(index);
                    return;
                }
                try
                {
                    var responsev = JObject.Parse(response);
                    var args = responsev["args"];
                    // A missing "type" or a bad payload throws and is logged below; type values
                    // with no matching case are ignored.
                    switch (responsev["type"].ToObject<Signals>())
                    {
                        case Signals.OpenExisting:
                            var openExistingArgs = args.ToObject<OpenExistingArgs>();
                            _handler.HandleOpenExistingSignal(openExistingArgs);
                            break;
                        case Signals.AppStarted:
                            _handler.HandleAppStartedSignal();
                            break;
                    }
                }
                catch (Exception e)
                {
                    LogHandler($"Error handling signalling message: {response}: {e}");
                }
                // Reached after dispatch or after a logged parse error, so every connection that
                // was read frees its slot.
                pipe.Disconnect();
                RunPipe(index);
            }

            public void Stop()
            {

            }

            public void Dispose()
            {
                _disposed = true;
                if (_pipes == null)
                    return;
                for (var i = 0; i < NumberOfPipes; i++)
                    _pipes[i].Dispose();
            }
        }

        public enum Signals
        {
            OpenExisting,
            AppStarted
        }

        public class SignalRequest
        {
            [JsonProperty("type")]
            public Signals Type;

            [JsonProperty("args")]
            public object Args;
        }

        public class OpenExistingArgs
        {
            public string CallUri { get; set; }
            public string BootloaderIdentifier { get; set; }
            public bool Launcher { get; set; }

            /// <summary>
            /// Example: BootloaderIdentifier "b1", Launcher true and an empty CallUri give "Got
            /// foreground signal from bootloader b1 from launcher".
            /// </summary>
            public string GetLogString()
            {
                var bootloaderString = string.IsNullOrEmpty(BootloaderIdentifier) ? "" : " from bootloader " + BootloaderIdentifier;
                var launcherString = Launcher ? " from launcher" : "";
                var uriString = string.IsNullOrEmpty(CallUri) ? "" : ", uri = " + CallUri;
                return "Got foreground signal" + bootloaderString + launcherString + uriString;
            }
        }

        public interface ISignalHandler
        {
            void HandleOpenExistingSignal(OpenExistingArgs args);
            void HandleAppStartedSignal();
        }

        /// <summary>
        /// UTF-8 on both sides; BasicPipeWrapper uses the same pair, so both pipe protocols agree
        /// on encoding.
        /// </summary>
        public static class StringConvert
        {
            public static byte[] ToBytes(string str)
            {
                return Encoding.UTF8.GetBytes(str);
            }
            public static string FromBytes(byte[] bytes, int start, int count)
            {
                return Encoding.UTF8.GetString(bytes, start, count);
            }
        }


        /// <summary>
        /// Called without null checks by OpenExisting, SendRequest and the Server, so it must be
        /// set before any of them runs.
        /// </summary>
        public static Logger LogHandler;
    }
}
