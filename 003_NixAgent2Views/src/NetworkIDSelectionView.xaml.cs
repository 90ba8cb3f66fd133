/*
 * Lets the user pick one network ID from a list of MAC-address entries. The constructor stores the
 * list and pre-marks the entry matching the MAC that GetMac derives from the main window's
 * settings. Assigning SelectedItem marks that entry, stores its MAC as the settings' NetworkID,
 * saves the settings and closes the window.
 */
using System.Collections.Generic;
using Utility.Model;
using Utility.Settings;
using Utility.Common;
using System.Linq;
using UIUtility.Controls;

namespace NixAgent2.Views
{
    public partial class NetworkIDSelectionView : WindowBase
    {
        NetworkIDModel _selectedItem;
        
        public NetworkIDSelectionView(List<NetworkIDModel> macAddresses)
        {
            InitView(macAddresses);
            InitializeComponent();
        }
        public List<NetworkIDModel> MacAddresses { get; set; }

        public NetworkIDModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                if (_selectedItem != null)
                    _selectedItem.IsSelected = true;
                OnPropertyChanged("SelectedItem");
                // Any assignment ends the dialog, and a null value closes it without changing the
                // saved settings.
                SaveSelection();
            }
        }

        private void SaveSelection()
        {
            if(SelectedItem != null)
            {
                var nixSettings = MainWindow.mainWindow.NixSettings;
                nixSettings.NetworkID = SelectedItem.MacAddress;
                SettingsHelper.Save(nixSettings);
            }            
            Close();
        }

        private void InitView(List<NetworkIDModel> macAddresses)
        {
            MacAddresses = macAddresses;
            SetCurrentMacAddress();
        }

        private void SetCurrentMacAddress()
        {
            if (MacAddresses != null && MacAddresses.Count != 0)
            {
                var nixSettings = MainWindow.mainWindow.NixSettings;
                // Only the first entry whose MAC equals this value is marked, and if none matches,
                // nothing is preselected.
                var currentMacAddress = AssetTrackingInfo.GetMac(nixSettings, MacAddresses);
                var currentItem = MacAddresses.Where(x => x.MacAddress.Equals(currentMacAddress)).FirstOrDefault();
                if (currentItem != null)
                {
                    currentItem.IsSelected = true;
                }
            }
        }
    }
}
