/*
 * Passes a request from a newly started process to an instance that is already running, over named
 * pipes. NewSignalling hosts a FlowServer on the AppFlow prefix with the given suffix. For each
 * SignalApp flow it answers the client's process-id request, reads the serialized
 * OpenExistingArgs, and hands them to the call or foreground handler chosen from the call URI.
 * SignalApp is the client half of the same exchange, in the order RequestProcId, ResponseProcId,
 * RequestSignal, ResponseSignal; SignalLauncher sends one success message to a launcher's pipe.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using Breeze2.Utils;
using Serilog;
using CyviVex.NamedPipes;
using CyviVex.Remoting;
using static CyviVex.Remoting.SignallingNamedPipes;

namespace Breeze2.Support
{
    /// <summary>
    /// Depending on Type, Args holds the process id as decimal text, the JSON of OpenExistingArgs,
    /// or an empty string.
    /// </summary>
    internal class SignalMessage
    {
        public SignalMessageType Type { get; set; }
        public string Args { get; set; }
    }

    public class NewSignalling : IFlowHandler, IDisposable
    {
        private readonly FlowServer _server;
        private readonly Func<OpenExistingArgs, Task> _foregroundHandler;
        private readonly Func<OpenExistingArgs, Task> _callHandler;

        [DllImport("user32.dll")]
        static extern bool AllowSetForegroundWindow(int dwProcessId);

        public NewSignalling(string suffix, Func<OpenExistingArgs, Task> foregroundHandler, Func<OpenExistingArgs, Task> callhandler)
        {
            // The handlers are stored before the server starts, so a flow that arrives at once
            // finds them set.
            _foregroundHandler = foregroundHandler;
            _callHandler = callhandler;
            _server = new FlowServer(new Logger(Log.Debug), PipePrefix.AppFlow, suffix, 8);
            _server.RegisterAndRun(Flows.SignalApp, new AsyncFlowHandlerWrapper(this));
        }

        /// <summary>
        /// On a mismatch the warning is logged, and the caller stops the exchange without replying.
        /// </summary>
        private static bool CheckType(SignalMessage msg, SignalMessageType wantedType)
        {
            if (msg.Type != wantedType)
            {
                Log.Warning($"Error doing the signalling flow - got {msg.Type} instead of {wantedType}");
                return false;
            }
            return true;
        }

        public async Task HandleFlow(string args, PipeWrapper pipe)
        {
            // Dispatcher.Invoke returns the async lambda's Task, and awaiting it waits for the
            // whole exchange; the handlers therefore start on the UI thread.
            await Application.Current.Dispatcher.Invoke(async () =>
            {
                var msg = await pipe.ReadJson<SignalMessage>();
                if (!CheckType(msg, SignalMessageType.RequestProcId))
                {
                    return;
                }

                await pipe.WriteJson(new SignalMessage
                {
                    Type = SignalMessageType.ResponseProcId,
                    Args = Process.GetCurrentProcess().Id.ToString()
                });

                msg = await pipe.ReadJson<SignalMessage>();
                if (!CheckType(msg, SignalMessageType.RequestSignal))
                {
                    return;
                }
                var signallingArgs = Newtonsoft.Json.JsonConvert.DeserializeObject<OpenExistingArgs>(msg.Args);
                // Actions other than Call and ForegroundApp run neither handler, but the final
                // response is still sent.
                var action = Breeze2.Utils.CallUri.ParseIntendedAction(signallingArgs.CallUri);

                switch (action)
                {
                    case CallUri.CallUriIntendedAction.Call:
                        await _callHandler(signallingArgs);
                        break;
                    case CallUri.CallUriIntendedAction.ForegroundApp:
                        await _foregroundHandler(signallingArgs);
                        break;
                }
                // This is sent only after the handler's task completes, so the client's last read
                // waits until handling has finished.
                await pipe.WriteJson(new SignalMessage
                {
                    Type = SignalMessageType.ResponseSignal,
                    Args = ""
                });
            });
        }

        /// <summary>
        /// Returns false when no server answers in time or when a reply has the wrong type. A
        /// non-numeric process id makes int.Parse throw, and that exception is not caught here.
        /// </summary>
        public static async Task<bool> SignalApp(OpenExistingArgs args)
        {
            var suffix = (Application.Current as App).PipeSuffix;
            using (var client = new FlowClient(PipePrefix.AppFlow, suffix))
            {
                PipeWrapper pipe;
                try
                {
                    pipe = await client.ConnectAndNegotiate(Flows.SignalApp, "");
                }
                catch (TimeoutException)
                {
                    Log.Debug("Could not reach AppFlow server");
                    return false;
                }

                await pipe.WriteJson(new SignalMessage
                {
                    Type = SignalMessageType.RequestProcId,
                    Args = ""
                });
                var msg = await pipe.ReadJson<SignalMessage>();
                if (!CheckType(msg, SignalMessageType.ResponseProcId))
                {
                    return false;
                }
                var procId = int.Parse(msg.Args);
                // Granting foreground rights before sending the request lets the running instance
                // bring its window forward while it handles the request.
                AllowSetForegroundWindow(procId);

                await pipe.WriteJson(new SignalMessage
                {
                    Type = SignalMessageType.RequestSignal,
                    Args = Newtonsoft.Json.JsonConvert.SerializeObject(args)
                });

                try
                {
                    msg = await pipe.ReadJson<SignalMessage>();
                    if (!CheckType(msg, SignalMessageType.ResponseSignal))
                    {
                        return false;
                    }
                }
                catch (IOException e)
                {
                    // This IOException comes after the request was written, so it is logged but
                    // still counted as success.
                    Log.Error($"Error whilst waiting for final signalling message: {e}");
                    return true;
                }
            }
            Log.Debug("Successfully signalled the app");
            return true;
        }

        /// <summary>
        /// Sends one success message without waiting for a reply; an unreachable launcher or a pipe
        /// error returns false.
        /// </summary>
        public static async Task<bool> SignalLauncher()
        {
            var suffix = (Application.Current as App).PipeSuffix;
            using (var client = new FlowClient(PipePrefix.LauncherFlow, suffix))
            {
                try
                {
                    var pipe = await client.ConnectAndNegotiate(Flows.SignalLauncher, "");
                    await pipe.WriteJson(new LauncherSignalMessage { Successful = true });
                }
                catch (TimeoutException)
                {
                    Log.Debug("Could not reach SignalLauncher server");
                    return false;
                }
                catch (IOException e)
                {
                    Exceptions.PrintException(e, "Can't signal the launcher");
                    return false;
                }
            }
            Log.Debug("Successfully signalled the launcher");
            return true;
        }

        public void Dispose()
        {
            // Releases the pipe server that this instance created in its constructor.
            _server.Dispose();
        }
    }
}
