/*
 * Connects to a named pipe as a client and negotiates a flow. It asks the server for its supported
 * flows, checks that the requested one is listed, then sends a start message carrying the flow and
 * its argument. The connected pipe is returned wrapped for JSON messaging but stays owned by
 * FlowClient, so disposing the client closes it.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using CyviVex.Remoting;

namespace CyviVex.NamedPipes
{
    public interface IFlowHandler
    {
        Task HandleFlow(string args, PipeWrapper pipe);
    }

    public class FlowClient : IDisposable
    {
        private readonly string _name;
        private readonly NamedPipeClientStream _pipe;
        /// <summary>
        /// Milliseconds ConnectAsync waits for the server before throwing TimeoutException.
        /// </summary>
        private const int ConnectTimeout = 100;

        public FlowClient(PipePrefix prefix, string suffix)
        {
            _name = Remoting.Remoting.PipePrefixToString(prefix) + suffix;
            _pipe = new NamedPipeClientStream(
                ".",
                _name,
                PipeDirection.InOut,
                PipeOptions.Asynchronous);
        }

        public async Task<PipeWrapper> ConnectAndNegotiate(Flows type, string arg)
        {
            await _pipe.ConnectAsync(ConnectTimeout);
            // PipeWrapper.Read relies on IsMessageComplete, which needs message read mode.
            _pipe.ReadMode = PipeTransmissionMode.Message;

            var pipe = new PipeWrapper(_pipe);
            await pipe.WriteJson(new InitialFlowMessage
            {
                Type = FlowMessageType.Report
            });

            var response = await pipe.ReadJson<List<Flows>>();
            if (!response.Contains(type))
            {
                throw new NotSupportedException($"{_name} does not support {type}");
            }
            await pipe.WriteJson(new InitialFlowMessage
            {
                Type = FlowMessageType.Start,
                Message = JsonConvert.SerializeObject(new FlowStartMessage
                {
                    Flow = type,
                    Args = arg
                })
            });

            Log.Debug($"Connected to {_name} and negotiated a flow of {type}");
            return pipe;
        }

        public void Dispose()
        {
            _pipe.Dispose();
        }
    }
}
