using System.Windows;
using UIUtility.Controls;
using Utility.Enums;

namespace NixAgent2.Views
{
	/// <summary>
	/// Interaction logic for ExportSettingsView.xaml: asks for the file to export to or import from
	/// </summary>
	public partial class ExportSettingsView : UserControlBase
	{
		#region Variable Declaration

		/// <summary>
		/// Whether the file is imported or exported
		/// </summary>
		private readonly ImportExportEnum _type;

		#endregion  // variable declaration

		#region Constructor

		/// <summary>
		/// ExportSettingsView class constructor
		/// </summary>
		/// <param name="type">Import or Export</param>
		public ExportSettingsView(ImportExportEnum type)
		{
			InitializeComponent();
			_type = type;
			titleText.Text = type == ImportExportEnum.Import ? "Import settings from file" : "Export settings to file";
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
			MainWindow.mainWindow.ImportExportView.ImportExport(FilePath.Text, _type);
		}

		/// <summary>
		/// Click event handler for cancel button
		/// </summary>
		/// <param name="sender">source of event</param>
		/// <param name="e">RoutedEventArgs</param>
		private void Button_Cancel(object sender, RoutedEventArgs e)
		{
			ImportExportSettings importExport = MainWindow.mainWindow.ImportExportView;
			importExport.CloseExportSettingsView();
			importExport.ImportExportPanelEnable = true;
		}

		#endregion  // end of event handler
	}
}
