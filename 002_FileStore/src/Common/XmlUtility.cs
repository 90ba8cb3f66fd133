/*
 * Builds the XML request bodies for EFSS operations: a download-URL request, a folder-data sync
 * request and an upload-URL request. Each writes a Request element with CustomerID and DeviceID
 * from MainWindow.NixSettings, one or two operation fields, then MsgType EFSS and a SubMsgType
 * naming the operation. All three return null when DeviceID is blank, or when writing throws after
 * logging through Utility.LogException.
 */
using System.IO;
using System.Xml;
using FileStore;
using FileStore.Common;
using System;
using System.Text;

namespace FileStore.Common
{
    public class XmlUtility
    {
        /// <summary>
        /// Gets the EFSS download request.
        /// </summary>
        /// <param name="S3BaseURL">The s3 base URL.</param>
        /// <returns></returns>
        public static string GetEFSSFileDowloadXml(string S3BaseURL)
        {
            // DeviceID is read once and checked before any writing; CustomerID is written as
            // found, blank or not.
            var deviceId = MainWindow.NixSettings.DeviceID;
            if (string.IsNullOrWhiteSpace(deviceId))
            {
                return null;
            }
            string output = null;
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                // The XML is buffered in memory and decoded as UTF-8 once it is complete.
                MemoryStream outputStream = new MemoryStream();

                XmlWriter w = XmlWriter.Create(outputStream, settings);

                w.WriteStartDocument();
                // Child order is fixed: CustomerID, DeviceID, S3BaseURL, MsgType, SubMsgType.
                w.WriteStartElement("Request");
                w.WriteStartElement("CustomerID");
                w.WriteString(MainWindow.NixSettings.CustomerID);
                w.WriteEndElement();

                w.WriteStartElement("DeviceID");
                w.WriteString(deviceId);
                w.WriteEndElement();

                w.WriteStartElement("S3BaseURL");
                w.WriteString(S3BaseURL);
                w.WriteEndElement();

                w.WriteStartElement("MsgType");
                w.WriteString("EFSS");
                w.WriteEndElement();

                w.WriteStartElement("SubMsgType");
                w.WriteString("GetS3DowloadURL");
                w.WriteEndElement();


                // Closes Request; WriteEndDocument then ends the document.
                w.WriteEndElement();

                w.WriteEndDocument();

                // Flush pushes the writer's buffered output into the stream; without it, ToArray
                // could miss the end of the document.
                w.Flush();
                byte[] temp = outputStream.ToArray();
                output = Encoding.UTF8.GetString(temp, 0, temp.Length);
                outputStream.Close();
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
            }
            return output;
        }

        /// <summary>
        /// Gets the EFSS synchronize request.
        /// </summary>
        /// <param name="S3BaseURLCSV">The comma seperated s3 base Urls.</param>
        /// <returns></returns>
        public static string GetEFSSSyncXml(string S3BaseURLCSV)
        {
            // Same checks and layout as the download request, with S3BaseURLCSV in place of
            // S3BaseURL.
            var deviceId = MainWindow.NixSettings.DeviceID;
            if (string.IsNullOrWhiteSpace(deviceId))
            {
                return null;
            }
            string output = null;
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                MemoryStream outputStream = new MemoryStream();

                XmlWriter w = XmlWriter.Create(outputStream, settings);

                w.WriteStartDocument();
                w.WriteStartElement("Request");
                w.WriteStartElement("CustomerID");
                w.WriteString(MainWindow.NixSettings.CustomerID);
                w.WriteEndElement();

                w.WriteStartElement("DeviceID");
                w.WriteString(deviceId);
                w.WriteEndElement();

                w.WriteStartElement("S3BaseURLCSV");
                // The comma-joined list, such as GetFileStoreCSV builds, goes in as one text
                // value; WriteString escapes characters like & and <.
                w.WriteString(S3BaseURLCSV);
                w.WriteEndElement();

                w.WriteStartElement("MsgType");
                w.WriteString("EFSS");
                w.WriteEndElement();

                w.WriteStartElement("SubMsgType");
                w.WriteString("GetFolderData");
                w.WriteEndElement();


                w.WriteEndElement();

                w.WriteEndDocument();

                w.Flush();
                byte[] temp = outputStream.ToArray();
                output = Encoding.UTF8.GetString(temp, 0, temp.Length);
                outputStream.Close();
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
            }
            return output;
        }

        /// <summary>
        /// Gets the EFSS request to file upload.
        /// </summary>
        /// <param name="S3BaseURL">The s3 base url.</param>
        /// <param name="fileSize">The size of the file.</param>
        /// <returns></returns>
        public static string GetEFSSFileUploadXml(string S3BaseURL, string fileSize)
        {
            // Same checks as the other two requests; this one adds FileSize after S3BaseURL.
            var deviceId = MainWindow.NixSettings.DeviceID;
            if (string.IsNullOrWhiteSpace(deviceId))
            {
                return null;
            }
            string output = null;
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                MemoryStream outputStream = new MemoryStream();

                XmlWriter w = XmlWriter.Create(outputStream, settings);

                w.WriteStartDocument();
                w.WriteStartElement("Request");
                w.WriteStartElement("CustomerID");
                w.WriteString(MainWindow.NixSettings.CustomerID);
                w.WriteEndElement();

                w.WriteStartElement("DeviceID");
                w.WriteString(deviceId);
                w.WriteEndElement();

                w.WriteStartElement("S3BaseURL");
                w.WriteString(S3BaseURL);
                w.WriteEndElement();

                w.WriteStartElement("FileSize");
                // fileSize is passed as text and written unchanged, so the caller decides its
                // format.
                w.WriteString(fileSize);
                w.WriteEndElement();

                w.WriteStartElement("MsgType");
                w.WriteString("EFSS");
                w.WriteEndElement();

                w.WriteStartElement("SubMsgType");
                w.WriteString("GetS3UploadURL");
                w.WriteEndElement();


                w.WriteEndElement();

                w.WriteEndDocument();

                // Flushed before the buffer is read, as in the other builders.
                w.Flush();
                byte[] temp = outputStream.ToArray();
                output = Encoding.UTF8.GetString(temp, 0, temp.Length);
                outputStream.Close();
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
            }
            return output;
        }
    }
}
