/*
 * Starts the Starter form on the UI thread and checks how its config check reports two cases: a
 * missing config file, and a config whose OBJECT_ID is not numeric. The result is read from the
 * ConfigCheck label text and from the first code in the static Starter.aErrorList.
 */
using System.IO;
using Xunit;

namespace talvetor.Tests
{
    public class StartTests
    {
        [Fact]
        public void MissingConfigIsShownAsAbsent()
        {
            App.OnUiThread(async () =>
            {
                Starter oStarter = App.Start();
                // The label shows "..." until the check finishes, so waiting for any other text
                // keeps the asserts off a check still in progress.
                await App.Until(() => App.Label(oStarter, "ConfigCheck") != "...", "the config check");
                Assert.Equal("отсутствует", App.Label(oStarter, "ConfigCheck"));
                Assert.Equal("not_found", Starter.aErrorList[0].code);
            });
        }

        [Fact]
        public void NonNumericObjectIdIsNotVerified()
        {
            App.OnUiThread(async () =>
            {
                string sDir = App.NewDir();
                // OBJECT_ID is given letters while ACTIVATION_CODE is present, so the run reaches
                // the format check rather than the missing-file case.
                File.WriteAllText(Path.Combine(sDir, "config.ini"), "OBJECT_ID = abc\nACTIVATION_CODE = A1B2\n");
                Starter oStarter = App.Start(sDir);
                await App.Until(() => App.Label(oStarter, "ConfigCheck") != "...", "the config check");
                Assert.Equal("не верифицирован", App.Label(oStarter, "ConfigCheck"));
                Assert.Equal("wrong_format", Starter.aErrorList[0].code);
            });
        }
    }
}
