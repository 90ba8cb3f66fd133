/*
 * Shows a tree of FileSharingPolicyModel folders and files in a list view and lets the user browse
 * into folders, go back, search, download, upload and delete local copies, keeping the view in
 * step with a file store file watched on disk. MainModel holds the root of the whole tree,
 * CurrentModel the folder on show, and the stack the folders left behind when browsing in. The
 * constructor creates the watcher, the Loaded handler loads settings, builds the tree and sends a
 * sync request, and each change to the watched file is read again on the UI thread and either
 * replaces the root or is merged into it. Button states are recomputed through
 * CheckButtonVisibility after navigation, selection changes and sync. NixSettings must be loaded
 * before the upload check and the folder path read it.
 */
namespace FileStore
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.IO;
    using Microsoft.Win32;
    using System.Diagnostics;
    using View;
    using Common;
    using System.Collections.ObjectModel;
    using Model;
    using Support;
    using Enum;
    using System.Windows.Input;
    using System.Windows.Data;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Raised in this class only for "CurrentModel", so XAML bindings on the shown folder
        /// refresh whenever it is set.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no binding has subscribed yet.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Null until MainWindow_Loaded fills it; CheckUploadButton reads DeviceID from it and
        /// UpdateFolderPath passes it to Utility.GetFileDirectory.
        /// </summary>
        internal static NixSettings NixSettings;

        private static MainWindow mainWindow;

        /// <summary>
        /// Back history: a double-click into a folder pushes the folder being left, Back pops one,
        /// and a rebuild from watcher data clears it. Its count also decides whether Back is shown
        /// and whether upload can be enabled, since an empty stack means the root is on show.
        /// </summary>
        private Stack<FileSharingPolicyModel> stack = new Stack<FileSharingPolicyModel>();

        /// <summary>
        /// Backing field of CurrentModel; Upload_Click reads it directly, which is the same
        /// instance as CurrentModel.
        /// </summary>
        private FileSharingPolicyModel currentModel;
        #endregion

        #region Constructor
        /// <summary>
        /// InitializeComponent runs first so the named controls exist, and the log path is set
        /// before the first log message. The watcher is created here, before Loaded has loaded any
        /// data.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            Utility.SetLogPath();
            Utility.LogMessage("File Store Init..");
            mainWindow = this;

            //Listeners
            Loaded += MainWindow_Loaded;

            AddFileWatcher();
        }
        #endregion

        #region Main Data
        /// <summary>
        /// Root of the full tree. Folders are looked up in it by GUID so that instances kept on the
        /// stack or in the list are swapped for the latest ones.
        /// </summary>
        public FileSharingPolicyModel MainModel { get; set; }
        #endregion

        #region CurrentModel
        /// <summary>
        /// The setter raises the change on every assignment, even when the same instance is
        /// assigned again.
        /// </summary>
        public FileSharingPolicyModel CurrentModel
        {
            get { return currentModel; }
            set
            {
                currentModel = value;
                OnPropertyChanged("CurrentModel");
            }
        }
        #endregion

        #region Watch FileQueue
        /// <summary>
        /// Creates the folder and the file first so the watcher has an existing path to point at.
        /// The filter is the exact file name and only LastWrite is watched, so only writes to that
        /// one file raise events. If anything throws, it is logged and no watcher exists, so the
        /// window runs without live updates.
        /// </summary>
        private void AddFileWatcher()
        {
            try
            {
                if (!Directory.Exists(ApplicationConstants.DefaultFolderPath))
                {
                    //create folder fs
                    Directory.CreateDirectory(ApplicationConstants.DefaultFolderPath);
                }
                if (!File.Exists(Utility.GetFileStoreFilePath()))
                {
                    //create fs file
                    File.Create(Utility.GetFileStoreFilePath()).Dispose();
                }
                //add watcher
                var watcher = new FileSystemWatcher
                {
                    Path = ApplicationConstants.DefaultFolderPath,
                    Filter = ApplicationConstants.FileStoreFileName,
                    NotifyFilter = NotifyFilters.LastWrite
                };
                // FileSystemWatcher raises Changed on a worker thread, which is why the handler
                // marshals its work to the dispatcher.
                watcher.Changed += Watcher_Changed;
                watcher.EnableRaisingEvents = true;
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
            }
        }
        #endregion

        #region Watch Changed
        /// <summary>
        /// Each write to the watched file rereads it in full. Data holding the home or shared
        /// folder at top level is treated as a whole new tree; anything else is a partial update
        /// that is merged into the existing root, after which the view returns to the root.
        /// </summary>
        private void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            // BeginInvoke queues the work on the UI thread and returns at once, so the watcher
            // thread is never blocked by the UI.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                //raise event on dispatcher thread so that exception wont occur
                //exist check n file null check required in func above so no worry
                try
                {
                    FileSharingPolicyModel fileSharingPolicy = Utility.GetFileSharingPolicyModel(false);
                    // A null or empty list leaves MainModel, CurrentModel and the stack untouched.
                    if (fileSharingPolicy.subItemsJsonArray != null && fileSharingPolicy.subItemsJsonArray.Count != 0)
                    {
                        //as wer dualReading folders diffly so when wer viewing one folder other shouldn't affect. so dual read condition

                        //validate if its shared or home
                        string sharedId = Utility.GetSharedFolderGUID();
                        string homeId = Utility.GetHomeFolderGUID();
                        // If any top-level item's GUID matches the home or shared folder, the root
                        // is replaced; otherwise the items are merged into
                        // MainModel.subItemsJsonArray through Utility.MergeFolderData and the
                        // overload of InitFileStore that takes data rebuilds at the root.
                        if (fileSharingPolicy.subItemsJsonArray.Any(x => x.GUID.Equals(sharedId) || x.GUID.Equals(homeId)))
                        {
                            //if home or shared folder arrives init main
                            MainModel = fileSharingPolicy;

                            //then find currentModel in the arrived data
                            if (CurrentModel != null)
                            {
                                // Looks for the folder on show in the new tree by GUID to get its
                                // fresh instance. Instances still on the stack are resolved again
                                // the same way when Back is used.
                                var model = Utility.FindFileSharingModel(CurrentModel.GUID, MainModel);
                                // When the folder on show is gone from the new tree, the view
                                // returns to the root and the stack is cleared.
                                if (model == null)
                                {
                                    //if not found means delete folder means CurrentModel thats being viewing is deletd from server
                                    InitFileStore(MainModel.subItemsJsonArray);
                                }
                                else
                                {
                                    //if found simply assign CurrentFolder so sub directies will be loaded again
                                    CurrentModel = model;
                                    //check upload list is empty or not , while upload progress if wer in different folder this updates are missed.
                                    //here syncing the upload progress with the current folder
                                    var uploadlist = StatusView.UploadDownloadlist;
                                    // Entries in the status list are matched only by GUID against
                                    // the folder now on show, and each one missing from it is
                                    // appended. For example, an upload with GUID X in progress
                                    // while the refreshed folder has no X gets X added back, so
                                    // its row and progress stay visible.
                                    if (uploadlist != null && uploadlist.Count > 0)
                                    {
                                        //take all upload progress items
                                        foreach (var item in uploadlist)
                                        {
                                            if (CurrentModel.subItemsJsonArray.Where(x => x.GUID == item.GUID).Count() == 0)
                                            {
                                                //if tht item isnt found in dt foldr then add it for progress reporting
                                                CurrentModel.subItemsJsonArray.Add(item);//dont worry about merging as upload starts only item is found if doesn't exist only an Temp view will be displayed no affect on server data
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            //else merges the update into the mainmodel
                            var subItemsJsonArray = MainModel.subItemsJsonArray;
                            //check whether model exist if so update else add
                            Utility.MergeFolderData(ref subItemsJsonArray, fileSharingPolicy.subItemsJsonArray);

                            //now after merge , itnit to update the data in UI
                            InitFileStore(subItemsJsonArray);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure while reading or merging is logged, and the view keeps whatever it
                    // held before.
                    Utility.LogException(ex);
                }
            }));
        }
        #endregion

        #region Window Loaded
        /// <summary>
        /// Settings must come first because InitFileStore calls CheckButtonVisibility, which reads
        /// NixSettings.DeviceID. Sync runs last because it does nothing while MainModel is null.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            NixSettings = Utility.LoadNixSettings();
            InitFileStore();
            Sync();
        }
        #endregion

        #region InitFileStore
        /// <summary>
        /// Used at first load. CheckButtonVisibility runs while CurrentModel is still null, so the
        /// upload check is skipped and the button keeps its XAML state. The root becomes both
        /// CurrentModel and MainModel as one instance.
        /// </summary>
        private void InitFileStore()
        {
            try
            {
                CheckButtonVisibility();
                var FileSharingPolicy = Utility.GetFileSharingPolicyModel(true);
                CurrentModel = FileSharingPolicy;
                MainModel = FileSharingPolicy;
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
            }
        }
        #endregion

        #region Init File Store with data
        /// <summary>
        /// Requires MainModel to be set, since the new list is written into it.
        /// </summary>
        private void InitFileStore(ObservableCollection<FileSharingPolicyModel> fileSharingModel)
        {
            try
            {
                // The stack is cleared before the button checks, so Back hides and upload turns
                // off at the root, which gets the new list and is shown again.
                ClearStack();
                CheckButtonVisibility();
                // In the merge path this is the collection MergeFolderData left behind; it may be
                // a new instance because it was passed by ref.
                MainModel.subItemsJsonArray = fileSharingModel;
                CurrentModel = MainModel;
                // The root may already be CurrentModel, so the change is raised here for the
                // ListView binding.
                OnPropertyChanged("CurrentModel");
                // Must follow the assignment above, because the path text is derived from
                // CurrentModel.s3BaseUrl.
                UpdateFolderPath();
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
            }
        }
        #endregion

        #region GoTo Selected Model
        /// <summary>
        /// CurrentModel is set before the button checks so the upload check sees the new folder.
        /// Callers push or pop the stack before calling, so Back and upload reflect the new depth.
        /// </summary>
        private void GotoSelectedFolder(FileSharingPolicyModel fileSharingModel)
        {
            try
            {
                CurrentModel = fileSharingModel;
                CheckButtonVisibility();
                OnPropertyChanged("CurrentModel");
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
            }
        }
        #endregion

        #region BackButton Click
        /// <summary>
        /// Clearing the search box with text in it raises TextChanged on the folder being left,
        /// which resets its filter before the view changes.
        /// </summary>
        private void Back_ButtonClick(object sender, RoutedEventArgs e)
        {
            SearchTextBox.Clear();
            FileSharingPolicyModel previousModel = PopFromStack();
            // With an empty stack nothing happens; Back is collapsed in that state anyway.
            if (previousModel != null)
            {
                // The stacked instance may predate a watcher refresh that replaced MainModel, so
                // it is looked up by GUID; the old instance is used only when the folder is no
                // longer in the tree.
                var currentModel = Utility.FindFileSharingModel(previousModel.GUID, MainModel);
                if (currentModel == null)
                    currentModel = previousModel;
                GotoSelectedFolder(currentModel);
                UpdateFolderPath();
            }
        }
        #endregion

        #region Sync Click
        private void Sync_Click(object sender, RoutedEventArgs e)
        {
            Sync();
        }

        /// <summary>
        /// Callback handed to DownloadManager.SendRequest; the UI work is queued on the dispatcher.
        /// A toast appears only when the result is exactly "Sync Failed", while the grid is
        /// re-enabled and the ring hidden for any result.
        /// </summary>
        private void SyncCompleted(string result)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                //raise event on dispatcher thread so that exception wont occur
                if (result.Equals("Sync Failed"))
                {
                    var toast = new Toast(result);
                    toast.Show();
                }
                // Undoes the busy state that Sync set before sending its request.
                StatusProgressRing.Visibility = System.Windows.Visibility.Hidden;
                MainGrid.IsEnabled = true;
                CheckButtonVisibility();
            }));
        }
        #endregion

        #region SelectAll Click
        /// <summary>
        /// The branch depends on the label text, which ListItemSelectionChanged keeps in step with
        /// the selection, so both places must use the same strings.
        /// </summary>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (SelectAllTextBlock.Text.Equals("Select All"))
            {
                mainListView.SelectAll();
                mainListView.Focus();
            }
            else
            {
                mainListView.UnselectAll();
            }
        }
        #endregion

        #region ListView MouseDoubleClick
        /// <summary>
        /// When the double-click lands on a row, OriginalSource's DataContext is that row's model;
        /// a click elsewhere gives no FileSharingPolicyModel, and the cast yields null so nothing
        /// happens. A file opens only if it is downloaded, by handing its local path to
        /// Process.Start; a folder is browsed into.
        /// </summary>
        private void MainListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var currentItem = (((FrameworkElement)e.OriginalSource).DataContext) as FileSharingPolicyModel;
                if (currentItem != null)
                {
                    if (currentItem.isFile)
                    {
                        if (currentItem.isFileDownloaded)
                            Process.Start(Utility.GetFilePath(currentItem.GUID, currentItem.fileExtension));
                    }
                    else
                    {
                        // Pushed before navigating so stack.Count is above zero when
                        // GotoSelectedFolder checks the buttons, which shows Back.
                        PushToStack(CurrentModel);
                        // The row item may be an old instance, so the fresh one is found by GUID
                        // in MainModel, with the row item used when the lookup fails.
                        var selectedModel = Utility.FindFileSharingModel(currentItem.GUID, MainModel);
                        if (selectedModel == null)
                            selectedModel = currentItem;
                        GotoSelectedFolder(selectedModel);
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
            }
            // Outside the try, so the path text is refreshed even when opening or navigating
            // threw.
            UpdateFolderPath();
        }
        #endregion

        #region Sync 
        /// <summary>
        /// Does nothing when MainModel is null. Otherwise it sends a CSV built from the root's
        /// items, disables the grid and shows the progress ring until SyncCompleted runs. The local
        /// file store is cleared before the request goes out.
        /// </summary>
        private void Sync()
        {
            if (MainModel != null)
            {
                var csv = Utility.GetFileStoreCSV(MainModel.subItemsJsonArray);
                Utility.LogMessage("File Store :" + csv);
                MainGrid.IsEnabled = false;
                StatusProgressRing.Visibility = System.Windows.Visibility.Visible;
                Utility.ClearFileStore();
                DownloadManager.SendRequest(XmlUtility.GetEFSSSyncXml(csv), SyncCompleted);
            }
        }
        #endregion

        #region Status Click
        private void Status_Click(object sender, RoutedEventArgs e)
        {
            StatusView.Visibility = System.Windows.Visibility.Visible;
        }
        #endregion

        #region ListView CheckBox Checked
        /// <summary>
        /// Rechecks the buttons on every selection change and keeps the toggle label right. For
        /// example, 3 items with 3 selected gives "Unselect All", 2 of 3 gives "Select All", and an
        /// empty list gives "Select All".
        /// </summary>
        private void ListItemSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                CheckButtonVisibility();
                if (mainListView.Items.Count > 0)
                {
                    if (mainListView.SelectedItems.Count == mainListView.Items.Count)
                    {
                        SelectAllTextBlock.Text = "Unselect All";
                    }
                    else
                    {
                        SelectAllTextBlock.Text = "Select All";
                    }
                }
                else
                {
                    SelectAllTextBlock.Text = "Select All";
                }
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
            }
        }
        #endregion

        #region Check button visibility
        /// <summary>
        /// The upload check reads the stack, so its result depends on pushes or pops done before
        /// this call.
        /// </summary>
        private void CheckButtonVisibility()
        {
            CheckBackButton();
            CheckDownloadButton();
            CheckUploadButton();
            CheckDeleteButton();
        }

        /// <summary>
        /// Enabled only when one '/'-separated segment of the folder's s3BaseUrl equals the device
        /// ID exactly and the stack is not empty. For example, "x/DEV1/docs/" with DeviceID "DEV1"
        /// and one stacked folder enables it, while the same path with an empty stack, or a segment
        /// "DEV12", disables it. With CurrentModel null the button is left as it was.
        /// </summary>
        private void CheckUploadButton()
        {
            if (CurrentModel != null)
            {
                if (CurrentModel.s3BaseUrl != null)
                {
                    var splittedFolderPath = CurrentModel.s3BaseUrl.Split('/');
                    //Disabling root folder upload btn

                    //Check only in home folder
                    if (splittedFolderPath.Contains(NixSettings.DeviceID) && stack.Count > 0)
                    {
                        UploadButtonBlock.Opacity = 1;
                        UploadButtonBlock.IsHitTestVisible = true;
                    }
                    else
                    {
                        UploadButtonBlock.Opacity = .7;
                        UploadButtonBlock.IsHitTestVisible = false;
                    }
                }
                else
                {
                    UploadButtonBlock.Opacity = .7;
                    UploadButtonBlock.IsHitTestVisible = false;
                }
            }
        }

        /// <summary>
        /// Back is shown whenever there is at least one folder to return to.
        /// </summary>
        private void CheckBackButton()
        {
            if (stack != null && stack.Count > 0)
            {
                BackButton.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                BackButton.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Any selection enables download, including folders and files that are already downloaded;
        /// Download_Click filters them out later.
        /// </summary>
        private void CheckDownloadButton()
        {
            if (mainListView.SelectedItems != null && mainListView.SelectedItems.Count > 0)
            {
                DownloadButton.Opacity = 1;
                DownloadButton.IsHitTestVisible = true;
            }
            else
            {
                DownloadButton.Opacity = .7;
                DownloadButton.IsHitTestVisible = false;
            }
        }
        #endregion

        #region Push to Stack
        private void PushToStack(FileSharingPolicyModel currentModel)
        {
            if (stack != null)
            {
                stack.Push(currentModel);
            }
        }
        #endregion

        #region Clear Stack
        private void ClearStack()
        {
            if (stack != null)
            {
                stack.Clear();
            }
        }
        #endregion

        #region Pop from Stack
        /// <summary>
        /// Returns null on an empty stack, which Back_ButtonClick treats as being at the root.
        /// </summary>
        private FileSharingPolicyModel PopFromStack()
        {
            FileSharingPolicyModel policyModel = null;
            if (stack != null && stack.Count > 0)
            {
                policyModel = stack.Pop();
            }
            return policyModel;
        }
        #endregion

        #region SearchTextBox Search the file
        /// <summary>
        /// The filter is attached to the default view of the shown folder's collection, so it
        /// applies to whichever folder is open while typing. view.Count counts only items that
        /// pass. For example, typing "rep" in a folder holding "Report.pdf" and "a.txt" leaves a
        /// count of 1 and shows just Report.pdf; a non-empty text with no match hides the list and
        /// shows the no-results text.
        /// </summary>
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CurrentModel.subItemsJsonArray != null)
            {
                var view = (CollectionView)CollectionViewSource.GetDefaultView(CurrentModel.subItemsJsonArray);
                view.Filter = UserFilter;

                if (view.Count > 0 || SearchTextBox.Text.Length < 1)
                {
                    CollectionViewSource.GetDefaultView(mainListView.ItemsSource).Refresh();
                    NoResultsFoundTextBlock.Visibility = Visibility.Collapsed;
                    ListViewGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    NoResultsFoundTextBlock.Visibility = Visibility.Visible;
                    ListViewGrid.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Case-insensitive substring match on fileName, for folders as well as files; empty text
        /// lets every item through.
        /// </summary>
        private bool UserFilter(object MainListItems)
        {
            if (string.IsNullOrEmpty(SearchTextBox.Text))
                return true;
            else
                return ((MainListItems as FileSharingPolicyModel).fileName.IndexOf(SearchTextBox.Text, StringComparison.OrdinalIgnoreCase) >= 0);
        }


        #endregion

        #region Delete Click
        /// <summary>
        /// Removes only local downloaded copies, through DeleteFiles, after the user confirms;
        /// there is a one-file message with name and size and a count message for several files.
        /// When nothing deletable is found, the toast is chosen by the number of selected rows, not
        /// files. For example, one selected folder with no downloaded files gives FileNotFound.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var items = mainListView.SelectedItems;
            var selectedList = GetFilesToDelete(items);
            if (selectedList != null && selectedList.Count > 0)
            {
                if (selectedList.Count == 1)
                {
                    var fileName = selectedList[0].fileName;
                    var fileSize = Utility.GetSize(selectedList[0].fileSize);
                    var dialog = new NotificationBox(string.Format(ApplicationConstants.SingleFileDelMsg, fileName, fileSize));
                    dialog.OnOKClick += (s, h) =>
                    {
                        DeleteFiles(selectedList);
                    };
                    dialog.ShowDialog();
                }
                else
                {
                    var fileCount = selectedList.Count.ToString();
                    var dialog = new NotificationBox(string.Format(ApplicationConstants.MultipleFileDelMsg, fileCount));
                    dialog.OnOKClick += (s, h) =>
                    {
                        DeleteFiles(selectedList);
                    };
                    dialog.ShowDialog();
                }
            }
            else
            {
                if (items.Count == 1)
                {
                    Utility.ShowToast(ApplicationConstants.FileNotFound);
                }
                else
                {
                    Utility.ShowToast(ApplicationConstants.FilesNotFound);
                }
            }
        }

        /// <summary>
        /// A selected downloaded file is added directly. Any other item is passed to the recursive
        /// helper: a folder yields its downloaded files, while a file that is not downloaded has no
        /// sub-items and adds nothing. The result is null only when nothing is selected.
        /// </summary>
        private List<FileSharingPolicyModel> GetFilesToDelete(System.Collections.IList selectedItems)
        {
            List<FileSharingPolicyModel> deleteList = null;
            try
            {
                if (selectedItems != null && selectedItems.Count > 0)
                {
                    deleteList = new List<FileSharingPolicyModel>();
                    for (int i = 0; i < selectedItems.Count; i++)
                    {
                        var selectedItem = selectedItems[i] as FileSharingPolicyModel;
                        if (selectedItem != null)
                        {
                            if (selectedItem.isFile && selectedItem.isFileDownloaded)
                            {
                                deleteList.Add(selectedItem);
                            }
                            else
                            {
                                // Passing null makes the helper start a new list for this item.
                                List<FileSharingPolicyModel> data = null;
                                var fileList = GetFilesFromFolderToDelete(selectedItem, data);
                                for (int j = 0; j < fileList.Count; j++)
                                {
                                    // Each file the helper collected is checked again with
                                    // Utility.IsFileDownloaded before it is added.
                                    if (Utility.IsFileDownloaded(fileList[j]))
                                    {
                                        deleteList.Add(fileList[j]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
            }
            return deleteList;
        }

        /// <summary>
        /// Depth-first walk that appends every downloaded file to the one shared list, entering
        /// subfolders recursively. Folders with no sub-items add nothing, and an exception stops
        /// the walk but returns what was gathered so far.
        /// </summary>
        private List<FileSharingPolicyModel> GetFilesFromFolderToDelete(FileSharingPolicyModel folder, List<FileSharingPolicyModel> data)
        {
            if (data == null)
                data = new List<FileSharingPolicyModel>();
            try
            {
                if (folder != null && folder.subItemsJsonArray != null && folder.subItemsJsonArray.Count != 0)
                {
                    var subItemsUnFiltered = folder.subItemsJsonArray;

                    if (subItemsUnFiltered != null)
                    {
                        for (int i = 0; i < subItemsUnFiltered.Count; i++)
                        {
                            var subItem = subItemsUnFiltered[i];
                            if (subItem.isFile)
                            {
                                if (subItem.isFileDownloaded)
                                {
                                    //file is downloaded now add to delete list
                                    data.Add(subItem);
                                }
                            }
                            else
                            {
                                GetFilesFromFolderToDelete(subItem, data);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //ignore proceed with donwloading
            }
            return data;
        }

        /// <summary>
        /// The local path is built from GUID and extension and deleted only if it exists, so files
        /// with no local copy are skipped silently. The matching model is looked up under
        /// CurrentModel, the folder the selection came from, and then marked as not downloaded and
        /// refreshed.
        /// </summary>
        public void DeleteFiles(List<FileSharingPolicyModel> ListOfFiles)
        {
            // Each file has its own try, so a failed delete leaves the remaining files to go on.
            for (int i = 0; i < ListOfFiles.Count; i++)
            {
                try
                {
                    var selectedItem = ListOfFiles[i];

                    //if file is downloaded delete it
                    var downloadPath = Utility.GetFilePath(selectedItem.GUID, selectedItem.fileExtension);
                    if (File.Exists(downloadPath))
                    {
                        File.Delete(downloadPath);
                        //once deleted upadte the status also
                        var fileInModel = Utility.FindFileSharingModel(selectedItem.GUID, CurrentModel);
                        if (fileInModel != null)
                        {
                            fileInModel.UpdateDownloadStatus(false);
                            fileInModel.Update(FileUpdateType.DOWNLOADSTATUS);
                            fileInModel.UpdateFileSize(-1, -1);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utility.LogException(ex);
                }
            }
        }
        #endregion

        #region Download Click
        /// <summary>
        /// Builds the list of files still to download. A selected file that is not downloaded is
        /// added directly; anything else is walked, and each file found is checked again with
        /// Utility.IsFileDownloaded. Every queued file gets upload status cleared and ToUpload
        /// false so it counts as a download entry, then the list replaces StatusView's list and the
        /// view opens.
        /// </summary>
        private void Download_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var items = mainListView.SelectedItems;
                if (items != null && items.Count > 0)
                {
                    ObservableCollection<FileSharingPolicyModel> list = new ObservableCollection<FileSharingPolicyModel>();
                    //Check exist if exist dont add to list
                    for (int i = 0; i < items.Count; i++)
                    {
                        var selectedItem = items[i] as FileSharingPolicyModel;
                        if (selectedItem != null)
                        {
                            if (selectedItem.isFile && !selectedItem.isFileDownloaded)
                            {
                                //while selecting file itself if isFiledownloaded then proceed                                
                                //you're directly selecting files , here isFile property will be checked so that folders can be avoided
                                selectedItem.UpdateUploadStatus(false, false);
                                selectedItem.ToUpload = false;
                                list.Add(selectedItem);
                            }
                            else
                            {
                                //You're selecting folders. So select only "Undownloaded" folders.
                                List<FileSharingPolicyModel> data = null;
                                var fileList = GetFilesFromFolderToDownload(selectedItem, data);
                                for (int j = 0; j < fileList.Count; j++)
                                {
                                    if (!Utility.IsFileDownloaded(fileList[j]))
                                    {
                                        fileList[j].UpdateUploadStatus(false, false);
                                        fileList[j].ToUpload = false;
                                        //if not downloaded add to the list this will shown in the status list so mark as false and set fileProgressStatus = ""
                                        list.Add(fileList[j]);
                                    }
                                }
                            }
                        }
                    }
                    // An empty list means every selected file is already local, so a toast is
                    // shown and the status view stays closed.
                    if (list.Count > 0)
                    {
                        StatusView.UploadDownloadlist = list;
                        StatusView.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        Utility.ShowToast("No new files to download");
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
            }
        }
        /// <summary>
        /// Same walk as the delete helper, but it collects files whose isFileDownloaded is false.
        /// </summary>
        private List<FileSharingPolicyModel> GetFilesFromFolderToDownload(FileSharingPolicyModel folder, List<FileSharingPolicyModel> data)
        {
            if (data == null)
                data = new List<FileSharingPolicyModel>();
            try
            {
                if (folder != null && folder.subItemsJsonArray != null && folder.subItemsJsonArray.Count != 0)
                {
                    var subItemsUnFiltered = folder.subItemsJsonArray;

                    if (subItemsUnFiltered != null)
                    {
                        for (int i = 0; i < subItemsUnFiltered.Count; i++)
                        {
                            var subItem = subItemsUnFiltered[i];
                            if (subItem.isFile)
                            {
                                if (!subItem.isFileDownloaded)
                                {
                                    //file is not downloaded now add to download list
                                    data.Add(subItem);
                                }
                            }
                            else
                            {
                                GetFilesFromFolderToDownload(subItem, data);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //ignore proceed with donwloading
            }
            return data;
        }
        #endregion

        #region Check Delete button visibility
        private void CheckDeleteButton()
        {
            if (mainListView.SelectedItems != null && mainListView.SelectedItems.Count > 0)
            {
                DeleteButtonBlock.Opacity = 1;
                DeleteButtonBlock.IsHitTestVisible = true;
            }
            else
            {
                DeleteButtonBlock.Opacity = .7;
                DeleteButtonBlock.IsHitTestVisible = false;
            }
        }
        #endregion

        #region Update Folder Path
        /// <summary>
        /// Shows "Root Directory" alone when Utility.GetFileDirectory returns blank, otherwise
        /// appends "&gt;" and the formatted path; for example, "docs" gives "Root
        /// Directory&gt;docs". NixSettings and CurrentModel must both be set.
        /// </summary>
        private void UpdateFolderPath()
        {
            var rootPath = "Root Directory";
            string formatedPath = Utility.GetFileDirectory(CurrentModel.s3BaseUrl, NixSettings);
            if (string.IsNullOrWhiteSpace(formatedPath))
            {
                FolderPath.Text = rootPath;
            }
            else
            {
                FolderPath.Text = rootPath + $">{formatedPath}";
            }
        }
        #endregion

        #region Upload Click
        /// <summary>
        /// The new file's s3BaseUrl is the folder's s3BaseUrl with the file name appended as is,
        /// and its GUID is the Base64 of that string. So the same name in the same folder always
        /// gives the same GUID, which the duplicate check relies on. For example, folder
        /// "x/DEV1/docs/" and "a.txt" give "x/DEV1/docs/a.txt".
        /// </summary>
        private void Upload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                if (dialog.ShowDialog() == true && dialog != null && !string.IsNullOrWhiteSpace(dialog.FileName))
                {
                    var fileInfo = new FileInfo(dialog.FileName);
                    FileSharingPolicyModel fileModel = new FileSharingPolicyModel();

                    var uploadFile = CurrentModel.s3BaseUrl + fileInfo.Name;
                    fileModel.fileExtension = fileInfo.Extension.Trim('.');
                    fileModel.fileSource = fileInfo.FullName;
                    fileModel.fileName = fileInfo.Name;
                    // Convert.ToInt32 throws OverflowException for files larger than
                    // Int32.MaxValue bytes; the catch logs it and nothing is added.
                    fileModel.fileSize = Convert.ToInt32(fileInfo.Length);
                    fileModel.GUID = Utility.ToBase64(uploadFile);
                    fileModel.s3BaseUrl = uploadFile;
                    fileModel.isFile = true;

                    //to upload we need to check whether its toUpload entity, in download entities toUpload = false, in upload entities true
                    fileModel.ToUpload = true;


                    bool isAvailable = false;
                    for (int i = 0; i < currentModel.subItemsJsonArray.Count; i++)
                    {
                        var item = currentModel.subItemsJsonArray[i];
                        // A duplicate needs both GUID and extension to match an item already in
                        // the folder.
                        if (item.GUID == fileModel.GUID && item.fileExtension == fileModel.fileExtension)
                        {
                            isAvailable = true;
                        }
                    }

                    if (!isAvailable)
                    {
                        // Added to the shown folder at once so the upload appears as a row;
                        // StatusView_RemoveFileInMainList takes it out again when StatusView
                        // raises its event.
                        CurrentModel.subItemsJsonArray.Add(fileModel);

                        ObservableCollection<FileSharingPolicyModel> list = new ObservableCollection<FileSharingPolicyModel>();
                        list.Add(fileModel);

                        // Subscribed once, however many files are uploaded.
                        StatusView.RemoveFileInMainListEvent -= StatusView_RemoveFileInMainList;
                        StatusView.RemoveFileInMainListEvent += StatusView_RemoveFileInMainList;

                        // The status list is replaced by a new list holding only this file.
                        StatusView.UploadDownloadlist = list;
                        StatusView.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        MessageBox.Show(ApplicationConstants.FilePresentMsg + "\"" + fileModel.fileName + "\"", ApplicationConstants.UploadErrorMsg, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
            }
        }

        /// <summary>
        /// sender is the model StatusView reports; it is found again by GUID in MainModel and
        /// removed from the shown folder's items. If the lookup returns null, Remove finds nothing
        /// and the list is unchanged.
        /// </summary>
        private void StatusView_RemoveFileInMainList(object sender, EventArgs e)
        {
            var model = Utility.FindFileSharingModel((sender as FileSharingPolicyModel).GUID, MainModel);
            CurrentModel.subItemsJsonArray.Remove(model);
        }
        #endregion

        #region MouseDown
        /// <summary>
        /// A mouse down on the element wired to this handler clears any selection, which through
        /// ListItemSelectionChanged disables download and delete again.
        /// </summary>
        private void Mouse_Down(object sender, MouseButtonEventArgs e)
        {
            if (mainListView != null && mainListView.SelectedItems != null && mainListView.SelectedItems.Count > 0)
                mainListView.UnselectAll();
        }
        #endregion
    }
}
