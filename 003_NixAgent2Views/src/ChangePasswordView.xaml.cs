using System.Windows;
using UIUtility.Controls;
using Utility.Common;

namespace NixAgent2.Views
{
	/// <summary>
	/// Interaction logic for ChangePasswordView.xaml
	/// </summary>
	public partial class ChangePasswordView : UserControlBase
	{
		#region Constructor

		/// <summary>
		/// ChangePasswordView class constructor
		/// </summary>
		public ChangePasswordView()
		{
			InitializeComponent();
		}

		#endregion  // end of constructor

		#region Event Handler

		/// <summary>
		/// OK button click event handler: stores the new password encrypted
		/// </summary>
		/// <param name="sender">source of event</param>
		/// <param name="e">RoutedEventArgs</param>
		private void ok_Click(object sender, RoutedEventArgs e)
		{
			if (!string.IsNullOrEmpty(txtPassword.Password))
			{
				MainWindow.mainWindow.NixSettings.Password = MD5.EncryptString(txtPassword.Password, "selriRen");
				global::Utility.Settings.SettingsHelper.Save(MainWindow.mainWindow.NixSettings);

				// clear password
				txtPassword.Password = string.Empty;

				MainWindow.mainWindow.SettingsView.CloseChangePasswordPanel();
			}
		}

		/// <summary>
		/// Cancel button click event handler
		/// </summary>
		/// <param name="sender">source of event</param>
		/// <param name="e">RoutedEventArgs</param>
		private void cancel_Click(object sender, RoutedEventArgs e)
		{
			// clear password
			txtPassword.Password = string.Empty;

			MainWindow.mainWindow.SettingsView.CloseChangePasswordPanel();
		}

		#endregion  // end of event handler
	}
}
