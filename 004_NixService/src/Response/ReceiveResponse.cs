/*
 * Turns a server reply into a dictionary of string lists with UtilityClass.DomView and hands it to
 * ProcessServerResponse. The reply can be an XML string or a memory stream. A stream that yields
 * no entries is read as a plain-text acknowledgement. Exceptions are logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LoggerdotNET;
using NixService.LongPoll;
using Utility;

namespace NixService.Response
{
    public class ReceiveResponse
    {
        public static void ProcessResponseMessage(ref string xmlData)
        {
            try
            {
                 // An empty string returns before parsing, while a null string throws here and is
                 // logged by the catch.
                 if (xmlData.Length == 0)
                {
                    return;
                }
                Dictionary<string, List<string>> dict = new Dictionary<string, List<string>>();
                UtilityClass.DomView(dict, xmlData);
                ProcessServerResponse.ProcessResponseMessage(dict);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        public static void ProcessResponseMessage(MemoryStream ms, Connection.WebInfo webInfo)
        {
            try
            {
                Dictionary<string, List<string>> dict = new Dictionary<string, List<string>>();
                UtilityClass.DomView(dict, ms);
                // No entries means the body was not parsed as markup, so it is treated as a short
                // acknowledgement.
                if (dict.Count > 0)
                {
                    NixService.Response.ProcessServerResponse.ProcessResponseMessage(dict);
                }
                else
                {
                    ms.Position = 0;
                    // GetBuffer returns the whole underlying array, which can be longer than the
                    // data, so only ms.Length bytes are decoded, using the system default
                    // encoding.
                    string ackData = Encoding.Default.GetString(ms.GetBuffer(), 0, (int)ms.Length);
                    if (!String.IsNullOrEmpty(ackData))
                    {
                        // Only an exact match acts: "0\r\n" aborts and retries the long poll,
                        // "1\r\n" is logged, and any other text is ignored.
                        switch (ackData)
                        {
                            case "0\r\n":
                                LongPollControl.AbortAndRetry();
                                break;
                            case "1\r\n":
                                Logger.LogMessage("Success HB Ack Ack from server");
                                break;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
    }
}
