/*
 * Applies the mobile data-usage policy from NixService.Settings. CheckDataUsage turns monitoring
 * on or off. While on, a 5-minute timer records usage for each real network interface and sends
 * the totals to the server at most once per day, unless a sync is forced. Turning monitoring off
 * stops the timer and unblocks mobile data.
 */
using LoggerdotNET;
using NixService.IPC;
using NixService.Utility;
using Utility;
using Utility.Settings;
using System;
using System.Net.NetworkInformation;
using System.Timers;

namespace NixService.DataUsage
{
    public class DataUsageMonitor
    {
        private static Timer timer;

        public static void CheckDataUsage()
        {
            try
            {
                NixSettings setting = NixService.Settings;
                // Monitoring runs only when the policy, its mobile policy and EnableDataUsage are
                // all present and set; anything else stops it.
                if (setting != null && setting.DataUsagePolicy != null && setting.DataUsagePolicy.MobilePolicy != null
                    && setting.DataUsagePolicy.MobilePolicy.EnableDataUsage)
                {
                    DataUsageUtility.CheckDataUsageCycle();
                    // Mobile data is unblocked when the firewall reports it blocked but neither
                    // the warning nor the threshold option asks for blocking.
                    if (UtilityClass.IsMobileFirewallEnabled() && !setting.DataUsagePolicy.MobilePolicy.WarningBlockDataUsage
                        && !setting.DataUsagePolicy.MobilePolicy.ThresholdBlockDataUsage)
                    {
                        UtilityClass.UnblockMobileData();
                    }
                    Start();
                }
                else
                {
                    Stop();
                }
            }
            catch (Exception exp)
            {
                Logger.LogException(exp);
            }
        }

        private static void Start()
        {

            // InitDataUsage runs on every call, but the timer is created only once, so repeated
            // calls do not stack timers.
            DataUsageUtility.InitDataUsage();
            if (timer == null)
            {

                timer = new Timer(300000);// 5 min
                timer.Elapsed +=
                    (o, e) => DataUsageMonitorProc();
                timer.Start();
            }
        }

        private static void Stop()
        {
            StopTimer();
            UtilityClass.UnblockMobileData();
        }

        public static void StopTimer()
        {
            if (timer != null)
            {
                timer.Elapsed -=
                    (o, e) => DataUsageMonitorProc();
                timer.Stop();
                timer = null;
            }
        }

        /// <summary>
        /// Records usage for each interface other than loopback and tunnel. It then sends only when
        /// forced or when at least one whole day has passed: a sync 23 hours ago gives Days 0 and
        /// sends nothing. After a send, it saves the new sync time and pushes the settings over the
        /// Pipe.
        /// </summary>
        public static void SyncDataUsage(bool forceSync, string dJobid = null)
        {
            NetworkInterface[] netInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            NixSettings settings = NixService.Settings;
            foreach (NetworkInterface ntwInterface in netInterfaces)
            {
                if (ntwInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback
                    && ntwInterface.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                {
                    DataUsageUtility.CheckDeviceDataUsage(ntwInterface);
                }
            }
            DateTime currentTime = DateTime.Now;
            DateTime lastUpdateTime = Convert.ToDateTime(settings.LastDataUsageSyncTime);
            int days = (currentTime - lastUpdateTime).Days;

            if (forceSync || days >= 1)
            {
                DataUsageUtility.SendDeviceDataUsage(dJobid);
                DataUsageUtility.UpdateSyncStatus();
                settings.LastDataUsageSyncTime = currentTime.ToString();
                SettingsHelper.Save(settings);
                Pipe.RefreshSettings(NixService.Settings);
            }
        }

        private static void DataUsageMonitorProc()
        {
            // Skipped until a device ID exists.
            if (!string.IsNullOrWhiteSpace(NixService.Settings.DeviceID))
            {
                DataUsageMonitor.SyncDataUsage(false);
                DataUsageUtility.CheckDataUsageCycle();
            }
        }
    }
}
