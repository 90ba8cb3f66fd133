using System.Windows;
using UIUtility.Controls;
using UIUtility.Controls.Base;

namespace NixAgent2.Views
{
	/// <summary>
	/// Interaction logic for ClearDeviceIdView.xaml
	/// </summary>
	public partial class ClearDeviceIdView : UserControlBase
	{
		#region Variable Declaration

		/// <summary>
		/// Holds the device ID that would be cleared
		/// </summary>
		private string _currentDeviceId = "";

		#endregion  // variable declaration

		#region Constructor

		/// <summary>
		/// ClearDeviceIdView class constructor
		/// </summary>
		public ClearDeviceIdView()
		{
			InitializeComponent();
		}

		#endregion  // end of constructor

		#region Properties

		/// <summary>
		/// Get and set the device ID shown in the question
		/// </summary>
		public string currentDeviceId
		{
			get { return _currentDeviceId; }
			set
			{
				_currentDeviceId = value;
				OnPropertyChanged(ReflectionHelper.GetPropertyName<ClearDeviceIdView>(i => i.currentDeviceId));
			}
		}

		#endregion  // end of properties

		#region Event Handler

		/// <summary>
		/// Click event handler for OK button
		/// </summary>
		/// <param name="sender">source of event</param>
		/// <param name="e">RoutedEventArgs</param>
		private void Button_OK(object sender, RoutedEventArgs e)
		{
			MainWindow.mainWindow.NixSettings.DeviceID = string.Empty;
			MainWindow.mainWindow.SettingsView.CloseClearDeviceIdView();
		}

		/// <summary>
		/// Click event handler for cancel button
		/// </summary>
		/// <param name="sender">source of event</param>
		/// <param name="e">RoutedEventArgs</param>
		private void Button_Cancel(object sender, RoutedEventArgs e)
		{
			MainWindow.mainWindow.SettingsView.CloseClearDeviceIdView();
		}

		#endregion  // end of event handler
	}
}
