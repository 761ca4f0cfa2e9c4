/*
 * Sends HTTP requests to a box addressed by IP. Init fetches the init resource and keeps the
 * JSESSIONID value from the Set-Cookie header. The instance request methods (Get, Post,
 * PostJsonBody, PostFormBody, PostFile, Admin) build a URL with GetUrl, attach that cookie through
 * AddCookies, call the AddVersioningHeaders hook and return the raw HttpWebResponse. Every
 * instance request method installs ValidateServerCertificate as the process-wide
 * ServicePointManager callback, so it governs all HTTPS traffic in the process. Failures end in
 * one of three ways: a null or false return after logging, a VelrilinBoxException from
 * HandleException, or a rethrow. Call Init before the other methods, since until then requests
 * carry no session cookie.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using TiAssist.Core.Utils;
using TiAssist.Core.Model;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace TiAssist.Core.Connector
{
    public enum VelrilinStates { DISABLE, ENABLE };
    public enum VelrilinConnectionStates { CONNECTED, NOT_CONNECTED };

    public class VelrilinRequest
    {
        public const string MIMETYPE_APP_CRL = "application/pkix-crl";
        public const string MIMETYPE_TEXTHTML = "text/html";
        public const string MIMETYPE_TEXTXML = "text/xml";
        public const string MIMETYPE_JSON = "application/json";
        public const string MIMETYPE_FORM_URLENCODED = "application/x-www-form-urlencoded";
        /// <summary>
        /// Ends in "boundary=" so that PostFile can append its generated boundary to get the full
        /// Content-Type value.
        /// </summary>
        public const string MIMETYPE_MULTIPART_FORM = "multipart/form-data; boundary=";

        /// <summary>
        /// Set by Init and sent by AddCookies. While it is null, requests go out without a session
        /// cookie.
        /// </summary>
        protected Cookie sessionIdCookie;

        /// <summary>
        /// Returns true only when the Set-Cookie header holds a segment containing JSESSIONID. A
        /// missing header, a network error or an error status (GetResponse throws for 4xx/5xx) ends
        /// in the catch and returns false.
        /// </summary>
        public virtual bool Init(string ip)
        {
            try
            {
                Logger.Info(String.Format("Init for {0}", ip));
                // These ServicePointManager settings are process-wide and stay in force for every
                // later HttpWebRequest, not just this one.
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                var webRequest = WebRequest.Create(GetUrl(ip, ResourceUtil.GetExp(() => TiAssistCore.InitUriSuffix)));
                var response = (HttpWebResponse)webRequest.GetResponse();
                using (response)
                {
                    // The body is read only to drain the response, and its content is discarded.
                    new StreamReader(response.GetResponseStream()).ReadToEnd();
                }
                // Example: "JSESSIONID=ab12; Path=/; Secure" splits on ';' into three segments.
                // The first one contains JSESSIONID, and splitting it on '=' and taking the last
                // piece gives "ab12".
                var sessionCookie = response.Headers["Set-Cookie"].Split(';').FirstOrDefault(delegate (string cookie) { return cookie.Contains("JSESSIONID"); });
                var sessionId = sessionCookie?.Split('=').Last();
                // The Domain has to be set, or CookieContainer.Add rejects the cookie. Using the
                // IP also limits the cookie to requests sent to that host.
                sessionIdCookie = new Cookie("JSESSIONID", sessionId){ Domain = ip };
                return sessionId != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Overridable hook that puts Init's session cookie into a request's container. Every
        /// instance request method except Init and Ping calls it.
        /// </summary>
        protected virtual void AddCookies(CookieContainer cookies)
        {
            if (sessionIdCookie != null)
            {
                cookies.Add(sessionIdCookie);
            }
        }

        /// <summary>
        /// Empty here, so subclasses can override it to add headers. Each caller invokes it before
        /// opening the request stream or asking for the response, while headers can still be
        /// changed.
        /// </summary>
        protected virtual void AddVersioningHeaders(HttpWebRequest request)
        {
        }

        protected bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslpolicyerrors)
        {
            // The box is addressed by its IP address and shows a certificate of its own that no CA
            // of this machine vouches for; every other server has to show a valid one.
            IPAddress address;
            // When sender is not an HttpWebRequest, only a certificate with no policy errors
            // passes.
            var request = sender as HttpWebRequest;
            return sslpolicyerrors == SslPolicyErrors.None || request != null && IPAddress.TryParse(request.Address.Host, out address);
        }

        /// <summary>
        /// Sends args as key=value pairs joined by '&amp;'. Keys and values are appended exactly as
        /// given, so callers must pass text that is already URL-encoded. Any exception, including
        /// an error status, is logged and becomes a null return, so callers must check for null.
        /// </summary>
        public HttpWebResponse PostFormBody(string ip, string url, Dictionary<string, string> args, bool allowRedirect = false)
        {
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                string completeUrl = GetUrl(ip, url);
                Logger.Info(String.Format("Post form: {0} to {1}", args, completeUrl));

                HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(completeUrl);
                if (Request.CookieContainer == null)
                {
                    Request.CookieContainer = new System.Net.CookieContainer();
                }

                StringBuilder builder = new StringBuilder();
                foreach (KeyValuePair<string, string> pair in args)
                {
                    builder.Append(pair.Key);
                    builder.Append('=');
                    builder.Append(pair.Value);
                    builder.Append('&');
                }
                // Drops the trailing '&': {a=1, b=2} builds "a=1&b=2&" and becomes "a=1&b=2". With
                // an empty dictionary the length would go negative, which throws, so the catch
                // returns null.
                builder.Length--;
                // ASCII yields one byte per character (anything outside the range becomes '?'), so
                // the byte count equals builder.Length, which the write below uses.
                var data = Encoding.ASCII.GetBytes(builder.ToString());
                Request.ContentLength = data.Length;
                Request.Method = "POST";
                Request.ContentType = MIMETYPE_FORM_URLENCODED;
                AddCookies(Request.CookieContainer);
                AddVersioningHeaders(Request);

                // If the configured HttpTimeout is not an integer, the request keeps
                // HttpWebRequest's default timeout of 100 seconds.
                int httpTimeout = 0;
                if (int.TryParse(TiAssistCore.HttpTimeout, out httpTimeout))
                {
                    Request.Timeout = httpTimeout;
                }

                // With redirects off (the default), a 3xx response is handed back to the caller
                // instead of being followed.
                Request.AllowAutoRedirect = allowRedirect;

                using (Stream PostStream = Request.GetRequestStream())
                {
                    PostStream.Write(data, 0, builder.Length);
                }
                return (HttpWebResponse)Request.GetResponse();
            }
            catch(Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Reachability check against the init resource, with a fixed 5-second timeout and no
        /// session cookie. Any exception, including an error status, yields false, and the body is
        /// never read.
        /// </summary>
        public bool Ping(string ip)
        {
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
            string initUrl = GetUrl(ip, ResourceUtil.GetExp(() => TiAssistCore.InitUriSuffix));
            Logger.Info(String.Format("Ping  to {0}", ip));
            HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(initUrl);
            try
            {
                Request.Timeout = 5000;
                Request.GetResponse().Close();
            }
            catch(Exception ex)
            {
                ExceptionExtensions.Handle(ex, "Ping");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requests the init resource again, this time with the session cookie and versioning
        /// headers and a 30-second timeout. The response is closed unread, and any exception goes
        /// to the caller.
        /// </summary>
        public void Admin(string ip)
        {
            try {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(GetUrl(ip, ResourceUtil.GetExp(() => TiAssistCore.InitUriSuffix)));
                if (Request.CookieContainer == null) {
                    Request.CookieContainer = new System.Net.CookieContainer();
                }
                AddCookies(Request.CookieContainer);
                AddVersioningHeaders(Request);
                Request.Timeout = 30000;
                Request.GetResponse().Close();
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// A timeout of -1 means the configured HttpTimeout, or the 100 s default if that does not
        /// parse; any other value is used as milliseconds. A WebException goes to HandleException,
        /// which always throws, so the final return null is never reached.
        /// </summary>
        public HttpWebResponse Get(string ip, string endpoint, string accept, int timeout = -1, bool allowRedirect = false)
        {
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
            string completeUrl = GetUrl(ip, endpoint);

            Logger.Info(String.Format("Get {0}", completeUrl));

            HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(completeUrl);
            if (Request.CookieContainer == null)
            {
                Request.CookieContainer = new System.Net.CookieContainer();
            }
            AddCookies(Request.CookieContainer);
            AddVersioningHeaders(Request);
            Request.UserAgent = "Mozilla/5.0 (Windows NT 6.1; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/65.0.3325.181 Safari/537.36";
            Request.Accept = accept;
            if (timeout == -1)
            {
                int httpTimeout = 0;
                if (int.TryParse(TiAssistCore.HttpTimeout, out httpTimeout))
                {
                    Request.Timeout = httpTimeout;
                }
            }
            else
            {
                Request.Timeout = timeout;
            }

            // AutomaticDecompression is not set, so a body the server compresses in answer to this
            // header arrives still encoded, and callers must decode the stream themselves.
            Request.Headers.Add("Accept-Encoding", "gzip, deflate, br");
            Request.Headers.Add("Accept-Language", "en,de-DE;q=0.9,de;q=0.8,en-US;q=0.7");
            Request.Headers.Add("X-Requested-With", "XMLHttpRequest");
            Request.AllowAutoRedirect = allowRedirect;
            try
            {
                return ((HttpWebResponse)Request.GetResponse());
            }
            catch (WebException webex)
            {
                HandleException(webex);
            }

            return null;
        }

        /// <summary>
        /// Static variant for URLs without the configured port. It sends no session cookie, calls
        /// no versioning hook, sets no Accept header and never follows redirects. It does not
        /// install the certificate callback, so HTTPS uses whatever callback is currently set. A
        /// WebException is rethrown as is rather than translated.
        /// </summary>
        public static HttpWebResponse Get(string ip, string endpoint, int timeout = -1)
        {
            string completeUrl = GetUrlWithoutPort(ip, endpoint);
            Logger.Info(String.Format("Get {0}", completeUrl));

            HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(completeUrl);
            if (Request.CookieContainer == null)
            {
                Request.CookieContainer = new System.Net.CookieContainer();
            }

            Request.UserAgent = "Mozilla/5.0 (Windows NT 6.1; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/65.0.3325.181 Safari/537.36";
            if (timeout == -1)
            {
                int httpTimeout = 0;
                if (int.TryParse(TiAssistCore.HttpTimeout, out httpTimeout))
                {
                    Request.Timeout = httpTimeout;
                }
            }
            else
            {
                Request.Timeout = timeout;
            }
            Request.Headers.Add("Accept-Encoding", "gzip, deflate, br");
            Request.Headers.Add("Accept-Language", "en,de-DE;q=0.9,de;q=0.8,en-US;q=0.7");
            Request.Headers.Add("X-Requested-With", "XMLHttpRequest");
            Request.AllowAutoRedirect = false;
            try
            {
                return ((HttpWebResponse)Request.GetResponse());
            }
            catch (WebException webex)
            {
                throw webex;
            }
        }

        /// <summary>
        /// Serializes dataObject with Json.NET and posts it as UTF-8 JSON. A timeout of 0 falls
        /// back to the configured HttpTimeout, a positive value is used directly, and a negative
        /// one leaves the default.
        /// </summary>
        public HttpWebResponse PostJsonBody<T>(string ip, string url, T dataObject, int timeout=0)
        {
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
            string completeUrl = GetUrl(ip, url);
            Logger.Info(String.Format("Post {0} to {1}", dataObject, completeUrl));

            HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(completeUrl);

            // If the setting does not parse, TryParse writes 0 into timeout, the else-if then
            // fails, and the 100 s default stays.
            if (timeout == 0 && int.TryParse(TiAssistCore.HttpTimeout, out timeout))
            {
                Request.Timeout = timeout;
            }
            else if(timeout>0)
            {
                Request.Timeout = timeout;
            }

            if (Request.CookieContainer == null)
            {
                Request.CookieContainer = new System.Net.CookieContainer();
            }

            // Serialize the dataObject
            string data = JsonConvert.SerializeObject(dataObject);
            // Create POST data and convert it to a byte array.
            var bytes = Encoding.UTF8.GetBytes(data);
            Request.ContentLength = bytes.Length;
            Request.Method = "POST";
            Request.ContentType = MIMETYPE_JSON;
            AddCookies(Request.CookieContainer);
            AddVersioningHeaders(Request);
            Request.AllowAutoRedirect = false;
            // The body is written before the try, so a failure opening or writing the request
            // stream propagates as a raw WebException and never reaches HandleException.
            using (Stream PostStream = Request.GetRequestStream())
            {
                PostStream.Write(bytes, 0, bytes.Length);
            }

            try
            {
                return ((HttpWebResponse)Request.GetResponse());
            }
            catch (WebException webex)
            {
                HandleException(webex);
            }
            return null;
        }

        /// <summary>
        /// Posts an empty JSON object, "{}" from serializing a bare object, as the body, with the
        /// same timeout rules as PostJsonBody.
        /// </summary>
        public HttpWebResponse Post(string ip, string url, int timeout = 0)
        {
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                string completeUrl = GetUrl(ip, url);
                Logger.Info(String.Format("Post to {0}", completeUrl));

                HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(completeUrl);
                if (Request.CookieContainer == null)
                {
                    Request.CookieContainer = new System.Net.CookieContainer();
                }

                // Serialize an empty object
                string data = JsonConvert.SerializeObject(new Object());
                // Create POST data and convert it to a byte array.
                var bytes = Encoding.UTF8.GetBytes(data);
                Request.ContentLength = bytes.Length;
                Request.Method = "POST";
                Request.ContentType = MIMETYPE_JSON;
                Request.AllowAutoRedirect = false;
                AddCookies(Request.CookieContainer);
                AddVersioningHeaders(Request);

                if (timeout == 0 && int.TryParse(TiAssistCore.HttpTimeout, out timeout))
                {
                    Request.Timeout = timeout;
                }
                else if (timeout > 0)
                {
                    Request.Timeout = timeout;
                }

                using (Stream PostStream = Request.GetRequestStream())
                {
                    // data.Length equals bytes.Length here because "{}" is two ASCII characters.
                    PostStream.Write(bytes, 0, data.Length);
                }
                return ((HttpWebResponse)Request.GetResponse());
            }
            catch (WebException webex)
            {
                HandleException(webex);
            }
            return null;
        }

        /// <summary>
        /// Always throws. A WebException that carries a response has its body deserialized as
        /// JsonErrorResponse and wrapped in a VelrilinBoxException. Anything else is rethrown,
        /// including a WebException with no response such as a timeout. A body that is not valid
        /// JSON makes the deserializer throw its own exception instead.
        /// </summary>
        private void HandleException(Exception ex)
        {
            if (ex.GetType() == typeof(WebException))
            {
                WebException webException = (WebException)ex;
                if (webException.Response != null)
                {
                    using (var reader = new StreamReader(webException.Response.GetResponseStream()))
                    {
                        throw new VelrilinBoxException(JsonConvert.DeserializeObject<JsonErrorResponse>(reader.ReadToEnd()));
                    }
                }
            }
            throw ex;
        }

        /// <summary>
        /// Uploads filedata as one multipart/form-data part named "file", using the given file name
        /// and content type, and asks for JSON back. Failures after the upload go through
        /// HandleException.
        /// </summary>
        public HttpWebResponse PostFile(string ip, string url, byte[] filedata, string fileName, string fileContentType, int timeout=0)
        {
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);

            string completeUrl = GetUrl(ip, url);
            Logger.Info(String.Format("Post {0} {1} to {2}", fileContentType, fileName, completeUrl));

            HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(completeUrl);
            if (Request.CookieContainer == null)
            {
                Request.CookieContainer = new System.Net.CookieContainer();
            }
            Request.Method = "POST";
            Request.UserAgent = "Mozilla/5.0 (Windows NT 6.1; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/65.0.3325.181 Safari/537.36";
            Request.Headers.Add("Accept-Encoding", "gzip, deflate, br");
            Request.Headers.Add("Accept-Language", "en,de-DE;q=0.9,de;q=0.8,en-US;q=0.7");
            Request.Headers.Add("X-Requested-With", "XMLHttpRequest");
            Request.Accept = MIMETYPE_JSON;
            AddVersioningHeaders(Request);
            AddCookies(Request.CookieContainer);

            // The boundary is a run of dashes plus the current tick count in hex. The body stays
            // parseable only as long as this sequence does not occur inside filedata.
            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
            Request.ContentType = MIMETYPE_MULTIPART_FORM + boundary;

            if (timeout == 0 && int.TryParse(TiAssistCore.HttpTimeout, out timeout))
            {
                Request.Timeout = timeout;
            }
            else if (timeout > 0)
            {
                Request.Timeout = timeout;
            }

            Request.AllowAutoRedirect = false;

            // Body layout: CRLF, --boundary, CRLF, the part headers ending in a blank line, the
            // raw file bytes, then CRLF --boundary-- CRLF to close. The CRLF before the first
            // boundary is treated as preamble by multipart parsers.
            using (Stream requestStream = Request.GetRequestStream())
            {
                requestStream.Write(boundarybytes, 0, boundarybytes.Length);

                // fileName and fileContentType are inserted unescaped, so they must not contain
                // quotes or line breaks, or the part headers change.
                string headerTemplate = string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n", "file", fileName, fileContentType);
                byte[] headerbytes = Encoding.UTF8.GetBytes(headerTemplate);
                requestStream.Write(headerbytes, 0, headerbytes.Length);
                requestStream.Write(filedata, 0, filedata.Length);

                byte[] endBoundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
                requestStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
            }

            try
            {
                return ((HttpWebResponse)Request.GetResponse());
            }
            catch (WebException webex)
            {
                HandleException(webex);
            }
            return null;
        }

        /// <summary>
        /// Plain concatenation of UriPrefix + ip + VelrilinPort + suffix with no separators added,
        /// so any ':' before the port or '/' before the path must already be part of those values.
        /// </summary>
        protected string GetUrl(string ip, string suffix)
        {
            StringBuilder urlBuilder = new StringBuilder(ResourceUtil.GetExp(()=>TiAssistCore.UriPrefix));
            urlBuilder.Append(ip);
            urlBuilder.Append(ResourceUtil.GetExp(() => TiAssistCore.VelrilinPort));
            urlBuilder.Append(suffix);
            
            return urlBuilder.ToString();
        }

        /// <summary>
        /// Same as GetUrl without a suffix: prefix, ip and port, giving the box's base address.
        /// </summary>
        public string GetFormatedIP(string ip)
        {
            StringBuilder urlBuilder = new StringBuilder(ResourceUtil.GetExp(() => TiAssistCore.UriPrefix));
            urlBuilder.Append(ip);
            urlBuilder.Append(ResourceUtil.GetExp(() => TiAssistCore.VelrilinPort));

            return urlBuilder.ToString();
        }

        /// <summary>
        /// Prefix + ip + suffix only, leaving out VelrilinPort, so the port is whatever the rest of
        /// the URL implies. Only the static Get uses it.
        /// </summary>
        static string GetUrlWithoutPort(string ip, string suffix)
        {
            StringBuilder urlBuilder = new StringBuilder(ResourceUtil.GetExp(()=>TiAssistCore.UriPrefix));
            urlBuilder.Append(ip);
            urlBuilder.Append(suffix);
            return urlBuilder.ToString();
        }
    }
}
