/*
 * Opens a browser on a given URL after two WinInet option calls, then watches navigation for a
 * fixed custom-scheme URI. When that URI appears, the navigation is cancelled and the value of the
 * first element named "wresult" is taken as a base64 token. The decoded token must split on ':'
 * into exactly five fields; the device name is saved into the shared
 * MainWindow.mainWindow.NixSettings, and all five fields go to Pipe.RegisterDevice. The window
 * closes after any attempt, whether it parsed, failed or threw.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using LoggerdotNET;
using NixAgent2.Utility;
using Utility;
using Utility.Common;
using Utility.IPC;
using Utility.Settings;


namespace NixAgent2.Views
{
    /// <summary>
    /// Interaction logic for NixWebView.xaml
    /// </summary>
    public partial class NixWebView
    {
        #region Constructor

        public NixWebView()
        {
            InitializeComponent();
        }

        #endregion  // end of constructor

        #region Methods

        /// <summary>
        /// Navigate to specified url
        /// </summary>
        /// <param name="url">url to load</param>
        public void Navigate(string url)
        {
            // Both option calls run before browser.Navigate, so they are in effect for the new
            // load.
            ClearCookies();
            ClearCache();
            browser.Navigate(url);
        }

        /// <summary>
        /// Clear WinInet cache
        /// </summary>
        private void ClearCache()
        {
            Win32.InternetSetOption(IntPtr.Zero, 42, IntPtr.Zero, 0);
        }

        /// <summary>
        /// Clear cookies of WebBrowser
        /// </summary>
        private unsafe void ClearCookies()
        {
            int option = 3;
            int* pointer = &option;
            // The option value is passed by pointer to a local int, and 4 is its size in bytes.
            Win32.InternetSetOption(IntPtr.Zero, 81, new IntPtr(pointer), 4);
        }

        #endregion // end of methods

        #region Event Handler

        /// <summary>
		/// Navigating event handler of browser
		/// </summary>
		/// <param name="sender">sender object</param>
		/// <param name="e">Navigation event args</param>
		private void BrowserNavigatingHandler(object sender, NavigatingCancelEventArgs e)
        {
            if (e.Uri.AbsoluteUri.Equals("suremdmnix:windows"))
            {
                // Cancelling keeps the browser from trying to load the custom-scheme URI itself.
                e.Cancel = true;
                try
                {
                    string wresult = null;

                    // If the document is not an HTMLDocument, the cast gives null and the
                    // exception is caught and logged below.
                    foreach (mshtml.IHTMLElement element in (browser.Document as mshtml.HTMLDocument).getElementsByName("wresult"))
                    {
                        wresult = element.getAttribute("value", 0).ToString();
                        // Only the first matching element is read; with none, wresult stays null
                        // and ParseToken does nothing.
                        break;
                    }

                    ParseToken(wresult);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }

                // Closing sits outside the try, so the window closes even after a logged failure.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                    this.Close()));
            }
        }

        /// <summary>
        /// Handle if displayname is passed
        /// </summary>
        /// <param name="displayName">device name</param>
        private void HandleDeviceName(string displayName)
        {
            if (!string.IsNullOrWhiteSpace(displayName))
            {
                MainWindow.mainWindow.SettingsView.DeviceName = displayName;
                NixSettings settings = MainWindow.mainWindow.NixSettings;
                settings.DeviceName = displayName;
                // The shared settings object is changed in place, saved, and then the other side
                // of the pipe is told to reload.
                SettingsHelper.Save(settings);
                Pipe.RefreshSettings();
            }
        }

        /// <summary>
        /// Parse token
        /// </summary>
        /// <param name="token">base64 encoded token</param>
        private void ParseToken(string token)
        {
            if (!string.IsNullOrWhiteSpace(token))
            {
                var decodedToken = UtilityClass.Base64Decode(token).Split(':');
                // For "a:b:c:d:e" the fields map in order to customer, device name, login, UEM
                // server and TNA server. A device name that contains ':' gives more than five
                // parts, so nothing is registered.
                if (decodedToken != null && decodedToken.Length == 5)
                {
                    var customerid = decodedToken[0];
                    var deviceName = decodedToken[1];
                    var loginId = decodedToken[2];
                    var uemServer = decodedToken[3];
                    var tnaServer = decodedToken[4];

                    HandleDeviceName(deviceName);

                    // Registration still runs with a blank device name, even though
                    // HandleDeviceName skips saving it.
                    Pipe.RegisterDevice(customerid, deviceName, loginId, uemServer, tnaServer);
                }
            }
        }

        #endregion // end of event handler
    }
}
