/*
 * Static helpers for .NET Remoting over IPC channels named per Windows user. GetServer registers a
 * server channel and publishes an IpcSignalHandler at a port. Signal, called from another process,
 * registers a temporary client channel, connects to that port and makes a one-way call. Both build
 * the channel name from the same format plus the user's SID, so processes of the same user compute
 * the same name. PipePrefixToString supplies the pipe name prefixes FlowServer uses.
 */
using System;
using System.Collections;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace CyviVex.Remoting
{
    public delegate void Logger(string msg);

    /// Possible pipe prefixes.
    public enum PipePrefix
    {
        ECAPI,
        UWP,
        AppFlow,
        UWPFlow,
        LauncherFlow
    }

    public class Remoting
    {
        /// <summary>
        /// Example: name "App" becomes "CyviVex.App.Ipc" followed by the base64 SID.
        /// </summary>
        public const string DomainFormat = "CyviVex.{0}.Ipc{1}";
        public const string WakeupPort = "wakeup";
        public const string StartedPort = "started";

        /// <summary>
        /// Must be assigned before GetServer or Signal runs, since both call it without a null
        /// check.
        /// </summary>
        public static Logger Log;

        private static string _sid;

        /// Serialize SID of current Windows user into base64.
        public static string GetSidAsBase64()
        {
            // The SID is computed once and cached for the life of the process.
            if (_sid == null)
            {
                var sidbytes = new byte[System.Security.Principal.WindowsIdentity.GetCurrent().User.BinaryLength];
                System.Security.Principal.WindowsIdentity.GetCurrent().User.GetBinaryForm(sidbytes, 0);
                _sid = Convert.ToBase64String(sidbytes).Replace("/", "-");
            }

            return _sid;
        }

        /// Map @class PipePrefix to strings.
        public static string PipePrefixToString(PipePrefix prefix)
        {
            switch (prefix)
            {
                case PipePrefix.ECAPI: return "CyviVex.Breeze2.ECAPI";
                case PipePrefix.UWP: return "CyviVex.Breeze2.UWP";
                case PipePrefix.AppFlow: return "CyviVex.Breeze2.Flows.App";
                case PipePrefix.UWPFlow: return "CyviVex.Breeze2.Flows.UWP";
                case PipePrefix.LauncherFlow: return "CyviVex.Breeze2.Flows.Launcher";
            }
            // Reached for values outside the declared members, e.g. (PipePrefix)99.
            throw new ArgumentException(string.Format("Unexpected PipePrefix {0}", prefix));
        }

        /// Serialize a name into a format used to create an IPC channel id.
        private static string GetIpcChannelName(string name)
        {
            return string.Format(DomainFormat, name, GetSidAsBase64());
        }

        /// Create an IPC server channel of a given name and register @handler at port @port to respond to client calls.
        public static IpcServerChannel GetServer(string name, string port, IpcSignalHandler handler)
        {
            try
            {
                var properties = new Hashtable();
                properties["portName"] = GetIpcChannelName(name);
                // Authorization to connect is limited to the current user's account name.
                properties["authorizedGroup"] = WindowsIdentity.GetCurrent().Name;
                // The Low filter level limits the binary formatter to its basic set of types on
                // incoming calls.
                var provider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Low };
                var channel = new IpcServerChannel(properties, provider);
                // The true argument turns on channel security for this registration.
                ChannelServices.RegisterChannel(channel, true);
                RemotingServices.Marshal(handler, port);
                Log(string.Format("IPC server listening on: {0}", channel.GetChannelUri()));
                return channel;
            }
            catch (RemotingException e)
            {
                // Only RemotingException is caught and turned into a null return; other exceptions
                // reach the caller.
                Log(string.Format("Failed to create IPC server: {0}", e));
            }

            return null;
        }

        /// Connect to a server of a given name and raise a signal via a call to @port
        /// with an optional set of arguments @args.
        public static void Signal(string name, string port, SignalArgs args)
        {
            try
            {
                var url = "ipc://" + GetIpcChannelName(name) + "/" + port;
                Log(string.Format("Signalling IPC server at: {0}", url));
                // The client channel is named after the port and unregistered in the finally
                // block, so the next Signal call can register the same name again.
                var channel = new IpcClientChannel(port, null);
                ChannelServices.RegisterChannel(channel, true);
                try
                {
                    var remote = (IpcSignalHandler)RemotingServices.Connect(typeof(IpcSignalHandler), url);
                    if (args == null)
                        args = new SignalArgs();
                    // [OneWay] makes this call return without waiting for the server's callback to
                    // run.
                    remote.Signal(args);
                }
                finally
                {
                    ChannelServices.UnregisterChannel(channel);
                }
            }
            catch (RemotingException e)
            {
                Log(string.Format("Failed to signal to IPC server: {0}", e));
            }
        }
    }
}
