using System.Windows;
using UIUtility.Controls;
using UIUtility.Controls.Base;

namespace NixAgent2.Views
{
	/// <summary>
	/// Local class for controlling the Nix Account ID change functionality
	/// </summary>
	public partial class AccountID : UserControlBase
	{
		#region Variable Declaration

		/// <summary>
		/// Holds the value of Current Account ID
		/// </summary>
		private string _currentAccountID = "";
		
		#endregion  // variable declaration

		#region Properties

		/// <summary>
		/// Get and set the value of current account ID
		/// </summary>
		public string CurrentAccountID
		{
			get{ return _currentAccountID;}
			set
			{
				_currentAccountID = value;
				OnPropertyChanged(ReflectionHelper.GetPropertyName<AccountID>(i=>i.CurrentAccountID)); 
			}
		}

		#endregion  // end of properties

		#region Constructor

		/// <summary>
		/// AccountID class constructor
		/// </summary>
		public AccountID()
		{
			InitializeComponent();
		}

		#endregion  // end of constructor

		#region Event Handler

		/// <summary>
		/// Click event handler for OK button
		/// </summary>
		/// <param name="sender">source of event</param>
		/// <param name="e">RoutedEventArgs</param>
		private void Button_OK(object sender, RoutedEventArgs e)
		{
			// Blank input or an ID equal to the current one leaves the settings untouched, but the
			// panel still closes either way.
			if (!string.IsNullOrWhiteSpace(NewAccountID.Text) && NewAccountID.Text != CurrentAccountID)
			{
				MainWindow.mainWindow.NixSettings.CustomerID = NewAccountID.Text;
				// DeviceID is cleared together with the new CustomerID, and both are written by
				// the same Save below.
				MainWindow.mainWindow.NixSettings.DeviceID = null;
				global::Utility.Settings.SettingsHelper.Save(MainWindow.mainWindow.NixSettings);
			}

            MainWindow.mainWindow.SettingsView.CloseAccountIDPanel(); 
		}

		/// <summary>
		/// Click event handler for cancel button
		/// </summary>
		/// <param name="sender">source of event</param>
		/// <param name="e">RoutedEventArgs</param>
		private void Button_Cancel(object sender, RoutedEventArgs e)
		{
            MainWindow.mainWindow.SettingsView.CloseAccountIDPanel();
        }

		#endregion
	}
}
