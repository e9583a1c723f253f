/*
 * Hosts a single-instance, message-mode named pipe server that exchanges UTF-8 strings with one
 * client, along with the Instruction type and its action enum. The first ReadMessage or
 * WriteMessage call starts waiting for a client, calls made meanwhile await that same wait, and
 * later calls go straight on. Dispose cancels that wait, after which reads return the string
 * "null" and writes do nothing.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Serilog;
using CyviVex.Remoting;

namespace CyviVex.NamedPipes
{
    public class Instruction
    {
        /// <summary>
        /// Serialized as the enum member name, e.g. "Toast", not as its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public InstructionAction Action { get; set; }
        public string Argument { get; set; }
    }

    public enum InstructionAction
    {
        Started,
        Exit,
        Toast,
        HideToast,
        CompletedAction,
        SettingsChange
    }
        
    public class NamedPipeServer : IDisposable
    {
        static readonly int InBufferSize = 16384; // 16kiB
        static readonly int OutBufferSize = 16384; // 16kiB

        NamedPipeServerStream _pipe;
        private bool _disposed;
        private TaskCompletionSource<bool> _tcs;
        private readonly CancellationTokenSource _connectCTS = new CancellationTokenSource();

        public NamedPipeServer(PipePrefix prefix, string suffix)
        {
            var name = Remoting.Remoting.PipePrefixToString(prefix) + suffix;
            // Only one instance of this pipe name is allowed.
            _pipe = new NamedPipeServerStream(name, PipeDirection.InOut, 1,
                PipeTransmissionMode.Message, PipeOptions.Asynchronous, InBufferSize, OutBufferSize)
            {
                ReadMode = PipeTransmissionMode.Message
            };
        }

        public async Task<string> ReadMessage()
        {
            if (_disposed)
            {
                return "null";
            }
            // WaitForConnect returns true when Dispose cancelled the connection wait.
            if (await WaitForConnect())
            {
                return "null";
            }
            var msg = new byte[_pipe.InBufferSize];
            var whole = new MemoryStream();
            do
            {
                var count = await _pipe.ReadAsync(msg, 0, msg.Length);
                // A zero-byte read means the other end closed the pipe.
                if (count == 0)
                {
                    throw new IOException("Broken pipe");
                }
                whole.Write(msg, 0, count);
            } while (!_pipe.IsMessageComplete);
            return StringConvert.FromBytes(whole.ToArray(), 0, (int)whole.Length);
        }

        public async Task WriteMessage(string msg)
        {
            if (_disposed)
            {
                return;
            }
            if (await WaitForConnect())
            {
                return;
            }
            var bytes = StringConvert.ToBytes(msg);
            await _pipe.WriteAsync(bytes, 0, bytes.Length);
        }
        

        /// <summary>
        /// The first caller creates _tcs and awaits the client; any caller arriving while _tcs
        /// exists awaits its task instead. Returns true when the wait ended by cancellation and
        /// false once connected.
        /// </summary>
        private async Task<bool> WaitForConnect()
        {
            if (_tcs == null)
            {
                _tcs = new TaskCompletionSource<bool>();
                // If Dispose cancels the token, this throws an OperationCanceledException, which is
                // caught so _tcs is still completed for the other waiters.
                try
                {
                    await _pipe.WaitForConnectionAsync(_connectCTS.Token);
                }
                catch (OperationCanceledException)
                {
                }
                var cancel = _connectCTS.IsCancellationRequested;
                _tcs.SetResult(!cancel);
                return cancel;
            }
            await _tcs.Task;
            return !_tcs.Task.Result;
        }

        void Disconnect()
        {
            _pipe?.Dispose();
            _pipe = null;
        }

        public void Dispose()
        {
            if (_disposed)
            {
                Log.Warning("Trying to dispose a pipe that is already disposed!");
                return;
            }

            // Cancelling first releases any pending WaitForConnect before the pipe is disposed.
            _connectCTS.Cancel();
            Disconnect();

            _disposed = true;
            GC.SuppressFinalize(this);
        }
    }
}
