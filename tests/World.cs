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
    /// Every test class that opens the program's windows belongs to this collection, whose end
    /// closes them, so that no window thread keeps the test run alive.
    /// </summary>
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramCollection>, IDisposable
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
        /// Closes the program's windows after stopping their threads (a panel's focus thread
        /// runs until the program ends; Form1's closing would end the test run).
        /// </summary>
        public static void CloseAll()
        {
            Gui.Do(() =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f is Form1 || f is OperationPanel || f is login).ToArray())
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
            });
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
