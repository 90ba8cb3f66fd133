/*
 * Shows a message in its own window with OK and Cancel. OK raises OnOKClick before closing, so
 * subscribers run while the window still exists. Cancel closes without raising anything.
 * LeftButtonDown drags the window with the mouse.
 */
using FileStore.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FileStore.View
{
    /// <summary>
    /// Interaction logic for NotificationBox.xaml
    /// </summary>
    public partial class NotificationBox : Window
    {
        public event EventHandler OnOKClick;

        public NotificationBox(string message)
        {
            InitializeComponent();
            DisplayMsg.Text = message;
        }

        private void CloseWindow()
        {
            Close();
        }

        private void OKButtonClick(object sender, RoutedEventArgs e)
        {
            if(OnOKClick != null)
            {
                OnOKClick(this, null);
            }
            CloseWindow();
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        private void LeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
