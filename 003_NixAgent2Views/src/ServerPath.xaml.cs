using System.Windows;
using UIUtility.Controls;

namespace NixAgent2.Views
{
	/// <summary>
	/// Interaction logic for ServerPath.xaml
	/// </summary>
	public partial class ServerPath : UserControlBase
	{
		#region Constructor

		/// <summary>
		/// ServerPath class constructor
		/// </summary>
		public ServerPath()
		{
			InitializeComponent();
		}

		#endregion  // end of constructor

		#region Properties

		/// <summary>
		/// Get and set the server path shown in the text box
		/// </summary>
		public string currentServerPath
		{
			get { return NewServerPath.Text; }
			set { NewServerPath.Text = value; }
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
			if (!string.IsNullOrWhiteSpace(NewServerPath.Text))
			{
				MainWindow.mainWindow.NixSettings.ServerPath = NewServerPath.Text;
				global::Utility.Settings.SettingsHelper.Save(MainWindow.mainWindow.NixSettings);
			}

			MainWindow.mainWindow.SettingsView.exitServerPath();
		}

		/// <summary>
		/// Click event handler for cancel button
		/// </summary>
		/// <param name="sender">source of event</param>
		/// <param name="e">RoutedEventArgs</param>
		private void Button_Cancel(object sender, RoutedEventArgs e)
		{
			MainWindow.mainWindow.SettingsView.exitServerPath();
		}

		#endregion  // end of event handler
	}
}
