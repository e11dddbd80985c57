/*
 * Manages a Windows Task Scheduler entry that starts the application at logon, by running
 * schtasks.exe with create, query and delete arguments. The constructor checks once whether
 * schtasks.exe exists in the system directory; if it does not, addTask and deleteTask do nothing
 * and checkTask returns false. createProcess runs the tool in a hidden window, captures its output
 * and counts the run as a success only when something was written to standard output and nothing
 * to standard error. Exit codes are not examined. Task names default to ApplicationData.sTaskName.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;

namespace talvetor
{
    public class AutoRun
    {
        private string sExeName = "schtasks.exe";
        private string sTaskName = ApplicationData.sTaskName;
        private bool bTaskSchedulerExists;
        public AutoRun()
        {
            string sPath = Environment.SystemDirectory + "\\" + sExeName;
            bTaskSchedulerExists = File.Exists(sPath);
        }
        /// <summary>
        /// Only null selects the default name; an empty string is passed through unchanged.
        /// </summary>
        private string getTaskName(string sTaskName = null)
        {
            if (sTaskName == null)
            {
                return this.sTaskName;
            }
            return sTaskName;
        }
        /// <summary>
        /// A message box is shown only when bNotification is true, so installer and delete paths
        /// fail silently.
        /// </summary>
        private bool checkTaskSchedulerExists(bool bNotification = false)
        {
            if (bTaskSchedulerExists)
            {
                return true;
            }
            else
            {
                if (bNotification)
                {
                    MessageBox.Show("Планировщик задач не найден", "Автозапуск приложения", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return false;
        }
        private bool createProcess(string sArgumentList)
        {
            using Process oProcess = new Process();
            oProcess.StartInfo.WorkingDirectory = Environment.SystemDirectory;
            oProcess.StartInfo.FileName = sExeName;
            oProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            oProcess.StartInfo.Arguments = sArgumentList;
            oProcess.StartInfo.UseShellExecute = false;
            oProcess.StartInfo.RedirectStandardOutput = true;
            oProcess.StartInfo.RedirectStandardError = true;
            // The output is decoded as cp866, the DOS Cyrillic code page, so Cyrillic text from
            // the tool is read correctly.
            oProcess.StartInfo.StandardOutputEncoding = Encoding.GetEncoding("cp866");
            oProcess.StartInfo.StandardErrorEncoding = Encoding.GetEncoding("cp866");
            if (!oProcess.Start())
            {
                return false;
            }
            string sOutput = oProcess.StandardOutput.ReadToEnd();
            string sError = oProcess.StandardError.ReadToEnd();
            oProcess.WaitForExit();
            // For example, a /Query for an existing task prints the task on stdout and returns
            // true, while a failed query writes to stderr and returns false.
            if (sOutput != "" && sError == "")
            {
                return true;
            }
            return false;
        }
        public void addTask(string ApplicationPath, string sTaskName = null)
        {
            sTaskName = getTaskName(sTaskName);
            if (checkTaskSchedulerExists())
            {
                // /SC ONLOGON runs the task at logon, /RL HIGHEST runs it with the highest
                // privileges, and /F replaces an existing task of the same name. The result of
                // createProcess is not checked.
                createProcess("/Create /RU Администраторы /SC ONLOGON /TN " + sTaskName + " /TR \"" + ApplicationPath + "\" /F /RL HIGHEST");
            }
        }
        public bool checkTask(bool bNotification = false, string sTaskName = null)
        {
            sTaskName = getTaskName(sTaskName);
            if (checkTaskSchedulerExists(bNotification))
            {
                if (createProcess("/Query /TN " + sTaskName))
                {
                    return true;
                }
            }
            return false;
        }
        public void deleteTask(string sTaskName = null)
        {
            sTaskName = getTaskName(sTaskName);
            // The delete runs only if a query finds the task, so removing a task that does not
            // exist is a no-op.
            if (checkTask(false, sTaskName))
            {
                createProcess("/Delete /TN " + sTaskName + " /F");
            }
        }
    }
}
