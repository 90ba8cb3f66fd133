using System.Windows;
using System.Windows.Controls;
using UIUtility.Controls;

namespace NixAgent2.Views
{
	/// <summary>
	/// Interaction logic for UserPrivacyView.xaml
	/// </summary>
	public partial class UserPrivacyView : UserControl
	{
		#region Constructor

		/// <summary>
		/// UserPrivacyView class constructor
		/// </summary>
		public UserPrivacyView()
		{
			InitializeComponent();
		}

		#endregion  // end of constructor

		#region Event Handler

		/// <summary>
		/// Back button selected event handler
		/// </summary>
		/// <param name="sender">source of event</param>
		/// <param name="e">RoutedEvent arguments</param>
		private void Back_Selected(object sender, RoutedEventArgs e)
		{
			MainWindow.mainWindow.userPrivacy.Visibility = Visibility.Collapsed;
        }

		/// <summary>
		/// Unattended Remote Support CheckBox Selected EventHandler
		/// </summary>
		/// <param name="sender">RoutedEventArgs</param>
		/// <param name="e">RoutedEventArgs</param>
		private void Unattended_RS_Selected(object sender, RoutedEventArgs e)
		{
			OpenRSPermissionPopup();
		}

		/// <summary>
		/// Open RS Permission popup
		/// </summary>
		private void OpenRSPermissionPopup()
		{
			// The grid is disabled and dimmed to 0.5 while the popup is open.
			// RemoteSupportPermission restores both on save or cancel.
			UserPrivacyGrid.IsEnabled = false;
			UserPrivacyGrid.Opacity = 0.5;

			RSPermissionPanel.Visibility = Visibility.Visible;
			// A new instance is made each time so its selection reloads from the current settings.
			// Clear keeps the popup to a single child.
			RemoteSupportPermission rsPermission = new RemoteSupportPermission();
			RSPermissionPanel.Children.Clear();
			RSPermissionPanel.Children.Add(rsPermission);
		}

		/// <summary>
		/// Set Privacy Details SelectionChanged Event handler
		/// </summary>
		/// <param name="sender">source of event</param>
		/// <param name="e">SelectionChangedEventHandler</param>
		private void UserPrivacyList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Clearing the selection lets the same entry be picked again. The event raised by
			// UnselectAll changes nothing.
			UserPrivacyList.UnselectAll();
		}

		#endregion  // end of event handler
	}
}
