/*
 * Sends XML to the server's deviceservices.ashx handler as a POST and passes the reply to
 * ReceiveResponse.ProcessResponseMessage. HttpPost does this synchronously and reports success as
 * a bool. SendRequest does it asynchronously: it starts the request and returns its WebInfo;
 * RequestReady writes the body and ResponseReady reads the reply on callbacks. Both paths strip
 * trailing slashes from the shared ServerPath setting, use no proxy and no timeout, gzip the body
 * when the Content-Encoding header is set, and unzip replies marked gzip. Also builds the download
 * and long-poll URLs and forwards online status through the Pipe.
 */
using LoggerdotNET;
using NixService.IPC;
using NixService.LongPoll;
using NixService.Response;
using Utility;
using System;
using System.IO;
using System.IO.Compression;
using System.Net;

namespace NixService.Connection
{
    public class ConnectionManager
    {
        public static bool bRestartJobPolling = false;

        public static string GetDownloadServerPath(string jobID)
        {
            // The %SEQNUM% token is returned as literal text inside the URL.
            return string.Format("{0}{1}/getfileasync.ashx?JobID={2}&Seq=%SEQNUM%", UtilityClass.GetPrefix(NixService.Settings), NixService.Settings.ServerPath, jobID);
        }

        public static string GetLongPollServerPath()
        {
            // Adds "&hb=0" only when UseAdvancedPolling is off; otherwise the URL ends with the
            // device ID.
            return string.Format("{0}{1}{2}{3}{4}", UtilityClass.GetPrefix(NixService.Settings), NixService.Settings.ServerPath, "/nixlongpoll.ashx?Ack=1&DeviceID=", NixService.Settings.DeviceID, NixService.Settings.UseAdvancedPolling ? "" : "&hb=0");
        }

        /// <summary>
        /// Returns false for blank data, a blank server path or any exception. It returns true only
        /// after the reply has been passed to ProcessResponseMessage.
        /// </summary>
        public static bool HttpPost(string xmlData)
        {
            WebInfo webInfo = null;
            MemoryStream output = null;
            HttpWebResponse webResponse = null;

            bool bCompress = true;
            string pagePath = "/deviceservices.ashx";

            if (string.IsNullOrWhiteSpace(xmlData))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(NixService.Settings.ServerPath))
            {
                return false;
            }

            try
            {
                webInfo = new WebInfo();
                if (NixService.Settings.ServerPath.EndsWith("/"))
                {
                    // The trimmed value is written back to the shared settings, so every later URL
                    // uses it.
                    NixService.Settings.ServerPath = NixService.Settings.ServerPath.TrimEnd(new char[] { '/' });
                }

                string prefix = UtilityClass.GetPrefix(NixService.Settings);
                webInfo.request = (HttpWebRequest)WebRequest.Create(new Uri(prefix + NixService.Settings.ServerPath + pagePath, UriKind.Absolute));
                webInfo.request.AllowWriteStreamBuffering = true;
                // -1 means the request never times out, so this thread can block until the server
                // answers.
                webInfo.request.Timeout = -1;
                webInfo.request.Method = "POST";
                // The empty proxy makes the request connect directly, ignoring any system proxy.
                webInfo.request.Proxy = GlobalProxySelection.GetEmptyWebProxy();
                webInfo.request.ContentType = "text/xml";
                if (bCompress)
                {
                    webInfo.request.Headers.Add("Content-Encoding", "gzip");
                }
                webInfo.request.Headers.Add("Accept-Encoding", "gzip");
                webInfo.xmlInput = xmlData;
                webInfo.sentTime = DateTime.Now;

                Stream str = webInfo.request.GetRequestStream();
                StreamWriter writer = null;
                try
                {
                    // Compression follows the header set above rather than bCompress, so body and
                    // header stay consistent.
                    if (webInfo.request.Headers["Content-Encoding"] == "gzip")
                    {
                        writer = new StreamWriter(new GZipStream(str, CompressionMode.Compress));
                    }
                    else
                    {
                        writer = new StreamWriter(str);
                    }
                }
                catch (Exception exp)
                {
                    writer = new StreamWriter(str);
                    Logger.LogException(exp);
                    return false;
                }
                writer.Write(webInfo.xmlInput);
                writer.Flush();
                // Closing the writer closes the GZipStream and writes the gzip trailer; it must
                // happen before GetResponse, or the server receives an incomplete body.
                writer.Close();
                str.Close();

                webResponse = (HttpWebResponse)webInfo.request.GetResponse();

                Stream streamResponse = null;
                if (string.Compare(webResponse.ContentEncoding, "gzip", true) == 0)
                {
                    streamResponse = new GZipStream(webResponse.GetResponseStream(), CompressionMode.Decompress);
                }
                else
                {
                    streamResponse = webResponse.GetResponseStream();
                }
                output = StreamToMemoryStream(streamResponse);
                if (output.Length == 0)
                {
                    using (StreamReader reader = new StreamReader(streamResponse, System.Text.Encoding.UTF8))
                    {
                        reader.ReadToEnd();
                    }
                }
                streamResponse.Close();
                streamResponse = null;

                ReceiveResponse.ProcessResponseMessage(output, webInfo);
            }
            catch (Exception exp)
            {
                (exp as WebException)?.Response?.Close();
                Logger.LogException(exp);
                return false;
            }
            finally
            {
                if (output != null)
                {
                    output.Close();
                    output = null;
                }
                if (webResponse != null)
                {
                    webResponse.Close();
                    webResponse = null;
                }
                webInfo = null;
            }
            return true;
        }

