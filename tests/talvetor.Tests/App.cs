using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace talvetor.Tests
{
    /// <summary>
    /// Runs the program's windows joined as Program.Main joins them, on an STA thread with a message loop of
    /// their own, and answers the message boxes they show.
    /// </summary>
    static class App
    {
        public const int AdminPort = 18931;

        static App()
        {
            Environment.SetEnvironmentVariable("ADMIN_BASE_URL", "http://127.0.0.1:" + AdminPort);
        }

        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);

        static string FindRoot(string sDir)
        {
            return File.Exists(Path.Combine(sDir, "talvetor.slnx")) ? sDir : FindRoot(Path.GetDirectoryName(sDir.TrimEnd('/')));
        }

        public static string NewDir()
        {
            string sDir = Path.Combine(Path.GetTempPath(), "talvetor-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sDir);
            return sDir;
        }

        public static void OnUiThread(Func<Task> body)
        {
            Exception oError = null;
            Thread oThread = new Thread(() =>
            {
                Form oHost = new Form { ShowInTaskbar = false };
                oHost.Shown += async (s, e) =>
                {
                    try { await body(); }
                    catch (Exception ex) { oError = ex; }
                    Application.ExitThread();
                };
                Application.Run(oHost);
            });
            oThread.SetApartmentState(ApartmentState.STA);
            oThread.Start();
            if (!oThread.Join(TimeSpan.FromMinutes(3)))
            {
                throw new TimeoutException("the windows did not finish");
            }
            if (oError != null)
            {
                ExceptionDispatchInfo.Capture(oError).Throw();
            }
        }

        /// <summary>The program as Program.Main joins it, with config.ini in sDir (null: a new empty folder).</summary>
        public static Starter Start(string sDir = null)
        {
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
            oApplicationData.init(oStarter);
            oRegister.eGetEquipmentSystemConfigKeyCount += Starter.getEquipmentSystemConfigKeyCount;
            oRegister.eSendRequest += oStarter.sendRequest;
            oStarter.sConfigPath = Path.Combine(sDir ?? NewDir(), "config.ini");
            oStarter.Show();
            return oStarter;
        }

        /// <summary>Lets the program close and closes it.</summary>
        public static void Stop(Starter oStarter)
        {
            oStarter.GetType().GetField("bCanExit", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(oStarter, true);
            oStarter.Close();
        }

        static void SetStatic(string sName, object oValue)
        {
            typeof(Starter).GetField(sName, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, oValue);
        }

        public static object Call(object oTarget, string sMethod, params object[] aArgs)
        {
            MethodInfo oMethod = oTarget.GetType().GetMethod(sMethod, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            return oMethod.Invoke(oTarget, oMethod.GetParameters().Length == 2 && aArgs.Length == 0 ? new object[] { null, EventArgs.Empty } : aArgs);
        }

        public static Control Find(Control oParent, string sName)
        {
            return oParent.Controls.Find(sName, true)[0];
        }

        public static string Label(Form oForm, string sAction)
        {
            return Find(oForm, "WorkStartAction" + sAction + "Result").Text;
        }

        public static async Task Until(Func<bool> fCondition, string sWhat, int iSeconds = 20)
        {
            DateTime dtEnd = DateTime.Now.AddSeconds(iSeconds);
            while (!fCondition())
            {
                if (DateTime.Now > dtEnd)
                {
                    throw new TimeoutException("waited for " + sWhat);
                }
                await Task.Delay(100);
            }
        }

        /// <summary>Answers the next message box with oResult; the task gives its text.</summary>
        public static Task<string> Answer(DialogResult oResult)
        {
            TaskCompletionSource<string> oDone = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            System.Windows.Forms.Timer oTimer = new System.Windows.Forms.Timer { Interval = 100 };
            oTimer.Tick += (s, e) =>
            {
                foreach (Form oForm in Application.OpenForms)
                {
                    if (oForm.GetType().Name == "MessageBoxForm")
                    {
                        oTimer.Stop();
                        string sText = (string)oForm.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(oForm);
                        oForm.DialogResult = oResult;
                        oDone.SetResult(sText);
                        return;
                    }
                }
            };
            oTimer.Start();
            return oDone.Task;
        }
    }
}
