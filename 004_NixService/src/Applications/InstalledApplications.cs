/*
 * Lists installed programs from the two machine-wide Uninstall registry keys and, on request, UWP
 * apps fetched over the Pipe. It compares that list with a copy stored as base64 XML in
 * ProgramData, and uninstalls programs by display name. UWP listing and UWP removal are
 * asynchronous pipe calls: each resets an AutoResetEvent, sends its request, then waits up to 20
 * seconds for the event, reading its reply from a static property. A name not found in the
 * registry is queued for UWP removal only when GetWin10Version does not return -1. Every file and
 * registry read catches its own errors and falls back to an empty or false result.
 */
using Utility;
using Utility.Common;
using Utility.Enums;
using Utility.Model;
using LoggerdotNET;
using NixService.IPC;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace NixService.Applications
{
    public class InstalledApplications
    {
        /// <summary>
        /// Holds the last UWP list received; GetUWPAppsList returns it once appsResetEvent is
        /// signaled or the wait ends, and GetAppArrayList sets it back to null after copying it.
        /// </summary>
        public static List<ApplicationInfoModel> UWPApps { get; set; }
        /// <summary>
        /// Waited on by GetUWPAppsList; being auto-reset, each Set releases one wait and then
        /// clears itself.
        /// </summary>
        public static readonly AutoResetEvent appsResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Waited on by RemoveApp(List) for the UWP removal reply, which is read from
        /// UWPRemoveAppsResult.
        /// </summary>
        public static readonly AutoResetEvent uwpAppsEvent = new AutoResetEvent(false);
        public static bool UWPRemoveAppsResult { get; set; }

        public static bool IsSureLockInstalled()
        {
            // Only registry entries are searched here, because GetAppList is called without
            // allApps; the name must match exactly, case included.
            return GetAppList().Where(x => x.Name.Equals("SureLock")).FirstOrDefault() != null;
        }

        public static bool IsSureVideoInstalled()
        {
            return GetAppList().Where(x => x.Name.Equals("SureVideo")).FirstOrDefault() != null;
        }

        /// <summary>
        /// Returns three lists in this order: all installed apps including UWP, installed but not
        /// stored, stored but not installed. For example, installed {A, B} and stored {B, C} give
        /// [A, B], [A], [C], as far as DeviceApp equality matches entries. If an exception is
        /// thrown before the adds, the outer list comes back empty.
        /// </summary>
        public static List<List<DeviceApp>> GetAllAppsList()
        {
            List<List<DeviceApp>> listofLists = new List<List<DeviceApp>>();
            try
            {
                List<DeviceApp> listInstalledApps = GetAppList(true);
                List<DeviceApp> listStoredApps = GetStoredAppsList();
                List<DeviceApp> listApps1Not2 = listInstalledApps.Except(listStoredApps).ToList();
                List<DeviceApp> listApps2Not1 = listStoredApps.Except(listInstalledApps).ToList();
                listofLists.Add(listInstalledApps);
                listofLists.Add(listApps1Not2);
                listofLists.Add(listApps2Not1);
            }
            catch (Exception exp)
            {
                Logger.LogException(exp);
            }
            return listofLists;
        }

        /// <summary>
        /// Returns an empty string when SureVideo is not found or the lookup throws.
        /// </summary>
        public static string GetSureVideoVersion()
        {
            string returnVal = "";
            try
            {
                DeviceApp app = GetAppList().Where(x => x.Name.Equals("SureVideo")).FirstOrDefault();
                if (app != null)
                {
                    returnVal = app.Version;
                }
            }
            catch (Exception exp)
            {
                Logger.LogException(exp);
            }
            return returnVal;
        }

        public static string GetSureLockVersion()
        {
            string returnVal = "";
            try
            {
                DeviceApp app = GetAppList().Where(x => x.Name.Equals("SureLock")).FirstOrDefault();
                if (app != null)
                {
                    returnVal = app.Version;
                }
            }
            catch (Exception exp)
            {
                Logger.LogException(exp);
            }
            return returnVal;
        }

        /// <summary>
        /// Returns false for a null list. Each pass sets result again, and a non-empty UWP batch
        /// replaces it with the UWP outcome.
        /// </summary>
        public static bool RemoveApp(List<string> appIDs)
        {
            bool result = false;


            int win10Version = UtilityClass.GetWin10Version();
            List<string> lstAppsToUninstall = null;
            try
            {
                if (appIDs != null)
                {
                    lstAppsToUninstall = new List<string>();
                    for (int i = 0; i < appIDs.Count; i++)
                    {
                        string app = appIDs[i];

                        // The || stops at the first key that reports a removal, so the Wow6432Node
                        // key is searched only when the other one fails.
                        result = RemoveApp(app, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall") ||
                                        RemoveApp(app, @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall");
                        if (!result && win10Version != -1)
                        {
                            lstAppsToUninstall.Add(app);
                        }
                    }

                    if (lstAppsToUninstall.Count != 0)
                    {
                        // A reply that came after an earlier call timed out is dropped first.
                        uwpAppsEvent.Reset();
                        Pipe.RemoveUWPApps(string.Join(",", lstAppsToUninstall));
                        // Waits up to 20 seconds; a timeout counts as failed.
                        result = uwpAppsEvent.WaitOne(20000) && UWPRemoveAppsResult;
                    }
                }

            }
            catch (Exception exp)
            {
                Logger.LogException(exp);
            }
            return result;
        }

        /// <summary>
        /// The checksum and the app list are each written only when non-blank, so a blank argument
        /// leaves the old file in place.
        /// </summary>
        public static void StoreHash(string md5Hash, string appListStr)
        {
            SetLocalChecksum(md5Hash);
            SetInstallAppListString(appListStr);
        }

        /// <summary>
        /// Returns an empty string when Nix_Checksum.txt is missing or cannot be read.
        /// </summary>
        public static string CheckSum()
        {
            string checkSum = string.Empty;

            try
            {
                string filePath = Path.Combine(UtilityClass.GetProgramDataFolder(), "Nix_Checksum.txt");
                if (File.Exists(filePath))
                {
                    checkSum = File.ReadAllText(filePath);
                }
            }
            catch (Exception exp)
            {
                Logger.LogException(exp);
            }

            return checkSum;
        }

        public static bool IsSureLockRunning()
        {
            // Matches any top-level window whose title is exactly "SureLock", whatever its class.
            return Pipe.FindWindow(null, "SureLock") != IntPtr.Zero;
        }

        /// <summary>
        /// Scans every subkey under the given HKLM path and uninstalls each one whose DisplayName
        /// equals appString exactly. The scan goes on after a match, so the returned value comes
        /// from the last matching entry. A failure opening the parent key is not caught here and
        /// reaches the caller's catch.
        /// </summary>
        private static bool RemoveApp(string appString, string registryKey)
        {
            bool result = false;

            using (RegistryKey parentRegKey = Registry.LocalMachine.OpenSubKey(registryKey))
            {
                if (parentRegKey != null)
                {
                    foreach (string subkey_name in parentRegKey.GetSubKeyNames())
                    {
                        using (RegistryKey subkey = parentRegKey.OpenSubKey(subkey_name))
                        {
                            if (subkey != null)
                            {
                                try
                                {
                                    object editionName = subkey.GetValue("DisplayName");
                                    // string.Equals(object) is false for a value that is not a
                                    // string, so only string DisplayName values can match.
                                    if (editionName != null && appString.Equals(editionName))
                                    {
                                        // subkey.Name is the full path beginning with
                                        // HKEY_LOCAL_MACHINE, which SilentUninstall strips again.
                                        result = SilentUninstall(subkey.Name);
                                    }
                                }
                                catch (Exception exp)
                                {
                                    Logger.LogException(exp);
                                }
                            }
                        }
                    }
                    parentRegKey.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Drops null entries, blank names and any app called "Nix" in any letter case.
        /// </summary>
        private static List<DeviceApp> GetAppList(bool allApps = false)
        {
            List<DeviceApp> apps = new List<DeviceApp>();
            foreach (ApplicationInfoModel appInfo in GetAppArrayList(allApps))
            {
                if (appInfo == null || string.IsNullOrWhiteSpace(appInfo.appName) || appInfo.appName.Equals("Nix", StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                DeviceApp app = new DeviceApp(appInfo.appName, DeviceAppStatus.INSTALLED, appInfo.appID, appInfo.appVersion, appInfo.appType);
                apps.Add(app);
            }

            return apps;
        }

        /// <summary>
        /// Any failure to decode or deserialize is swallowed, and the empty list is returned.
        /// </summary>
        private static List<DeviceApp> GetStoredAppsList()
        {
            string appsStr = GetInstallAppListString();
            List<DeviceApp> storedApps = new List<DeviceApp>();
            try
            {
                if (!string.IsNullOrWhiteSpace(appsStr))
                {
                    storedApps = XmlSerializer.Deserialize<List<DeviceApp>>(UtilityClass.Base64Decode(appsStr));
                }
            }
            catch (Exception)
            {
            }
            return storedApps;
        }

        private static void SetInstallAppListString(string appListStr)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(appListStr))
                {
                    File.WriteAllText(Path.Combine(UtilityClass.GetProgramDataFolder(), "Nix_AppList.txt"), appListStr);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private static void SetLocalChecksum(string md5Hash)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(md5Hash))
                {
                    File.WriteAllText(Path.Combine(UtilityClass.GetProgramDataFolder(), "Nix_Checksum.txt"), md5Hash);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private static string GetInstallAppListString()
        {
            string appInstalledString = string.Empty;

            try
            {
                string filePath = Path.Combine(UtilityClass.GetProgramDataFolder(), "Nix_AppList.txt");
                if (File.Exists(filePath))
                {
                    appInstalledString = File.ReadAllText(filePath);
                }
            }
            catch (Exception exp)
            {
                Logger.LogException(exp);
            }

            return appInstalledString;
        }

        /// <summary>
        /// The result of WaitOne is ignored. After a 20-second timeout, whatever UWPApps holds is
        /// returned, possibly null. When GetWin10Version returns -1, nothing is requested and
        /// UWPApps is returned as it stands.
        /// </summary>
        private static List<ApplicationInfoModel> GetUWPAppsList()
        {
            if (UtilityClass.GetWin10Version() != -1)
            {
                // A reply that came after an earlier call timed out is dropped first.
                appsResetEvent.Reset();
                Pipe.GetUWPAppsList();
                appsResetEvent.WaitOne(20000);
            }

            return UWPApps;
        }

        /// <summary>
        /// Only subkeys with a DisplayName become entries. A missing DisplayVersion becomes "Not
        /// Available", and a subkey that throws is logged and skipped.
        /// </summary>
        private static List<ApplicationInfoModel> GetAppArrayList(string registryKey)
        {
            List<ApplicationInfoModel> appList = new List<ApplicationInfoModel>();
            using (RegistryKey parentRegKey = Registry.LocalMachine.OpenSubKey(registryKey))
            {
                if (parentRegKey != null)
                {
                    foreach (string subkey_name in parentRegKey.GetSubKeyNames())
                    {
                        using (RegistryKey subkey = parentRegKey.OpenSubKey(subkey_name))
                        {
                            if (subkey != null)
                            {
                                try
                                {
                                    object editionName = subkey.GetValue("DisplayName");
                                    if (editionName != null)
                                    {
                                        object version = subkey.GetValue("DisplayVersion");
                                        string latestVersion = string.Empty;
                                        if (version != null)
                                        {
                                            latestVersion = version.ToString();
                                        }
                                        else
                                        {
                                            latestVersion = "Not Available";
                                        }

                                        ApplicationInfoModel obj = new ApplicationInfoModel(editionName.ToString(), latestVersion);
                                        appList.Add(obj);
                                    }
                                }
                                catch (Exception exp)
                                {
                                    Logger.LogException(exp);
                                }
                            }
                        }
                    }
                    parentRegKey.Close();
                }
            }
            return appList;
        }

        /// <summary>
        /// Builds native Uninstall entries first, then Wow6432Node entries, then UWP apps only when
        /// allApps is set.
        /// </summary>
        private static List<ApplicationInfoModel> GetAppArrayList(bool allApps)
        {
            List<ApplicationInfoModel> appList = new List<ApplicationInfoModel>();

            appList = GetAppArrayList(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall");
            appList.AddRange(GetAppArrayList(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall"));

            if (allApps && GetUWPAppsList() != null)
            {
                appList.AddRange(UWPApps);
                // Clearing the list here means each allApps call must fetch UWP apps again over
                // the pipe.
                UWPApps = null; //releasing memory
            }

            appList.RemoveAll(item => item == null);

            return appList;
        }

        /// <summary>
        /// Takes a full registry path such as
        /// HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{id}
        /// and strips the prefix, leaving appKeyName "{id}" and an HKLM-relative appKeyPath. It
        /// returns true whenever no exception is thrown, whether or not a process was started.
        /// </summary>
        private static bool SilentUninstall(string uninstallString)
        {
            string normalRegistry = string.Format(@"HKEY_LOCAL_MACHINE\{0}\", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall");
            string wowRegistry = string.Format(@"HKEY_LOCAL_MACHINE\{0}\", @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall");

            bool x64App = uninstallString.StartsWith(wowRegistry);
            string appKeyName = x64App ? uninstallString.Replace(wowRegistry, string.Empty) : uninstallString.Replace(normalRegistry, string.Empty);
            string appKeyPath = string.Format(@"{0}\{1}", x64App ? @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall" : @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", appKeyName);

            try
            {
                Guid guid;
                // A key name that parses as a GUID is treated as an MSI product code: msiexec runs
                // "/x{code} /qn", and the key is deleted right after the launch call returns.
                if (Guid.TryParse(appKeyName, out guid))
                {
                    Pipe.LaunchProcess("MsiExec.exe", "/x" + appKeyName + " /qn", false);
                    RegistryKey msiKey = Registry.LocalMachine.OpenSubKey(appKeyPath);
                    if (msiKey != null)
                    {
                        msiKey.Close();
                        Registry.LocalMachine.DeleteSubKeyTree(appKeyPath);
                    }
                }
                else
                {

                    using (RegistryKey appKey = Registry.LocalMachine.OpenSubKey(appKeyPath))
                    {
                        if (appKey != null)
                        {
                            // A missing UninstallString makes ToString throw; the catch below then
                            // returns false.
                            string uninstaller = appKey.GetValue("UninstallString").ToString();
                            if (uninstaller.StartsWith("\""))
                            {
                                // A quoted path is the program, whatever arguments follow it.
                                int pathEnd = uninstaller.IndexOf('"', 1);
                                Pipe.LaunchProcess(uninstaller.Substring(1, pathEnd - 1), uninstaller.Substring(pathEnd + 1).Trim(), false);
                            }
                            else if (!uninstaller.Contains("/"))
                            {
                                Pipe.LaunchProcess(uninstaller, null, false);
                            }
                            else
                            {
                                string[] uninstallInfo = uninstaller.Split(new char[] { '/' }, 2);
                                string exePath = uninstallInfo[0].Replace("\"", string.Empty);
                                string uninstallOptions = "/" + uninstallInfo[1];
                                Pipe.LaunchProcess(exePath, uninstallOptions, false);
                            }
                            appKey.Close();
                        }
                    }
                }
                return true;
            }
            catch (Exception exp)
            {
                Logger.LogException(exp);
                return false;
            }
        }
    }
}
