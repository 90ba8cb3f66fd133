/*
 * Represents one shared file or folder, with its children in a nested list. It is filled from
 * JSON: the identifying fields are serialized, while transient UI state is marked JsonIgnore. The
 * rest of the app pushes progress, network and transfer flags in through the Update and Set
 * methods. Each of those raises PropertyChanged for the computed properties that depend on it, so
 * bound views re-read status text, size text and visibilities. The computed getters hold no cached
 * values and recompute on every read.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FileStore.Common;
using FileStore.Enum;
using Newtonsoft.Json;

namespace FileStore.Model
{
    [Serializable]
    [Obfuscation(Exclude = true)]
    public class FileSharingPolicyModel : NotifyPropertyChanged
    {
        [JsonIgnore]
        private Visibility statusMsgVisibility;

        [JsonIgnore]
        private Visibility retryButtonVisibility = Visibility.Hidden;

        /// <summary>
        /// A value of -1 for both byte counts means no transfer progress has been reported yet.
        /// FileSizeStr relies on this to show the stored size instead of progress.
        /// </summary>
        public FileSharingPolicyModel()
        {
            TotalBytes = -1;
            BytesDownloaded = -1;
            IsNetworkAvailable = true;
        }

        public string id { get; set; }
        public string fileName { get; set; }
        public int fileSize { get; set; }
        public string GUID { get; set; }
        public string fileExtension { get; set; }
        /// <summary>
        /// Child files and folders use the same model, which forms a tree.
        /// </summary>
        public ObservableCollection<FileSharingPolicyModel> subItemsJsonArray { get; set; }
        public string s3BaseUrl { get; set; }
        public bool isRecursive { get; set; }
        public bool isFile { get; set; }

        [JsonIgnore]
        public ImageSource Icon
        {
            // A new image is created on every read, chosen by isFile between the file and folder
            // icons at relative paths.
            get
            {
                if (isFile)
                {
                    return new BitmapImage(new System.Uri("\\Images\\file_icon.png",
                                                          System.UriKind.Relative));
                }
                return new BitmapImage(new System.Uri("\\Images\\folder_icon.png",
                                                      System.UriKind.Relative));
            }
        }

        [JsonIgnore]
        public bool isFileDownloaded
        {
            get { return Utility.IsFileDownloaded(this); }
        }

        [JsonIgnore]
        public Visibility DownloadIconVisibility
        {
            get
            {
                if (!isFileDownloaded)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        [JsonIgnore]
        public int DownloadProgress
        {
            get
            {
                int downloadProgress = 0;
                // Both counts must be reported, and the total above zero, before a percentage is
                // computed; otherwise it stays 0.
                if (BytesDownloaded != -1 && TotalBytes > 0)
                {
                    // The counts are doubles, so the division keeps its fraction. For example, 512
                    // of 2048 bytes gives 0.25 * 100 = 25, and 700 of 2048 gives 34.18, truncated
                    // to 34.
                    downloadProgress = (int)System.Math.Truncate(BytesDownloaded / TotalBytes * 100);
                }
                return downloadProgress;
            }
            set { }
        }

        [JsonIgnore]
        public string StatusMsg
        {
            get
            {
                // Priority order: no network gives "Waiting For Network..", then Downloading wins
                // over Uploading, and with neither flag set the text stays "Waiting..".
                string statusMsg = ApplicationConstants.Waiting;

                if (IsNetworkAvailable)
                {
                    if (Downloading)
                    {
                        statusMsg = ApplicationConstants.Downloading;
                    }
                    else if (Uploading)
                    {
                        statusMsg = ApplicationConstants.Uploading;
                    }
                }
                else
                {
                    statusMsg = ApplicationConstants.WaitingForNetwork;
                }
                return statusMsg;
            }
        }

        [JsonIgnore]
        public string FileSizeStr
        {
            get
            {
                string fileSize = string.Empty;
                // Both counts still hold the constructor's -1 only before any UpdateFileSize call;
                // the size then comes from the serialized fileSize.
                if (TotalBytes == -1 && BytesDownloaded == -1)
                {
                    fileSize = string.Format("Size : {0} ", Utility.GetSize(this.fileSize));
                }
                else
                {
                    // After UpdateFileSize(512, 2048) this reads as the formatted 512 over the
                    // formatted 2048, followed by "(25%)".
                    fileSize = string.Format("{0}/{1} ({2}%)", Utility.GetSize(BytesDownloaded),
                                             Utility.GetSize(TotalBytes), DownloadProgress);
                }
                return fileSize;
            }
        }

        [JsonIgnore]
        public double BytesDownloaded { get; set; }

        [JsonIgnore]
        public double TotalBytes { get; set; }

        [JsonIgnore]
        public bool Downloading { get; set; }

        [JsonIgnore]
        public bool Uploading { get; set; }

        [JsonIgnore]
        public bool ToUpload { get; set; }

        [JsonIgnore]
        public string fileSource { get; set; }

        /// <summary>
        /// Neither byte property raises change notifications itself, so this method sets both and
        /// then notifies the two properties derived from them.
        /// </summary>
        public void UpdateFileSize(double bytesDownloaded, double totalBytes)
        {
            BytesDownloaded = bytesDownloaded;
            TotalBytes = totalBytes;
            OnPropertyChanged("FileSizeStr");
            OnPropertyChanged("DownloadProgress");
        }

        /// <summary>
        /// Starting or ending a download shows the status line and hides the retry button before
        /// the status text is refreshed.
        /// </summary>
        public void UpdateDownloadStatus(bool downloading)
        {
            this.Downloading = downloading;
            StatusMsgVisibility = Visibility.Visible;
            RetryButtonVisibility = Visibility.Hidden;
            OnPropertyChanged("StatusMsg");
        }

        /// <summary>
        /// The retry button and the status line are shown one at a time: offering retry hides the
        /// status text, and otherwise the status text is shown.
        /// </summary>
        public void UpdateUploadStatus(bool showRetryOption, bool isUploading = false)
        {
            this.Uploading = isUploading;
            RetryButtonVisibility = showRetryOption ? Visibility.Visible : Visibility.Hidden;
            StatusMsgVisibility = showRetryOption ? Visibility.Hidden : Visibility.Visible;
            OnPropertyChanged("StatusMsg");
        }

        /// <summary>
        /// isFileDownloaded is recomputed on every read, so bindings refresh only when this is
        /// called with DOWNLOADSTATUS.
        /// </summary>
        public void Update(FileUpdateType type)
        {
            if (type == FileUpdateType.DOWNLOADSTATUS)
            {
                OnPropertyChanged("isFileDownloaded");
                OnPropertyChanged("DownloadIconVisibility");
            }
        }

        [JsonIgnore]
        private bool IsNetworkAvailable { get; set; }

        /// <summary>
        /// StatusMsg reads this private flag, so changes must go through this method for bound
        /// views to see the new text.
        /// </summary>
        public void SetNetworkAvailability(bool isAvailable)
        {
            IsNetworkAvailable = isAvailable;
            OnPropertyChanged("StatusMsg");
        }

        /// <summary>
        /// These setters notify on every assignment, even when the value is unchanged.
        /// </summary>
        [JsonIgnore]
        public Visibility RetryButtonVisibility
        {
            get { return retryButtonVisibility; }
            set
            {
                retryButtonVisibility = value;
                OnPropertyChanged("RetryButtonVisibility");
            }
        }

        [JsonIgnore]
        public Visibility StatusMsgVisibility
        {
            get { return statusMsgVisibility; }
            set
            {
                statusMsgVisibility = value;
                OnPropertyChanged("StatusMsgVisibility");
            }
        }

        [JsonIgnore]
        public bool IsDownloadCancled { get; set; }
    }

    /// <summary>
    /// A smaller settings holder with only the server path and the device, user and customer
    /// identifiers, without NixSettings' name, entity status and HTTPS fields.
    /// </summary>
    public class NixServerSettings
    {
        public string ServerPath { get; set; }
        public string DeviceID { get; set; }
        public string DeviceUserID { get; set; }
        public string CustomerID { get; set; }
    }
}
