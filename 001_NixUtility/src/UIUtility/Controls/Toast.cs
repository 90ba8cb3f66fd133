using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace UIUtility.Controls
{
    /// <summary>
    /// A small borderless window with a short message that closes itself after three seconds.
    /// </summary>
    public class Toast : Window
    {
        private Toast(string text)
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ShowInTaskbar = false;
            Topmost = true;
            Content = new TextBlock { Text = text, Margin = new Thickness(10), TextWrapping = TextWrapping.Wrap };

            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                Close();
            };
            timer.Start();
        }

        /// <summary>
        /// Shows the text in a toast.
        /// </summary>
        /// <param name="text">The text.</param>
        public static void ShowToast(string text)
        {
            new Toast(text).Show();
        }
    }
}
