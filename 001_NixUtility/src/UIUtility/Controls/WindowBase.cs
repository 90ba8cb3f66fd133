using System.ComponentModel;
using System.Windows;

namespace UIUtility.Controls
{
    /// <summary>
    /// A Window that binds to its own properties and tells the bindings when they change.
    /// </summary>
    public class WindowBase : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
