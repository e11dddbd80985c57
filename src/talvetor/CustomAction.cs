/*
 * Hooks the setup package calls at install and uninstall. After the install is committed, it
 * registers the logon task for the installed executable. If the "autoupdate" parameter is "true",
 * it also starts that executable. After uninstall, it removes the task again.
 */
using System.IO;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;

namespace talvetor
{
    [RunInstaller(true)]
    public class CustomAction : Installer
    {
        private IContainer components = null;

        public CustomAction()
        {
            InitializeComponent();
        }
        protected override void OnCommitted(IDictionary savedState)
        {
            // assemblyPath comes from the installer context; it is used both as the task's command
            // and, for autoupdate, as the program to start.
            string sPath = Context.Parameters["assemblyPath"];
            string sDirectory = Path.GetDirectoryName(sPath);

            AutoRun oAutoRun = new AutoRun();
            oAutoRun.addTask(sPath);

            // Only the exact lowercase string "true" triggers the restart.
            if (Context.Parameters.ContainsKey("autoupdate") && Context.Parameters["autoupdate"] == "true")
            {
                string sFile = Path.GetFileName(sPath);
                using Process oProcess = new Process
                {
                    StartInfo = new ProcessStartInfo()
                    {
                        WorkingDirectory = sDirectory,
                        FileName = sDirectory + "/" + sFile
                    }
                };
                // The started program is not waited for; the using block disposes only the Process
                // object, and the program keeps running.
                oProcess.Start();
            }
        }
        protected override void OnAfterUninstall(IDictionary savedState)
        {
            AutoRun oAutoRun = new AutoRun();
            oAutoRun.deleteTask();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
