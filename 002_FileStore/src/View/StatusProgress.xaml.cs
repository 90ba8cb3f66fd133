using System.Windows;
using System.Windows.Controls;

namespace FileStore.View
{
    /// <summary>
    /// Interaction logic for StatusProgress.xaml
    /// </summary>
    public partial class StatusProgress : UserControl
    {
        /// <summary>
        /// Holds only the MahApps progress ring declared in its XAML and has no logic of its own.
        /// </summary>
        public StatusProgress()
        {
            InitializeComponent();         
        }
    }
}
