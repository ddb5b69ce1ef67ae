// Stand-in for the SufeiUtil HTTP helper library, which no package registry serves: the calls the
// tool makes. A request that fails (a bad address, a refused connection, a timeout) comes back as
// a result that carries the error text, never as an exception.
// It speaks HTTP/1.0 over a plain blocking socket: under Mono, HttpWebRequest's synchronous calls
// wait on work of the shared thread pool, and the tool's socket callbacks (which show message
// boxes) can hold that up, so a request made from a window waited out its whole timeout.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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
                Uri uri = new Uri(item.URL);
                string method = item.Method.ToUpper();
                byte[] body = method == "POST" ? item.Encoding.GetBytes(item.Postdata ?? "") : new byte[0];
                string head = method + " " + uri.PathAndQuery + " HTTP/1.0\r\nHost: " + uri.Authority + "\r\nContent-Type: " + item.ContentType + "\r\nContent-Length: " + body.Length + "\r\n\r\n";
                byte[] answer;
                using (Socket socket = Connect(uri, item.Timeout))
                using (NetworkStream stream = new NetworkStream(socket))
                using (MemoryStream received = new MemoryStream())
                {
                    byte[] request = Encoding.ASCII.GetBytes(head).Concat(body).ToArray();
                    stream.Write(request, 0, request.Length);
                    stream.CopyTo(received);
                    answer = received.ToArray();
                }
                int end = Encoding.ASCII.GetString(answer).IndexOf("\r\n\r\n");
                string[] status = Encoding.ASCII.GetString(answer, 0, end).Split(new[] { "\r\n" }, StringSplitOptions.None)[0].Split(new[] { ' ' }, 3);
                result.StatusCode = (HttpStatusCode)int.Parse(status[1]);
                result.StatusDescription = status.Length > 2 ? status[2] : "";
                result.Html = item.Encoding.GetString(answer, end + 4, answer.Length - end - 4);
            }
            catch (Exception ex)
            {
                result.StatusDescription = ex.Message;
                result.Html = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// A connected socket whose connecting, sending and receiving each give up after timeout
        /// milliseconds.
        /// </summary>
        private static Socket Connect(Uri uri, int timeout)
        {
            IPAddress address = Dns.GetHostAddresses(uri.Host).First(a => a.AddressFamily == AddressFamily.InterNetwork);
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.SendTimeout = timeout;
            socket.ReceiveTimeout = timeout;
            socket.Blocking = false;
            try
            {
                socket.Connect(address, uri.Port);
            }
            catch (SocketException ex) when (ex.SocketErrorCode == SocketError.WouldBlock || ex.SocketErrorCode == SocketError.InProgress)
            {
                if (!socket.Poll(timeout * 1000, SelectMode.SelectWrite))
                {
                    socket.Close();
                    throw new TimeoutException("The operation has timed out.");
                }
                int error = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Error);
                if (error != 0)
                {
                    socket.Close();
                    throw new SocketException(error);
                }
            }
            socket.Blocking = true;
            return socket;
        }
    }
}
