using System.ComponentModel;
using System.Windows.Controls;

namespace UIUtility.Controls
{
    /// <summary>
    /// A UserControl that binds to its own properties and tells the bindings when they change.
    /// </summary>
    public class UserControlBase : UserControl, INotifyPropertyChanged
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
