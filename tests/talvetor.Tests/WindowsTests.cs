/*
 * Drives the Starter form's autorun menu, the installer custom action, the Debug and About windows
 * and the tray icon through the App helpers, reading private fields and calling private handlers
 * by name. Autorun state is read from the file named by SCHTASKS_FILE, where a task shows as its
 * name, a tab, the program path and a newline, and which is empty once the task is removed.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace talvetor.Tests
{
    /// <summary>Autorun on the schtasks stand-in, the installer's custom action, and the small windows.</summary>
    public class WindowsTests
    {
        /// <summary>
        /// Returns an empty string when the file doesn't exist, so a never-created list and a
        /// removed task both compare equal to "".
        /// </summary>
        static string Tasks()
        {
            string sFile = Environment.GetEnvironmentVariable("SCHTASKS_FILE");
            return File.Exists(sFile) ? File.ReadAllText(sFile) : "";
        }

        [Fact]
        public void AutoRunCreatesAndDeletesTheTaskOrSaysTheSchedulerIsMissing()
        {
            App.OnUiThread(async () =>
            {
                Starter oStarter = App.Start();
                ToolStripMenuItem oMenu = (ToolStripMenuItem)App.Field(oStarter, "MenuAutoRun");
                Assert.False(oMenu.Checked);

                // The Yes answer is armed before the click so the handler's question can be
                // answered while it waits; the task yields the question's text.
                Task<string> oQuestion = App.Answer(DialogResult.Yes);
                App.Call(oStarter, "MenuAutoRun_Click");
                Assert.Equal("Создать задачу на автозапуск приложения?", await oQuestion);
                // The click runs twice against the same menu item: the first creates the task and
                // checks it, the second asks a different question, deletes it and unchecks it.
                Assert.Equal("TalveTor SOT-ASM-PP\t" + Application.ExecutablePath + "\n", Tasks());
                Assert.True(oMenu.Checked);

                oQuestion = App.Answer(DialogResult.Yes);
                App.Call(oStarter, "MenuAutoRun_Click");
                Assert.Equal("Удалить задачу на автозапуск приложения?", await oQuestion);
                Assert.Equal("", Tasks());
                Assert.False(oMenu.Checked);

                // With the executable moved out of the root the handler still asks first, so Yes
                // is followed by OK for the message that ends with the not-found text. The finally
                // block puts the file back even when an assert fails, so later tests still find
                // it.
                File.Move("/schtasks.exe", "/schtasks.exe.away");
                try
                {
                    oQuestion = App.Answer(DialogResult.Yes, DialogResult.OK);
                    App.Call(oStarter, "MenuAutoRun_Click");
                    Assert.EndsWith("Планировщик задач не найден", await oQuestion);
                }
                finally
                {
                    File.Move("/schtasks.exe.away", "/schtasks.exe");
                }
                // A failed create leaves the menu unchecked.
                Assert.False(oMenu.Checked);
            });
        }

        /// <summary>Calls the custom action's handlers as Mono's installutil does.</summary>
        class Installer : CustomAction
        {
            /// <summary>
            /// Fills a fresh install context with the program path and the autoupdate flag as
            /// "true" or "false", then runs the committed handler.
            /// </summary>
            public void Run(string sPath, bool bAutoUpdate)
            {
                Context = new InstallContext();
                Context.Parameters["assemblyPath"] = sPath;
                Context.Parameters["autoupdate"] = bAutoUpdate ? "true" : "false";
                OnCommitted(new Hashtable());
            }

            public void Remove()
            {
                OnAfterUninstall(new Hashtable());
            }
        }

        [Fact]
        public async Task InstallerRegistersTheTaskRestartsOnAutoUpdateAndRemovesIt()
        {
            string sDir = App.NewDir();
            string sProgram = Path.Combine(sDir, "talvetor.exe");
            // The program is a shell script that touches a "started" file, so a restart shows as
            // that file appearing in sDir.
            File.WriteAllText(sProgram, "#!/bin/sh\ntouch started\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + sProgram + "\"").WaitForExit();
            new Installer().Run(sProgram, true);
            Assert.Equal("TalveTor SOT-ASM-PP\t" + sProgram + "\n", Tasks());
            await App.Until(() => File.Exists(Path.Combine(sDir, "started")), "the restarted program");

            // A new Installer instance removes the task, which shows that removal doesn't depend
            // on state from the earlier Run.
            new Installer().Remove();
            Assert.Equal("", Tasks());
        }

        [Fact]
        public void DebugWindowListsTheLastFiveErrorsNewestFirstAndClearsTheLastErrorTime()
        {
            App.OnUiThread(async () =>
            {
                Starter oStarter = App.Start();
                for (int i = 1; i <= 6; i++)
                {
                    // Six errors are added, one more than the list shows, so code1 must be
                    // dropped.
                    oStarter.collectError("", "test", "code" + i, "ошибка " + i);
                }
                Assert.NotEqual("", App.Find(oStarter, "WorkStartActionLastErrorResult").Text);
                // The watcher is set before the click and returns the ErrorList text once the
                // Debug window opens.
                Task<string> oWindow = App.Window("Debug", oForm => App.Find(oForm, "ErrorList").Text);
                App.Call(oStarter, "MenuDebug_Click");
                string sList = await oWindow;
                // Only lines starting with the code label are kept and the label is cut off, so
                // the expected order is newest first.
                Assert.Equal(new[] { "code6", "code5", "code4", "code3", "code2" }, sList.Split('\n').Where(s => s.StartsWith("Код: ")).Select(s => s.Substring(5).Trim()));
                Assert.Contains("Источник: приложение", sList);
                // Opening the Debug window empties the last-error field, which was set by the
                // errors above.
                Assert.Equal("", App.Find(oStarter, "WorkStartActionLastErrorResult").Text);
            });
        }

        [Fact]
        public void AboutWindowShowsTheVersion()
        {
            App.OnUiThread(async () =>
            {
                Starter oStarter = App.Start();
                Task<string> oWindow = App.Window("About", oForm => App.Find(oForm, "VersionValue").Text);
                App.Call(oStarter, "MenuAbout_Click");
                // The window must show the assembly's informational version exactly.
                Assert.Equal(typeof(Starter).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion, await oWindow);
            });
        }

        [Fact]
        public void MinimiseShowsTheTrayIconAndItsClickRestores()
        {
            App.OnUiThread(async () =>
            {
                Starter oStarter = App.Start();
                NotifyIcon oTrayIcon = (NotifyIcon)App.Field(oStarter, "TrayIcon");
                Assert.False(oTrayIcon.Visible);
                App.Call(oStarter, "MenuMinimize_Click");
                await App.Until(() => oTrayIcon.Visible, "the tray icon");
                Assert.False(oStarter.ShowInTaskbar);

                // A single left click restores the normal window state, returns the form to the
                // taskbar and hides the tray icon again.
                App.Call(oStarter, "TrayIcon_MouseClick", null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                Assert.Equal(FormWindowState.Normal, oStarter.WindowState);
                Assert.True(oStarter.ShowInTaskbar);
                Assert.False(oTrayIcon.Visible);
            });
        }
    }
}
