using System;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace LorviNo.Tests
{
    /// <summary>
    /// What an operator does with the main window and a panel: submit an order on a port, scan
    /// a serial, wait for the pass to end, read a label.
    /// </summary>
    public static class Panel
    {
        public static OperationPanel Submit(Form1 main, string port, string order)
        {
            int before = Gui.OpenForms<OperationPanel>().Count();
            Gui.Do(() =>
            {
                ComboBox com = Gui.Find<ComboBox>(main, "TVCOM");
                com.Items.Clear();
                com.Items.AddRange(SerialPort.GetPortNames());
                com.SelectedItem = port;
                Gui.Find<TextBox>(main, "OrderText").Text = order;
            });
            World.Click(main, "OrderSubmit");
            return Gui.OpenForms<OperationPanel>().Count() > before ? Gui.OpenForms<OperationPanel>().Last() : null;
        }

        /// <summary>
        /// Types the serial into the SN box and presses Enter.
        /// </summary>
        public static void Scan(OperationPanel panel, string sn)
        {
            Gui.Do(() =>
            {
                TextBox box = Gui.Find<TextBox>(panel, "SNText");
                box.Text = sn;
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new KeyEventArgs(Keys.Enter) });
            });
        }

        /// <summary>
        /// Waits for the pass to end and gives its result label's text.
        /// </summary>
        public static string Result(OperationPanel panel, int seconds = 90)
        {
            Gui.WaitFor(() => Gui.Find<TextBox>(panel, "SNText").Enabled && Text(panel, "ResultStatus") != "Wait", seconds);
            return Text(panel, "ResultStatus");
        }

        public static string Text(Control parent, string name)
        {
            return Gui.Run(() => Gui.Find<Control>(parent, name).Text);
        }
    }
}
