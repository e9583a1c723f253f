// Stand-in for the calling engine CyviVexc.exe (see EcapiHandler): its command line and its ECAPI
// pipe. The app starts it with the arguments CbreezeController passes; started by hand (for the
// app's --attach) without arguments, it takes them from the cbreeze-args.txt the app wrote beside
// it, or uses the app's default pipe suffix, the Windows session's number. What others do (a call
// or a message to the user, a meeting in the calendar) it reads on its standard input.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading.Tasks;
using CyviVex.ECAPI;
using CyviVex.NamedPipes;
using CyviVex.Remoting;
using Mono.Options;
using Newtonsoft.Json;

namespace CyviVex.Engine
{
    public static class Program
    {
        /// <summary>
        /// Pipe instances served at once: the app's pool of eight connections and more.
        /// </summary>
        private const int Instances = 16;

        /// <summary>
        /// The app reads each reply with one read of its buffer's size, so replies must fit.
        /// </summary>
        private const int BufferSize = 4 << 20;

        private static readonly TaskCompletionSource<int> Exit = new TaskCompletionSource<int>();

        public static int Main(string[] args)
        {
            var argsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cbreeze-args.txt");
            if (args.Length == 0 && File.Exists(argsFile))
            {
                args = File.ReadAllLines(argsFile).Select(a => a.Trim().Trim('"')).ToArray();
            }
            string suffix = null, baseDir = null, configServer = null, dialUri = null, debug = null;
            new OptionSet
            {
                { "win32-named-pipe-suffix=", v => suffix = v },
                { "base-dir=", v => baseDir = v },
                { "default-config-server=", v => configServer = v },
                { "dial-uri=", v => dialUri = v },
                { "debug=", v => debug = v },
                { "slinstance=", v => { } },
                { "skip-upgrade", v => { } },
            }.Parse(args);
            suffix = suffix ?? Process.GetCurrentProcess().SessionId.ToString();
            baseDir = baseDir ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CyviVex", "CyviVex");

            var handler = new EcapiHandler(baseDir, configServer);
            if (dialUri != null)
            {
                // Dialled as the app's dial_uri request: a bad link is refused and the engine goes on.
                var reply = handler.HandleAsync(JsonConvert.SerializeObject(new DialUriRequest { Uri = dialUri })).Result;
                Console.WriteLine($"--dial-uri {dialUri}\n  -> {reply}");
            }
            var name = Remoting.Remoting.PipePrefixToString(PipePrefix.ECAPI) + suffix;
            Console.WriteLine($"Serving \\\\.\\pipe\\{name}");
            for (var i = 0; i < Instances; i++)
            {
                Task.Run(() => Serve(name, handler, debug != null));
            }
            Task.Run(() => handler.Listen(Console.In));
            return Exit.Task.Result;
        }

        /// <summary>
        /// One pipe instance: takes a connection, answers each request message with one reply
        /// message until the app lets go, then waits for the next connection.
        /// </summary>
        private static async Task Serve(string name, EcapiHandler handler, bool verbose)
        {
            while (true)
            {
                using (var pipe = new NamedPipeServerStream(name, PipeDirection.InOut, Instances, PipeTransmissionMode.Message,
                           PipeOptions.Asynchronous, BufferSize, BufferSize))
                {
                    pipe.ReadMode = PipeTransmissionMode.Message;
                    await pipe.WaitForConnectionAsync();
                    try
                    {
                        string request;
                        while ((request = await ReadMessage(pipe)) != null)
                        {
                            var reply = await handler.HandleAsync(request);
                            Console.WriteLine(verbose ? request + "\n  -> " + reply : request.Split(',').FirstOrDefault(p => p.Contains("\"action\"")));
                            var bytes = StringConvert.ToBytes(reply);
                            await pipe.WriteAsync(bytes, 0, bytes.Length);
                            if (handler.ShutdownRequested.IsCompleted)
                            {
                                Exit.TrySetResult(handler.ShutdownRequested.Result);
                            }
                        }
                    }
                    catch (IOException)
                    {
                        // The app went away mid-message; the instance waits for the next one.
                    }
                }
            }
        }

        private static async Task<string> ReadMessage(NamedPipeServerStream pipe)
        {
            var buffer = new byte[64 * 1024];
            var message = new MemoryStream();
            do
            {
                var count = await pipe.ReadAsync(buffer, 0, buffer.Length);
                if (count == 0)
                {
                    return null;
                }
                message.Write(buffer, 0, count);
            } while (!pipe.IsMessageComplete);
            return StringConvert.FromBytes(message.GetBuffer(), 0, (int)message.Length);
        }
    }
}
