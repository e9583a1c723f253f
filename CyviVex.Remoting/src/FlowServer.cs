/*
 * Serves named flows over a pool of message-mode named pipe instances that share one name. Each
 * instance waits for a client and then runs a two-step handshake: the client sends a Report
 * message and gets back the JSON list of registered flows, then sends a Start message naming a
 * flow, and that flow's registered handler takes over the pipe. Any bad step disconnects the
 * instance and re-arms it with RunPipe. The handler's finished callback does the same, so each
 * index cycles through wait, handshake, flow and wait again. Handlers live in a dictionary that
 * RegisterFlow fills and the handshake reads when each message arrives.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using Newtonsoft.Json;
using CyviVex.Remoting;

namespace CyviVex.Remoting
{
    /**
     * Public interface of all classes implementing an individual data exchange flow.
     */
    public interface IBasicFlowHandler
    {
        /// <summary>
        /// Implementations own the pipe until they call finishedCb; until then that pipe instance
        /// stays connected and cannot accept another client.
        /// </summary>
        void HandleFlow(string args, BasicPipeWrapper pipe, Action finishedCb);
    }

    /**
     * State flow server. Runs many parallel pipes to keep querying server status.
     * Execution flow: Run() -> RunPipe() -> HandleReportMsg() -> HandleStartMessage()
     */
    public class FlowServer : IDisposable
    {
        private readonly string _name;
        private readonly List<NamedPipeServerStream> _pipes = new List<NamedPipeServerStream>();
        private readonly int _numberOfPipes;
        private readonly Dictionary<Flows, IBasicFlowHandler> _handlers = new Dictionary<Flows, IBasicFlowHandler>();
        private bool _disposed;
        private readonly Logger _logger;


        /// <summary>
        /// The pipe name is the prefix string plus suffix, e.g. AppFlow with suffix "-1" gives
        /// "CyviVex.Breeze2.Flows.App-1".
        /// </summary>
        public FlowServer(Logger logger, PipePrefix prefix, string suffix, int numberOfPipes = 8)
        {
            _logger = logger;
            _name = Remoting.PipePrefixToString(prefix) + suffix;
            _logger("Flow server called " + _name + " created");
            _numberOfPipes = numberOfPipes;
        }

        /**
         * Convenience method: register a flow and start the server
         */
        public void RegisterAndRun(Flows flow, IBasicFlowHandler handler)
        {
            RegisterFlow(flow, handler);
            Run();
        }

        /**
         * Initiate all flows.
         */
        public void Run()
        {
            // Each pipe stream is created and a new server instance becomes available to 
            // which each client connectes (and we connect a future runnable to it)
            for (var i = 0; i < _numberOfPipes; i++)
            {
                // The instance limit equals the pool size, so at most _numberOfPipes instances of
                // this name can exist. ReadMode Message makes each read return one client message,
                // and the 16384-byte buffers set the size BasicPipeWrapper.Read allocates per
                // read.
                _pipes.Add(new NamedPipeServerStream(
                    _name,
                    PipeDirection.InOut,
                    _numberOfPipes,
                    PipeTransmissionMode.Message,
                    PipeOptions.Asynchronous,
                    16384,
                    16384
                ) { ReadMode = PipeTransmissionMode.Message });
                RunPipe(i);
            }
        }

        private void RunPipe(int index)
        {
            var pipe = _pipes[index];
            try
            {
                // Re-arming reuses the same stream object at this index after it has been
                // disconnected.
                pipe.BeginWaitForConnection(ar =>
                {
                    try
                    {
                        pipe.EndWaitForConnection(ar);
                    }
                    catch (ObjectDisposedException)
                    {
                        // After Dispose the pending wait completes with ObjectDisposedException;
                        // the _disposed flag lets that case end quietly.
                        if (!_disposed)
                            throw;
                        return;
                    }
                    var pipeWrapper = new BasicPipeWrapper(pipe);

                    HandleReportMsg(pipeWrapper, index);
                }, null);
            }
            catch (Exception e)
            {
                _logger(String.Format("Incorrect flow - exception thrown: {0}", e));
            }
        }

        private void HandleReportMsg(BasicPipeWrapper pipeWrapper, int index)
        {
            // Consume the flow report message
            pipeWrapper.ReadJson((InitialFlowMessage msg) =>
            {
                // Null covers a broken pipe, malformed JSON, or a missing Type, which
                // Required.Always turns into a deserialization error.
                if (msg == null || msg.Type != FlowMessageType.Report)
                {
                    _logger("Incorrect flow negotiation - didn't get report request");
                    pipeWrapper.Disconnect();
                    RunPipe(index);
                    return;
                }

                //Return the list of flows
                pipeWrapper.WriteJson(_handlers.Keys.ToList(), () => HandleStartMessage(pipeWrapper, index));
            });
        }

        private void HandleStartMessage(BasicPipeWrapper pipeWrapper, int index)
        { 
            //Read flow type
            pipeWrapper.ReadJson((InitialFlowMessage msg) =>
            {
                if (msg == null || msg.Type != FlowMessageType.Start)
                {
                    _logger("Incorrect flow negotiation - didn't get start request");
                    pipeWrapper.Disconnect();
                    RunPipe(index);
                    return;
                }                

                FlowStartMessage flowStartMessage;
                try
                {
                    // The Start message carries a second JSON document as a string in Message,
                    // e.g. {"Flow":0,"Args":"x"}; any failure, including a null Message, becomes
                    // null.
                    flowStartMessage = JsonConvert.DeserializeObject<FlowStartMessage>(msg.Message);
                }
                catch (Exception)
                {
                    flowStartMessage = null;
                }
                // Flows that parse but have no registered handler are rejected the same way.
                if (flowStartMessage == null || !_handlers.ContainsKey(flowStartMessage.Flow))
                {
                    _logger("Incorrect protocol negotiation - unrecognised flow");
                    pipeWrapper.Disconnect();
                    RunPipe(index);
                    return;
                }

                _logger($"Got new {flowStartMessage.Flow} connection on server {_name}");

                // Request the pipe to be recycled after the flow ends
                Action recycle = () =>
                {
                    pipeWrapper.Disconnect();
                    RunPipe(index);
                };

                // Args is passed through unparsed; the handler must invoke recycle when finished,
                // or this index stays out of the pool.
                _handlers[flowStartMessage.Flow].HandleFlow(flowStartMessage.Args, pipeWrapper, recycle);
            });            
        }

        public void Dispose()
        {
            // Set before disposing so the callbacks that disposal triggers see it and do not
            // rethrow.
            _disposed = true;
            for (var i = 0; i < _pipes.Count; i++)
                _pipes[i].Dispose();
        }

        public void RegisterFlow(Flows flow, IBasicFlowHandler handler)
        {
            // Indexer assignment replaces any handler already registered for this flow;
            // registrations made after Run appear in the next Report reply.
            _handlers[flow] = handler;
        }
    }
}
