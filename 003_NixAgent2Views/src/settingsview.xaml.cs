/*
 * Code-behind for the settings screen: it exposes bindable properties that raise change
 * notifications, plus handlers for the settings list items. All settings are read from and written
 * to the shared MainWindow.mainWindow.NixSettings object. Several handlers do nothing but show a
 * toast while the nixService flag is set. Otherwise they disable and usually dim SettingsMainPanel
 * and show an overlay, and the matching exit or close method re-enables the panel and reloads the
 * bound property from the settings. Some toggles save at once, while others are saved only when
 * Back_Selected saves, calls Pipe.RefreshSettings and closes the screen.
 */
using NixAgent2.Utility;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Threading.Tasks;
using System.ServiceProcess;
using UIUtility.Controls;
using NixUtility.Settings;
using Utility.Common;
using Utility.Settings;
using Microsoft.Win32;
using Utility;
using Utility.IPC;

namespace NixAgent2.Views
{
    /// <summary>
    /// Logique d'interaction pour SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControlBase
    {
        private string _deviceName = "";
        private RelayCommand _listViewNixService = null;
        private bool _settingsPanelEnable = true;
        private bool _loading = false;
        private string _macAddress = null;
        /// <summary>
        /// Static, so one value is shared by every SettingsView instance. It holds the customer ID
        /// captured when the account editor opens, which CheckAccountId later compares against.
        /// </summary>
        private static string currentAccountId = "";
        public SettingsView()
        {
            InitializeComponent();
        }

        public bool NixServiceInstalled
        {
            get
            {
                // Enumerates all installed Windows services on every read and matches the name
                // case-insensitively. The two color properties below call this getter each time
                // they are read, so every such binding read queries the service list again.
                return ServiceController.GetServices().Where(x => x.ServiceName.Equals("NixService", StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault() != null;
            }
        }

        public string List_Service_Background
        {
            // Hex color strings meant for binding: light blue when the service is installed, grey
            // when it is not.
            get { return NixServiceInstalled ? "#F0F8FF" : "#E0E0E0"; }
        }

        public string List_Service_Text
        {
            get { return NixServiceInstalled ? "#000000" : "#FF808080"; }
        }

        public string DeviceName
        {
            get
            {
                return _deviceName;
            }
            set
            {
                _deviceName = value;
                OnPropertyChanged("DeviceName");
            }
        }

        public System.Windows.Input.ICommand ListView_NixService
        {
            get
            {
                if (_listViewNixService == null)
                    _listViewNixService = new RelayCommand((param) => OnListViewNixService());
                return _listViewNixService;
            }
        }

        public bool SettingsPanelEnable
        {
            get
            {
                return _settingsPanelEnable;
            }
            set
            {
                _settingsPanelEnable = value;
                OnPropertyChanged("SettingsPanelEnable");
            }
        }

        public bool Loading
        {
            get
            {
                return _loading;
            }
            set
            {
                _loading = value;
                OnPropertyChanged("Loading");
            }
        }

        public string MacAddress
        {
            get
            {
                return _macAddress;
            }
            set
            {
                _macAddress = value;
                OnPropertyChanged("MacAddress");
            }
        }

        private bool _nixService = false;
        /// <summary>
        /// The setter raises "NixService" rather than "nixService", so bindings to the read-only
        /// NixService wrapper below update whenever this flag is set.
        /// </summary>
        public bool nixService
        {
            get
            {
                return _nixService;
            }
            set
            {
                _nixService = value;
                OnPropertyChanged("NixService");
            }
        }
        /// <summary>
        /// Read-only alias of nixService; the guard checks in the selection handlers read this.
        /// </summary>
        public bool NixService
        {
            get { return nixService; }
        }

        private bool _useHttps = false;
        public bool useHttps
        {
            get
            {
                return _useHttps;
            }
            set
            {
                _useHttps = value;
                // Writes through to the shared settings and saves right away, so an HTTPS toggle
                // is persisted even if Back is never pressed.
                MainWindow.mainWindow.NixSettings.UseHttps = value;
                SettingsHelper.Save(MainWindow.mainWindow.NixSettings);
                OnPropertyChanged("useHttps");
            }
        }

        private string _accountId = "";
        public string AccountId
        {
            get
            {
                return _accountId;
            }
            set
            {
                _accountId = value;
                OnPropertyChanged("AccountId");
            }
        }

        private string _serverPath = "";
        public string ServerPath
        {
            get
            {
                return _serverPath;
            }
            set
            {
                _serverPath = value;
                OnPropertyChanged("ServerPath");
            }
        }

        private bool _enableMailbox = false;
        public bool EnableMailbox
        {
            get
            {
                return _enableMailbox;
            }
            set
            {
                _enableMailbox = value;
                // Writes through to the shared settings but does not save; the value reaches disk
                // only when something else calls SettingsHelper.Save, such as Back_Selected.
                MainWindow.mainWindow.NixSettings.EnableMailbox = value;
                OnPropertyChanged("EnableMailbox");
            }
        }

        private string _deviceId = "";
        public string DeviceId
        {
            get
            {
                return _deviceId;
            }
            set
            {
                _deviceId = value;

                OnPropertyChanged("DeviceId");
            }
        }

        public string AgentVersion { get { return VersionClass.Version; } }

        private void OnListViewNixService()
        {
            // The flag is flipped on the calling thread before the task starts, so guard checks
            // see the new state immediately while the service start or stop is still running.
            nixService = !nixService;
            Task.Run(new Action(() =>
            {
                Loading = true;
                SettingsPanelEnable = false;
                // Runs on a worker thread. Loading and SettingsPanelEnable bracket the call, so
                // the panel stays disabled until StartNixService returns.
                NixAgentUtility.StartNixService(nixService);
                OnPropertyChanged("NixService");
                SettingsPanelEnable = true;
                Loading = false;
            }));
        }

        public void exitChangeDeviceName()
        {
            // Works through MainWindow.mainWindow.SettingsView rather than this instance,
            // restoring the panel that ChangeDeviceName_Selected disabled and dimmed.
            MainWindow.mainWindow.SettingsView.SettingsMainPanel.IsEnabled = true;
            MainWindow.mainWindow.SettingsView.SettingsMainPanel.Opacity = 1;
            MainWindow.mainWindow.SettingsView.changeDeviceName.Visibility = System.Windows.Visibility.Hidden;
        }

        private void ChangeDeviceName_Selected(object sender, System.Windows.RoutedEventArgs e)
        {
            if (NixService)
            {
                Toast.ShowToast("Disable Nix Service to modify settings");
                return;
            }

            SettingsMainPanel.IsEnabled = false;
            SettingsMainPanel.Opacity = 0.5;
            changeDeviceName.Visibility = System.Windows.Visibility.Visible;
            // LoadView is called only after the overlay has been made visible.
            ChangeDeviceNameView.LoadView();
        }

        private void AccountID_Selected(object sender, System.Windows.RoutedEventArgs e)
        {
            if (NixService)
            {
                Toast.ShowToast("Disable Nix Service to modify settings");
                return;
            }

            // Captured before the editor opens, so CheckAccountId can detect a change when
            // exitChangeAccountID runs.
            currentAccountId = MainWindow.mainWindow.NixSettings.CustomerID;
            AccountIdView.CurrentAccountID = MainWindow.mainWindow.NixSettings.CustomerID;
            AccountIdView.NewAccountID.Text = MainWindow.mainWindow.NixSettings.CustomerID;
            ShowAccountIDPanel();
        }

        private void PasswordDialogSelected(object sender, RoutedEventArgs e)
        {
            ShowChangePasswordPanel();
        }

        private void ServerPath_Selected(object sender, System.Windows.RoutedEventArgs e)
        {
            if (NixService)
            {
                Toast.ShowToast("Disable Nix Service to modify settings");
                return;
            }

            InitServerPathView();
            SettingsMainPanel.IsEnabled = false;
            SettingsMainPanel.Opacity = 0.5;
            serverPath.Visibility = System.Windows.Visibility.Visible;
        }

        private void ImportExport_Selected(object sender, RoutedEventArgs e)
        {
            MainWindow.mainWindow.importExport.Visibility = System.Windows.Visibility.Visible;
        }

        private void DeviceID_Selected(object sender, System.Windows.RoutedEventArgs e)
        {
            // With an empty or whitespace device ID there is nothing to clear, so selecting the
            // item does nothing, not even showing the toast.
            if (string.IsNullOrWhiteSpace(DeviceId))
                return;

            if (NixService)
            {
                Toast.ShowToast("Disable Nix Service to modify settings");
                return;
            }

            InitClearDeviceIdView();
            SettingsMainPanel.IsEnabled = false;
            SettingsMainPanel.Opacity = 0.5;
            clearDeviceId.Visibility = System.Windows.Visibility.Visible;
        }

        private void InitClearDeviceIdView()
        {
            // Hands the current device ID from the settings to the clear view before it is shown.
            ClearDeviceIdView.currentDeviceId = MainWindow.mainWindow.NixSettings.DeviceID;
        }

        private void UseHttps_Selected(object sender, RoutedEventArgs e)
        {
            if (NixService)
            {
                Toast.ShowToast("Disable Nix Service to modify settings");
                return;
            }

            // Toggling through the property also saves the settings immediately.
            useHttps = !useHttps;
        }

        private void Back_Selected(object sender, System.Windows.RoutedEventArgs e)
        {
            // Save runs first, then Pipe.RefreshSettings is called, then the main window refreshes
            // the device name and closes settings.
            SettingsHelper.Save(MainWindow.mainWindow.NixSettings);
            Pipe.RefreshSettings();
            MainWindow.mainWindow.RefreshDeviceName();
            MainWindow.mainWindow.CloseSettings();
        }

        private void SettingsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clears the selection immediately, so the same item can be selected again and raise
            // its Selected handler on the next click.
            SettingsList.UnselectAll();
        }

        public void ShowChangePasswordPanel()
        {
            SettingsMainPanel.IsEnabled = false;
            // Unlike the other overlays, the password panel leaves the main panel's opacity
            // unchanged.
            ChangePasswordPanel.Visibility = System.Windows.Visibility.Visible;
        }

        public void CloseChangePasswordPanel()
        {
            SettingsMainPanel.IsEnabled = true;
            ChangePasswordPanel.Visibility = System.Windows.Visibility.Hidden;
        }

        public void CloseImportExportGrid()
        {
            MainWindow.mainWindow.importExport.Visibility = System.Windows.Visibility.Hidden;
        }

        public void ShowAccountIDPanel()
        {
            SettingsMainPanel.IsEnabled = false;
            AccountIdPanel.Visibility = System.Windows.Visibility.Visible;
        }

        public void CloseAccountIDPanel()
        {
            SettingsMainPanel.IsEnabled = true;
            AccountIdPanel.Visibility = System.Windows.Visibility.Hidden;
            // Restores the bound value from the settings but does not run CheckAccountId; only
            // exitChangeAccountID does that.
            AccountId = MainWindow.mainWindow.NixSettings.CustomerID;
        }

        public void exitChangeAccountID()
        {
            // The account check runs before the panel is re-enabled, so a cleared device ID is
            // already saved when the list becomes usable again.
            CheckAccountId();
            SettingsMainPanel.IsEnabled = true;
            SettingsMainPanel.Opacity = 1;
            AccountIdPanel.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Compares the stored customer ID with currentAccountId, the one stored when the editor
        /// opened, and, on any difference, empties the device ID and saves.
        /// </summary>
        public void CheckAccountId()
        {
            MainWindow mw = MainWindow.mainWindow;
            if (mw != null)
            {
                var settings = mw.NixSettings;
                // The comparison is ordinal and case-sensitive. For example, opening the editor
                // with "abc" and leaving it with "ABC" counts as a change: DeviceID is set to "",
                // the bound DeviceId is refreshed, and the settings are saved. If the value is
                // unchanged, nothing is saved.
                if (!string.Equals(currentAccountId, settings.CustomerID))
                {
                    //update device id if current customer id has changed
                    settings.DeviceID = "";
                    DeviceId = settings.DeviceID;
                    SettingsHelper.Save(settings);
                }
            }
        }

        public void InitServerPathView()
        {
            ServerPathView.currentServerPath = MainWindow.mainWindow.NixSettings.ServerPath;
        }

        public void exitServerPath()
        {
            SettingsMainPanel.IsEnabled = true;
            SettingsMainPanel.Opacity = 1;
            serverPath.Visibility = System.Windows.Visibility.Hidden;
            // Reloads the bound value from the settings so it reflects whatever the server path
            // overlay stored.
            ServerPath = MainWindow.mainWindow.NixSettings.ServerPath;
        }

        public void CloseClearDeviceIdView()
        {
            SettingsMainPanel.IsEnabled = true;
            SettingsMainPanel.Opacity = 1;
            clearDeviceId.Visibility = System.Windows.Visibility.Hidden;
            // Reloads the possibly cleared device ID into the binding, then saves the settings.
            DeviceId = MainWindow.mainWindow.NixSettings.DeviceID;
            SettingsHelper.Save(MainWindow.mainWindow.NixSettings);
        }

        private void Mailbox_Selected(object sender, RoutedEventArgs e)
        {
            // Unlike most edit handlers, the mailbox toggle has no service guard and does not
            // save.
            EnableMailbox = !EnableMailbox;
        }

        private void UseHttps_Click(object sender, RoutedEventArgs e)
        {
            if (NixService)
            {
                Toast.ShowToast("Disable Nix Service to modify settings");
                // While the service flag is set, this shows the toast and toggles useHttps once
                // more, and that toggle saves the settings. When the flag is clear, the handler
                // does nothing.
                useHttps = !useHttps;
                return;
            }
        }

        private void UserPrivacy_Selected(object sender, RoutedEventArgs e)
        {
            // Shows the privacy overlay on the main window with no service guard.
            MainWindow.mainWindow.userPrivacy.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
