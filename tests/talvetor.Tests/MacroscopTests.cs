/*
 * Tests the equipment-system side against a stub equipment server from Stub.Macroscop and the
 * admin stub. Since the admin stub refuses every licence, most tests wait for the refusal and then
 * force Starter.bLicenseActivated. Settings are typed into the Register window's tab and saved.
 * Each test then follows the relayed requests in the admin stub's printed lines, whose layout is
 * request type, system name, then JSON data. Two tests call the library classes directly: the
 * event-stream parser through reflection, and the web request's error coding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace talvetor.Tests
{
    /// <summary>Jobs against the Macroscop stand-in, behind the licence: each test sets it after the refusal.</summary>
    public class MacroscopTests
    {
        /// <summary>
        /// Ends with "/". It is typed into the form as the server address and is also the base for
        /// this file's direct HTTP calls.
        /// </summary>
        static readonly string sAddress = "http://127.0.0.1:" + Stub.MacroscopPort + "/";

        /// <summary>Starts the program, waits for the refusal, then takes the licence as given.</summary>
        static async Task<Starter> StartLicensed()
        {
            Starter oStarter = App.Start(AdminTests.WriteConfig("42", "A1B2"));
            // The flag is forced only once the startup check has shown its refusal.
            await App.Until(() => App.Label(oStarter, "LicenseActivate") == "не активирована", "the refused licence");
            Starter.bLicenseActivated = true;
            return oStarter;
        }

        /// <summary>Fills the Macroscop tab and saves it; the task gives the message shown.</summary>
        static Task<string> Save(Starter oStarter, string sAddress, string sLogin, string sPassword)
        {
            App.Find(oStarter.oRegister, "MacroscopServerAddressValue").Text = sAddress;
            App.Find(oStarter.oRegister, "MacroscopServerLoginValue").Text = sLogin;
            App.Find(oStarter.oRegister, "MacroscopServerPasswordValue").Text = sPassword;
            // Armed before the click, because the save handler opens its message box modally.
            Task<string> oMessage = App.Answer(DialogResult.OK);
            App.Call(oStarter.oRegister, "EquipmentSystemConfigListSave_Click");
            return oMessage;
        }

        [Fact]
        public void SettingsNeedTheLicenceAndAWholeTabThenStartTheWork()
        {
            using (Stub oAdmin = Stub.Admin())
            using (Stub oMacroscop = Stub.Macroscop())
            {
                App.OnUiThread(async () =>
                {
                    Starter oStarter = App.Start();
                    Assert.Equal("Приложение не зарегистрировано", await Save(oStarter, sAddress, "admin", "secret"));
                    Starter.bLicenseActivated = true;

                    // A tab with an address but no login or password is refused as incomplete.
                    Assert.Equal("Все поля в рамках сервера оборудования (Macroscop) обязательны для заполнения", await Save(oStarter, sAddress, "", ""));
                    // An all-empty tab is accepted as "no system".
                    Assert.Equal("Данные успешно сохранены", await Save(oStarter, "", "", ""));
                    // The double space is the empty system-name field, and {} is the empty data.
                    // Such a save does not make the system ready.
                    Assert.Equal("application_data_set  {}", oAdmin.Lines("application_data_set ").Single());
                    Assert.False(Starter.bEquipmentSystemReady);

                    Assert.Equal("Данные успешно сохранены", await Save(oStarter, sAddress, "admin", "secret"));
                    // The password is kept as typed in the config list.
                    Assert.Equal("secret", Starter.hEquipmentSystemConfigList["macroscop"].sServerPassword);
                    // Saving adds a button to the work block, and its caption is read here.
                    Assert.Equal("Macroscop", App.Find(oStarter, "WorkStartActionEquipmentSystemBlock").Controls[0].Text);
                    await oAdmin.Line("get_servers");
                    Assert.True(Starter.bEquipmentSystemReady);
                });
            }
        }

        [Fact]
        public void ServersChannelsAndEventsAreRelayedWithoutHeartbeats()
        {
            using (Stub oAdmin = Stub.Admin())
            using (Stub oMacroscop = Stub.Macroscop())
            {
                App.OnUiThread(async () =>
                {
                    Starter oStarter = await StartLicensed();
                    await Save(oStarter, sAddress, "admin", "secret");
                    Assert.Contains("Сервер 1", await oAdmin.Line("get_servers"));
                    // The JSON after the "get_channels <system> " prefix is keyed by channel
                    // index.
                    JObject oChannels = JObject.Parse((await oAdmin.Line("get_channels")).Substring("get_channels macroscop ".Length));
                    Assert.Equal(3, oChannels.Count);
                    Assert.True((bool)oChannels["0"]["status_data"]["IsConnected"]);
                    Assert.True((bool)oChannels["2"]["data"]["Disabled"]);
                    // The disabled channel is relayed with a null status_data.
                    Assert.Equal(JTokenType.Null, oChannels["2"]["status_data"].Type);
                    Assert.Equal("установлена", App.Label(oStarter, "MacroscopEquipmentServerConnect"));
                    Assert.Equal("получен", App.Label(oStarter, "MacroscopEquipmentServerAuth"));
                    // Waits until the debug countdown shows 14:5x, which means the refresh
                    // countdown has started. The ping is then sent by hand rather than awaited.
                    await App.Until(() => oStarter.oDebug.oSendRequestTimerValue.Text.StartsWith("14:5"), "the countdown to the refresh");
                    App.Call(oStarter, "PingTimer_Tick");
                    Assert.Equal("ping  {\"macroscop\": true}", await oAdmin.Line("ping"));

                    // Each post returns how many event streams are open, so a result above 0 means
                    // the program has opened its stream and received this event.
                    await App.Until(() => Feed("{\"EventId\": \"5b1e\", \"EventDescription\": \"Движение\"}") > 0, "the open event stream");
                    Assert.Contains("Движение", await oAdmin.Line("get_events"));
                    // The 4 s pause leaves room for any further stream traffic. A single
                    // get_events line means only the posted event was relayed.
                    await Task.Delay(4000);
                    Assert.Single(oAdmin.Lines("get_events "));
                });
            }
        }

        static int Feed(string sEvent)
        {
            using (WebClient oClient = new WebClient())
            {
                // UploadString sends a POST. The reply's "streams" count is returned.
                return (int)JObject.Parse(oClient.UploadString(sAddress + "event/", sEvent))["streams"];
            }
        }

        [Fact]
        public void WrongPasswordThenAStoppedServerAreShown()
        {
            using (Stub oAdmin = Stub.Admin())
            {
                // Not in a using block, because the test kills this stub midway to bring the
                // server down.
                Stub oMacroscop = Stub.Macroscop();
                App.OnUiThread(async () =>
                {
                    Starter oStarter = await StartLicensed();
                    await Save(oStarter, sAddress, "admin", "wrong");
                    await App.Until(() => App.Label(oStarter, "MacroscopEquipmentServerAuth") != "...", "the login");
                    Assert.Equal("установлена", App.Label(oStarter, "MacroscopEquipmentServerConnect"));
                    Assert.Equal("не получен", App.Label(oStarter, "MacroscopEquipmentServerAuth"));
                    // The first recorded error is the login failure, and no servers are requested
                    // without a login.
                    Assert.Equal("auth", Starter.aErrorList[0].object_type);
                    Assert.Empty(oAdmin.Lines("get_servers "));

                    oMacroscop.Dispose();
                    // The password is now right, but the server is gone, so the connect label
                    // fails. The login label stays as it was, and the first error becomes the
                    // connection failure.
                    await Save(oStarter, sAddress, "admin", "secret");
                    await App.Until(() => App.Label(oStarter, "MacroscopEquipmentServerConnect") == "не установлена", "the stopped server");
                    Assert.Equal("не получен", App.Label(oStarter, "MacroscopEquipmentServerAuth"));
                    Assert.Equal("connect", Starter.aErrorList[0].object_type);
                });
            }
        }

        [Fact]
        public void DeviceConfigurationNeedsLicenceAndConnectionThenShowsTheServersPage()
        {
            using (Stub oAdmin = Stub.Admin())
            using (Stub oMacroscop = Stub.Macroscop())
            {
                App.OnUiThread(async () =>
                {
                    Starter oStarter = App.Start();
                    Task<string> oMessage = App.Answer(DialogResult.OK);
                    // showDeviceConfig has one parameter, so Call passes the system name as given.
                    App.Call(oStarter, "showDeviceConfig", "macroscop");
                    Assert.Equal("Данный раздел будет доступен после регистрации программы", await oMessage);
                    Starter.bLicenseActivated = true;
                    oMessage = App.Answer(DialogResult.OK);
                    App.Call(oStarter, "showDeviceConfig", "macroscop");
                    Assert.Equal("Отсутствует связь с системой безопасности", await oMessage);

                    await Save(oStarter, sAddress, "admin", "secret");
                    await oAdmin.Line("get_channels");
                    Task<string> oWindow = App.Window("Web", oForm => oForm.Text);
                    // OnClick takes one argument, so Call passes EventArgs.Empty as given. The Web
                    // window opens modally and is read and closed with Cancel.
                    App.Call(App.Find(oStarter, "WorkStartActionEquipmentSystemBlock").Controls[0], "OnClick", EventArgs.Empty);
                    Assert.Equal("Конфигурация системы", await oWindow);
                    Assert.Single(oAdmin.Lines("object_device_get macroscop "));
                });
            }
        }

        [Fact]
        public async Task EventChunksAreJoinedAndTextOutsideAnObjectIsDropped()
        {
            LibMacroscop oLibMacroscop = new LibMacroscop();
            List<string> aSent = new List<string>();
            // The handler records each relayed request type with its EventId.
            oLibMacroscop.eSendRequest += (sEquipmentSystem, sDataType, oData) =>
            {
                aSent.Add(sDataType + " " + ((JObject)oData)["EventId"]);
                return Task.CompletedTask;
            };
            string sResponse = "";
            // Each call returns the text left over, which is fed back with the next chunk. "noise"
            // outside any object is dropped. The A1 object split over two chunks is joined and
            // sent. The event with the long id, the object without EventId, and the unfinished B2
            // object followed by a new "{" are never sent. Only A1 and C3 are relayed, and the
            // final "\r\n" leaves nothing over.
            foreach (string sChunk in new[] { "noise", "{\"EventId\": \"A1\",", " \"Zone\": 2}", "{\"EventId\": \"E9E7A69C-7EE2-3FEE-A530-9F8A88124FCC\"}", "{\"Zone\": 3}", "{\"EventId\": \"B2\",", "{\"EventId\": \"C3\"}\r\n" })
            {
                sResponse = await (Task<string>)App.Call(oLibMacroscop, "getEvent", sResponse, sChunk);
            }
            Assert.Equal(new[] { "get_events A1", "get_events C3" }, aSent);
            Assert.Equal("", sResponse);
        }

        [Fact]
        public void WebRequestErrorsAreCodedByStatus()
        {
            using (Stub.Macroscop())
            {
                // A wrong password codes as "auth" and an unknown path as "code=404". A good
                // request leaves the code empty, and the password is sent as its MD5 hash.
                Assert.Equal("auth", RequestError(sAddress + "api/channels/", "wrong"));
                Assert.Equal("code=404", RequestError(sAddress + "api/channels/none/", VLib.getMD5("secret")));
                Assert.Equal("", RequestError(sAddress + "api/channels/", VLib.getMD5("secret")));
            }
            // Outside the using block the stub has been killed, so the same request codes as
            // "unknown".
            Assert.Equal("unknown", RequestError(sAddress + "api/channels/", VLib.getMD5("secret")));
        }

        static string RequestError(string sUrl, string sPassword)
        {
            VLibWebRequest oWebRequest = new VLibWebRequest();
            // Wait() blocks here because this test runs on the test thread, not the UI thread.
            oWebRequest.send(new VLibWebRequest.hSendParamConfig { sUrl = sUrl, sMethod = "GET", sUser = "admin", sPassword = sPassword }, "").Wait();
            return oWebRequest.oError.sCode;
        }
    }
}
