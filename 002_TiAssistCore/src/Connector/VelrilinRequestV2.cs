/*
 * Keeps a server session alive by holding two cookies, JSESSIONID and X-TOKEN, and attaching them
 * to each outgoing request. Init fetches the session id from the Set-Cookie header of an initial
 * GET. SetToken later reads the token from another response. Until a token is stored,
 * AddVersioningHeaders adds nothing and AddCookies sends only the session cookie.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using TiAssist.Core.Utils;

namespace TiAssist.Core.Connector
{
    public class VelrilinRequestV2: VelrilinRequest
    {
        private Cookie XToken;

        protected const string XTokenHeader = "X-TOKEN";
        protected const string SessionIdHeader = "JSESSIONID";
        protected const string CookieHeader = "Cookie";

        protected override void AddVersioningHeaders(HttpWebRequest request)
        {
            // Without a token no header is sent, so requests made before SetToken carry only the
            // session cookie.
            if (XToken == null)
                return;

            request.Headers.Add(XTokenHeader, XToken.Value);
            // The Cookie header holds both values together, for example "X-TOKEN=abc;
            // JSESSIONID=123".
            request.Headers.Add(CookieHeader, $"{XTokenHeader}={XToken.Value}; {SessionIdHeader}={sessionIdCookie.Value}");

        }

        public void SetToken(HttpWebResponse response, string ip)
        {
            try
            {
                // For "X-TOKEN=abc; Path=/", the part containing X-TOKEN is "X-TOKEN=abc", and the
                // text after its last '=' is "abc". A missing Set-Cookie header makes Split throw,
                // and the exception is rethrown.
                var token = response.Headers["Set-Cookie"].Split(';').FirstOrDefault(cookie => cookie.Contains(XTokenHeader))?.Split('=').Last();
                XToken = new Cookie(XTokenHeader, token) { Domain = ip };
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public void ResetSessionIdCookie(HttpWebResponse response, string ip)
        {
            try
            {
                // Indexing an empty cookie collection throws, and the exception is rethrown to the
                // caller.
                sessionIdCookie = response.Cookies[0];
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool Init(string ip)
        {
            try
            {
                Logger.Info(string.Format("Init for {0}", ip));
                // These ServicePointManager settings are process-wide, so they affect every later
                // request in the process.
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(this.ValidateServerCertificate);
                HttpWebResponse response = (HttpWebResponse)WebRequest.Create(this.GetUrl(ip, ResourceUtil.GetExp(() => TiAssistCore.InitUriSuffix))).GetResponse();
                using (response)
                    new System.IO.StreamReader(response.GetResponseStream()).ReadToEnd();
                var sessionId = response.Headers["Set-Cookie"].Split(';').FirstOrDefault(cookie => cookie.Contains(SessionIdHeader))?.Split('=').Last();
                sessionIdCookie = new Cookie(SessionIdHeader, sessionId) { Domain = ip };
                // Returns false when no JSESSIONID appears, even though a cookie object was still
                // created.
                return sessionId != null;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        
        protected override void AddCookies(CookieContainer cookies)
        {
            if (sessionIdCookie != null)
            {
                cookies.Add(sessionIdCookie);
            }


            if (XToken == null)
                return;

            cookies.Add(XToken);
        }
    }
}
