using System.Windows;
using System.Windows.Controls;
using NixAgent2;
using UIUtility.Controls;
using Utility.Common;
using MessageBox = System.Windows.MessageBox;

namespace NixAgent2.Views
{
	/// <summary>
	/// Interaction logic for PasswordDialog.xaml
	/// </summary>
	public partial class PasswordDialog : UserControlBase
	{
		#region Constructor

		/// <summary>
		/// PasswordDialog class constructor
		/// </summary>
		public PasswordDialog()
		{
			InitializeComponent();
		}

		#endregion  // end of constructor

		#region Event Handler

		/// <summary>
		/// OK button click event handler
		/// </summary>
		/// <param name="sender">source of event</param>
		/// <param name="e">RoutedEventArgs</param>
		private void ok_Click(object sender, RoutedEventArgs e)
		{
			// The stored password is decrypted on every click. The match below is ordinal and
			// case-sensitive.
			string password = MD5.DecryptString(MainWindow.mainWindow.NixSettings.Password, "selriRen");
			// Empty input does nothing: the dialog stays open and no message is shown.
			if (!string.IsNullOrEmpty(txtPassword.Password))
			{
				if (password.Equals(txtPassword.Password))
				{
					// The settings view opens only after a match.
					MainWindow.mainWindow.ClosePasswordDialogPanel();
                    MainWindow.mainWindow.InitSettingsView();

					// clear password
					ClearPasswordBox();
				}
				else
				{
					// A wrong password closes the panel and clears the box before the modal error
					// message appears.
					MainWindow.mainWindow.ClosePasswordDialogPanel();

					// clear password
					ClearPasswordBox();

					MessageBox.Show("Incorrect password", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
		}

		/// <summary>
		/// Cancel button Click Event Handler
		/// </summary>
		/// <param name="sender">source of event</param>
		/// <param name="e">RoutedEvent args</param>
		private void cancel_Click(object sender, RoutedEventArgs e)
		{
			MainWindow.mainWindow.ClosePasswordDialogPanel();

			// clear password
			ClearPasswordBox();
		}

		#endregion  // end of event Handlers

		#region Methods

		/// <summary>
		/// Clear password box
		/// </summary>
		private void ClearPasswordBox()
		{
			txtPassword.Password = string.Empty;
		}

		#endregion  // end of methods
	}
}
