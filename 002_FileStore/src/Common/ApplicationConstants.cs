/*
 * Holds the shared strings and a default folder for the file store. These are storage and settings
 * file names, path templates, a service endpoint name, and status and dialog texts, along with
 * NixSettings, a plain settings holder for a server path, device and customer identifiers and an
 * HTTPS flag. Callers pass the templates to string.Format. The model's status text reads the
 * progress strings from here.
 */
namespace FileStore.Common
{
    using System;
    using System.IO;

    public class ApplicationConstants
    {
        public const string FileStoreFileName = "File_Store.txt";
        /// <summary>
        /// The shared-folder template takes one argument, which fills the leading segment before
        /// "/File Store/Shared/".
        /// </summary>
        public const string SharedString = "{0}/File Store/Shared/";
        /// <summary>
        /// The home-folder template takes two arguments: the same leading segment, and a second
        /// value that becomes the folder name under Users.
        /// </summary>
        public const string HomeString = "{0}/File Store/Users/{1}/";
        public const string devServiceURL = "deviceservices.ashx";
        public const string NixServerSettings = "NixServerSettings.txt";

        /// <summary>
        /// The single-file prompt takes two arguments, the file name and its size, each on its own
        /// line.
        /// </summary>
        public const string SingleFileDelMsg = "Are you sure you want to delete this file ?\n{0} \nSize : {1}";
        public const string MultipleFileDelMsg = "Are you sure you want to delete {0} downloaded files?";
        public const string FileNotFound = "No downloaded file found to delete";
        public const string FilesNotFound = "No downloaded files found to delete";
        public const string Downloading = "Downloading..";
        public const string WaitingForNetwork = "Waiting For Network..";
        public const string Waiting = "Waiting..";
        public const string Uploading = "Uploading..";
        public const string FilePresentMsg = "The destination already has a file named ";
        public const string UploadErrorMsg = "Can't upload this File";
        /// <summary>
        /// This is computed once when the type is first used, by joining the machine-wide
        /// application data folder with the relative segment shown.
        /// </summary>
        public static string DefaultFolderPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),"selriRen\\FileStore");
    }

    public class NixSettings
    {
        public string ServerPath { get; set; }

        public string DeviceEntityStatus { get; set; }

        public string DeviceID { get; set; }

        public string DeviceUserID { get; set; }

        public string CustomerID { get; set; }

        public string DeviceName { get; set; }
        public bool UseHttps { get; set; }
    }
}
