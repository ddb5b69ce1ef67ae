using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using HarmonyLib;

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
        private static readonly Dictionary<Form, KeyValuePair<DialogResult, DateTime>> seen = new Dictionary<Form, KeyValuePair<DialogResult, DateTime>>();
        public static readonly List<string> Messages = new List<string>();
        private static readonly object textLock = new object();

        private static void Start()
        {
            if (host != null)
            {
                return;
            }
            // Mono draws and measures text through libgdiplus, which corrupts its heap (and the
            // test host crashes) when two threads use one font, or Windows Forms' one measuring
            // context, at once; the program shows message boxes from its worker threads, so text
            // is drawn and measured by one thread at a time.
            Harmony harmony = new Harmony("LorviNo.Tests");
            foreach (MethodInfo method in typeof(Graphics).GetMethods().Where(m => m.Name == "DrawString" || m.Name == "MeasureString" || m.Name == "MeasureCharacterRanges"))
            {
                harmony.Patch(method, new HarmonyMethod(typeof(Gui), nameof(EnterText)), finalizer: new HarmonyMethod(typeof(Gui), nameof(LeaveText)));
            }
            // An exception that escapes a window's message handler goes to Mono's
            // Application.OnThreadException, which without a handler shows its own dialog or,
            // on a thread pool thread, closes every form (Form1's closing then ends the test
            // host). Mono throws one itself when a message box shown on a pool thread is
            // destroyed (ApplicationContext.OnMainFormClosed finds no main form). The tests go on
            // as an operator who presses Continue on the exception dialog; the exception is
            // written to the test output.
            Application.ThreadException += (sender, e) => Console.Error.WriteLine(e.Exception);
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

        private static void EnterText()
        {
            Monitor.Enter(textLock);
        }

        private static void LeaveText()
        {
            Monitor.Exit(textLock);
        }

        private static void AnswerMessageBoxes()
        {
            foreach (Form form in Windows())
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
                if (form.GetType().Name != "MessageBoxForm" || !form.Visible || (bool)Private(form, "closing"))
                {
                    continue;
                }
                // A box is visible once its modal loop runs, and the answer is posted then; one
                // posted before the loop took it would be lost. It is posted again each second
                // the box stays open and is not closing: a box closing on another thread may lose
                // its window while the answer is being posted, and Mono then makes a new one.
                KeyValuePair<DialogResult, DateTime> last;
                DialogResult answer;
                lock (Messages)
                {
                    if (seen.TryGetValue(form, out last))
                    {
                        if (DateTime.Now < last.Value)
                        {
                            continue;
                        }
                        answer = last.Key;
                    }
                    else
                    {
                        string text = (string)Private(form, "msgbox_text");
                        MessageBoxButtons buttons = (MessageBoxButtons)Private(form, "msgbox_buttons");
                        answer = buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel ? DialogResult.Yes : DialogResult.OK;
                        Messages.Add(text);
                        KeyValuePair<string, DialogResult> rule = answers.FirstOrDefault(a => text.Contains(a.Key));
                        if (rule.Key != null)
                        {
                            answer = rule.Value;
                        }
                    }
                    seen[form] = new KeyValuePair<DialogResult, DateTime>(answer, DateTime.Now.AddSeconds(1));
                }
                Post(form, () => form.DialogResult = answer);
            }
        }

        /// <summary>
        /// Runs action on the thread of form, which shows its modal loop there, while it is visible.
        /// </summary>
        public static void Post(Form form, Action action)
        {
            try
            {
                form.BeginInvoke(new Action(() =>
                {
                    if (form.Visible)
                    {
                        action();
                    }
                }));
            }
            catch (InvalidOperationException)
            {
                // The form closed and lost its handle meanwhile.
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

        /// <summary>
        /// The forms open besides the window host. Forms open and close on several threads; Mono
        /// adds and removes them under the collection's lock, so they are read under it too.
        /// </summary>
        public static Form[] Windows()
        {
            lock (Application.OpenForms)
            {
                return Application.OpenForms.Cast<Form>().Where(f => f != host).ToArray();
            }
        }

        public static IEnumerable<T> OpenForms<T>() where T : Form
        {
            return Windows().OfType<T>().ToArray();
        }
    }
}
