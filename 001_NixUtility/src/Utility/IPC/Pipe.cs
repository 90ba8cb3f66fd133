using System;
using System.IO;
using System.IO.Pipes;
using LoggerdotNET;

namespace Utility.IPC
{
    /// <summary>
    /// The agent's side of the named pipe to the background service: each call writes one line,
    /// the call's name and its values separated by tabs.
    /// </summary>
    public static class Pipe
    {
        /// <summary>
        /// The pipe the service listens on.
        /// </summary>
        private const string PipeName = "NixService";

        /// <summary>
        /// How long a call waits for the service, in milliseconds.
        /// </summary>
        private const int ConnectTimeout = 1000;

        /// <summary>
        /// Tells the service to read the saved settings again.
        /// </summary>
        public static void RefreshSettings()
        {
            Send("RefreshSettings");
        }

        /// <summary>
        /// Hands the service what the web sign-in returned, so that it registers the device.
        /// </summary>
        public static void RegisterDevice(string customerId, string deviceName, string loginId, string uemServer, string tnaServer)
        {
            Send("RegisterDevice", customerId, deviceName, loginId, uemServer, tnaServer);
        }

        /// <summary>
        /// Writes one line to the service; when nothing listens, it logs and returns.
        /// </summary>
        private static void Send(params string[] values)
        {
            try
            {
                using (NamedPipeClientStream client = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
                {
                    client.Connect(ConnectTimeout);
                    using (StreamWriter writer = new StreamWriter(client))
                    {
                        writer.WriteLine(string.Join("\t", values));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogMessage("Pipe " + values[0] + " not sent: " + ex.Message);
            }
        }
    }
}
