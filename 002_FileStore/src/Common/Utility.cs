/*
 * Keeps the local file-store tree of FileSharingPolicyModel items in step with server data and the
 * local cache folder. JSON text, either from the caller or from the cached store file, is parsed
 * into a root model whose child list can be given Shared and Home folder entries. Those entries
 * are found by GUIDs that are Base64 of paths built from MainWindow.NixSettings, so that object
 * must be set before any GUID, Home or Shared helper runs. Trees are then searched, merged,
 * flattened into the static dictionary, or walked to collect recursive S3 base URLs for sync
 * requests. DomView flattens XML responses into a path-keyed dictionary that GetKeyValue reads,
 * and ClearFileStore wipes the cache folder when the saved server settings no longer match the
 * current ones.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using FileStore.Model;
using LoggerdotNET;
using MahApps.Metro.Controls;
using FileStore.View;
using System.Text;
using System.Reflection;

namespace FileStore.Common
{
    /// <summary>
    /// Provides utility methods which are usefull for performing File Store operations.
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// Unit suffixes for GetSize, in steps of 1024; the last entry caps the scale, so anything
        /// from 1024 TB up stays in TB.
        /// </summary>
        static string[] Sizes = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// Parses the given string data and returns the ObservableCollection of FileSharingPolicyModel.
        /// </summary>
        /// <param name="jsonData">The json data.</param>
        /// <returns></returns>
        public static ObservableCollection<FileSharingPolicyModel> GetSubJsonArray(string jsonData)
        {
            // Stays null on blank input or when deserialization throws; if the exception comes
            // later, for example while computing the Home GUID, the list already parsed is still
            // returned.
            ObservableCollection<FileSharingPolicyModel> fileSharingItems = null;
            try
            {
                if (!string.IsNullOrWhiteSpace(jsonData))
                {
                    fileSharingItems = JsonConvert.DeserializeObject<ObservableCollection<FileSharingPolicyModel>>(jsonData);
                    string homeId = GetHomeFolderGUID();
                    // Whatever name the server sent for the entry whose GUID matches the Home
                    // GUID, it is shown as Home; only the first match is renamed.
                    var home = fileSharingItems.Where(x => x.GUID == homeId).FirstOrDefault();
                    if (home != null)
                    {
                        home.fileName = "Home";
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return fileSharingItems;
        }

        /// <summary>
        /// Finds the file sharing model by GUID.
        /// </summary>
        /// <param name="GUID">The unique id.</param>
        /// <param name="fileSharingPolicyModel">The file sharing policy model.</param>
        /// <returns></returns>
        public static FileSharingPolicyModel FindFileSharingModel(string GUID, FileSharingPolicyModel fileSharingPolicyModel)
        {
            // A blank GUID means the root itself; otherwise the private overload searches the
            // children depth-first.
            if (string.IsNullOrWhiteSpace(GUID))
            {
                return fileSharingPolicyModel;
            }
            return FindFileSharingModel(GUID, fileSharingPolicyModel.subItemsJsonArray);
        }

        /// <summary>
        /// Gets the file sharing policy model.
        /// </summary>
        /// <param name="includeHomeShared">if set to <c>true</c> [include home shared].</param>
        /// <param name="contents">The data string which should be parsed.</param>
        /// <returns></returns>
        public static FileSharingPolicyModel GetFileSharingPolicyModel(bool includeHomeShared = true, string contents = null)
        {
            FileSharingPolicyModel fileSharingPolicyModel = new FileSharingPolicyModel();
            string fileStoreData = contents;
            // Caller-supplied text wins; the cached store file is read only when contents is
            // blank, and a missing file leaves the data blank.
            if (string.IsNullOrWhiteSpace(fileStoreData))
            {
                string fileStoreFilePath = GetFileStoreFilePath();

                if (File.Exists(fileStoreFilePath))
                {
                    fileStoreData = File.ReadAllText(fileStoreFilePath);
                }
            }
            if (string.IsNullOrWhiteSpace(fileStoreData))
            {
                // Blank data yields an empty list rather than null.
                fileSharingPolicyModel.subItemsJsonArray = new ObservableCollection<FileSharingPolicyModel>();

            }
            else
            {
                // This is null when the text fails to parse.
                fileSharingPolicyModel.subItemsJsonArray = GetSubJsonArray(fileStoreData);
            }
            // When includeHomeShared is false, the list may still be null after a parse failure.
            if (includeHomeShared)
            {
                // Text that failed to parse still gets a list for Shared and Home to go into.
                fileSharingPolicyModel.subItemsJsonArray = fileSharingPolicyModel.subItemsJsonArray ?? new ObservableCollection<FileSharingPolicyModel>();
                // items refers to the same collection as subItemsJsonArray, so the additions below
                // land in the returned model.
                var items = fileSharingPolicyModel.subItemsJsonArray;
                var Share = fileSharingPolicyModel.subItemsJsonArray.Where(x => x.GUID == GetSharedFolderGUID()).FirstOrDefault();
                var Home = fileSharingPolicyModel.subItemsJsonArray.Where(x => x.GUID == GetHomeFolderGUID()).FirstOrDefault();
                // A missing Shared entry is appended before a missing Home entry, so a fresh list
                // ends Shared, Home; existing entries keep their positions.
                if (Share == null)
                {
                    AddSharedDirectory(ref items);
                }
                if (Home == null)
                {
                    AddHomeDirectory(ref items);
                }
            }

            return fileSharingPolicyModel;
        }

        /// <summary>
        /// Serializes the Model to string.
        /// </summary>
        /// <param name="model">The model which should be serialized.</param>
        /// <returns></returns>
        public static string SerializeModel(ObservableCollection<FileSharingPolicyModel> model)
        {
            // Returns null if serialization throws, after logging.
            string output = null;
            try
            {
                output = JsonConvert.SerializeObject(model);
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return output;
        }


        /// <summary>
        /// Writes data to file.
        /// </summary>
        /// <param name="data">The data to be written.</param>
        /// <param name="filePath">The file path.</param>
        internal static void WriteToFile(string data, string filePath)
        {
            try
            {
                // Blank data is not written, so an existing file keeps its content instead of
                // being emptied.
                if (!string.IsNullOrWhiteSpace(data))
                {
                    File.WriteAllText(filePath, data);
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        /// <summary>
        /// //Method will parse the Xml Content into the dictionary, which is then used by business logic to process the response.
        /// </summary>
        /// <param name="ValueArray">The value array.</param>
        /// <param name="ms">The stream data.</param>
        public static void DomView(Dictionary<string, List<string>> ValueArray, MemoryStream ms)
        {
            // Flattens the XML into ValueArray, keyed by the names of the open elements joined
            // with no separator; each key holds its values in document order, so GetKeyValue's
            // index picks the nth occurrence. For <Response><Status>OK</Status><Data/></Response>
            // the result is ResponseStatus → [OK] and ResponseData → [null]. ValueArray belongs to
            // the caller and is only added to.
            try
            {

                // Streams of two bytes or fewer leave ValueArray untouched.
                if (ms.Length <= 2)
                {
                    return;
                }

                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                // Rewinds so reading starts at the beginning, whatever position the caller left
                // the stream at.
                ms.Position = 0;

                XmlReader r = XmlReader.Create(ms);

                // Parse the file and display each of the nodes.
                string nodePath = "";
                string nodeName = "";
                bool blank = false;
                // Length of each currently open element's name, innermost last, so an end tag can
                // strip exactly that name off nodePath.
                List<int> nameLengths = new List<int>();
                while (r.Read())
                {
                    // A self-closing element adds a null under the parent path plus its own name
                    // and never changes nodePath, since it has no end tag.
                    if (r.NodeType == XmlNodeType.Element && r.IsEmptyElement)
                    {
                        nodeName = r.Name;
                        if (!ValueArray.ContainsKey(nodePath + nodeName))
                        {
                            ValueArray[nodePath + nodeName] = new List<string>();
                        }
                        ValueArray[nodePath + nodeName].Add(null);
                    }
                    else
                    {
                        if (r.NodeType == XmlNodeType.Element)
                        {
                            // blank marks an element that was opened but has not yet been given
                            // text; it decides whether the end tag records a null value.
                            blank = true;
                            nodeName = r.Name;
                            nodePath += nodeName;
                            nameLengths.Add(nodeName.Length);
                        }
                        if (r.NodeType == XmlNodeType.Text)
                        {
                            blank = false;
                            // ReadContentAsString leaves the reader on the node after the content,
                            // normally the closing tag. The checks below are separate ifs, not
                            // else-ifs, so the EndElement branch still handles that tag in this
                            // same pass rather than the next Read skipping it.
                            string nodevalue = r.ReadContentAsString();

                            if (!ValueArray.ContainsKey(nodePath))
                            {
                                ValueArray[nodePath] = new List<string>();
                            }
                            ValueArray[nodePath].Add(nodevalue);

                        }
                        if (r.NodeType == XmlNodeType.CDATA)
                        {
                            blank = false;
                            string nodevalue = r.ReadContentAsString();

                            if (!ValueArray.ContainsKey(nodePath))
                            {
                                ValueArray[nodePath] = new List<string>();
                            }
                            ValueArray[nodePath].Add(nodevalue);
                        }
                        if (r.NodeType == XmlNodeType.EndElement)
                        {
                            // An element closed with no text, such as <Note></Note>, records a
                            // null, like the self-closing case.
                            if (blank)
                            {
                                if (!ValueArray.ContainsKey(nodePath))
                                {
                                    ValueArray[nodePath] = new List<string>();
                                }
                                ValueArray[nodePath].Add(null);
                            }
                            // Pops the innermost name: for example, nodePath ResponseStatus with a
                            // last length of 6 becomes Response.
                            nodePath = nodePath.Remove(nodePath.Length - nameLengths[nameLengths.Count - 1], nameLengths[nameLengths.Count - 1]);
                            nameLengths.RemoveAt(nameLengths.Count - 1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        /// <summary>
        /// Method will give the Key Value of the Dom Array.
        /// </summary>
        /// <param name="DOMArray">The dom array.</param>
        /// <param name="key">The dictionary key.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        internal static string GetKeyValue(Dictionary<string, List<string>> DOMArray, string key, int index)
        {
            // Returns null for a missing key, an index past the end, an empty string, or a null
            // stored by DomView for an empty element.
            if (DOMArray.ContainsKey(key) && DOMArray[key].Count > index && DOMArray[key][index] != "")
            {
                return DOMArray[key][index];
            }
            return null;
        }

        /// <summary>
        /// Path will return the file path from the GUID and extension given.
        /// </summary>
        /// <param name="GUID">The unique id.</param>
        /// <param name="extension">The file extension.</param>
        /// <returns></returns>
        internal static string GetFilePath(string GUID, string extension)
        {
            // Cached copies are named GUID.extension inside DefaultFolderPath; IsFileDownloaded
            // builds the same name.
            return ApplicationConstants.DefaultFolderPath + "\\" + GUID + "." + extension;
        }

        /// <summary>
        /// Gets the file store CSV.
        /// </summary>
        /// <param name="mainListItems">The main list items.</param>
        /// <returns></returns>
        internal static string GetFileStoreCSV(ObservableCollection<FileSharingPolicyModel> mainListItems)
        {
            List<string> s3BaseUrls = new List<string>();
            // Collects the URLs depth-first into s3BaseUrls; an empty or null list gives an empty
            // string.
            getAllS3BaseUrls(mainListItems, ref s3BaseUrls);
            // TrimEnd drops trailing commas, such as those left when the last collected URLs are
            // empty.
            return string.Join(",", s3BaseUrls).TrimEnd(',');
        }

        /// <summary>
        /// Gets the file directory.
        /// </summary>
        /// <param name="CurrentS3Url">The current s3 base URL.</param>
        /// <param name="settings">The device settings.</param>
        /// <returns></returns>
        public static string GetFileDirectory(string CurrentS3Url, NixSettings settings)
        {
            string finalurl = CurrentS3Url;
            // Both the URL and DeviceUserID must be non-blank; otherwise the URL is returned
            // unchanged.
            if (!string.IsNullOrWhiteSpace(finalurl) && !string.IsNullOrWhiteSpace(settings.DeviceUserID))
            {
                string replacestring = settings.DeviceUserID;
                // Example with DeviceUserID abc: Cust/File Store/Users/abc/Docs/ becomes Cust>File
                // Store>Users>abc>Docs, then Cust>File Store>Users>Home>Docs, then Users>Home>Docs
                // after the File Store split, then Home>Docs after the Users split.
                finalurl = finalurl.Replace('/', '>').TrimEnd('>');
                // Every occurrence of the user id is replaced, not only the path segment.
                finalurl = finalurl.Replace(replacestring, "Home");
                finalurl = finalurl.Split(new string[] { "File Store" }, StringSplitOptions.None).Last().TrimStart('>');
                finalurl = finalurl.Split(new string[] { "Users" }, StringSplitOptions.None).Last().TrimStart('>');
            }
            return finalurl;
        }

        /// <summary>
        /// Loads the device settings.
        /// </summary>
        /// <returns></returns>
        public static NixSettings LoadNixSettings()
        {
            NixSettings model = null;

            // A missing settings file gives default NixSettings; a load that throws is logged and
            // gives null.
            if (File.Exists(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\NixSettings.settings"))
            {
                try
                {
                    model = ObjectXMLSerializer<NixSettings>.LoadFromDocumentFormat(null, Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\NixSettings.settings", null);
                    // An empty DeviceUserID falls back to DeviceID, which the Home GUID and Home
                    // path then use.
                    if (string.IsNullOrEmpty(model.DeviceUserID))
                    {
                        model.DeviceUserID = model.DeviceID;
                    }

                }
                catch (Exception ex)
                {
                    LogException(ex);
                }
            }
            else
            {
                model = new NixSettings();
            }
            return model;
        }

        /// <summary>
        /// Sets the log path.
        /// </summary>
        public static void SetLogPath()
        {
            try
            {
                string logpath = "C:\\NixFileStore_ServiceLog.txt";
                // The file is created and its stream closed first, so the logger gets an existing
                // path; any failure here is silently ignored.
                if (!System.IO.File.Exists(logpath))
                {
                    File.Create(logpath).Dispose();
                }
                Logger.SetFileStoreLogPath(logpath);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Logs the given message.
        /// </summary>
        /// <param name="msg">The message which should be logged.</param>
        public static void LogMessage(string msg)
        {
            // Every message gets the same prefix, so File Store lines can be told apart in a
            // shared log.
            Logger.LogMessage("File Store : " + msg);
        }

        /// <summary>
        /// Logs the given Exception.
        /// </summary>
        /// <param name="e">The Exception which should be logged.</param>
        public static void LogException(Exception e)
        {
            Logger.LogMessage("Exception in File Store :");
            Logger.LogException(e);

        }

        /// <summary>
        /// Gets the Home folder GUID.
        /// </summary>
        /// <returns></returns>
        public static string GetHomeFolderGUID()
        {
            // The GUID is Base64 of the UTF-8 bytes of the formatted Home path, the same value
            // AddHomeDirectory gives the entry it creates, so lookups by GUID find it;
            // ASCIIEncoding.UTF8 is the inherited Encoding.UTF8.
            var path = string.Format(ApplicationConstants.HomeString, MainWindow.NixSettings.CustomerID, MainWindow.NixSettings.DeviceUserID);
            return Convert.ToBase64String(ASCIIEncoding.UTF8.GetBytes(path));
        }

        /// <summary>
        /// Gets the shared folder GUID.
        /// </summary>
        /// <returns></returns>
        public static string GetSharedFolderGUID()
        {
            // Uses the same scheme as the Home GUID, built from CustomerID only; it matches the
            // GUID set by AddSharedDirectory.
            var path = string.Format(ApplicationConstants.SharedString, MainWindow.NixSettings.CustomerID);
            return Convert.ToBase64String(ASCIIEncoding.UTF8.GetBytes(path));
        }

        /// <summary>
        /// Determines whether file is downloaded or not.
        /// </summary>
        /// <param name="fileModel">The file model.</param>
        /// <returns>
        ///   <c>true</c> if file is dowloaded; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsFileDownloaded(FileSharingPolicyModel fileModel)
        {
            bool downloaded = false;
            var filePath = ApplicationConstants.DefaultFolderPath + "\\" + fileModel.GUID + "." + fileModel.fileExtension;
            if (File.Exists(filePath))
            {
                // Counts as downloaded only when the cached file exists and its byte length equals
                // fileSize, so a partial or changed file reads as not downloaded.
                downloaded = new FileInfo(filePath).Length == fileModel.fileSize;
            }
            return downloaded;
        }

        /// <summary>
        /// Gets the file store file path.
        /// </summary>
        /// <returns></returns>
        public static string GetFileStoreFilePath()
        {
            return Path.Combine(ApplicationConstants.DefaultFolderPath, ApplicationConstants.FileStoreFileName);
        }

        /// <summary>
        /// Merges the data.
        /// </summary>
        /// <param name="mainList">The main item list.</param>
        /// <param name="newData">The new data.</param>
        public static void MergeFolderData(ref ObservableCollection<FileSharingPolicyModel> mainList, ObservableCollection<FileSharingPolicyModel> newData)
        {
            try
            {
                string sharedId = GetSharedFolderGUID();
                string homeId = GetHomeFolderGUID();
                // If newData holds neither Shared nor Home, it is taken as a full replacement of
                // the other items.
                var sharedOrHome = newData.Where(x => x.GUID == sharedId || x.GUID == homeId).FirstOrDefault();
                if (sharedOrHome == null)
                {
                    ObservableCollection<FileSharingPolicyModel> newList = new ObservableCollection<FileSharingPolicyModel>();
                    FileSharingPolicyModel share = mainList.Where(x => x.GUID == sharedId).FirstOrDefault();
                    FileSharingPolicyModel home = mainList.Where(x => x.GUID == homeId).FirstOrDefault();
                    // The result starts with the existing Shared and Home entries, followed by all
                    // of newData; any other old entries are dropped.
                    newList.Add(share);
                    newList.Add(home);
                    foreach (var item in newData)
                    {
                        newList.Add(item);
                    }
                    // Assigning through ref points the caller's variable at the new collection;
                    // anyone still holding the old collection keeps its old content.
                    mainList = newList;
                }
                else
                {
                    // Otherwise items are merged by GUID: a match is replaced at its own index and
                    // a new GUID is appended, so a duplicate GUID later in newData overwrites the
                    // earlier one.
                    for (int j = 0; j < newData.Count; j++)
                    {
                        var data = newData[j];
                        FileSharingPolicyModel existing = mainList.Where(x => x.GUID.Equals(data.GUID)).FirstOrDefault();
                        if (existing == null)
                        {
                            mainList.Add(data);
                        }
                        else
                        {
                            mainList[mainList.IndexOf(existing)] = data;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }
        /// <summary>
        /// Shared across all calls. This class only adds to it, so entries from earlier trees stay,
        /// and a GUID seen first keeps its first model.
        /// </summary>
        public static Dictionary<string, FileSharingPolicyModel> dictionary = new Dictionary<string, FileSharingPolicyModel>();
        /// <summary>
        /// Flattens the tree under fspm, root included, into the static dictionary keyed by GUID,
        /// recursing only into children whose list is not null; fspm itself must have a non-null
        /// subItemsJsonArray or the loop throws.
        /// </summary>
        public static Dictionary<string, FileSharingPolicyModel> GetAllFolderFromCollection(FileSharingPolicyModel fspm)
        {
            try
            {
                if (!dictionary.ContainsKey(fspm.GUID))
                {
                    dictionary.Add(fspm.GUID, fspm);
                }
                foreach (FileSharingPolicyModel f in fspm.subItemsJsonArray)
                {
                    if (f.subItemsJsonArray != null)
                    {
                        if (!dictionary.ContainsKey(f.GUID))
                        {
                            dictionary.Add(f.GUID, f);
                        }
                        // The recursive call finds f already present and goes on to its children.
                        GetAllFolderFromCollection(f);
                    }
                    else
                    {
                        if (!dictionary.ContainsKey(f.GUID))
                        {
                            dictionary.Add(f.GUID, f);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // This call fails; the shared dictionary stays for later calls.
                return null;
            }
            return dictionary;
        }

        /// <summary>
        /// Clears the file store.
        /// </summary>
        public static void ClearFileStore()
        {
            string nixServerSettingspath = Path.Combine(ApplicationConstants.DefaultFolderPath, ApplicationConstants.NixServerSettings);
            // The saved server settings act as a stamp for the cache folder: a mismatch in
            // DeviceID, CustomerID, DeviceUserID or ServerPath, or an unreadable file, wipes the
            // folder.
            if (File.Exists(nixServerSettingspath))
            {
                NixServerSettings nixServerSettings = ParseData(File.ReadAllText(nixServerSettingspath));
                if (nixServerSettings != null)
                {

                    if (nixServerSettings.DeviceID != MainWindow.NixSettings.DeviceID || nixServerSettings.CustomerID != MainWindow.NixSettings.CustomerID || nixServerSettings.DeviceUserID != MainWindow.NixSettings.DeviceUserID || nixServerSettings.ServerPath != MainWindow.NixSettings.ServerPath)
                    {
                        ClearAllFiles();
                    }
                }
                else
                {
                    ClearAllFiles();
                }
            }
            else
            {
                // With no stamp, the folder is kept and only a fresh stamp from the current
                // settings is written.
                string NixServerSetting = GetNixServerSettings();
                LogMessage("NixServerSettings file not present creating new setting" + NixServerSetting);
                File.WriteAllText(Path.Combine(ApplicationConstants.DefaultFolderPath, ApplicationConstants.NixServerSettings), NixServerSetting);
            }
        }

        /// <summary>
        /// Gets the size.
        /// </summary>
        /// <param name="len">The length.</param>
        /// <returns></returns>
        public static string GetSize(double len)
        {
            // Divides by 1024 until the value is below 1024 or the unit is TB; for example, 1536
            // gives 1.5 KB and 500 gives 500 B, with at most two decimals.
            int order = 0;
            while (len >= 1024 && order < Sizes.Length - 1)
            {
                order++;
                len /= 1024;
            }
            return string.Format("{0:0.##} {1}", len, Sizes[order]);
        }

        /// <summary>
        /// To the base64.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public static string ToBase64(string text)
        {
            // Uses the same encoding as the folder GUIDs.
            return Convert.ToBase64String(ASCIIEncoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// Adds the shared directory.
        /// </summary>
        /// <param name="items">The items.</param>
        private static void AddSharedDirectory(ref ObservableCollection<FileSharingPolicyModel> items)
        {
            var path = string.Format(ApplicationConstants.SharedString, MainWindow.NixSettings.CustomerID);
            // The Shared entry is a directory with isRecursive set, so GetFileStoreCSV includes
            // its s3BaseUrl, the formatted path; it starts with no child list.
            FileSharingPolicyModel SharedModel = new FileSharingPolicyModel()
            {
                isFile = false,
                isRecursive = true,
                fileExtension = "directory",
                s3BaseUrl = path,
                GUID = Convert.ToBase64String(System.Text.ASCIIEncoding.UTF8.GetBytes(path)),
                fileSize = 0,
                fileName = "Shared",
                id = "",
                subItemsJsonArray = null
            };

            items.Add(SharedModel);
        }

        /// <summary>
        /// Adds the home directory.
        /// </summary>
        /// <param name="items">The items.</param>
        private static void AddHomeDirectory(ref ObservableCollection<FileSharingPolicyModel> items)
        {
            var path = string.Format(ApplicationConstants.HomeString, MainWindow.NixSettings.CustomerID, MainWindow.NixSettings.DeviceUserID);
            // Built like the Shared entry but from CustomerID and DeviceUserID, and named Home.
            FileSharingPolicyModel HomeModel = new FileSharingPolicyModel()
            {
                isFile = false,
                isRecursive = true,
                fileExtension = "directory",
                s3BaseUrl = path,
                GUID = Convert.ToBase64String(System.Text.ASCIIEncoding.UTF8.GetBytes(path)),
                fileSize = 0,
                fileName = "Home",
                id = "",
                subItemsJsonArray = null
            };

            items.Add(HomeModel);
        }

        /// <summary>
        /// Finds the file sharing model.
        /// </summary>
        /// <param name="GUID">The unique id.</param>
        /// <param name="items">The items.</param>
        /// <returns></returns>
        private static FileSharingPolicyModel FindFileSharingModel(string GUID, ObservableCollection<FileSharingPolicyModel> items)
        {
            if (items != null)
            {
                // Preorder and depth-first: each item is checked before its children, and the
                // first match in that order is returned.
                for (int i = 0; i < items.Count; i++)
                {
                    var item = items[i];
                    if (string.Equals(GUID, item.GUID))
                    {
                        return item;
                    }
                    else
                    {
                        // Only non-file items are searched into; a null child list ends that
                        // branch.
                        if (!item.isFile)
                        {
                            FileSharingPolicyModel model = FindFileSharingModel(GUID, item.subItemsJsonArray);
                            if (model != null)
                            {
                                return model;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets all S3 base urls.
        /// </summary>
        /// <param name="jsonData">The json data.</param>
        /// <param name="s3BaseUrls">The s3 base urls.</param>
        /// <returns></returns>
        private static List<string> getAllS3BaseUrls(ObservableCollection<FileSharingPolicyModel> jsonData, ref List<string> s3BaseUrls)
        {
            if (jsonData != null && jsonData.Count > 0)
            {
                foreach (var item in jsonData)
                {
                    // Only items flagged isRecursive contribute a URL, but the children of every
                    // item are still walked.
                    if (item.isRecursive)
                    {
                        s3BaseUrls.Add(item.s3BaseUrl);
                    }
                    if (item.subItemsJsonArray != null && item.subItemsJsonArray.Count > 0)
                    {
                        getAllS3BaseUrls(item.subItemsJsonArray, ref s3BaseUrls);
                    }
                }
            }
            return s3BaseUrls;
        }

        /// <summary>
        /// Clears the all files.
        /// </summary>
        private static void ClearAllFiles()
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(ApplicationConstants.DefaultFolderPath);

                // Deletes every file and subfolder in DefaultFolderPath, the stamp file included,
                // then writes a new stamp; if a deletion throws, the rest is skipped, no stamp is
                // written and the error is logged.
                foreach (FileInfo file in di.GetFiles())
                {
                    file.Delete();
                }
                foreach (DirectoryInfo dir in di.GetDirectories())
                {
                    dir.Delete(true);
                }

                string NixServerSetting = GetNixServerSettings();
                LogMessage("New Server Settings " + NixServerSetting);
                File.WriteAllText(Path.Combine(ApplicationConstants.DefaultFolderPath, ApplicationConstants.NixServerSettings), NixServerSetting);
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        /// <summary>
        /// Parses the data.
        /// </summary>
        /// <param name="jsonString">The json string.</param>
        /// <returns></returns>
        private static NixServerSettings ParseData(string jsonString)
        {
            NixServerSettings nixServerSettings = null;
            try
            {
                if (!string.IsNullOrWhiteSpace(jsonString))
                {
                    // Returns null for blank text or JSON that fails to parse, which
                    // ClearFileStore treats as a mismatch.
                    nixServerSettings = JsonConvert.DeserializeObject<NixServerSettings>(jsonString);
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return nixServerSettings;
        }

        /// <summary>
        /// Gets the nix server settings.
        /// </summary>
        /// <returns></returns>
        private static string GetNixServerSettings()
        {
            try
            {
                // Captures the four values that ClearFileStore compares; returns null after
                // logging if serialization throws.
                return JsonConvert.SerializeObject(new NixServerSettings()
                {
                    CustomerID = MainWindow.NixSettings.CustomerID,
                    DeviceID = MainWindow.NixSettings.DeviceID,
                    DeviceUserID = MainWindow.NixSettings.DeviceUserID,
                    ServerPath = MainWindow.NixSettings.ServerPath
                });
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Shows the toast.
        /// </summary>
        /// <param name="text">The text.</param>
        internal static void ShowToast(string text)
        {
            // Creates a new Toast window on each call and shows it.
            Toast toast = new Toast(text);
            toast.Show();
        }
    }
}
