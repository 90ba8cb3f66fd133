/*
 * Carries one request, its XML body and send time between callbacks.
 */
using System;
using System.Net;

namespace NixService.Connection
{
    public class WebInfo
    {
        public HttpWebRequest request;
        public string xmlInput;
        public DateTime sentTime;
    }
}
