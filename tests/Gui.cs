using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace LorviNo.Tests
{
    /// <summary>
    /// Runs the program's windows on one STA thread with a message loop, the way the program
    /// does, and answers its message boxes: each one shown is recorded and closed with the answer
    /// set for text it contains, or with OK / Yes.
    /// </summary>
    public static class Gui
    {
        private static Form host;
        private static readonly List<KeyValuePair<string, DialogResult>> answers = new List<KeyValuePair<string, DialogResult>>();
        private static string fileToChoose;
        private static readonly HashSet<Form> seen = new HashSet<Form>();
        public static readonly List<string> Messages = new List<string>();

        private static void Start()
        {
            if (host != null)
            {
                return;
            }
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                host = new Form() { ShowInTaskbar = false };
                IntPtr handle = host.Handle;
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 50 };
                timer.Tick += (sender, e) => AnswerMessageBoxes();
                timer.Start();
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
        }

        private static void AnswerMessageBoxes()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (form.GetType().Name == "DialogForm" && form.Visible && fileToChoose != null)
                {
                    // A file dialog: type the file chosen and press Open.
                    FileDialog dialog = (FileDialog)Private(form, "owner");
                    ((ComboBox)Private(dialog, "fileNameComboBox")).Text = fileToChoose;
                    fileToChoose = null;
                    ((Button)Private(dialog, "openSaveButton")).PerformClick();
                    continue;
                }
                if (form.GetType().Name != "MessageBoxForm" || seen.Contains(form))
                {
                    continue;
                }
                seen.Add(form);
                string text = (string)Private(form, "msgbox_text");
                MessageBoxButtons buttons = (MessageBoxButtons)Private(form, "msgbox_buttons");
                DialogResult answer = buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel ? DialogResult.Yes : DialogResult.OK;
                lock (Messages)
                {
                    Messages.Add(text);
                    KeyValuePair<string, DialogResult> rule = answers.FirstOrDefault(a => text.Contains(a.Key));
                    if (rule.Key != null)
                    {
                        answer = rule.Value;
                    }
                }
                form.BeginInvoke(new Action(() => { form.DialogResult = answer; }));
            }
        }

        private static object Private(object owner, string field)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance);
                if (info != null)
                {
                    return info.GetValue(owner);
                }
            }
            return null;
        }

        /// <summary>
        /// The next file dialog gets this file.
        /// </summary>
        public static void ChooseFile(string path)
        {
            fileToChoose = path;
        }

        /// <summary>
        /// Message boxes containing text get this answer from now on.
        /// </summary>
        public static void Answer(string text, DialogResult answer)
        {
            lock (Messages)
            {
                answers.Insert(0, new KeyValuePair<string, DialogResult>(text, answer));
            }
        }

        /// <summary>
        /// Forgets the messages seen and the answers set.
        /// </summary>
        public static void Reset()
        {
            lock (Messages)
            {
                Messages.Clear();
                answers.Clear();
            }
        }

        public static bool Shown(string text)
        {
            lock (Messages)
            {
                return Messages.Any(m => m.Contains(text));
            }
        }

        public static T Run<T>(Func<T> action)
        {
            Start();
            return (T)host.Invoke(action);
        }

        public static void Do(Action action)
        {
            Start();
            host.Invoke(action);
        }

        /// <summary>
        /// Waits up to seconds for the condition, checked on the window thread.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                if (Run(condition))
                {
                    return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        public static IEnumerable<T> OpenForms<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().ToArray();
        }
    }
}
