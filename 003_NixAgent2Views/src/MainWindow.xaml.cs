using System;
using System.Windows;
using Utility.Settings;

namespace NixAgent2
{
	/// <summary>
	/// The agent's window: the device name and a Settings button, with the settings screens laid
	/// over them, hidden until asked for.
	/// </summary>
	public partial class MainWindow : Window
	{
		#region Variable Declaration

		/// <summary>
		/// The window the screens reach the settings and each other through
		/// </summary>
		public static MainWindow mainWindow;

		#endregion  // end of variable declaration

		#region Constructor

		/// <summary>
		/// MainWindow class constructor; the settings are loaded before the screens are built,
		/// because they read them
		/// </summary>
		public MainWindow()
		{
			mainWindow = this;
			NixSettings = SettingsHelper.Load() ?? new NixSettings();
			NixSettings.CheckSettings();
			InitializeComponent();
			RefreshDeviceName();
		}

		#endregion  // end of constructor

		#region Properties

		/// <summary>
		/// Gets or sets the agent's settings
		/// </summary>
		public NixSettings NixSettings { get; set; }

		#endregion  // end of properties

		#region Event Handler

		/// <summary>
		/// Settings button click event handler: asks for the password when one is stored
		/// </summary>
		/// <param name="sender">source of event</param>
		/// <param name="e">RoutedEventArgs</param>
		private void Settings_Click(object sender, RoutedEventArgs e)
		{
			if (string.IsNullOrEmpty(NixSettings.Password))
			{
				InitSettingsView();
			}
			else
			{
				PasswordDialogPanel.Visibility = Visibility.Visible;
			}
		}

		#endregion  // end of event handler

		#region Methods

		/// <summary>
		/// Hide the password panel
		/// </summary>
		public void ClosePasswordDialogPanel()
		{
			PasswordDialogPanel.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Fill the settings view and show it
		/// </summary>
		public void InitSettingsView()
		{
			RefreshSettings();
			SettingsView.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Fill the settings view from the settings; runs on the UI thread whichever thread calls it
		/// </summary>
		public void RefreshSettings()
		{
			Dispatcher.Invoke(new Action(() =>
			{
				SettingsView.DeviceName = NixSettings.DeviceName;
				SettingsView.AccountId = NixSettings.CustomerID;
				SettingsView.ServerPath = NixSettings.ServerPath;
				SettingsView.DeviceId = NixSettings.DeviceID;
				SettingsView.useHttps = NixSettings.UseHttps;
				SettingsView.EnableMailbox = NixSettings.EnableMailbox;
				SettingsView.nixService = NixSettings.EnableNix;
				RefreshDeviceName();
			}));
		}

		/// <summary>
		/// Hide the settings view with the import/export and privacy panels
		/// </summary>
		public void CloseSettings()
		{
			SettingsView.Visibility = Visibility.Hidden;
			importExport.Visibility = Visibility.Hidden;
			userPrivacy.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Show the device name on the main panel
		/// </summary>
		public void RefreshDeviceName()
		{
			DeviceNameText.Text = NixSettings.DeviceName;
		}

		#endregion  // end of methods
	}
}
