/*
 * Tests the Starter form and its Register window against the admin-server stub from Stub.Admin,
 * which refuses every licence, and the request lines it prints. In-process tests run on the shared
 * UI thread through App.OnUiThread. Each starts from the reset static state that App.Start gives.
 * They wait on result labels with App.Until and arm App.Answer or App.Window before the click that
 * opens a modal box. Jobs that end the process (update, close, crash) go through Host instead.
 * Host starts this test assembly again under mono and drives the program from a timer in its own
 * message loop. Started with /passive, Host.Main is the update package and only logs its
 * arguments.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace talvetor.Tests
{
    /// <summary>Jobs against the admin server's stand-in, which refuses every licence.</summary>
    public class AdminTests
    {
        /// <summary>
        /// Returns the folder rather than the file, because App.Start takes a directory and joins
        /// config.ini itself. Each line ends in "\n", which the rollback test compares byte for
        /// byte.
        /// </summary>
        public static string WriteConfig(string sObjectId, string sActivationCode)
        {
            string sDir = App.NewDir();
            File.WriteAllText(Path.Combine(sDir, "config.ini"), "OBJECT_ID = " + sObjectId + "\nACTIVATION_CODE = " + sActivationCode + "\n");
            return sDir;
        }

        [Fact]
        public void RefusedLicenceConnectsButIsNotActivated()
        {
            // The stub runs before the program starts, so the startup licence check reaches it. It
            // is killed only after the UI body has returned.
            using (Stub oAdmin = Stub.Admin())
            {
                App.OnUiThread(async () =>
                {
                    Starter oStarter = App.Start(WriteConfig("42", "A1B2"));
                    // The result labels show "..." while their check is pending, so any other text
                    // on the licence label means that check is done.
                    await App.Until(() => App.Label(oStarter, "LicenseActivate") != "...", "the licence check");
                    Assert.Equal("установлена", App.Label(oStarter, "ApiServerConnect"));
                    Assert.Equal("не активирована", App.Label(oStarter, "LicenseActivate"));
                    Assert.Equal("не верифицирован", App.Label(oStarter, "ConfigCheck"));
                    Assert.Contains("НЕЗАРЕГИСТРИРОВАННАЯ КОПИЯ", oStarter.Text);
                    // The trailing space in the prefix matches only whole activation_check lines.
                    // Exactly one line means the start sends a single check.
                    Assert.Single(oAdmin.Lines("activation_check "));
                });
            }
        }

        [Fact]
        public void UnreachableServerIsAskedAgainEvery15Seconds()
        {
            // No stub is running yet, so the first check fails. The stub is started only after the
            // failure is on screen, which proves the later success comes from a repeated check.
            App.OnUiThread(async () =>
            {
                Starter oStarter = App.Start(WriteConfig("42", "A1B2"));
                await App.Until(() => App.Label(oStarter, "ApiServerConnect") != "...", "the first check");
                Assert.Equal("не установлена", App.Label(oStarter, "ApiServerConnect"));
                // This is the same code that VLibWebRequest gives for a server that cannot be
                // reached, as in MacroscopTests.WebRequestErrorsAreCodedByStatus.
                Assert.Equal("unknown", Starter.aErrorList[0].code);
                using (Stub oAdmin = Stub.Admin())
                {
                    // This wait is 25 s instead of the default 20 s, which covers the 15 s retry
                    // interval plus the request itself.
                    await App.Until(() => App.Label(oStarter, "ApiServerConnect") == "установлена", "the check 15 s later", 25);
                    Assert.Equal("не активирована", App.Label(oStarter, "LicenseActivate"));
                }
            });
        }

        [Fact]
        public void RegistrationRefusesEmptyFieldsAndANonIntegerId()
        {
            App.OnUiThread(async () =>
            {
                Starter oStarter = App.Start(WriteConfig("7", "OLD"));
                // The window is opened modally inside MenuRegister_Click, so App.Call returns only
                // after it closes. The watcher must therefore exist before the call. It reads the
                // id loaded from config.ini and the save button's caption, then closes the window
                // with Cancel.
                Task<string> oWindow = App.Window("Register", oForm => App.Find(oForm, "LicenseObjectIdValue").Text + " " + App.Find(oForm, "RegisterSave").Text);
                App.Call(oStarter, "MenuRegister_Click");
                Assert.Equal("7 Обновить регистрацию", await oWindow);

                // A lone space in the id field gets the same message as an empty field.
                App.Find(oStarter.oRegister, "LicenseObjectIdValue").Text = " ";
                App.Find(oStarter.oRegister, "LicenseActivationCodeValue").Text = "A1B2";
                Task<string> oMessage = App.Answer(DialogResult.OK);
                App.Call(oStarter.oRegister, "RegisterSave_Click");
                Assert.Equal("Все поля обязательны для заполнения", await oMessage);

                // 2147483648 is int.MaxValue + 1. It is all digits, yet it fails the integer
                // check, and the licence in memory keeps the 7 read from config.ini.
                App.Find(oStarter.oRegister, "LicenseObjectIdValue").Text = "2147483648";
                oMessage = App.Answer(DialogResult.OK);
                App.Call(oStarter.oRegister, "RegisterSave_Click");
                Assert.Equal("Поле \"ID объекта:\" должно быть целым числом", await oMessage);
                Assert.Equal(7, Starter.oLicense.object_id);
            });
        }

        [Fact]
        public void RefusedRegistrationKeptWithYesIsReadOnTheNextStart()
        {
            // The folder starts without config.ini, so this run begins unregistered. The second
            // run in the same folder reads what this one saved.
            string sDir = App.NewDir();
            using (Stub oAdmin = Stub.Admin())
            {
                App.OnUiThread(async () =>
                {
                    Starter oStarter = App.Start(sDir);
                    App.Find(oStarter.oRegister, "LicenseObjectIdValue").Text = "42";
                    App.Find(oStarter.oRegister, "LicenseActivationCodeValue").Text = "A1B2";
                    Task<string> oQuestion = App.Answer(DialogResult.Yes);
                    App.Call(oStarter.oRegister, "RegisterSave_Click");
                    Assert.Equal("Лицензия не активирована. Сохранить данные лицензии?", await oQuestion);
                    // The file is awaited rather than checked once, since it may appear after the
                    // message box has closed.
                    await App.Until(() => File.Exists(oStarter.sConfigPath), "config.ini");
                });
                App.OnUiThread(async () =>
                {
                    Starter oStarter = App.Start(sDir);
                    await App.Until(() => App.Label(oStarter, "LicenseActivate") != "...", "the licence check");
                    Assert.Equal(42, Starter.oLicense.object_id);
                    Assert.Equal("A1B2", Starter.oLicense.activation_code);
                    Assert.Equal("не верифицирован", App.Label(oStarter, "ConfigCheck"));
                    // One activation_save across both runs. The second start reads the file and
                    // does not save again.
                    Assert.Single(oAdmin.Lines("activation_save "));
                });
            }
        }

        [Fact]
        public void RefusedRegistrationDroppedWithNoRollsBackAndChecksAgain()
        {
            using (Stub oAdmin = Stub.Admin())
            {
                App.OnUiThread(async () =>
                {
                    Starter oStarter = App.Start(WriteConfig("7", "OLD"));
                    // The startup check is awaited first, so the count of 2 below can only come
                    // from a check made after the refusal.
                    await oAdmin.Line("activation_check");
                    App.Find(oStarter.oRegister, "LicenseObjectIdValue").Text = "42";
                    App.Find(oStarter.oRegister, "LicenseActivationCodeValue").Text = "NEW";
                    Task<string> oQuestion = App.Answer(DialogResult.No);
                    App.Call(oStarter.oRegister, "RegisterSave_Click");
                    await oQuestion;
                    // Answering No restores the old licence and checks it again with the server.
                    await App.Until(() => oAdmin.Lines("activation_check ").Length == 2, "a second licence check");
                    Assert.Equal(7, Starter.oLicense.object_id);
                    Assert.Equal("7", App.Find(oStarter.oRegister, "LicenseObjectIdValue").Text);
                    Assert.Equal("OLD", App.Find(oStarter.oRegister, "LicenseActivationCodeValue").Text);
                    // The file still holds exactly what WriteConfig wrote, so a refused
                    // registration dropped with No never rewrote it.
                    Assert.Equal("OBJECT_ID = 7\nACTIVATION_CODE = OLD\n", File.ReadAllText(oStarter.sConfigPath));
                });
            }
        }

        [Fact]
        public void UpdateNeedsTheLicenceAndReportsTheLastVersion()
        {
            using (Stub oAdmin = Stub.Admin())
            {
                App.OnUiThread(async () =>
                {
                    Starter oStarter = App.Start();
                    Task<string> oMessage = App.Answer(DialogResult.OK);
                    App.Call(oStarter, "MenuUpdate_Click");
                    Assert.Equal("Данный раздел будет доступен после регистрации программы", await oMessage);
                    // Without the licence the menu stops at the message box and sends no update
                    // request.
                    Assert.Empty(oAdmin.Lines("update "));

                    // The flag is forced, because the stub refuses every licence. The stub was
                    // started without --update, so it answers that no newer version exists.
                    Starter.bLicenseActivated = true;
                    oMessage = App.Answer(DialogResult.OK);
                    App.Call(oStarter, "MenuUpdate_Click");
                    Assert.Equal("У вас установлена последняя версия программного обеспечения. Обновление не требуется.", await oMessage);
                    Assert.Single(oAdmin.Lines("update "));
                });
            }
        }

        [Fact]
        public void ResponsesAreCheckedForFormatStructureSignAndServerError()
        {
            // This test needs no server or shown window. The lambda is not async, so it returns a
            // finished task.
            App.OnUiThread(() =>
            {
                Starter.oLicense = new Starter.hLicense { object_id = 42, activation_code = "A1B2" };
                Starter oStarter = new Starter(new ApplicationData(), new Register(), new Debug());
                // This is the sign a correct ping response to request number 1234567 carries.
                string sSign = oStarter.getSign("macroscop", "ping", 1234567);
                Func<string, string, string, string> fCheck = (sNumber, sResponseSign, sError) =>
                    oStarter.checkResponseData("macroscop", "ping", new Starter.hResponseData { number = sNumber, sign = sResponseSign, error = sError, success = "ok" });

                // Number, sign and error all match, so the result is an empty string.
                Assert.Equal("", fCheck("1234567", sSign, ""));
                // "12x" is not a number and gives the format message. "0" or a null error field
                // give the structure message instead.
                Assert.Equal("Неправильный формат ответа", fCheck("12x", sSign, ""));
                Assert.Equal("Неправильная структура ответа", fCheck("0", sSign, ""));
                Assert.Equal("Неправильная структура ответа", fCheck("1234567", sSign, null));
                // A sign made for the "exit" request fails on a ping.
                Assert.Equal("Неправильная подпись ответа", fCheck("1234567", oStarter.getSign("macroscop", "exit", 1234567), ""));
                // A non-empty error field is returned as it stands, even with a bad number and no
                // sign. The server's error is therefore looked at before the format.
                Assert.Equal("Лицензия не активирована", fCheck("12x", "", "Лицензия не активирована"));
                return Task.CompletedTask;
            });
        }

        [Theory]
        [InlineData("MenuUpdate_Click")]
        [InlineData("PingTimer_Tick")]
        public void UpdateAnswerStartsTheDownloadedInstallerThenSendsExit(string sTrigger)
        {
            // Host.Main writes installer.log by relative path. The log is expected in this temp
            // folder, so the package must be started with it as its working directory.
            string sLog = Path.Combine(Path.GetTempPath(), "TalveTor-SecSOT-ASM-PP_update", "installer.log");
            string sConfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.ini");
            // The licence is written into the output folder, from which Host.Run starts the child
            // process. The finally block deletes it so no later test finds it there.
            File.WriteAllText(sConfig, "OBJECT_ID = 42\nACTIVATION_CODE = A1B2\n");
            try
            {
                // The package is a managed program: Mono starts only those (with mono) when asked to open a file.
                using (Stub oAdmin = Stub.Admin("--update \"" + Host.sPath + "\" 9.9.9"))
                {
                    // Host.Run returns once the program has ended after starting the package. The
                    // package may still be writing, hence the wait below.
                    Host.Run("update " + sTrigger);
                    // The loop polls at most 100 times, 100 ms apart, so it waits up to 10 s.
                    for (int i = 0; i < 100 && !File.Exists(sLog); i++)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                    // Host.Main joins the package's arguments with single spaces.
                    Assert.Equal("/passive AUTOUPDATE=true", File.ReadAllText(sLog));
                    Assert.Single(oAdmin.Lines("exit "));
                }
            }
            finally
            {
                File.Delete(sConfig);
            }
        }

        [Fact]
        public void CloseNeedsBothConfirmationsThenSendsExitAndEnds()
        {
            using (Stub oAdmin = Stub.Admin())
            {
                // Two "refused" lines: plain Close() is refused, and Yes followed by Cancel is
                // refused. Yes followed by OK then ends the program, which prints nothing more.
                // Host.Run also fails the test unless the exit code is 0.
                Assert.Equal("refused\nrefused\n", Host.Run("close"));
                Assert.Single(oAdmin.Lines("exit "));
            }
        }

        [Fact]
        public void CrashIsLoggedReportedAndEndsTheProgram()
        {
            // The crash log is named after today's date in a crash folder beside the executable.
            // It is deleted first so the check below sees only this run.
            string sLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "crash", DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            File.Delete(sLog);
            using (Stub oAdmin = Stub.Admin())
            {
                Host.Run("crash");
                Assert.Contains(Host.sCrash, File.ReadAllText(sLog));
                // Exactly one crash line reaches the stub, and it carries the same message.
                Assert.Contains(Host.sCrash, oAdmin.Lines("crash ").Single());
            }
        }
    }

    /// <summary>
    /// Runs the program as Program.Main does in a process of its own, for the jobs that end it, and drives it
    /// from a timer in its message loop: "close" closes it the ways a user can, "crash" throws there, "update"
    /// calls the trigger named once the licence is refused and taken as given. Started with the installer's
    /// arguments, it is the update package and writes them into installer.log.
    /// </summary>
    static class Host
    {
        /// <summary>
        /// The exception message thrown in the child process, looked for in both the crash log and
        /// the stub's line.
        /// </summary>
        public const string sCrash = "unhandled in the message loop";
        /// <summary>
        /// Used twice: started under mono to run the program, and given to the stub as the update
        /// package.
        /// </summary>
        public static readonly string sPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "talvetor.Tests.exe");

        /// <summary>
        /// Both pipes are read asynchronously before waiting, so a full pipe buffer cannot stall
        /// the child. The child gets up to 60 s. A non-zero exit code fails the test with the
        /// child's stderr as the message. Returns everything the child printed.
        /// </summary>
        public static string Run(string sMode)
        {
            Process oProcess = Process.Start(new ProcessStartInfo("mono", "\"" + sPath + "\" " + sMode)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            Task<string> oOutput = oProcess.StandardOutput.ReadToEndAsync();
            Task<string> oErrors = oProcess.StandardError.ReadToEndAsync();
            Assert.True(oProcess.WaitForExit(60000), "the program did not end");
            Assert.True(oProcess.ExitCode == 0, oErrors.Result);
            return oOutput.Result;
        }

        [STAThread]
        static void Main(string[] aArgs)
        {
            // The installer's arguments start with /passive, so this case is the update package
            // and never starts the program.
            if (aArgs[0] == "/passive")
            {
                File.WriteAllText("installer.log", string.Join(" ", aArgs));
            }
            else
            {
                Drive(aArgs);
            }
        }

        /// <summary>Kept out of Main: the update package runs without the program beside it.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Drive(string[] aArgs)
        {
            // A WinForms timer ticks on the thread that runs the message loop. This one starts
            // ticking once the entry point below has started that loop.
            Timer oTimer = new Timer { Interval = 1000 };
            oTimer.Tick += (s, e) =>
            {
                // The program's main form, found by its name in the open forms.
                Starter oStarter = (Starter)Application.OpenForms["Starter"];
                // For update the timer keeps ticking until the licence label shows the refusal,
                // and only then forces the flag, as MacroscopTests.StartLicensed does.
                if (aArgs[0] == "update" && App.Label(oStarter, "LicenseActivate") != "не активирована")
                {
                    return;
                }
                // The timer stops before acting, because the timer keeps ticking inside the nested
                // loops of the modal boxes opened below and would run this handler again.
                oTimer.Stop();
                switch (aArgs[0])
                {
                    case "crash":
                        // An exception from Paint is raised inside the message loop. Invalidate
                        // forces the repaint that raises it.
                        oStarter.Paint += (o, a) => throw new InvalidOperationException(sCrash);
                        oStarter.Invalidate();
                        break;
                    case "update":
                        Starter.bLicenseActivated = true;
                        // aArgs[1] is the theory's trigger, either the update menu or the ping
                        // timer handler.
                        App.Call(oStarter, aArgs[1]);
                        break;
                    case "close":
                        oStarter.Close();
                        // Plain Close() is expected to be refused, which leaves the form visible.
                        Console.WriteLine(oStarter.Visible ? "refused" : "closed");
                        // Answer is armed before each menu click, because MenuClose_Click opens
                        // its boxes modally and App.Call returns only once they are closed.
                        App.Answer(DialogResult.Yes, DialogResult.Cancel);
                        App.Call(oStarter, "MenuClose_Click");
                        Console.WriteLine(oStarter.Visible ? "refused" : "closed");
                        App.Answer(DialogResult.Yes, DialogResult.OK);
                        App.Call(oStarter, "MenuClose_Click");
                        break;
                }
            };
            oTimer.Start();
            // Runs the program's entry point, which starts the message loop and returns when the
            // program ends. Null arguments suit only an entry point without parameters.
            typeof(Starter).Assembly.EntryPoint.Invoke(null, null);
        }
    }
}