        public static WebInfo SendRequest(string xmlData, bool bCompress = true)
        {
            return SendRequest(xmlData, "/deviceservices.ashx", bCompress);
        }

        /// <summary>
        /// Returns null for blank input or a setup failure. Otherwise it returns the WebInfo as
        /// soon as the request stream is requested; the reply is handled later in ResponseReady,
        /// not by the caller.
        /// </summary>
        private static WebInfo SendRequest(string xmlData, string pagePath, bool bCompress)
        {
            WebInfo webInfo = null;
            if (string.IsNullOrWhiteSpace(xmlData) || string.IsNullOrWhiteSpace(NixService.Settings.ServerPath))
            {
                return null;
            }

            try
            {
                webInfo = new WebInfo();
                if (NixService.Settings.ServerPath.EndsWith("/"))
                {
                    NixService.Settings.ServerPath = NixService.Settings.ServerPath.TrimEnd(new char[] { '/' });
                }

                string prefix = UtilityClass.GetPrefix(NixService.Settings);
                webInfo.request = (HttpWebRequest)WebRequest.Create(new Uri(prefix + NixService.Settings.ServerPath + pagePath, UriKind.Absolute));
                webInfo.request.AllowWriteStreamBuffering = true;
                webInfo.request.Timeout = -1;
                webInfo.request.Method = "POST";
                webInfo.request.Proxy = GlobalProxySelection.GetEmptyWebProxy();
                webInfo.request.ContentType = "text/xml";
                if (bCompress)
                {
                    webInfo.request.Headers.Add("Content-Encoding", "gzip");
                }
                webInfo.request.Headers.Add("Accept-Encoding", "gzip");
                webInfo.xmlInput = xmlData;
                webInfo.sentTime = DateTime.Now;

                webInfo.request.BeginGetRequestStream(new AsyncCallback(RequestReady), webInfo);
            }
            catch (Exception exp)
            {
                Logger.LogException(exp);
                return null;
            }
            return webInfo;
        }

        /// <summary>
        /// Runs on the callback of BeginGetRequestStream. If the writer cannot be created, it falls
        /// back to a plain writer and carries on. Errors are only logged, so the caller is never
        /// told that a send failed.
        /// </summary>
        private static void RequestReady(IAsyncResult asyncResult)
        {
            try
            {
                WebInfo webInfo = asyncResult.AsyncState as WebInfo;
                Stream str = webInfo.request.EndGetRequestStream(asyncResult);

                StreamWriter writer = null;
                try
                {
                    if (webInfo.request.Headers["Content-Encoding"] == "gzip")
                    {
                        writer = new StreamWriter(new GZipStream(str, CompressionMode.Compress));
                    }
                    else
                    {
                        writer = new StreamWriter(str);
                    }
                }
                catch (Exception exp)
                {
                    writer = new StreamWriter(str);
                    Logger.LogException(exp);
                }

                writer.Write(webInfo.xmlInput);
                writer.Flush();
                writer.Close();
                str.Close();

                webInfo.request.BeginGetResponse(new AsyncCallback(ResponseReady), webInfo);
            }
            catch (Exception exp)
            {
                Logger.LogException(exp);
            }
        }

        /// <summary>
        /// Errors here are only logged; the finally block closes the buffered reply and the
        /// response whether or not processing succeeded.
        /// </summary>
        private static void ResponseReady(IAsyncResult asyncResult)
        {
            MemoryStream output = null;
            HttpWebResponse webResponse = null;
            WebInfo webInfo = asyncResult.AsyncState as WebInfo;
            try
            {
                webResponse = (HttpWebResponse)webInfo.request.EndGetResponse(asyncResult);

                Stream streamResponse = null;
                if (string.Compare(webResponse.ContentEncoding, "gzip", true) == 0)
                {
                    streamResponse = new GZipStream(webResponse.GetResponseStream(), CompressionMode.Decompress);
                }
                else
                {
                    streamResponse = webResponse.GetResponseStream();
                }
                output = StreamToMemoryStream(streamResponse);
                if (output.Length == 0)
                {
                    using (StreamReader reader = new StreamReader(streamResponse, System.Text.Encoding.UTF8))
                    {
                        reader.ReadToEnd();
                    }
                }
                streamResponse.Close();
                streamResponse = null;

                ReceiveResponse.ProcessResponseMessage(output, webInfo);
            }
            catch (Exception exp)
            {
                (exp as WebException)?.Response?.Close();
                Logger.LogException(exp);
            }
            finally
            {
                if (output != null)
                {
                    output.Close();
                    output = null;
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
        /// Copies the stream in 4 KB chunks until Read returns 0. The MemoryStream's position is
        /// left at the end, and its Length is the total byte count.
        /// </summary>
        private static MemoryStream StreamToMemoryStream(Stream responseStream)
        {
            MemoryStream ms = new MemoryStream();
            byte[] buffer = new byte[4096];
            int bytesRead;
            do
            {
                bytesRead = responseStream.Read(buffer, 0, buffer.Length);
                ms.Write(buffer, 0, bytesRead);
            } while (bytesRead > 0);

            return ms;
        }
    }

    public class DeviceStatus
    {
        public static bool Online { get; set; }
        public static bool IsStarted { get; set; }
        /// <summary>
        /// The flag is stored locally and sent with the current long-poll state in one Pipe
        /// message.
        /// </summary>
        public static void SetDeviceStatus(bool online)
        {
            Online = online;
            Pipe.SetDeviceStatus(online, LongPollControl.longpollStarted);
        }
    }
}
