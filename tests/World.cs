using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorviNo.Tests
{
    /// <summary>
    /// The test classes that open the program's windows, run one after another.
    /// </summary>
    [CollectionDefinition("Program")]
    public class ProgramCollection
    {
    }

    /// <summary>
    /// A test of the program's windows: what it leaves open is closed after it.
    /// </summary>
    public abstract class ProgramTest : IDisposable
    {
        public void Dispose()
        {
            World.CloseAll();
        }
    }

    /// <summary>
    /// The program's surroundings for a test: its files in the test folder, the factory server
    /// stand-in on the port the test App.config names, and the program's open windows.
    /// </summary>
    public static class World
    {
        public static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;
        private static FactoryServer.Server server;

        public static FactoryServer.Server Server
        {
            get
            {
                if (server == null)
                {
                    int port = new Uri(StructList.CheckServerConnectionUrl).Port;
                    server = new FactoryServer.Server(port, Path.Combine(Base, "factory-data.json"), Path.Combine(Base, "factory-server-out"));
                    server.Start();
                }
                return server;
            }
        }

        /// <summary>
        /// Closes the program's windows and starts from the shipped Config.json (changed by
        /// configure), no saved factory, no Error.db and no key database for the orders named.
        /// </summary>
        public static void Fresh(Action<JObject> configure = null, params string[] orders)
        {
            CloseAll();
            Gui.Reset();
            Server.RefuseReports = false;
            JObject config = JObject.Parse(File.ReadAllText(Path.Combine(Base, "..", "..", "..", "..", "src", "Config.json")));
            configure?.Invoke(config);
            File.WriteAllText(Path.Combine(Base, "Config.json"), config.ToString());
            APPconfigHelper.WriteConfig("FactoryName", "");
            APPconfigHelper.WriteConfig("FactoryNum", "");
            File.Delete(Path.Combine(Base, "Error.db"));
            foreach (string order in orders)
            {
                File.Delete(Path.Combine(Base, "Keys", order + ".db"));
            }
        }

        /// <summary>
        /// Closes everything the program left open: a pass still running ends first, message
        /// boxes are answered, Download and Upgrade end their downloads, other dialogs are
        /// cancelled on their own threads; then the threads of the program's windows that run
        /// until the program ends are stopped and the windows closed (Form1 only disposed: its
        /// closing would end the test run), until only the test's window host is left.
        /// </summary>
        public static void CloseAll()
        {
            Gui.WaitFor(() => Gui.OpenForms<OperationPanel>().All(p => p.IsDisposed || Gui.Find<TextBox>(p, "SNText").Enabled));
            bool closed = Gui.WaitFor(() =>
            {
                Form[] open = Gui.Windows();
                Form[] windows = open.Where(f => f is Form1 || f is OperationPanel || f is login).ToArray();
                foreach (Form dialog in open.Except(windows).Where(f => f.Modal && !(f is Download || f is Upgrade) && f.GetType().Name != "MessageBoxForm"))
                {
                    Gui.Post(dialog, () => dialog.DialogResult = DialogResult.Cancel);
                }
                if (windows.Length < open.Length)
                {
                    return false;
                }
                foreach (Form form in windows)
                {
                    foreach (FieldInfo field in form.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType == typeof(Thread)))
                    {
                        Thread thread = (Thread)field.GetValue(form);
                        if (thread != null && thread.IsAlive && thread != Thread.CurrentThread)
                        {
                            thread.Abort();
                        }
                    }
                    if (form is OperationPanel)
                    {
                        form.Close();
                    }
                    form.Dispose();
                }
                return windows.Length == 0;
            }, 60);
            Assert.True(closed, "Windows still open: " + string.Join(", ", Gui.Run(() => Gui.Windows().Select(f => f.GetType().Name + " " + f.Text))));
        }

        /// <summary>
        /// Runs sql on Error.db (db "Error") or on the order key database Keys\&lt;db&gt;.db, with
        /// values as @p0, @p1, ...; NULL comes back as null.
        /// </summary>
        public static object Sql(string db, string sql, params object[] values)
        {
            string file = db == "Error" ? Path.Combine(Base, "Error.db") : Path.Combine(Base, "Keys", db + ".db");
            using (SQLiteConnection connection = new SQLiteConnection("data source=" + file))
            {
                connection.Open();
                SQLiteCommand command = new SQLiteCommand(sql, connection);
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                object value = command.ExecuteScalar();
                return value is DBNull ? null : value;
            }
        }

        public static Form1 MainWindow(int enable)
        {
            return Gui.Run(() =>
            {
                Form1 form = new Form1(enable);
                form.Show();
                return form;
            });
        }

        public static void Click(Control parent, string button)
        {
            Gui.Do(() => Gui.Find<Button>(parent, button).PerformClick());
        }
    }
}
