/*
 * Connects to the macroscop video server over HTTP and forwards what it reads through events. It
 * fetches the server list and every channel with its status, then opens a long event request whose
 * text arrives in pieces and is rebuilt into JSON objects. Results go out through eSendRequest;
 * failures go to eCollectError and progress to eProcessingWorkStart. The field
 * iEquipmentServerConnectState gates every request: after a failure it is -1 and blocks all calls
 * until startWork or the connection check in onApplicationTimerTick sets it back to 0. Two timer
 * handlers restart a silent event stream and re-fetch data when the connection check fails.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace talvetor {
    public class LibMacroscop {
        // Идентификатор оборудования
        private const string sEquipmentSystem = "macroscop";

        /// <summary>
        /// Handlers receive the system id, a data type tag ("get_servers", "get_channels" or
        /// "get_events") and the parsed JSON, and are awaited.
        /// </summary>
        public delegate Task handlerSendRequest(string sEquipmentSystem, string sDataType, object aData);
        public event handlerSendRequest eSendRequest;

        public delegate void handlerCollectError(string sEquipmentSystem, string sObjectType, string sCode, string sError);
        public event handlerCollectError eCollectError;

        public delegate void handlerProcessingWorkStart(string sEquipmentSystem, string sAction, string sResult, bool bError = false);
        public event handlerProcessingWorkStart eProcessingWorkStart;

        // Состояние работы: 1 - активна, 0 - выключена, -1 - недоступно
        private int iEquipmentServerConnectState;

        public VLibError oError = new VLibError();

        // Требуемые параметры для работы внутреннего таймера
        private Starter.hTimerData oConnectionTimerData;

        // Выполнение задачи
        private void processingWorkStart(string sAction, string sResult, bool bError = false) {
            this.eProcessingWorkStart(sEquipmentSystem, sAction, sResult, bError);
        }

        // Отправка запроса
        private async Task sendRequest(string sDataType, object aData)
        {
            await this.eSendRequest(sEquipmentSystem, sDataType, aData);
        }

        // Регистрация ошибки
        private void collectError(string sObjectType, string sCode, string sError) {
            this.eCollectError(sEquipmentSystem, sObjectType, sCode, sError);
        }

        // Отправка запроса
        private async Task<string> sendRequestLocal(
            string sApiMethodUrl, Func<string, string, Task<string>> fLongConnection = null
        ) { 
            string sResponse = "";

            // A state of -1 skips the request and returns an empty string, so every caller treats
            // "" as no data.
            if (this.iEquipmentServerConnectState >= 0) {
                VLibWebRequest oWebRequest = new VLibWebRequest();

                VLibWebRequest.hSendParamConfig hConfig = new VLibWebRequest.hSendParamConfig();
                hConfig.sUrl = Starter.hEquipmentSystemConfigList[sEquipmentSystem].sServerAddress.TrimEnd('/') + "/" + sApiMethodUrl.TrimStart('/');
                hConfig.sMethod = "GET";
                hConfig.sUser = Starter.hEquipmentSystemConfigList[sEquipmentSystem].sServerLogin;
                // The stored password is sent as its MD5 hash, not as plain text.
                hConfig.sPassword = VLib.getMD5(Starter.hEquipmentSystemConfigList[sEquipmentSystem].sServerPassword);
                // Only getEvents passes a callback, getEvent, for the streamed event request;
                // other calls leave it null.
                hConfig.fLongConnection = fLongConnection;

                sResponse = await oWebRequest.send(hConfig, "");

                // Если есть ошибка
                if (oWebRequest.oError.hasData()) {
                    // An auth error still reports the connection as established and logs
                    // wrong_auth; any other error reports it as not established. Both paths mark
                    // auth as not received and block further requests with -1.
                    if (oWebRequest.oError.sCode == "auth") {
                        this.processingWorkStart(Starter.hActionList.EQUIPMENT_SERVER_CONNECT, "установлена");
                        this.collectError("auth", "wrong_auth", oWebRequest.oError.sValue);
                    } else {
                        this.processingWorkStart(Starter.hActionList.EQUIPMENT_SERVER_CONNECT, "не установлена", true);
                        this.collectError("connect", "connect_unknown", oWebRequest.oError.sValue);
                    }

                    this.processingWorkStart(Starter.hActionList.EQUIPMENT_SERVER_AUTH, "не получен", true);
                    this.iEquipmentServerConnectState = -1;
                } else {
                    this.processingWorkStart(Starter.hActionList.EQUIPMENT_SERVER_CONNECT, "установлена");
                    this.processingWorkStart(Starter.hActionList.EQUIPMENT_SERVER_AUTH, "получен");
                    this.iEquipmentServerConnectState = 1;
                }
            }
            
            return sResponse;
        }

        // Получение списка серверов
        private async Task getServers() {
            // Получение
            string sResponse = await this.sendRequestLocal("/configure/servers/");
            
            // An empty response means a failed or blocked request, so nothing is forwarded.
            if (sResponse != "") {
                await this.sendRequest("get_servers", JsonConvert.DeserializeObject<dynamic>(sResponse));
            }
        }

        // Получение данных канала
        private async Task<IDictionary<string, object>> getChannelData(dynamic hChannel) {
            // The result holds "data" with the channel JSON and "status_data" with its status
            // JSON, or is null if any step inside the try throws.
            IDictionary<string, object> hData = new ExpandoObject();

            // Получение данных канала
            string sResponse = await this.sendRequestLocal("/api/channels/" + hChannel.Id + "/");
            dynamic hChannelData = JsonConvert.DeserializeObject<dynamic>(sResponse);

            try {
                hData["data"] = hChannelData;

                // Получение состояния канала
                string sStatusResponse;
                // Disabled channels skip the status request, so their "status_data" is parsed from
                // an empty string.
                if ((bool)hChannelData.Disabled) {
                    sStatusResponse = "";
                } else {
                    sStatusResponse = await this.sendRequestLocal("/api/channels/" + hChannel.Id + "/status/");
                }

                hData["status_data"] = JsonConvert.DeserializeObject<dynamic>(sStatusResponse);
            } catch (Exception oException) {
                // Returning null makes getChannels drop the whole batch.
                this.collectError("get_channels", "get_channel_data", oException.Message);
                return null;
            }

            // Пауза, чтобы конечный сервер не был перегружен
            await Task.Delay(500);

            return hData;
        }

        // Получение списка каналов
        private async Task getChannels()
        {
            // Получение
            string sResponse = await this.sendRequestLocal("/api/channels/");

            if (sResponse != "")
            {
                // Создание контейнера
                IDictionary<string, object> hContainer = new ExpandoObject();
                int iIndex = 0;

                // The channel list is iterated as a JSON array; each channel is stored under its
                // position as a string key, "0", "1" and so on.
                foreach (dynamic hChannel in JsonConvert.DeserializeObject<dynamic>(sResponse))
                {
                    IDictionary<string, object> hData = await this.getChannelData(hChannel);
                    // A single failed channel ends the method before sendRequest, so no channels
                    // are sent for this pass.
                    if (hData == null) {
                        return;
                    }

                    hContainer[iIndex.ToString()] = hData;
                    iIndex++;
                }

                await this.sendRequest("get_channels", hContainer);
            }
        }

        // Время последнего запроса
        private DateTime dtEventSendRequestLast = DateTime.Now;

        // Получение событий сервера
        private async Task<string> getEvent(string sResponse, string sContent) {
            // Every received piece refreshes this time, which onSendRequestTimerTick uses to
            // detect a silent stream.
            this.dtEventSendRequestLast = DateTime.Now;
            sContent = sContent.Trim();
            
            // A piece starting with "{" opens a new buffer; other pieces are appended only to a
            // buffer that has already opened, so text arriving with no open buffer is dropped.
            if (sContent.StartsWith("{")) {
                sResponse = sContent;
            } else if (sResponse.StartsWith("{")) {
                sResponse = sResponse + sContent;
            }

            // Если данные получены
            if (sContent.EndsWith("}")) {
                dynamic hData;
                try {
                    hData = JsonConvert.DeserializeObject<dynamic>(sResponse);
                } catch (JsonException) {
                    // Текст ещё не полон (закрыт лишь вложенный объект): ждём продолжения
                    return sResponse;
                }
                
                // Отправка данных в API
                if (hData != null && (string)hData.EventId != null && ((string)hData.EventId).ToLower() != "e9e7a69c-7ee2-3fee-a530-9f8a88124fcc") {
                    await this.sendRequest("get_events", hData);
                }

                // The buffer is emptied after every parsed object, forwarded or not.
                sResponse = "";
            }

            return sResponse;
        }
        private async Task getEvents() {
            await this.sendRequestLocal("/event/", getEvent);
        }

        private async Task getData() {
            // Servers are fetched before channels, and each channel adds a 500 ms pause.
            await this.getServers();
            await this.getChannels();
        }

        // Запуск
        public async Task startWork()
        {
            // Resetting to 0 lifts the block left by an earlier failure before any request is
            // made.
            this.iEquipmentServerConnectState = 0;
            await this.getData();
            await this.getEvents();
        }
        
        // Работа таймера
        public async Task timerWork() {
            await this.getData();
        }

        // Событие обработчика таймера
        public async Task onSendRequestTimerTick() {
            // If no piece has arrived for more than 7 seconds, the event request is opened again;
            // the timestamp is set first so the next tick does not reopen it at once.
            if ((DateTime.Now - this.dtEventSendRequestLast).TotalSeconds > 7) {
                this.dtEventSendRequestLast = DateTime.Now;
                await this.getEvents();
            }
        }

        // Событие основного таймера
        public async Task onApplicationTimerTick() {
            // Проверка подключения
            if (this.oConnectionTimerData.iSecondsLeft <= 0) {
                // Works as a countdown: each tick takes one second off, and at zero it reloads the
                // interval and runs the check.
                this.oConnectionTimerData.iSecondsLeft = this.oConnectionTimerData.iInterval;

                // Only a failed check clears the block and fetches servers and channels again; a
                // passing check does nothing.
                if (Starter.checkEquipmentSystemServerConnect(sEquipmentSystem) == false) {
                    // Установка состояния работы
                    this.iEquipmentServerConnectState = 0;
                    await this.getData();
                }
            } else {
                this.oConnectionTimerData.iSecondsLeft -= 1;
            }
        }

        /// <summary>
        /// Sets up the connection check countdown with 15 as its argument.
        /// </summary>
        public LibMacroscop() {
            // Проверка подключения 
            Starter.setTimerData(ref this.oConnectionTimerData, 15);
        }
    }
}
