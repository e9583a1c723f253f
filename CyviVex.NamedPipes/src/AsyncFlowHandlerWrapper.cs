/*
 * Adapts an async IFlowHandler to the callback-style IBasicFlowHandler. HandleFlow wraps the pipe,
 * starts the handler on a thread-pool task and returns at once, then calls finishedCb when the
 * handler ends. I/O and invalid-operation errors are logged as warnings and any other exception as
 * an error, so none escapes the task.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CyviVex.Remoting;

namespace CyviVex.NamedPipes
{
    public class AsyncFlowHandlerWrapper : IBasicFlowHandler
    {
        private readonly IFlowHandler _handler;

        public AsyncFlowHandlerWrapper(IFlowHandler handler)
        {
            _handler = handler;
        }

        public void HandleFlow(string args, BasicPipeWrapper pipe, Action finishedCb)
        {
            var wrapped = new PipeWrapper(pipe.Pipe);
            Task.Run(async () =>
            {
                try
                {
                    await _handler.HandleFlow(args, wrapped);
                }
                catch (Exception e) when (e is IOException || e is InvalidOperationException)
                {
                    Serilog.Log.Warning($"Error whilst handling flow: {e}");
                }
                catch (Exception e)
                {
                    Serilog.Log.Error($"Unexpected error whilst handling flow: {e}");
                }

                // Runs after normal completion or a logged error, so the caller learns the
                // flow has ended.
                finishedCb();
            });
        }
    }
}
