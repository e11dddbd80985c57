/*
 * Test harness shared by the UI tests. It keeps one STA thread with a message loop, on which every
 * window of every test lives. OnUiThread marshals a test body there and closes the program
 * afterwards. Start resets the Starter statics and then builds and wires the forms. Call and Find
 * reach private handlers and nested controls by name. Until polls without blocking the loop.
 * Answer and Window use a WinForms timer, which keeps ticking inside modal loops, to read and
 * close dialogs. Stub runs a python3 server from stubs/ and collects the lines it prints.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace talvetor.Tests
{
    /// <summary>
    /// Runs the program's windows joined as Program.Main joins them, on one STA thread with a message loop, and
    /// answers the message boxes and windows they show.
    /// </summary>
    static class App
    {
        /// <summary>
        /// The admin stub listens here. The static constructor points the program at it through
        /// ADMIN_BASE_URL.
        /// </summary>
        public const int AdminPort = 18931;

        /// <summary>
        /// Runs before any member of App is first used, so the environment is set before any
        /// Starter is built through App.
        /// </summary>
        static App()
        {
            Environment.SetEnvironmentVariable("ADMIN_BASE_URL", "http://127.0.0.1:" + AdminPort);
            Environment.SetEnvironmentVariable("SCHTASKS_FILE", Path.Combine(NewDir(), "tasks"));
        }

        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);

        static string FindRoot(string sDir)
        {
            // TrimEnd('/') makes GetDirectoryName return the parent. For "/r/bin/" it would return
            // "/r/bin" itself, and for "/r/bin" it returns "/r".
            return File.Exists(Path.Combine(sDir, "talvetor.slnx")) ? sDir : FindRoot(Path.GetDirectoryName(sDir.TrimEnd('/')));
        }

        public static string NewDir()
        {
            // Each call gets a new folder named with a 32-hex-digit Guid, so tests never share a
            // config.ini unless they pass the same folder.
            string sDir = Path.Combine(Path.GetTempPath(), "talvetor-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sDir);
            return sDir;
        }

        // Mono's WinForms posts every await back to the first thread that ran a message loop, so all windows
        // of the tests live on this one thread.
        static Control oUiThread;
        /// <summary>
        /// The Starter that Start built last, closed by OnUiThread after the body.
        /// </summary>
        static Starter oCurrent;

        static Control StartUiThread()
        {
            Control oControl = null;
            ManualResetEventSlim oReady = new ManualResetEventSlim();
            Thread oThread = new Thread(() =>
            {
                // Creating the control's handle on this thread binds BeginInvoke to this thread.
                // oReady keeps the caller waiting until that handle exists.
                oControl = new Control();
                oControl.CreateControl();
                oReady.Set();
                // Runs with no main form until the process ends. Marking the thread as background
                // lets the test host exit anyway.
                Application.Run();
            });
            oThread.IsBackground = true;
            oThread.SetApartmentState(ApartmentState.STA);
            oThread.Start();
            oReady.Wait();
            return oControl;
        }

        /// <summary>Runs body on the windows' thread; the program it started is closed after it.</summary>
        public static void OnUiThread(Func<Task> body)
        {
            oUiThread = oUiThread ?? StartUiThread();
            TaskCompletionSource<bool> oDone = new TaskCompletionSource<bool>();
            // The body is queued to the UI thread. Its exception is caught there and carried to
            // the waiting test thread through oDone.
            oUiThread.BeginInvoke(new Action(async () =>
            {
                Exception oError = null;
                try
                {
                    await body();
                }
                catch (Exception ex)
                {
                    oError = ex;
                }
                if (oCurrent != null)
                {
                    // bCanExit is set through reflection, since a plain Close() is refused, as the
                    // close test shows. The statics stay as they are until the next Start.
                    typeof(Starter).GetField("bCanExit", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(oCurrent, true);
                    oCurrent.Close();
                    oCurrent = null;
                }
                if (oError == null)
                {
                    oDone.SetResult(true);
                }
                else
                {
                    oDone.SetException(oError);
                }
            }));
            // Blocks the test thread for up to 2 minutes while the UI thread runs the body.
            if (Task.WhenAny(oDone.Task, Task.Delay(TimeSpan.FromMinutes(2))).Result != oDone.Task)
            {
                throw new TimeoutException("the test did not finish");
            }
            // GetResult rethrows the body's own exception rather than an AggregateException.
            oDone.Task.GetAwaiter().GetResult();
        }

        /// <summary>The program as Program.Main joins it, with config.ini in sDir (null: a new empty folder).</summary>
        public static Starter Start(string sDir = null)
        {
            // These statics outlive every Starter, so each start clears what the previous test
            // left behind. bApiServerConnect is private and is set through reflection.
            Starter.bLicenseActivated = false;
            Starter.bEquipmentSystemReady = false;
            SetStatic("bApiServerConnect", false);
            Starter.oLicense = new Starter.hLicense { object_id = 0, activation_code = "" };
            Starter.oLicenseLast = new Starter.hLicense { object_id = 0, activation_code = "" };
            Starter.hEquipmentSystemConfigList.Clear();
            Starter.hEquipmentSystemServerConnectState.Clear();
            Starter.aErrorList.Clear();

            ApplicationData oApplicationData = new ApplicationData();
            Register oRegister = new Register();
            Starter oStarter = new Starter(oApplicationData, oRegister, new Debug());
            // The same wiring as the program's own start: data init, then the Register window's
            // two events.
            oApplicationData.init(oStarter);
            oRegister.eGetEquipmentSystemConfigKeyCount += Starter.getEquipmentSystemConfigKeyCount;
            oRegister.eSendRequest += oStarter.sendRequest;
            // Assigned before Show, so the path is in place when the form is first shown.
            oStarter.sConfigPath = Path.Combine(sDir ?? NewDir(), "config.ini");
            oStarter.Show();
            return oCurrent = oStarter;
        }

        static void SetStatic(string sName, object oValue)
        {
            typeof(Starter).GetField(sName, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, oValue);
        }

        public static object Call(object oTarget, string sMethod, params object[] aArgs)
        {
            MethodInfo oMethod = oTarget.GetType().GetMethod(sMethod, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            // An event handler with two parameters called without arguments gets (null,
            // EventArgs.Empty). For example, Call(oStarter, "MenuUpdate_Click") invokes it with
            // those two values, while a one-parameter method gets aArgs as given. The method's
            // return value is passed back, such as the Task from getEvent.
            return oMethod.Invoke(oTarget, oMethod.GetParameters().Length == 2 && aArgs.Length == 0 ? new object[] { null, EventArgs.Empty } : aArgs);
        }

        public static object Field(Starter oStarter, string sName)
        {
            return typeof(Starter).GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(oStarter);
        }

        public static Control Find(Control oParent, string sName)
        {
            // Searches all descendants. The [0] throws when no control has that name.
            return oParent.Controls.Find(sName, true)[0];
        }

        public static string Label(Form oForm, string sAction)
        {
            // For example, "LicenseActivate" reads the control
            // WorkStartActionLicenseActivateResult.
            return Find(oForm, "WorkStartAction" + sAction + "Result").Text;
        }

        public static async Task Until(Func<bool> fCondition, string sWhat, int iSeconds = 20)
        {
            DateTime dtEnd = DateTime.Now.AddSeconds(iSeconds);
            // The condition is tested before any delay, so one that is already true returns at
            // once. Awaiting Task.Delay keeps the UI thread pumping messages between the 100 ms
            // polls.
            while (!fCondition())
            {
                if (DateTime.Now > dtEnd)
                {
                    throw new TimeoutException("waited for " + sWhat);
                }
                await Task.Delay(100);
            }
        }

        /// <summary>Answers the next message boxes, one result each; the task gives their texts.</summary>
        public static async Task<string> Answer(params DialogResult[] aResults)
        {
            string sTexts = "";
            foreach (DialogResult oResult in aResults)
            {
                // The boxes are handled in order: the next watcher starts only after the previous
                // box has closed. The first watcher starts synchronously, so calling Answer before
                // the click is enough. The texts are joined with "\n".
                sTexts += (sTexts == "" ? "" : "\n") + await Window("MessageBoxForm", oForm => (string)oForm.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(oForm), oResult);
            }
            return sTexts;
        }

        /// <summary>Waits for a modal window of the type named, reads it with fRead and closes it with oResult.</summary>
        public static Task<string> Window(string sType, Func<Form, string> fRead, DialogResult oResult = DialogResult.Cancel)
        {
            // RunContinuationsAsynchronously keeps SetResult from running the awaiting test body
            // inside this timer's Tick handler.
            TaskCompletionSource<string> oDone = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            System.Windows.Forms.Timer oTimer = new System.Windows.Forms.Timer { Interval = 100 };
            Form oAnswered = null;
            string sText = null;
            oTimer.Tick += (s, e) =>
            {
                // The answer is given once the window has closed and its modal loop has ended.
                if (oAnswered != null)
                {
                    // Completion waits until the answered form is hidden, so the awaiting code
                    // resumes after ShowDialog has returned.
                    if (!oAnswered.Visible)
                    {
                        oTimer.Stop();
                        oDone.SetResult(sText);
                    }
                    return;
                }
                foreach (Form oForm in Application.OpenForms)
                {
                    // Only a visible modal form whose type name matches is taken, and the first
                    // one found is answered.
                    if (oForm.GetType().Name == sType && oForm.Modal && oForm.Visible)
                    {
                        sText = fRead(oForm);
                        // Setting DialogResult on a modal form closes it and ends its ShowDialog.
                        oForm.DialogResult = oResult;
                        oAnswered = oForm;
                        return;
                    }
                }
            };
            oTimer.Start();
            return oDone.Task;
        }
    }

    /// <summary>A stand-in from stubs/ run as its own process; keeps the lines it prints.</summary>
    sealed class Stub : IDisposable
    {
        /// <summary>
        /// The equipment-system stub listens here.
        /// </summary>
        public const int MacroscopPort = 18932;

        readonly Process oProcess;
        readonly List<string> aLines = new List<string>();

        public Stub(string sScript, string sArgs)
        {
            oProcess = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(App.Root, "stubs", sScript) + "\" " + sArgs)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // Lines arrive on a thread-pool thread, so the list is locked. The null Data that
            // marks the end of the stream is skipped.
            oProcess.OutputDataReceived += (s, e) =>
            {
                lock (aLines)
                {
                    if (e.Data != null) aLines.Add(e.Data);
                }
            };
            oProcess.BeginOutputReadLine();
            // Lines("") matches every line, so this waits up to 10 s for the stub's first printed
            // line and takes that line as readiness.
            for (int i = 0; i < 100 && Lines("").Length == 0; i++)
            {
                Thread.Sleep(100);
            }
        }

        public static Stub Admin(string sArgs = "")
        {
            // The port comes first, then any extra arguments, such as the update offer in
            // AdminTests.
            return new Stub("admin_server.py", App.AdminPort + " " + sArgs);
        }

        public static Stub Macroscop(string sPassword = "secret")
        {
            // The arguments are the port, the login "admin", the password, and the path of the
            // data file the stub serves.
            return new Stub("macroscop_server.py", MacroscopPort + " admin " + sPassword + " \"" + Path.Combine(App.Root, "stubs", "macroscop_data.json") + "\"");
        }

        /// <summary>The printed lines that start with the request type given.</summary>
        public string[] Lines(string sDataType)
        {
            lock (aLines)
            {
                // This is a prefix match. Callers append a space to match a whole request type,
                // since "get_events" would otherwise also match longer type names.
                return aLines.Where(sLine => sLine.StartsWith(sDataType)).ToArray();
            }
        }

        public async Task<string> Line(string sDataType)
        {
            await App.Until(() => Lines(sDataType + " ").Length > 0, "a " + sDataType + " request");
            return Lines(sDataType + " ")[0];
        }

        public void Dispose()
        {
            // Kill then WaitForExit, so the port is free before the next test starts a stub on it.
            oProcess.Kill();
            oProcess.WaitForExit();
        }
    }
}
