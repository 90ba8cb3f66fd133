/*
 * Sends an XML request to the configured server by HTTP POST and reports the outcome as a single
 * string to a caller-supplied callback. SendRequest builds the request and starts it
 * asynchronously. RequestReady writes the body, gzipped when asked. ResponseReady buffers the
 * reply, unzipping it when the server marks it gzip, and hands it to ProcessResponseMessage, which
 * dispatches on the message type. Exceptions and missing input report "Sync Failed", while a reply
 * of an unlisted type calls nothing back. WebInfo carries the request and body between the
 * asynchronous steps, and the callback sits in one static field shared by every request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO.Compression;
using System.IO;
using System.Windows;
using FileStore.Model;
using FileStore.Common;
using System.Threading;
using FileStore.View;

namespace FileStore.Support
{
    public class DownloadManager
    {
        /// <summary>
        /// Read from the settings once, when the class is first used, so later changes to the
        /// setting are not seen here. The trailing slash SendRequest adds stays for every later
        /// call.
        /// </summary>
        private static string ServerPath = MainWindow.NixSettings.ServerPath;

        private static System.DateTime timeStart = new System.DateTime();
        /// <summary>
        /// Overwritten by each SendRequest, so every reply or failure, from any request still in
        /// flight, goes to whichever callback was stored last.
        /// </summary>
        private static Action<string> S3URLReceivedCallBack = null;

        /// <summary>
        /// Posts to the service page from ApplicationConstants without compression and drops the
        /// returned WebInfo, so the callback is the only way to learn the outcome.
        /// </summary>
        internal static void SendRequest(string xmlData, Action<string> receivedS3BaseUrl)
        {
            SendRequest(xmlData, ApplicationConstants.devServiceURL, false, receivedS3BaseUrl);
        }

        internal static WebInfo SendRequest(string xmlData, string pagePath, bool bCompress, Action<string> receivedS3BaseUrl)
        {
            // Stored before the input checks so that the early failures below also reach this
            // caller's callback; whitespace-only XML counts as missing.
            S3URLReceivedCallBack = receivedS3BaseUrl;
            if (string.IsNullOrWhiteSpace(xmlData))
            {
                Utility.LogMessage("XMl data is Null");
                ReceivedResponse("Sync Failed");
                return null;
            }

            WebInfo webInfo = null;
            if (string.IsNullOrWhiteSpace(ServerPath))
            {
                Utility.LogMessage("Server Path is Null");
                ReceivedResponse("Sync Failed");
                return null;
            }

            try
            {
                timeStart = DateTime.Now;
                webInfo = new WebInfo();
                if (ServerPath.EndsWith("/") == false)
                {
                    ServerPath += "/";
                }

                string prefix = GetPrefix();
                webInfo.request = (HttpWebRequest)WebRequest.Create(new Uri(prefix + ServerPath + pagePath, UriKind.Absolute));
                webInfo.request.AllowWriteStreamBuffering = true;
                webInfo.request.Timeout = Timeout.Infinite;
                webInfo.request.Method = "POST";

                // An empty proxy sends the request straight to the server, ignoring any system
                // proxy settings.
                webInfo.request.Proxy = GlobalProxySelection.GetEmptyWebProxy();

                webInfo.request.ContentType = "text/xml";
                // This header also acts as the flag RequestReady reads to decide whether to gzip
                // the body, so the two must stay in step.
                if (bCompress)
                    webInfo.request.Headers.Add("Content-Encoding", "gzip");
                // Invites a gzipped reply, which ResponseReady detects from the response's
                // ContentEncoding.
                webInfo.request.Headers.Add("Accept-Encoding", "gzip");

                webInfo.xmlInput = xmlData;
                webInfo.sentTime = DateTime.Now;
                // Returns at once. RequestReady continues on a callback thread with webInfo as its
                // state, and any later failure is reported only through the callback.
                webInfo.request.BeginGetRequestStream(new AsyncCallback(RequestReady), webInfo);
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
                ReceivedResponse("Sync Failed");
                return null;
            }
            return webInfo;
        }

        /// <summary>
        /// once the request is established, start writing the data
        /// </summary>
        /// <param name="asyncResult"></param>
        private static void RequestReady(IAsyncResult asyncResult)
        {
            try
            {
                WebInfo webInfo = asyncResult.AsyncState as WebInfo;
                Stream postStream = webInfo.request.EndGetRequestStream(asyncResult);
                StreamWriter streamWriter = null;
                try
                {
                    // If building the gzip writer throws, the catch falls back to a plain writer
                    // on the same request stream and still sends the body.
                    if (webInfo.request.Headers["Content-Encoding"] == "gzip")
                        streamWriter = new StreamWriter(new GZipStream(postStream, CompressionMode.Compress));
                    else
                        streamWriter = new StreamWriter(postStream);
                }
                catch (Exception ex)
                {
                    streamWriter = new StreamWriter(postStream);
                    Utility.LogException(ex);
                }
                streamWriter.Write(webInfo.xmlInput);
                streamWriter.Flush();
                // Closing the writer also closes a wrapping GZipStream, which writes its final
                // block, and the request stream beneath it; the body must be complete before the
                // response is requested.
                streamWriter.Close();
                
                postStream.Close();

                // ResponseReady runs when the server answers, again with webInfo as state.
                webInfo.request.BeginGetResponse(new AsyncCallback(ResponseReady), webInfo);
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
                ReceivedResponse("Sync Failed");
            }
        }

        /// <summary>
        /// once the response arrives, read it and process the message
        /// </summary>
        /// <param name="asyncResult"></param>
        private static void ResponseReady(IAsyncResult asyncResult)
        {
            MemoryStream ms = null;
            WebInfo webInfo = asyncResult.AsyncState as WebInfo;
            HttpWebResponse webResponse = null;
            
            try
            {
                webResponse = (HttpWebResponse)webInfo.request.EndGetResponse(asyncResult);
                Stream stream = null;
                // The comparison ignores case, so "GZIP" also selects the decompressing wrapper.
                if (String.Compare(webResponse.ContentEncoding, "gzip", true) == 0)
                {
                    stream = new GZipStream(webResponse.GetResponseStream(), CompressionMode.Decompress);
                }

                else
                {
                    stream = webResponse.GetResponseStream();
                }
                // The whole reply is buffered in memory before parsing; the finally block below
                // disposes it after ProcessResponseMessage returns.
                ms = StreamToMemoryStream(stream);
                if (ms.Length == 0)
                {
                    using (var streamReader = new StreamReader(stream, Encoding.UTF8))
                    {
                        streamReader.ReadToEnd();
                    }
                }

                stream.Close();
                stream = null;
                
                ProcessResponseMessage(ms, webInfo);
            }
            catch (Exception ex)
            {
                (ex as WebException)?.Response?.Close();
                // For an HTTP error status the WebException carries its own response, which is
                // closed above because webResponse was never assigned on that path.
                Utility.LogException(ex);
                ReceivedResponse("Sync Failed");
            }
            finally
            {
                // Runs on success and failure alike, after ProcessResponseMessage has finished
                // with ms.
                if (ms != null)
                {
                    ms.Close();
                    ms = null;
                }

                if (webResponse != null)
                {
                    webResponse.Close();
                    webResponse = null;
                }
                webInfo = null;
            }
        }

        /// <summary>
        /// Picks the scheme from UseHttps on every call, unlike ServerPath, which is read only
        /// once.
        /// </summary>
        public static string GetPrefix()
        {
            string prefix = "http://";
            if (MainWindow.NixSettings.UseHttps)
            {
                prefix = "https://";
            }
            return prefix;
        }

        /// <summary>
        /// Copies in chunks until Read returns 0; the final pass writes zero bytes. Example: a
        /// 10000-byte body read in full buffers takes passes of 4096, 4096 and 1808 bytes, then one
        /// more that ends the loop.
        /// </summary>
        private static MemoryStream StreamToMemoryStream(Stream responseStream)
        {
            MemoryStream memoryStream = new MemoryStream();
            byte[] buffer = new byte[4096];
            int bytesRead = 0;
            do
            {
                bytesRead = responseStream.Read(buffer, 0, buffer.Length);
                memoryStream.Write(buffer, 0, bytesRead);
            }
            while (bytesRead != 0);
            return memoryStream;
        }

        /// <summary>
        /// Utility.DomView fills a map from key to a list of values. The first ResponseSubMsgType
        /// value picks the handler, with RequestMsgType as the fallback when it is absent. An empty
        /// map or an unlisted type returns without calling the callback.
        /// </summary>
        public static void ProcessResponseMessage(MemoryStream ms, WebInfo webInfo)
        {
            try
            {
                Dictionary<string, List<string>> DomArray = new Dictionary<string, List<string>>();
                Utility.DomView(DomArray, ms);
                if (DomArray.Count > 0)
                {
                    string MsgType = Utility.GetKeyValue(DomArray, "ResponseSubMsgType", 0);
                    if (MsgType == null)
                        MsgType = Utility.GetKeyValue(DomArray, "RequestMsgType", 0);
                    switch (MsgType)
                    {
                        // The case strings must match the server's spelling exactly, including
                        // "Dowload".
                        case "GetS3DowloadURL":
                            HandleDownloadMessage(DomArray);
                            break;

                        case "GetS3UploadURL":
                            HandleUploadMessage(DomArray);
                            break;

                        case "GetFolderData":
                            HandleFolderData(DomArray);
                            break;
                    }

                }

            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
                ReceivedResponse("Sync Failed");
            }
        }

        /// <summary>
        /// Passes on the first ResponseDownloadURL value exactly as GetKeyValue returns it.
        /// StatusView acts only on a non-blank string.
        /// </summary>
        private static void HandleDownloadMessage(Dictionary<string, List<string>> domArray)
        {
            ReceivedResponse(Utility.GetKeyValue(domArray, "ResponseDownloadURL", 0));
        }

        private static void HandleUploadMessage(Dictionary<string, List<string>> domArray)
        {
            ReceivedResponse(Utility.GetKeyValue(domArray, "ResponseUploadURL", 0));
        }

        /// <summary>
        /// Both the reply's JSON and the local store are turned into models; the local store is
        /// read through the call with null JSON. The server's items are merged into the local list
        /// in place, and the result is written back to the store file. Only a completed write
        /// reports "Sync Completed"; any missing piece or exception falls through to "Sync Failed".
        /// </summary>
        private static void HandleFolderData(Dictionary<string, List<string>> domArray)
        {
            try
            {
                string json = Utility.GetKeyValue(domArray, "ResponseFoldersJSON", 0);
                if(string.IsNullOrWhiteSpace(json) == false)
                {
                    FileSharingPolicyModel syncModel = Utility.GetFileSharingPolicyModel(false, json);
                    if(syncModel != null && syncModel.subItemsJsonArray != null)
                    {
                        var syncedItems = syncModel.subItemsJsonArray;
                        FileSharingPolicyModel currentItems = Utility.GetFileSharingPolicyModel(false, null);
                        if(currentItems != null && currentItems.subItemsJsonArray != null)
                        {
                            var newItems = currentItems.subItemsJsonArray;
                            Utility.MergeFolderData(ref newItems, syncedItems);
                            Utility.WriteToFile(Utility.SerializeModel(newItems), Utility.GetFileStoreFilePath());
                            ReceivedResponse("Sync Completed");
                            return;
                        }
                    }
                }
            }catch(Exception ex)
            {
                Utility.LogException(ex);
            }

            ReceivedResponse("Sync Failed");
        }

        /// <summary>
        /// The callback runs on whichever thread gets here: the caller's thread for the early
        /// failures in SendRequest, an asynchronous callback thread for everything after.
        /// </summary>
        private static void ReceivedResponse(string response)
        {
            if(S3URLReceivedCallBack != null)
            {
                S3URLReceivedCallBack(response);
            }
        }
    }

    /// <summary>
    /// State handed through AsyncState from SendRequest to RequestReady and then to ResponseReady.
    /// </summary>
    public class WebInfo
    {
        public HttpWebRequest request;
        public string xmlInput;
        public DateTime sentTime;

    }
}
