/*
 * Shows a short text in a window that closes itself about three seconds after it is created. A
 * DispatcherTimer on the UI thread fires once and stops itself before closing the window.
 */
using System;
using System.Windows;
using System.Windows.Threading;


namespace FileStore.View
{
    /// <summary>
    /// Interaction logic for Toast.xaml
    /// </summary>
    public partial class Toast : Window
    {
        public Toast(string text)
        {
            InitializeComponent();
            ToastTextBlock.Text = text;
            InitTimer();
        }

        void InitTimer()
        {
            DispatcherTimer timer = new DispatcherTimer();
            timer.Tick += new EventHandler(Timer_Tick);
            timer.Interval = TimeSpan.FromSeconds(3);
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            ((DispatcherTimer)sender).Stop();
            this.Close();
        }
    }
}
