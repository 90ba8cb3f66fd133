using System.Collections.Generic;
using System.Linq;
using Utility.Model;
using Utility.Settings;

namespace Utility.Common
{
    /// <summary>
    /// Tells which network adapter identifies this device.
    /// </summary>
    public static class AssetTrackingInfo
    {
        /// <summary>
        /// Gets the MAC address of the adapter that identifies this device.
        /// </summary>
        /// <param name="settings">The settings, whose NetworkID names the chosen adapter.</param>
        /// <param name="macAddresses">The device's adapters.</param>
        /// <returns>The stored NetworkID when the list holds it, else the first adapter's MAC
        /// address.</returns>
        public static string GetMac(NixSettings settings, List<NetworkIDModel> macAddresses)
        {
            NetworkIDModel adapter = macAddresses.FirstOrDefault(x => x.MacAddress == settings.NetworkID) ?? macAddresses.FirstOrDefault();
            return adapter == null ? null : adapter.MacAddress;
        }
    }
}
