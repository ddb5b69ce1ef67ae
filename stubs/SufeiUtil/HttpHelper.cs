// Stand-in for the SufeiUtil HTTP helper library, which no package registry serves: the calls the
// tool makes, over HttpWebRequest. A request that fails (a bad address, a refused connection, a
// timeout) comes back as a result that carries the error text, never as an exception.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace SufeiUtil
{
    public class HttpItem
    {
        public string URL { get; set; }
        public string Method { get; set; } = "GET";
        public Encoding Encoding { get; set; } = Encoding.UTF8;
        public string ContentType { get; set; } = "text/html";
        public string Postdata { get; set; }

        /// <summary>
        /// Milliseconds.
        /// </summary>
        public int Timeout { get; set; } = 100000;
    }

    public class HttpResult
    {
        public HttpStatusCode StatusCode { get; set; }
        public string StatusDescription { get; set; }
        public string Html { get; set; }
    }

    public class HttpHelper
    {
        public HttpResult GetHtml(HttpItem item)
        {
            HttpResult result = new HttpResult();
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(item.URL);
                request.Method = item.Method.ToUpper();
                request.ContentType = item.ContentType;
                request.Timeout = item.Timeout;
                request.ReadWriteTimeout = item.Timeout;
                if (request.Method == "POST")
                {
                    byte[] body = item.Encoding.GetBytes(item.Postdata ?? "");
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    Read(response, item, result);
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse)
            {
                using (HttpWebResponse response = (HttpWebResponse)ex.Response)
                {
                    Read(response, item, result);
                }
            }
            catch (Exception ex)
            {
                result.StatusDescription = ex.Message;
                result.Html = ex.Message;
            }
            return result;
        }

        private static void Read(HttpWebResponse response, HttpItem item, HttpResult result)
        {
            result.StatusCode = response.StatusCode;
            result.StatusDescription = response.StatusDescription;
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), item.Encoding))
            {
                result.Html = reader.ReadToEnd();
            }
        }
    }
}
