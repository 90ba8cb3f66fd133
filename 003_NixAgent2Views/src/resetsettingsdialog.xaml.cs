using System.Windows;
using UIUtility.Controls;

namespace NixAgent2.Views
{
    /// <summary>
    /// Interaction logic for ResetSettingsDialog.xaml
    /// </summary>
    public partial class ResetSettingsDialog : UserControlBase
    {
        /// <summary>
        /// ResetSettingsDialog class constructor
        /// </summary>
        public ResetSettingsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ok Button Event Handler
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // The warning is closed first, which enables the panel. ResetSettings then starts its
            // thread, and ShowRing disables the panel again.
            ImportExportSettings importExport = MainWindow.mainWindow.ImportExportView;

            // close warning dialog
            importExport.CloseWarningMessageDialog();

            // reset settings
            importExport.ResetSettings();
        }

        /// <summary>
        /// Cancel Button Event Handler
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Routed event arguments</param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel only closes the warning and leaves all settings unchanged.
            CloseWarningMessageDialog();
        }

        /// <summary>
        /// Close Warning Message Dialog
        /// </summary>
        private void CloseWarningMessageDialog()
        {
            MainWindow.mainWindow.ImportExportView.CloseWarningMessageDialog();
        }
    }
}
