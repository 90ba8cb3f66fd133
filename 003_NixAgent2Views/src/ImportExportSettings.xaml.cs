using System;
using System.Threading;
using System.Windows;
using LoggerdotNET;
using NixAgent2.Utility;
using UIUtility.Controls;
using UIUtility.Controls.Base;
using Utility;
using Utility.Enums;
using Utility.IPC;
using Utility.Settings;
using MessageBox = System.Windows.MessageBox;


namespace NixAgent2.Views
{
    /// <summary>
    /// Interaction logic for ImportExportSettings.xaml
    /// </summary>
    public partial class ImportExportSettings : UserControlBase
    {
        #region Variable Declaration

        /// <summary>
        /// true to enable import/export panel else false
        /// </summary>
        private bool importExportPanelEnable = true;

        /// <summary>
        /// true to show loading ring else false
        /// </summary>
        private bool _loading;

        #endregion  // end of variable declaration

        #region Constructor

        /// <summary>
        /// ImportExportSettings class constructor
        /// </summary>
        public ImportExportSettings()
        {
            InitializeComponent();
        }

        #endregion  // end of constructor

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether user can interact with controls
        /// </summary>
        public bool ImportExportPanelEnable
        {
            get
            {
                return importExportPanelEnable;
            }

            set
            {
                importExportPanelEnable = value;
                OnPropertyChanged(ReflectionHelper.GetPropertyName<ImportExportSettings>(i => i.ImportExportPanelEnable));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether processing is going on
        /// </summary>
        public bool Loading
        {
            get
            {
                return _loading;
            }

            set
            {
                _loading = value;
                OnPropertyChanged(ReflectionHelper.GetPropertyName<ImportExportSettings>(i => i.Loading));
            }
        }

        #endregion  // end of properties

        #region Event Handler

        /// <summary>
        /// Back to Settings view
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">Routed event arguments</param>
        private void Back_Selected(object sender, RoutedEventArgs e)
        {
            MainWindow.mainWindow.SettingsView.CloseImportExportGrid();
        }

        /// <summary>
        /// Show Import Settings Screen
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">Routed event arguments</param>
        private void ImportFile(object sender, RoutedEventArgs e)
        {
            // Disabled while the dialog is open. It is enabled again by HideRing, or by the
            // failed-load branch of ImportSettings, not by CloseExportSettingsView.
            ImportExportPanelEnable = false;

            // show file path to import
            this.ImportExportDialog.Children.Add(new ExportSettingsView(ImportExportEnum.Import));
            this.ImportExportDialog.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows Export setting screen
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">Routed event arguments</param>
        private void ExportFile(object sender, RoutedEventArgs e)
        {
            ImportExportPanelEnable = false;

            // show file path to export
            this.ImportExportDialog.Children.Add(new ExportSettingsView(ImportExportEnum.Export));
            this.ImportExportDialog.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows Reset setting screen
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">Routed event arguments</param>
        private void ResetSettings(object sender, RoutedEventArgs e)
        {
            // Enabled again by CloseWarningMessageDialog.
            ImportExportPanelEnable = false;

            // show reset settings
            this.resetSettingsDialog.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Selection Changed Event Handler
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">Selection changed event arguments</param>
        private void SettingsList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Clearing the selection right away lets the same entry be picked again. UnselectAll
            // raises this event once more, but with nothing selected that second call changes
            // nothing.
            ImportExportList.UnselectAll();
        }

        #endregion  // end of event handler

        #region Methods

        /// <summary>
        /// Close Import/Export view
        /// </summary>
        public void CloseExportSettingsView()
        {
            // Removes the ExportSettingsView added by ImportFile or ExportFile, so opening the
            // dialog again does not stack a second view.
            this.ImportExportDialog.Children.Clear();
            this.ImportExportDialog.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Close Reset Message Dialog
        /// </summary>
        public void CloseWarningMessageDialog()
        {
            this.resetSettingsDialog.Visibility = Visibility.Collapsed;
            ImportExportPanelEnable = true;
        }

        /// <summary>
        /// Import or Export settings
        /// </summary>
        /// <param name="path">path other than default path</param>
        /// <param name="type">type of select   like Import or Export</param>
        public void ImportExport(string path, ImportExportEnum type)
        {
            // Any other enum value does nothing, but the dialog is still closed below.
            switch (type)
            {
                case ImportExportEnum.Import:
                    ImportSettings(path);
                    break;

                case ImportExportEnum.Export:
                    ExportSettings(path);
                    break;
            }

            // For Import this runs as soon as the request is started, before the server check
            // finishes. The ring and any later prompt come from the request callback.
            CloseExportSettingsView();
        }

        /// <summary>
        /// Reset Nix settings
        /// </summary>
        public void ResetSettings()
        {
            // Runs on its own thread so the 3000 ms wait does not block the UI thread.
            Thread thread = new Thread(() =>
                {
                    ShowRing();
                    // Nothing is reset until this fixed 3000 ms wait is over, and the ring shown
                    // above stays up during it.
                    Thread.Sleep(3000);

                    // The new instance replaces the main window's settings before Save, so the
                    // saved file and the settings in memory are the same object.
                    NixSettings settings = new NixSettings();
                    settings.CheckSettings();
                    MainWindow.mainWindow.SettingsView.nixService = settings.EnableNix;
                    MainWindow.mainWindow.NixSettings = settings;
                    SettingsHelper.Save(MainWindow.mainWindow.NixSettings);
                    MainWindow.mainWindow.RefreshSettings();
                    // Stored data is cleared only after the default settings have been saved and
                    // refreshed.
                    NixAgentUtility.ClearAllData();
                    HideRing();
                }); 
            thread.Start();
        }

        /// <summary>
        /// Export settings file
        /// </summary>
        /// <param name="path">path to export file</param>
        private void ExportSettings(string path)
        {
            // Needs a non-blank path whose parent directory already exists, because no directory
            // is created. A root path such as C:\ gives a null directory name, which
            // Directory.Exists reports as missing.
            if (!string.IsNullOrWhiteSpace(path) && System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(path)))
            {
                bool saveFile = true;
                // If the user declines the overwrite, the save is skipped with no toast.
                if (System.IO.File.Exists(path))
                {
                    saveFile = MessageBox.Show("File already exists.\nDo you want to overwrite the existing file?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
                }

                if (saveFile)
                {
                    SettingsHelper.Save(MainWindow.mainWindow.NixSettings, path);
                }
            }
            else
            {
                Toast.ShowToast("Invalid Path Location");
            }

            // Runs on every path, enabling the panel again after ExportFile disabled it.
            HideRing();
        }

        /// <summary>
        /// Import settings file
        /// </summary>
        /// <param name="path">path of settings file to import</param>
        private void ImportSettings(string path)
        {
            // A null result shows a toast and enables the panel again without contacting the
            // server.
            var settings = SettingsHelper.Load(path);
            if (settings != null)
            {
                bool loadSettings = false;
                // Checks that the server named in the imported settings can be reached before
                // those settings are applied.
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(UtilityClass.GetServerPath(settings, true));
                request.Timeout = 20000;
                request.KeepAlive = true;
                // The ring is shown before BeginGetResponse, so the HideRing in the callback's
                // finally block always comes after it.
                ShowRing();
                IAsyncResult asyncResult = request.BeginGetResponse(result =>
                {
                    try
                    {
                        if (result != null)
                        {
                            using (System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.EndGetResponse(result))
                            {
                                // Only 200 OK counts as reachable. Other status codes, exceptions
                                // and the timeout abort all lead to the prompt below.
                                loadSettings = response.StatusCode == System.Net.HttpStatusCode.OK;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        (e as System.Net.WebException)?.Response?.Close();
                        Logger.LogException(e);
                    }
                    finally
                    {
                        // Because this is in finally, the user is still asked and the ring still
                        // hidden when EndGetResponse throws, including after the abort below.
                        if (!loadSettings)
                        {
                            MessageBoxResult continueResult = ShowServerErrorMessage();
                            // Answering Yes applies the imported settings even though the check
                            // failed.
                            loadSettings = continueResult == MessageBoxResult.Yes;
                        }

                        if (loadSettings)
                        {
                            LoadNewSettings(settings);
                        }

                        HideRing();
                    }
                }, null);
                // BeginGetResponse ignores Timeout, so the request is aborted once it runs out.
                ThreadPool.RegisterWaitForSingleObject(asyncResult.AsyncWaitHandle, (state, timedOut) => { if (timedOut) request.Abort(); }, null, request.Timeout, true);
            }
            else
            {
                Toast.ShowToast("Error: Unknown");
                ImportExportPanelEnable = true;
            }
        }


        private MessageBoxResult ShowServerErrorMessage()
        {
            return MessageBox.Show("Unable to reach server.\nDo you want to continue import settings?", "Error", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Load settings from new Settings
        /// </summary>
        /// <param name="settings">new nix settings</param>
        private void LoadNewSettings(NixSettings settings)
        {
            try
            {
                // StartNixService(false) is called before the imported settings replace the
                // current ones.
                NixAgentUtility.StartNixService(false);
                // The imported DeviceID is never kept. It is replaced with an empty string before
                // the save.
                settings.DeviceID = string.Empty;
                MainWindow.mainWindow.NixSettings = settings;
                SettingsHelper.Save(MainWindow.mainWindow.NixSettings);
                MainWindow.mainWindow.SettingsView.nixService = settings.EnableNix;
                // This method runs inside the web request callback, so switching views goes
                // through the Dispatcher.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    LoadMainView();
                }));
            }
            catch (Exception e)
            {
                // Errors are only logged here. The caller's finally block still hides the ring.
                Logger.LogException(e);
            }
        }
        private void LoadMainView()
        {
            MainWindow.mainWindow.importExport.Visibility = Visibility.Collapsed;
            MainWindow.mainWindow.CloseSettings();
        }

        /// <summary>
        /// Show loading ring
        /// </summary>
        public void ShowRing()
        {
            // Both flags always move together. Every ShowRing needs a matching HideRing, or the
            // panel stays disabled.
            ImportExportPanelEnable = false;
            Loading = true;
        }

        /// <summary>
        /// Hide loading ring
        /// </summary>
        public void HideRing()
        {
            ImportExportPanelEnable = true;
            Loading = false;
        }

        #endregion  // end of methods
    }
}
