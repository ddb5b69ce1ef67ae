// Stand-in for the factory's local key server (TCP port 4530), used to run and test the tool
// here. It serves the tool's own order key databases Keys/<order>.db to the operation panels that
// run with ServerConfig.UsingLocalServer and Preload on:
//   "<host>:orderNow:<order>"            -> the order message JSON, or "Error order!"
//   "Code:<SN>"                          -> the stored key JSON, "Error: ..." or "Not found:<SN>"
//   "<SN>:success,using time:<seconds>"  -> no answer; the serial's copy_date is set
// The panel sends no delimiters and handles each receive as one message, so each receive here is
// one request and each answer is sent with one Send.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LocalKeyServer
{
    public class Server
    {
        public const string ErrorOrder = "Error order!";

        private const string OrderTag = ":orderNow:";
        private const string CodeTag = "Code:";
        private const string SuccessTag = ":success,using time:";

        // The panel reads all of these from a key message, so each one is always sent.
        private static readonly string[] KeyFields = { "did", "mac", "hdcp", "hdcp22", "widi", "widevine", "esn", "cikey", "mgk", "attestation" };

        private readonly IPAddress ip;
        private readonly int port;
        private readonly string keysDir;
        private readonly List<Socket> clients = new List<Socket>();
        private TcpListener listener;
        private Thread acceptThread;
        private volatile bool running;

        /// <summary>
        /// Milliseconds each answer waits before it is sent, as on a busy server.
        /// </summary>
        public int AnswerDelay { get; set; }

        public Server(string ip, int port, string keysDir)
        {
            this.ip = IPAddress.Parse(ip);
            this.port = port;
            this.keysDir = keysDir;
        }

        public void Start()
        {
            listener = new TcpListener(ip, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            running = true;
            acceptThread = new Thread(AcceptLoop) { IsBackground = true };
            acceptThread.Start();
            Log("listening on " + ip + ":" + port + ", keys folder " + Path.GetFullPath(keysDir));
        }

        public void Stop()
        {
            if (!running)
            {
                return;
            }
            running = false;
            listener.Stop();
            lock (clients)
            {
                foreach (Socket client in clients)
                {
                    client.Close();
                }
                clients.Clear();
            }
            acceptThread.Join();
            Log("stopped");
        }

        private void AcceptLoop()
        {
            while (running)
            {
                Socket client;
                try
                {
                    client = listener.AcceptSocket();
                }
                catch (Exception)
                {
                    // Stop closed the listener.
                    return;
                }
                lock (clients)
                {
                    clients.Add(client);
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(Socket client)
        {
            string peer = client.RemoteEndPoint.ToString();
            Log(peer + " connected");
            // Each connection is one panel, working on the order its orderNow message named.
            string order = null;
            byte[] buffer = new byte[65536];
            try
            {
                while (true)
                {
                    int len = client.Receive(buffer);
                    if (len == 0)
                    {
                        break;
                    }
                    string request = Encoding.UTF8.GetString(buffer, 0, len);
                    Log(peer + " <- " + request);
                    string answer = Handle(request, ref order);
                    if (answer != null)
                    {
                        Thread.Sleep(AnswerDelay);
                        client.Send(Encoding.UTF8.GetBytes(answer));
                        Log(peer + " -> " + answer);
                    }
                }
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
            {
                // The client went away, or Stop closed the socket.
            }
            lock (clients)
            {
                clients.Remove(client);
            }
            client.Close();
            Log(peer + " disconnected");
        }

        /// <summary>
        /// Answers one request from a panel. order is the connection's current order, set by an
        /// orderNow message that named a complete database. Returns null when nothing is to be
        /// sent back.
        /// </summary>
        public string Handle(string request, ref string order)
        {
            string text = request.Trim();
            try
            {
                if (text.StartsWith(CodeTag))
                {
                    if (order == null)
                    {
                        return ErrorOrder;
                    }
                    return KeyMessage(order, text.Substring(CodeTag.Length).Trim());
                }
                int at = text.IndexOf(OrderTag);
                if (at >= 0)
                {
                    string named = text.Substring(at + OrderTag.Length).Trim();
                    order = null;
                    string answer = OrderMessage(named);
                    if (answer != ErrorOrder)
                    {
                        order = named;
                    }
                    return answer;
                }
                at = text.IndexOf(SuccessTag);
                if (at >= 0)
                {
                    if (order == null)
                    {
                        return ErrorOrder;
                    }
                    // No answer: the panel expects none, and one could arrive together with the
                    // next key answer in a single receive and spoil it.
                    MarkCopied(order, text.Substring(0, at).Trim());
                    return null;
                }
                Log("unknown request, not answered");
                return null;
            }
            catch (Exception ex)
            {
                Log("failed: " + ex.GetType().Name + ": " + OneLine(ex.Message));
                if (order == null)
                {
                    return ErrorOrder;
                }
                return "Error: the server could not read " + order + ".db";
            }
        }

        private string OrderMessage(string order)
        {
            if (!File.Exists(DbPath(order)))
            {
                return ErrorOrder;
            }
            using (SQLiteConnection conn = Open(order))
            {
                NameValueCollection mid = ReadRow(conn, "select * from mid where bid=@value and status='1'", order);
                if (mid == null)
                {
                    return ErrorOrder;
                }
                JObject message = new JObject();
                message["type"] = "Order Message";
                message["ctype"] = mid.Get("ctype");
                message["version"] = mid.Get("version");
                message["pid"] = mid.Get("pid");
                NameValueCollection roku = ReadRow(conn, "select * from rokuCustomer where ordernum=@value", order);
                if (roku == null)
                {
                    message["rokuCustomer"] = "";
                }
                else
                {
                    JObject customer = new JObject();
                    foreach (string field in new[] { "brand", "region", "oemmodel", "supportphone", "supporturl", "productiondate", "remotetype" })
                    {
                        customer[field] = roku.Get(field);
                    }
                    message["rokuCustomer"] = customer;
                }
                return message.ToString(Formatting.None);
            }
        }

        private string KeyMessage(string order, string sn)
        {
            using (SQLiteConnection conn = Open(order))
            {
                NameValueCollection row = ReadRow(conn, "select * from keys where sn=@value", sn);
                if (row == null)
                {
                    // No "Error", "type" or key names, so the panel shows its own
                    // not-in-database message.
                    return "Not found:" + sn;
                }
                if (row.Get("copy_date").Length > 0)
                {
                    return "Error: " + sn + " already copied";
                }
                JObject keys;
                try
                {
                    keys = JObject.Parse(row.Get("keys"));
                }
                catch (JsonException)
                {
                    return "Error: " + sn + " has no valid key record";
                }
                foreach (string field in KeyFields)
                {
                    if (keys[field] == null || keys[field].Type == JTokenType.Null)
                    {
                        keys[field] = "";
                    }
                }
                return keys.ToString(Formatting.None);
            }
        }

        private void MarkCopied(string order, string sn)
        {
            using (SQLiteConnection conn = Open(order))
            {
                SQLiteCommand cmd = new SQLiteCommand("update keys set copy_date=datetime(CURRENT_TIMESTAMP,'localtime') where sn=@sn", conn);
                cmd.Parameters.AddWithValue("@sn", sn);
                if (cmd.ExecuteNonQuery() > 0)
                {
                    Log("copied: " + sn + " in " + order + ".db");
                }
                else
                {
                    Log("not updated: " + sn + " is not in " + order + ".db");
                }
            }
        }

        private string DbPath(string order)
        {
            return Path.Combine(keysDir, order + ".db");
        }

        private SQLiteConnection Open(string order)
        {
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
            builder.DataSource = DbPath(order);
            builder.FailIfMissing = true;
            SQLiteConnection conn = new SQLiteConnection(builder.ToString());
            conn.Open();
            return conn;
        }

        /// <summary>
        /// The first row of a query with one parameter @value, or null when there is none. NULL
        /// columns read back as "".
        /// </summary>
        private static NameValueCollection ReadRow(SQLiteConnection conn, string sql, string value)
        {
            SQLiteCommand cmd = new SQLiteCommand(sql, conn);
            cmd.Parameters.AddWithValue("@value", value);
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                return reader.Read() ? reader.GetValues() : null;
            }
        }

        private static string OneLine(string text)
        {
            return text.Replace("\r", "\\r").Replace("\n", "\\n");
        }

        private static void Log(string text)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + OneLine(text));
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            string ip = "127.0.0.1";
            int port = 4530;
            string keys = "Keys";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--ip" && i + 1 < args.Length)
                {
                    ip = args[++i];
                }
                else if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port))
                {
                    i++;
                }
                else if (args[i] == "--keys" && i + 1 < args.Length)
                {
                    keys = args[++i];
                }
                else
                {
                    Console.Error.WriteLine("usage: LocalKeyServer.exe [--ip 127.0.0.1] [--port 4530] [--keys DIR]");
                    Console.Error.WriteLine("  DIR holds the order key databases <order>.db (default: Keys)");
                    return 2;
                }
            }
            if (!Directory.Exists(keys))
            {
                Console.Error.WriteLine("keys folder not found: " + keys);
                return 2;
            }

            // Runs until the process is ended (Ctrl+C or kill); the system closes the sockets.
            new Server(ip, port, keys).Start();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
