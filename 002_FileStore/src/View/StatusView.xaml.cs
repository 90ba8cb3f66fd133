/*
 * Shows a queue of file transfers and works through it one item at a time. DequeueItem takes the
 * first item of UploadDownloadlist and asks the server, through DownloadManager, for a transfer
 * URL. StartUpload then PUTs the local file with a WebClient, or StartDownload fetches it with a
 * ranged GET into the store folder, appending to any partial file. Completion removes the item,
 * updates it and dequeues the next, so the list's first item stays the one in progress and gets
 * the progress updates. CurrentItem, CurrentUrl, webClient and httpWebRequest hold the running
 * transfer so that the cancel, retry and network handlers can stop or restart it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using FileStore.Common;
using FileStore.Enum;
using System.IO;
using FileStore.Model;
using FileStore.Support;

namespace FileStore.View
{
    /// <summary>
    /// Interaction logic for StatusView.xaml
    /// </summary>
    public partial class StatusView : UserControl
    {
        public StatusView()
        {
            InitializeComponent();
   
            // Each time the control is shown the queue is rebuilt, and if nothing was listed yet
            // it is started.
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(StatusView_IsVisibleChanged);
            // Subscribes to a process-wide event, so network changes pause and resume transfers
            // even while the control is hidden.
            NetworkChange.NetworkAvailabilityChanged += NetworkChangedCallback;
        }

        private void StatusView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Rows already shown come first, then file items from UploadDownloadlist not yet
            // present; folder items are dropped. Example: the view shows A and the list holds A,
            // file B and folder F, giving A, B. Because the view was not empty, nothing new is
            // started.
            if (this.IsVisible)
            {
                ObservableCollection<FileSharingPolicyModel> currentDisplayedItems = new ObservableCollection<FileSharingPolicyModel>();
                ObservableCollection<FileSharingPolicyModel> currentItemsInDownloadPage = downloadListView.ItemsSource as ObservableCollection<FileSharingPolicyModel>;
                if(currentItemsInDownloadPage != null && currentItemsInDownloadPage.Count > 0)
                {
                    foreach(FileSharingPolicyModel file in currentItemsInDownloadPage)
                    {
                        currentDisplayedItems.Add(file);
                    }
                }

                //Update the Model which will hold both uploads and downloads
                if (UploadDownloadlist != null && UploadDownloadlist.Count > 0)
                {
                    //For Newly Created Items Add them to the upload list
                    foreach (FileSharingPolicyModel file in UploadDownloadlist)
                    {
                        if (file.isFile)
                        {
                            if (currentDisplayedItems.Where(x => x == file).FirstOrDefault() == null)
                            {
                                currentDisplayedItems.Add(file);                             
                            }
                        }
                    }                    
                }

                // From here the property refers to the new collection, so a list the owner
                // assigned earlier no longer sees removals made by this control.
                UploadDownloadlist = currentDisplayedItems;
                downloadListView.ItemsSource = UploadDownloadlist;   
             
                // Only an empty view starts the queue, so showing the control again in the middle
                // of a transfer does not start a second one.
                if (currentItemsInDownloadPage == null || currentItemsInDownloadPage.Count == 0)
                {
                    if (IsInternetAvailable())
                    {
                        DequeueItem();
                    }
                    else
                    {
                        // While offline the items are only flagged; NetworkChangedCallback starts
                        // the queue once the network returns and no item is current.
                        if (UploadDownloadlist != null)
                        {
                            for (int i = 0; i < UploadDownloadlist.Count; i++)
                            {
                                UploadDownloadlist[i].SetNetworkAvailability(false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Expects UploadDownloadlist to be set. The item stays in the list until it finishes.
        /// CurrentItem is read when the server replies, not captured here. A blank reply leaves the
        /// item current with no transfer running.
        /// </summary>
        private void DequeueItem()
        {
           if(UploadDownloadlist.Any())
            {
                CurrentItem = UploadDownloadlist.FirstOrDefault();
                // ToUpload picks which request XML is built; both kinds send the item's s3BaseUrl.
                if (CurrentItem.ToUpload)
                {
                    DownloadManager.SendRequest(XmlUtility.GetEFSSFileUploadXml(CurrentItem.s3BaseUrl, CurrentItem.fileSize.ToString()),
                        (ReceivedS3UploadUrl) =>
                         {
                             if (!string.IsNullOrWhiteSpace(ReceivedS3UploadUrl))
                             {
                                 // Saved so that Retry_Click and NetworkChangedCallback can
                                 // restart the transfer without a new server request.
                                 CurrentUrl = ReceivedS3UploadUrl;
                                 StartUpload(ReceivedS3UploadUrl, CurrentItem);
                             }
                         });
                }
                else
                {
                    DownloadManager.SendRequest(XmlUtility.GetEFSSFileDowloadXml(CurrentItem.s3BaseUrl),
                        (ReceivedS3DownloadUrl) =>
                        {
                            // Runs on the thread that finished the server request, so
                            // StartDownload's blocking loop runs there too. DownloadComplete moves
                            // the follow-up work back to the UI thread.
                            if (!string.IsNullOrWhiteSpace(ReceivedS3DownloadUrl))
                            {
                                CurrentUrl = ReceivedS3DownloadUrl;
                                StartDownload(CurrentUrl, CurrentItem);
                            }
                        });
                }
            }
        }

        /// <summary>
        /// Skips blank URLs and the two marker strings the server can send in place of a URL. Each
        /// call builds a new WebClient whose completion and progress go to UploadCompleteCallback
        /// and UploadProgressChanged. UpdateUploadStatus is called with false once the send starts
        /// and with true if setup throws.
        /// </summary>
        private void StartUpload(string url, FileSharingPolicyModel SelectedItem)
        {
            if(!string.IsNullOrWhiteSpace(url) && !url.Equals("Size_Limit_Exceeded") && !url.Equals("S3_Not_Supported")) {
                try
                {               
                     webClient = new WebClient();
                     Uri serverUri = new Uri(url);


                    // The whole file is read into memory before sending. A missing or locked file
                    // ends in the catch below, which marks the upload as failed.
                    byte[] bytes = System.IO.File.ReadAllBytes(CurrentItem.fileSource);
                    webClient.UploadDataCompleted += UploadCompleteCallback;
                    webClient.UploadProgressChanged += UploadProgressChanged;

                    // Returns at once while the PUT of the in-memory bytes runs in the background.
                    webClient.UploadDataAsync(serverUri, "PUT", bytes);
                    SelectedItem.UpdateUploadStatus(false, true);
                }
                catch (Exception ex)
                {
                    Utility.LogException(ex);
                    SelectedItem.UpdateUploadStatus(true, true);
                }
            }
        }

        /// <summary>
        /// Downloads synchronously on the calling thread, resuming from whatever is already in the
        /// target file. OpenWrite keeps the existing bytes, AddRange asks the server for the rest
        /// and Seek appends. Example: 3000 bytes on disk of a 10000-byte file sends Range
        /// bytes=3000-, and progress is reported as 4024, 5048 and so on up to 10000, because
        /// _readCount starts at the length already on disk.
        /// </summary>
        private void StartDownload(string url, FileSharingPolicyModel SelectedItem)
        {
            Utility.LogMessage("++StartDownload");
            // Same naming as the copy in UploadCompleteCallback: GUID "a1" with extension "pdf"
            // becomes DefaultFolderPath\a1.pdf.
            string destinationFilePath = ApplicationConstants.DefaultFolderPath + "\\" + SelectedItem.GUID + "." + SelectedItem.fileExtension;
            FileStream _fs = null;
            Stream stream = null;
            
            try
            {
                using (_fs = System.IO.File.OpenWrite(destinationFilePath))
                {
                    long _readCount = _fs.Length;
                    httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                    httpWebRequest.Method = "GET";
                    httpWebRequest.AddRange(_readCount);
                    
                    _fs.Seek(_fs.Length, SeekOrigin.Begin);
                    // The request is kept in httpWebRequest so StopDownload can Abort it, which
                    // makes the pending read throw into the catch below.
                    using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                    {
                        byte[] readBytes = new byte[1024];

                        using (stream = httpWebResponse.GetResponseStream())
                        {
                            int bytesRead = stream.Read(readBytes, 0, readBytes.Length);
                            // The item is marked as downloading only after the first chunk has
                            // been read.
                            SelectedItem.UpdateDownloadStatus(true);

                            while (bytesRead > 0)
                            {
                                _fs.Write(readBytes, 0, bytesRead);
                                _readCount += bytesRead;

                                bytesRead = stream.Read(readBytes, 0, readBytes.Length);
                                this.UpdateProgress(_readCount, SelectedItem.fileSize);
                            }
                        }
                        //Download Completed
                        DownloadComplete();

                    }
                }
            }
            catch (Exception ex)
            {
                // The using block has already closed the file here, so it can be deleted.
                // CancelClick sets IsDownloadCancled before aborting, which discards the partial
                // file; a network-loss abort leaves it in place for a ranged resume.
                if(SelectedItem.IsDownloadCancled)
                {
                    System.IO.File.Delete(destinationFilePath);
                }
                
                Utility.LogException(ex);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }

                // The using block has already closed the file unless it failed to open.
                if (_fs != null && _fs.CanWrite)
                {
                    _fs.Flush();
                    _fs.Close();
                    _fs.Dispose();
                }
            }

            Utility.LogMessage("--StartDownload");
        }

        /// <summary>
        /// Bytes sent and the total go to the first queued item, which is the one uploading.
        /// </summary>
        private void UploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            try
            {
                this.UpdateProgress(e.BytesSent, e.TotalBytesToSend);
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
            }
        }

        /// <summary>
        /// On success the item leaves the queue, its source file is copied over any same-named file
        /// in the store folder, and the next item starts. An error leaves the item as CurrentItem,
        /// marked failed, for Retry_Click. A cancelled upload, from CancelClick or network loss,
        /// changes nothing here.
        /// </summary>
        void UploadCompleteCallback(object sender, UploadDataCompletedEventArgs e)
        {
            try
            {
                if (!e.Cancelled && e.Error == null)
                {
                    //Send the Item To Sync;
                    if (CurrentItem != null)
                    {
                        UploadDownloadlist.Remove(CurrentItem);                        
                        //copy the uploaded file to Nix Store Folder
                        string destinationFilePath = ApplicationConstants.DefaultFolderPath + "\\" + CurrentItem.GUID + "." + CurrentItem.fileExtension;
                        System.IO.File.Copy(CurrentItem.fileSource, destinationFilePath, true);
                        CurrentItem.Update(FileUpdateType.DOWNLOADSTATUS);
                        CurrentItem = null;
                        DequeueItem();
                    }
                }
                else if (e.Error != null && !e.Cancelled)
                {
                    CurrentItem.UpdateUploadStatus(true, true);
                }
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
            }
        }

        /// <summary>
        /// Updates the first list item rather than CurrentItem; the two are the same while the
        /// queue runs in order. Both values are absolute byte counts.
        /// </summary>
        private void UpdateProgress(double bytesDownloaded, double totalBytes)
        {
            try
            {
                FileSharingPolicyModel SelectedItem = UploadDownloadlist.FirstOrDefault();
                if (SelectedItem != null)
                {
                    SelectedItem.UpdateFileSize(bytesDownloaded, totalBytes);
                }
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
            }
        }

        /// <summary>
        /// StartDownload runs off the UI thread, so the bound collection is changed and the next
        /// item started through the Dispatcher.
        /// </summary>
        private void DownloadComplete()
        {
            try
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (CurrentItem != null)
                    {
                        UploadDownloadlist.Remove(CurrentItem);
                        CurrentItem.Update(FileUpdateType.DOWNLOADSTATUS);
                        CurrentItem = null;                       
                        DequeueItem();
                    }
                }));
            }
            catch(Exception ex)
            {
                Utility.LogException(ex);
            }
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The clicked element's DataContext is the row's model. For an upload the owner is told
        /// through RemoveFileInMainListEvent, with the item as sender. Cancelling the running item
        /// stops its transfer, with the cancel flag set for downloads so the partial file is
        /// deleted. Its size display is then reset with -1 values, it is removed and the next item
        /// starts. Any other item is only removed.
        /// </summary>
        private void CancelClick(object sender, RoutedEventArgs e)
        {
            object senderItem = ((dynamic)e.OriginalSource).DataContext;
            FileSharingPolicyModel SelectedItem = senderItem as FileSharingPolicyModel;
            if (SelectedItem != null && UploadDownloadlist != null && UploadDownloadlist.Count > 0)
            {
                if (SelectedItem.ToUpload && RemoveFileInMainListEvent != null)
                {
                    RemoveFileInMainListEvent(SelectedItem, null);
                }

                if (CurrentItem == SelectedItem)
                {
                   if(SelectedItem.ToUpload)
                    {
                        StopUpload();
                    }
                   else
                    {
                        StopDownload(true);
                    }
                    
                    SelectedItem.UpdateFileSize(-1,-1);
                    UploadDownloadlist.Remove(SelectedItem);

                    System.Threading.Thread.Sleep(500);
                    DequeueItem();
                }
                else
                {
                    UploadDownloadlist.Remove(SelectedItem);
                }
            }
        }

        /// <summary>
        /// CancelAsync ends the upload with Cancelled set, which UploadCompleteCallback leaves
        /// alone.
        /// </summary>
        private void StopUpload()
        {
           if(webClient != null)
            {
                webClient.CancelAsync();
            }
        }        

        /// <summary>
        /// Set by the owner and replaced by StatusView_IsVisibleChanged, which also makes it the
        /// list view's ItemsSource.
        /// </summary>
        internal ObservableCollection<FileSharingPolicyModel> UploadDownloadlist
        {
            get;
            set;
        }

        /// <summary>
        /// Null when no transfer is running. NetworkChangedCallback uses this to choose between
        /// starting the queue and restarting the current item.
        /// </summary>
        private FileSharingPolicyModel CurrentItem { get; set; }

        private string CurrentUrl { get; set; }

        /// <summary>
        /// Request of the running download, kept only so that StopDownload can abort it.
        /// </summary>
        private HttpWebRequest httpWebRequest { get; set; }

        private WebClient webClient
        {
            get;
            set;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event EventHandler RemoveFileInMainListEvent;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When the network returns, an idle queue starts its next item. A busy one calls
        /// StartUpload or StartDownload again with the saved link; a download resumes from the bytes
        /// already on disk. On loss the upload is cancelled and the download is aborted without the
        /// cancel flag, so the partial file is kept.
        /// </summary>
        public void NetworkChangedCallback(object sender, EventArgs e)
        {
            try {
                Utility.LogMessage("++NetworkChanged Callback");
                if (UploadDownloadlist != null)
                {
                    // A ping, so the handler can block for up to the ping timeout before flagging
                    // each item.
                    bool isAvailable = IsInternetAvailable();
                    //update network status flag
                    for (int i = 0; i < UploadDownloadlist.Count; i++)
                    {
                        UploadDownloadlist[i].SetNetworkAvailability(isAvailable);
                    }

                    //Call the Call Back method                    
                    if (isAvailable)
                    {
                        Utility.LogMessage("Internet is Available Resuming Download");
                        if (CurrentItem == null)
                        {
                            DequeueItem();
                        }
                        else if (!string.IsNullOrWhiteSpace(CurrentUrl))
                        {
                            // Restarts with the saved URL and no new server request; an upload
                            // sends the whole file again.
                            if (CurrentItem.ToUpload)
                                StartUpload(CurrentUrl, CurrentItem);
                            else
                                StartDownload(CurrentUrl, CurrentItem);
                        }
                    }
                    else
                    {
                        // The cancel flag is false, so StartDownload's catch keeps the partial
                        // file.
                        StopDownload(false);
                        StopUpload();
                        Utility.LogMessage("Internet is not Available");
                    }
                }
            }
            catch(Exception ex)
            {
                Utility.LogException(ex);
            }

            Utility.LogMessage("--NetworkChanged Callback");
        }

        /// <summary>
        /// Availability here means a single ping to a fixed public host succeeds within 1000 ms. A
        /// name-resolution failure or any other exception counts as offline. The caller is blocked
        /// for up to that timeout.
        /// </summary>
        public bool IsInternetAvailable()
        {
            Utility.LogMessage("++IsInternetAvailable");
            bool isConnected = false;
            try
            {
                Ping pingSender = new Ping();
                String host = "google.com";
                byte[] buffer = new byte[32];
                int timeout = 1000;
                PingOptions pingOptions = new PingOptions();
                PingReply reply = pingSender.Send(host, timeout, buffer, pingOptions);
                if (reply.Status == IPStatus.Success)
                {
                    isConnected = true;
                }
            }
            catch(Exception ex)
            {
                Utility.LogException(ex);
            }

            Utility.LogMessage("--IsInternetAvailable");
            return isConnected;
        }

        /// <summary>
        /// Acts only when an item is current and the ping succeeds, and reuses the saved URL
        /// instead of asking the server again.
        /// </summary>
        private void Retry_Click(object sender, RoutedEventArgs e)
        {
            if(CurrentItem != null && IsInternetAvailable())
            {
                StartUpload(CurrentUrl, CurrentItem);
            }
        }

        /// <summary>
        /// The flag is set before Abort so that StartDownload's catch, reached through the abort,
        /// reads the right value: true deletes the partial file, false keeps it.
        /// </summary>
        private void StopDownload(bool downloadCancled)
        {
            if(httpWebRequest != null && CurrentItem != null)
            {
                CurrentItem.IsDownloadCancled = downloadCancled;
                httpWebRequest.Abort();
            }
        }
    }
}
