using System;
using Utility.Enums;

namespace Utility.Settings
{
    /// <summary>
    /// The agent's settings, saved as XML by SettingsHelper. The file store program reads the same
    /// file with its own NixSettings class, so the names of both must stay the same.
    /// </summary>
    public class NixSettings
    {
        public string CustomerID { get; set; }

        public string DeviceID { get; set; }

        public string DeviceName { get; set; }

        /// <summary>
        /// Encrypted with Common.MD5.EncryptString.
        /// </summary>
        public string Password { get; set; }

        public string ServerPath { get; set; }

        public bool UseHttps { get; set; }

        public bool EnableMailbox { get; set; }

        public bool EnableNix { get; set; }

        /// <summary>
        /// The MAC address of the network adapter that names this device.
        /// </summary>
        public string NetworkID { get; set; }

        public RSPermission RSPermission { get; set; }

        /// <summary>
        /// Fills what a new or imported settings file leaves blank: the device name becomes the
        /// machine's name.
        /// </summary>
        public void CheckSettings()
        {
            if (string.IsNullOrWhiteSpace(DeviceName))
            {
                DeviceName = Environment.MachineName;
            }
        }
    }
}
