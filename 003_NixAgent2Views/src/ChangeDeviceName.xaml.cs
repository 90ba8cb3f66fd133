using System.Windows;
using UIUtility.Controls;

namespace NixAgent2.Views
{
	/// <summary>
	/// Interaction logic for ChangeDeviceName.xaml
	/// </summary>
	public partial class ChangeDeviceName : UserControlBase
	{
		#region Constructor

		/// <summary>
		/// ChangeDeviceName class constructor
		/// </summary>
		public ChangeDeviceName()
		{
			InitializeComponent();
		}

		#endregion  // end of constructor

		#region Methods

		/// <summary>
		/// Put the stored device name in the text box
		/// </summary>
		public void LoadView()
		{
			NewDeviceName.Text = MainWindow.mainWindow.NixSettings.DeviceName;
		}

		#endregion  // end of methods

		#region Event Handler

		/// <summary>
		/// Click event handler for OK button
		/// </summary>
		/// <param name="sender">source of event</param>
		/// <param name="e">RoutedEventArgs</param>
		private void Button_OK(object sender, RoutedEventArgs e)
		{
			if (!string.IsNullOrWhiteSpace(NewDeviceName.Text))
			{
				MainWindow.mainWindow.NixSettings.DeviceName = NewDeviceName.Text;
				MainWindow.mainWindow.SettingsView.DeviceName = NewDeviceName.Text;
				global::Utility.Settings.SettingsHelper.Save(MainWindow.mainWindow.NixSettings);
			}

			MainWindow.mainWindow.SettingsView.exitChangeDeviceName();
		}

		/// <summary>
		/// Click event handler for cancel button
		/// </summary>
		/// <param name="sender">source of event</param>
		/// <param name="e">RoutedEventArgs</param>
		private void Button_Cancel(object sender, RoutedEventArgs e)
		{
			MainWindow.mainWindow.SettingsView.exitChangeDeviceName();
		}

		#endregion  // end of event handler
	}
}
