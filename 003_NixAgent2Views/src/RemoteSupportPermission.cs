using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UIUtility.Controls;
using UIUtility.Controls.Base;
using Utility.Common;
using Utility.Enums;
using Utility.IPC;
using Utility.Model;

namespace NixAgent2.Views
{
	/// <summary>
	/// Interaction logic for RemoteSupportPermission.xaml
	/// </summary>
	public partial class RemoteSupportPermission : UserControlBase
	{
		#region Variable Declaration

		/// <summary>
		/// RSPermissionModel Object
		/// </summary>
		private RSPermissionModel _selectedItem = null;

		/// <summary>
		/// Cancel command
		/// </summary>
		private RelayCommand _cancel = null;

		/// <summary>
		/// List of permissions
		/// </summary>
		private readonly List<RSPermissionModel> _permissions = new List<RSPermissionModel>()
		{
			new RSPermissionModel("Allow", RSPermission.Allow),
			new RSPermissionModel("Deny", RSPermission.Deny),
			new RSPermissionModel("Prompt", RSPermission.Prompt)
		};

		#endregion  // end of variable declaration

		#region Constructor

		/// <summary>
		/// RemoteSupportPermission class constructor
		/// </summary>
		public RemoteSupportPermission()
		{
			InitializeComponent();
			// Must run after InitializeComponent. It marks the model whose RSPermission matches
			// the stored one; if none matches, nothing is preselected.
			SetCurrentSelection();
		}

		#endregion  // end of constructor

		#region Properties

		/// <summary>
		/// Gets or sets Selected RS Permission
		/// </summary>
		public RSPermissionModel SelectedItem
		{
			get
			{
				return _selectedItem;
			}

			set
			{
				_selectedItem = value;
				OnPropertyChanged(ReflectionHelper.GetPropertyName<RemoteSupportPermission>(i => i.SelectedItem));
                // Every assignment, even of the same value, saves and closes the popup. A null
                // value closes the popup without saving.
                SaveSelection();
            }
		}

		/// <summary>
		/// Gets RSPermissionModel as list
		/// </summary>
		public List<RSPermissionModel> Permissions
		{
			get
			{
				return _permissions;
			}
		}

		/// <summary>
		/// Gets RelayCommand object
		/// </summary>
		public ICommand Cancel
		{
			get
			{
				// The command is created on first access and the same instance is returned
				// afterwards.
				if (this._cancel == null)
				{
                    this._cancel = new RelayCommand(param => this.OnCancel());
				}

				return this._cancel;
			}
		}

		#endregion  // end of properties

		#region Methods

		/// <summary>
		/// Set current RS permission
		/// </summary>
		private void SetCurrentSelection()
		{
			var settings = MainWindow.mainWindow.NixSettings;
			if(settings != null)
			{
			// Only the first match is used. The list holds one entry for each of the three values
			// shown.
			var currentSelection = Permissions.Where(x => x.RSPermission == settings.RSPermission).FirstOrDefault();
			if (currentSelection != null)
			{
				currentSelection.IsSelected = true;
				}
			}
		}

		/// <summary>
		/// Save selected RS permission
		/// </summary>
		private void SaveSelection()
		{
            var settings = MainWindow.mainWindow.NixSettings;
            if (SelectedItem != null && settings != null)
			{
                settings.RSPermission = SelectedItem.RSPermission;
                // Saved before Pipe.RefreshSettings so the refresh reads the new permission.
                global::Utility.Settings.SettingsHelper.Save(settings);
                Pipe.RefreshSettings();
			}

            CloseRSPermissionPopup();
		}

		/// <summary>
		/// Close RS permission popup
		/// </summary>
		private void CloseRSPermissionPopup()
		{
			Grid UserPrivacyGrid = MainWindow.mainWindow.UserPrivacyView.UserPrivacyGrid;
			Grid rsPermissionPanel = MainWindow.mainWindow.UserPrivacyView.RSPermissionPanel;

			// Undoes the dimming and disabling applied by UserPrivacyView.OpenRSPermissionPopup.
			UserPrivacyGrid.Opacity = 1;
            UserPrivacyGrid.IsEnabled = true;
			rsPermissionPanel.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Cancel button Click
		/// </summary>
		private void OnCancel()
		{
			this.CloseRSPermissionPopup();
		}

		#endregion  // end of methods
	}
}
