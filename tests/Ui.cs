using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace zeus.Tests
{
    /// <summary>
    /// Runs the program's windows on one UI thread with its own message loop, as the program does,
    /// and answers its modal windows: a message box is closed and its text kept, another dialog
    /// is handed to OnDialog.
    /// </summary>
    public static class Ui
    {
        private static Form host;
        public static readonly List<string> Messages = new List<string>();
        public static Func<Form, bool> OnDialog;
        public static readonly string DataHome = Path.Combine(Path.GetTempPath(), "zeus-tests-" + Guid.NewGuid().ToString("N"));

        static Ui()
        {
            // Everything the program keeps per user goes to a folder of the test run.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(DataHome, "data"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(DataHome, "config"));
            LinkProgramFolder();
            host = UiThread.Start();
        }

        /// <summary>
        /// The program looks for its files beside its executable (Application.StartupPath), which
        /// under the test runner is the runner's folder: the program's files are linked there.
        /// </summary>
        private static void LinkProgramFolder()
        {
            string programFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
            if (Application.StartupPath == programFolder) return;
            foreach (string name in new[] { "APPIPLIB.dll", "MiiDTGAPI.dll", "SWCubi.ini", "Help", "Plug-Ins", "JP2K_EXE.exe" })
            {
                System.Diagnostics.Process.Start("ln", string.Format("-sfn \"{0}/{1}\" \"{2}/{1}\"", programFolder, name, Application.StartupPath)).WaitForExit();
            }
        }

        public static void Run(Action action)
        {
            Exception error = null;
            host.Invoke(new MethodInvoker(() =>
            {
                try { action(); }
                catch (Exception ex) { error = ex; }
            }));
            if (error != null) throw new Exception(error.Message, error);
        }

        public static T Run<T>(Func<T> func)
        {
            T result = default(T);
            Run(() => { result = func(); });
            return result;
        }

        /// <summary>Pumps the UI thread's messages until the condition holds (or the time is up).</summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 20000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        internal static void AnswerDialogs()
        {
            foreach (Form form in new List<Form>(Application.OpenForms.Cast()))
            {
                if (!form.Visible || !form.Modal) continue;
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null)
                {
                    Messages.Add((string)text.GetValue(form));
                    form.Close();
                }
                else if (OnDialog != null && OnDialog(form))
                {
                    OnDialog = null;
                }
            }
        }

        private static IEnumerable<Form> Cast(this FormCollection forms)
        {
            foreach (Form form in forms) yield return form;
        }

        /// <summary>A private member of an object, as the program's own code reaches it.</summary>
        public static T Get<T>(object target, string name)
        {
            Type type = target.GetType();
            FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            if (field != null) return (T)field.GetValue(target);
            return (T)type.GetProperty(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).GetValue(target, null);
        }

        public static object Call(object target, string name, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }
    }

    internal static class UiThread
    {
        public static Form Start()
        {
            Form form = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                form = new Form();
                IntPtr handle = form.Handle;
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) => Ui.AnswerDialogs();
                timer.Start();
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            return form;
        }
    }
}
