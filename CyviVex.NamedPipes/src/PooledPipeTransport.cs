/*
 * Spreads requests over a fixed number of NamedPipeTransportAsync instances, each used by one
 * request at a time. A request pops a free instance, or waits on WaitQueue and retries when none
 * is free, and pushes it back on success. An IOException disposes and replaces that instance and
 * is returned as an error string instead of being thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.Remoting;

namespace CyviVex.NamedPipes
{
    public class PooledPipeTransport : IEcapiRawTransport
    {
        private readonly string _pipeSuffix;
        private readonly PipePrefix _pipePrefix;

        public PooledPipeTransport(int limit, PipePrefix prefix, string pipeSuffix)
        {
            _pipeSuffix = pipeSuffix;
            _pipePrefix = prefix;
            WaitQueue = new AsyncQueue();
            Pipes = new List<NamedPipeTransportAsync>(limit);
            AvailablePipes = new ConcurrentStack<NamedPipeTransportAsync>();
            for (int i = 0; i < limit; i++)
            {
                AddPipe();
            }
        }

        private ConcurrentStack<NamedPipeTransportAsync> AvailablePipes { get; }

        private List<NamedPipeTransportAsync> Pipes { get; }

        private AsyncQueue WaitQueue { get; }
        
        public async Task<string> RequestAsync(Guid token, string request)
        {
            NamedPipeTransportAsync pipe;
            // Count is checked first only as a shortcut; TryPop can still fail if another request
            // took the last pipe.
            while (AvailablePipes.Count == 0 || !AvailablePipes.TryPop(out pipe))
            {
                await WaitQueue.Enqueue();
            }

            try
            {
                var response = await pipe.RequestAsync(token, request);
                AvailablePipes.Push(pipe);
                return response;
            }
            catch (IOException e)
            {
                pipe.Dispose();
                // Dispose also walks Pipes, so removal and replacement happen under its lock.
                lock (Pipes)
                {
                    Pipes.Remove(pipe);
                    AddPipe();
                }

                // Serializing the exception text yields a quoted, escaped JSON string, and
                // trimming the quotes lets it be embedded; e.g. a"b becomes "a\"b", then a\"b.
                var err = JsonConvert.SerializeObject(e.ToString());
                return "{\"error_code\": 9001, \"error_message\": \"IOException in NamedPipe: "
                    + err.Substring(1, err.Length - 2)
                    + "\"}";
            }
            finally
            {
                WaitQueue.Dequeue();
            }
        }

        public void Dispose()
        {
            lock (Pipes)
            {
                foreach (var pipe in Pipes)
                {
                   pipe.Dispose();
                }
            }
            GC.SuppressFinalize(this);
        }

        private void AddPipe()
        {
            var pipe = new NamedPipeTransportAsync(_pipePrefix, _pipeSuffix);
            Pipes.Add(pipe);
            AvailablePipes.Push(pipe);
        }
    }
}
