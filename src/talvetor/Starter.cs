using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using System.Reflection;
using System.Diagnostics;
using System.Drawing;
using System.Text.RegularExpressions;
using talvetor.Properties;

namespace talvetor
{
    public partial class Starter : Form
    {
        /// <summary>
        /// Объявление свойств класса
        /// </summary>

        #region public_var

        // Класс хранения данных приложения
        public ApplicationData oApplicationData;

        // Объявление класса окна класса регистрации
        public Register oRegister;

        // Объявление класса окна класса отладки
        public Debug oDebug;

        // Класс конфигурации программы
        public VLibConfig oConfig;

        // Список состояний подключения по оборудованию (По ключу системы)
        public static Dictionary<string, bool> hEquipmentSystemServerConnectState = new Dictionary<string, bool>();

        // Текущие данные лицензии
        public static hLicense oLicense = new hLicense() { object_id = 0, activation_code = "" };

        // Последние данные лицензии
        public static hLicense oLicenseLast = new hLicense() { object_id = 0, activation_code = "" };

        // Список конфигураций подключения по оборудованию (На основе данных сервера)
        public static Dictionary<string, hEquipmentSystemConfig> hEquipmentSystemConfigList = new Dictionary<string, hEquipmentSystemConfig>();

        // Параметры конфигурации подключения по оборудованию
        public static Dictionary<string, Dictionary<string, Object>> hEquipmentSystemParamList = new Dictionary<string, Dictionary<string, Object>>();

        // Список последних ошибок программы
        public static List<hError> aErrorList = new List<hError>();

        // Версия продукта
        public static string sProductVersion = "";

        #endregion

        /// <summary>
        /// Объявление переменных класса
        /// </summary>

        #region private_var

        // Статус связи с API сервером
        private static bool bApiServerConnect = false;

        // Статус наличия конфигурации программы
        private static bool bConfigExists = false;

        // Статус регистрации программы
        public static bool bLicenseActivated = false;

        // Статус подключения по оборудованию
        public static bool bEquipmentSystemReady = false;

        // Данные времени до запуска проверок
        private hTimerData oApplicationTimerData;

        // Данные времени до запуска запросов
        private hTimerData oSendRequestTimerData;

        // Объявление количества ошибок для сохранения
        private const int iErrorLimit = 5;

        // Статус закрытия программы
        private bool bCanExit;

        #endregion

        /// <summary>
        /// Объявление констант класса
        /// </summary>

        #region const_var

        // Корень API сервера
        public const string sAdminBaseUrl = "https://admin.vendor.example";

        // Адрес API сервера
        public static readonly string sApiUrl = (Environment.GetEnvironmentVariable("ADMIN_BASE_URL") ?? sAdminBaseUrl) + "/api/video/ ";

        // Адрес обновления
        public static readonly string sUpdateUrl = (Environment.GetEnvironmentVariable("ADMIN_BASE_URL") ?? sAdminBaseUrl) + "/download/";

        // Количество сохранённых параметров подключения к системе безопасности
        public const int iEquipmentSystemConfigKeyCount = 3;

        #endregion

        /// <summary>
        /// Класс хранения лицензии
        /// </summary>

        #region public_class

        public class hLicense
        {
            /// <summary>
            /// These property names become the JSON keys of "auth". The default values are 0 and an
            /// empty code.
            /// </summary>
            public int object_id { get; set; }
            public string activation_code { get; set; }
        }
        public static class hLicenseKeyCode
        {
            /// <summary>
            /// These are the keys that saveConfig writes and checkConfigData reads.
            /// </summary>
            public const string object_id = "OBJECT_ID";
            public const string activation_code = "ACTIVATION_CODE";
        }
        /// <summary>
        /// Property names are serialized as they are, so renaming one changes the request format.
        /// </summary>
        public class hRequestData
        {

            // Системный тип оборудования
            public string equipment_system_type { get; set; }


            // Система оборудования
            public string equipment_system { get; set; }

            // Версия приложения
            public string application_version { get; set; }

            // Тип запроса
            public string data_type { get; set; }

            // Порядковый номер запроса
            public int number { get; set; }

            // Подпись запроса
            public string sign { get; set; }

            // Данные запроса
            public object data { get; set; }

            // Данные лицензии
            public hLicense auth { get; set; }

        }
        /// <summary>
        /// The number arrives as text and is parsed in checkResponseData.
        /// </summary>
        public class hResponseData
        {

            // Порядковый номер ответа
            public string number { get; set; }

            // Подпись ответа
            public string sign { get; set; }

            // Сообщение об ошибке
            public string error { get; set; }

            // Сообщение об успехе
            public string success { get; set; }

        }
        public static class hActionList
        {
            /// <summary>
            /// The studly form of each value is joined into label names, so the general actions
            /// must match designer labels such as WorkStartActionConfigCheckResult.
            /// </summary>
            public const string CONFIG_CHECK = "config_check";
            public const string API_SERVER_CONNECT = "api_server_connect";
            public const string LICENSE_ACTIVATE = "license_activate";
            public const string EQUIPMENT_SERVER_CONNECT = "equipment_server_connect";
            public const string EQUIPMENT_SERVER_AUTH = "equipment_server_auth";
        }

        // Конфигурация подключения по оборудованию
        public class hEquipmentSystemConfig
        {

            // Адрес сервера оборудования
            public string sServerAddress { get; set; }

            // Логин сервера оборудования
            public string sServerLogin { get; set; }

            // Пароль сервера оборудования
            public string sServerPassword { get; set; }

        }

        // Данные таймера
        public class hTimerData
        {

            // Интервал
            public int iInterval { get; set; }

            // Осталось секунд до следующей проверки
            public int iSecondsLeft { get; set; }

        }

        // Хранимая информация об ошибке
        public class hError
        {
            /// <summary>
            /// Entries are held newest-first in aErrorList.
            /// </summary>
            public DateTime dt;
            public string equipment_system;
            public string object_type;
            public string code;
            public string error;
        }

        #endregion

        /// <summary>
        /// Класс создания сигнатуры (0, sDataType)
        /// </summary>

        #region public_func 

        public string getSign(string sEquipmentSystem, string sDataType, int iNumber)
        {
            // The request number is reduced to a checksum: each decimal digit is raised to the
            // power of its 1-based position and the results are summed. For 1203040 that is 1 + 2²
            // + 0 + 3⁴ + 0 + 4⁶ + 0 = 4182. The number must be non-negative, because a leading '-'
            // would fail int.Parse.
            string sNumber = iNumber.ToString();
            int iSum = 0;
            for (int i = 0; i < sNumber.Length; i++)
            {
                iSum += (int)Math.Pow(int.Parse(sNumber.Substring(i, 1)), i + 1);
            }
            // The signed string is the activation code with all digits removed, then the checksum,
            // data type, object id, equipment system and the literal "video", joined by '|'. Code
            // "AB12CD" contributes "ABCD". The same string is rebuilt to check response
            // signatures, so the field order must not change.
            return VLib.getMD5(Regex.Replace(oLicense.activation_code, @"\d", "") + "|" + iSum + "|" + sDataType + "|" + oLicense.object_id + "|" + sEquipmentSystem + "|video");
        }
        /// <summary>
        /// Returns an empty string when the response is valid. A non-empty server error always
        /// takes precedence over the local format, structure and signature checks.
        /// </summary>
        public string checkResponseData(string sEquipmentSystem, string sDataType, hResponseData oResponseData)
        {
            string sError = "";
            int iNumber;
            if (int.TryParse(oResponseData.number, out iNumber))
            {
                // Both success and error must be present, though either may be empty, and the
                // number must be positive before the signature is compared.
                if (iNumber > 0 && !string.IsNullOrEmpty(oResponseData.sign) && oResponseData.success != null && oResponseData.error != null)
                {
                    if (oResponseData.sign != getSign(sEquipmentSystem, sDataType, iNumber))
                    {
                        sError = "Неправильная подпись ответа";
                    }
                }
                else
                {
                    sError = "Неправильная структура ответа";
                }
            }
            else
            {
                sError = "Неправильный формат ответа";
            }

            // The server's own error text is reported even when the signature also failed.
            if (!string.IsNullOrEmpty(oResponseData.error))
            {
                return oResponseData.error;
            }
            return sError;
        }
        /// <summary>
        /// Builds the signed JSON body for one request. The license object is sent as "auth" on
        /// every call.
        /// </summary>
        public string generateRequestJson(string sEquipmentSystem, string sDataType, object Data)
        {

            // Генерируем рандомайзер для попыток
            Random rRandom = new Random();
            // The upper bound is exclusive, so the number is always seven digits from 1000000 to
            // 1999998. Its checksum therefore stays small enough for int: at most 5380831.
            int iNumber = rRandom.Next(1000000, 1999999);

            // Собираем данные для запроса
            hRequestData oRequestData = new hRequestData()
            {
                equipment_system_type = "video",
                equipment_system = sEquipmentSystem,
                application_version = sProductVersion,
                data_type = sDataType,
                number = iNumber,
                sign = getSign(sEquipmentSystem, sDataType, iNumber),
                data = Data,
                auth = oLicense,
            };

            // Возвращаем сформированный json
            return JsonConvert.SerializeObject(oRequestData);
        }
        #endregion

        /// <summary>
        /// Класс создания/сброса таймера
        /// </summary>

        #region public_func
        public static void setTimerData(ref hTimerData oTimerData, int iSecondCount = 15)
        {
            // A new object replaces the old one through ref, so code still holding the old
            // reference keeps its old countdown. The countdown starts at the full interval, so an
            // interval of 0 fires on the very next tick.
            oTimerData = new hTimerData()
            {
                iInterval = iSecondCount,
            };
            oTimerData.iSecondsLeft = oTimerData.iInterval;
        }
        #endregion

        /// <summary>
        /// Класс старта работы программы
        /// </summary>

        #region initialization

        public string sApplicationCaption = "";
        public string sConfigPath = "config.ini";
        /// <summary>
        /// The countdown must exist before ApplicationTimer's first tick, because the designer
        /// enables that timer.
        /// </summary>
        public Starter(ApplicationData oApplicationData, Register oRegister, Debug oDebug)
        {
            setTimerData(ref oApplicationTimerData, 15);

            // Инициализируем компоненты формы
            InitializeComponent();

            // Записываем переданные данные в публичные переменные класса
            this.oApplicationData = oApplicationData;
            // oRegister and oDebug are used without null checks by the error, license and timer
            // code.
            this.oRegister = oRegister;
            this.oDebug = oDebug;

            // Устанавливаем данные по умолчанию из ресурсов программы
            Text = ApplicationData.sApplicationFullName;

            // Устанавливаем пути загрузки по умолчанию
            sConfigPath = Application.StartupPath + "/" + sConfigPath;

            // Устанавливаем данные по продукту
            sProductVersion = Application.ProductVersion;

            // Устанавливаем основное название программы
            sApplicationCaption = Text;

            // Отключаем иконку в системном трее
            TrayIcon.Visible = false;

            // Устанавливаем название программы в информации об иконке
            TrayIcon.Text = ApplicationData.sApplicationFullName;

            // Активируем событие клика мыши по иконке
            TrayIcon.MouseClick += new MouseEventHandler(TrayIcon_MouseClick);

            // Активируем событие при изменении формы приложения
            Resize += new EventHandler(Starter_Resize);

            // Добавляем класс автозапуска
            AutoRun oAutoRun = new AutoRun();

            // Отмечаем пункт меню автозапуска
            MenuAutoRun.Checked = oAutoRun.checkTask(false);
        }

        #endregion

        /// <summary>
        /// Класс при запуске программы (после отрисовки Form)
        /// </summary>

        #region event_before_launch

        // Класс при запуске системы
        private async void Starter_Load(object sender, EventArgs e)
        {

            // Устанавливаем оригинальное название приложения
            setApplicationCaptionUnregistered();

            // Подключаем класс конфигурации
            oConfig = new VLibConfig(sConfigPath);

            // Если конфигурация загружена
            if (!oConfig.oError.hasData())
            {

                // Отмечаем, что конфигурация существует
                bConfigExists = true;

                // Если конфигурация корректна
                if (checkConfigData())
                {

                    // Отправляем запрос на проверку активации
                    await sendRequest("", "activation_check");
                }
            }
            else
            {
                // A "not_found" error means no file exists. Any other load error means a file
                // exists but could not be accepted.
                string sStatus;
                if (oConfig.oError.sCode == "not_found")
                {
                    bConfigExists = false;
                    sStatus = "отсутствует";
                }
                else
                {
                    bConfigExists = true;
                    sStatus = "не верифицирован";
                }
                processingWorkStart("", "config_check", sStatus, true);
                collectError("", "config", oConfig.oError.sCode, oConfig.oError.sValue);
            }
        }


        // Класс проверки активации лицензии
        private bool checkLicenseActivation()
        {

            // Если лицензия не активна
            if (!bLicenseActivated)
            {

                // Выводим сообщение о том, что пункт меню недоступен
                MessageBox.Show("Данный раздел будет доступен после регистрации программы", "Раздел недоступен", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            // Возвращаем состояние
            return bLicenseActivated;
        }

        // Класс сохранения ошибки
        public void collectError(string sEquipmentSystem, string sObjectType, string sCode, string sError)
        {
            // Runs on the UI thread through Invoke, which blocks the caller until the update is
            // done. The form handle must already exist.
            Invoke(new Action(() =>
            {
                Control oLastErrorResult;
                DateTime dtNow = DateTime.Now;
                hError oErrorData = new hError()
                {
                    dt = dtNow,
                    equipment_system = sEquipmentSystem,
                    object_type = sObjectType,
                    code = sCode,
                    error = sError,
                };
                // The list is kept newest-first and holds at most iErrorLimit entries. When 5 are
                // stored, index 4, the oldest, is dropped before the new one goes in at index 0.
                if (aErrorList.Count == iErrorLimit)
                {
                    aErrorList.RemoveAt(iErrorLimit - 1);
                }
                aErrorList.Insert(0, oErrorData);
                // While the debug window is open, its list is redrawn. Otherwise only the time of
                // the error is written to a label.
                if (oDebug.Visible)
                {
                    oDebug.drawErrorList();
                }
                else
                {
                    if (sEquipmentSystem == "")
                    {
                        oLastErrorResult = WorkStartActionLastErrorResult;
                    }
                    else
                    {
                        string sEquipmentSystemNameStudly = VLib.getStudlyCase(sEquipmentSystem);
                        string sControlName = "WorkStartAction" + sEquipmentSystemNameStudly + "LastErrorResult";
                        if (WorkStartActionEquipmentSystemLastErrorBlock.Controls.ContainsKey(sControlName))
                        {
                            oLastErrorResult = WorkStartActionEquipmentSystemLastErrorBlock.Controls[sControlName];
                        }
                        else
                        {
                            // With no label for this system, the error is still stored, but no
                            // timestamp is shown.
                            return;
                        }
                    }
                    oLastErrorResult.Text = dtNow.ToString();
                }
            }));
        }

        // Устанавливаем название программы по умолчанию
        private void setApplicationCaptionUnregistered()
        {
            Text = sApplicationCaption + " [НЕЗАРЕГИСТРИРОВАННАЯ КОПИЯ]";
        }
        #endregion
        /// <summary>
        /// Процедура проверки локальной конфигурации
        /// </summary>

        #region event_config_data_check

        // Процедура проверки класса конфигурации
        public bool checkConfigData()
        {

            // Если есть в конфиге ключ-код с идентификатором (OBJECT_ID) объекта
            if (oConfig.ContainsKey(hLicenseKeyCode.object_id) && oConfig.getValue(hLicenseKeyCode.object_id) != "" &&

                // Если есть в конфиге ключ-код с кодом активации (ACTIVATION_CODE)
                oConfig.ContainsKey(hLicenseKeyCode.activation_code) && oConfig.getValue(hLicenseKeyCode.activation_code) != "")
            {

                // Отмечаем, что конфигурация загружена
                int iObjectId;
                // Adding "" turns a null value into an empty string. A non-numeric OBJECT_ID falls
                // through to the format error below.
                if (int.TryParse(oConfig.getValue(hLicenseKeyCode.object_id) + "", out iObjectId))
                {
                    oLicense.object_id = iObjectId;
                    oLicense.activation_code = oConfig.getValue(hLicenseKeyCode.activation_code) + "";
                    saveLicenseData();
                    return true;
                }
            }
            // Reached both when a key is missing or empty and when OBJECT_ID is not an integer.
            processingWorkStart("", hActionList.CONFIG_CHECK, "не верифицирован", true);
            collectError("", "config", "wrong_format", "Неправильный формат");
            return false;
        }

        #endregion

        /// <summary>
        /// Класс методов вывода информации начала работы
        /// </summary>

        #region event_work_start_block_load_result

        // Изменяем параметр начала работы лицензии в главной панели и в конфигурации системы безопасности
        public void processingWorkStart(string sEquipmentSystem, string sAction, string sResult, bool bError = false)
        {
            Invoke(new Action(() =>
            {

                // Объявляем элемент
                Control oResult;

                // Получаем idStudly данного класса
                string sActionStudly = VLib.getStudlyCase(sAction);

                // Если система оборудования не указана
                if (sEquipmentSystem == "")
                {

                    // Получаем объект статуса в блоке старта работы
                    oResult = WorkStartBlock.Controls["WorkStartAction" + sActionStudly + "Result"];
                }

                // Иначе
                else
                {

                    // Получаем объект статуса в блоке системы оборудования
                    string sBlockName = "WorkStartAction" + sEquipmentSystem + sActionStudly + "Result";
                    // When no label with this name exists, the lambda returns before the switch
                    // below. The connection state in hEquipmentSystemServerConnectState is then
                    // left unchanged.
                    if (WorkStartActionEquipmentSystemBlock.Controls.ContainsKey(sBlockName))
                    {
                        oResult = WorkStartActionEquipmentSystemBlock.Controls[sBlockName];
                    }
                    else
                    {
                        return;
                    }
                }

                // Если нет ошибки
                if (!bError)
                {

                    // Отображаем успешный результат
                    oResult.Text = sResult;
                    // Green marks success. The error color below is the same pink that the
                    // designer gives the error label.
                    oResult.ForeColor = Color.FromArgb(14, 196, 127);
                }

                // Иначе
                else
                {

                    // Отображаем ошибку
                    oResult.Text = sResult;
                    oResult.ForeColor = Color.FromArgb(255, 192, 203);
                }

                // Выбираем действие
                switch (sAction)
                {

                    // В случае активации лицензии
                    case hActionList.LICENSE_ACTIVATE:

                        // Если нет ошибки
                        if (!bError)
                        {

                            // Устанавливаем описание в программу и меняем статус
                            Text = sApplicationCaption;
                            // Only LICENSE_ACTIVATE changes the window caption and the license
                            // flag.
                            bLicenseActivated = true;
                        }

                        // Иначе
                        else
                        {

                            // Устанавливаем описание в программу и меняем статус
                            setApplicationCaptionUnregistered();
                            bLicenseActivated = false;
                        }
                        break;

                    // В случае проверки подключения оборудования
                    case hActionList.EQUIPMENT_SERVER_CONNECT:

                        // Добавляем/обновляем статус подключения
                        hEquipmentSystemServerConnectState[sEquipmentSystem] = !bError;
                        // This entry is what checkEquipmentSystemServerConnect reads. Any error
                        // result stores false.
                        break;
                }
            }));
        }


        #endregion
        /// <summary>
        /// Класс выполнения запроса на сервер
        /// </summary>

        #region server_query

        // Класс срабатывания таймера для отправки запросов
        private async void SendRequestTimer_Tick(object sender, EventArgs e)
        {

            // Если готовы подключения оборудования
            if (bEquipmentSystemReady)
            {

                // Проходим по списку видов оборудований
                foreach (string sEquipmentSystemKey in ApplicationData.hEquipmentSystem.Keys)
                {

                    // Если есть данные подключения и есть параметры подключения
                    if (checkEquipmentSystemServerConnect(sEquipmentSystemKey) && checkEquipmentSystemActivity(sEquipmentSystemKey))
                    {

                        // Обрабатываем событие метода таймера запроса
                        try
                        {
                            // Each system's failure is logged separately, so one failing system
                            // does not stop the others. Because the handler awaits, a later tick
                            // can run before an earlier one has finished.
                            await oApplicationData.onSendRequestTimerTick(sEquipmentSystemKey);
                        }

                        // Если получена ошибка
                        catch (Exception ex)
                        {

                            // Устанавливаем ошибку
                            collectError(sEquipmentSystemKey, "send_request_timer_tick", "error", ex.Message);
                        }
                    }
                }
            }

            // Если время проверки наступило
            if (oSendRequestTimerData.iSecondsLeft <= 0)
            {

                // Устанавливаем обратный отсчёт времени
                oSendRequestTimerData.iSecondsLeft = oSendRequestTimerData.iInterval;

                // Отправляем асинхронный запрос
                await timerWork();
            }

            // Вычитаем секунду из обратного отсчёта
            else
            {
                // The countdown takes one step per tick, and the reset happens on the tick that
                // finds zero. An interval of N therefore runs timerWork every N + 1 ticks, for
                // example every 16 seconds for N = 15.
                oSendRequestTimerData.iSecondsLeft--;
            }
            // Only minutes and seconds are shown, so 75 shows as "01:15" and any hours part is
            // dropped.
            TimeSpan ts = TimeSpan.FromSeconds(oSendRequestTimerData.iSecondsLeft);
            oDebug.oSendRequestTimerValue.Text = ts.ToString(@"mm\:ss");
        }

        #endregion

        /// <summary>
        /// Класс обновления приложения
        /// </summary>

        #region function_update_app

        // Класс обновления приложения
        private void updateApplication()
        {

            // Отмечаем путь в директории пользователя для временного сохранения кэш-файлов программных обновлений
            string sUpdatePath = Path.GetTempPath() + ApplicationData.sUpdateFolder + "/";

            // Проверяем существование директории
            if (Directory.Exists(sUpdatePath))
            {

                // Удаляем директорию
                Directory.Delete(sUpdatePath, true);
            }

            // Запускаем класс вебзагрузки
            using WebClient oDownloader = new WebClient();

            // Создаём директорию
            Directory.CreateDirectory(sUpdatePath);

            // Загружаем файл кэша в временную папку
            oDownloader.DownloadFile(sUpdateUrl + ApplicationData.sUpdateFile, sUpdatePath + ApplicationData.sUpdateFile);

            // Создаём класс запуска процесса
            using Process oProcess = new Process()
            {

                // Устанавливаем параметры запуска
                StartInfo =
                {
                    WorkingDirectory = sUpdatePath,
                    FileName = sUpdatePath + ApplicationData.sUpdateFile,
                    Arguments = "/passive AUTOUPDATE=true",
                    WindowStyle = ProcessWindowStyle.Hidden,
                }
            };

            // Запускаем загруженный файл и выходим
            oProcess.Start();
            // Disposing the Process object at the end of the method releases only its handle, so
            // the started installer keeps running.
            ApplicationExit();
        }
        // Класс сохранения лицензии
        private void saveLicenseData(bool bReverse = false)
        {
            // By default, the current license is copied into the last-known copy. With bReverse,
            // that copy is restored and the register window is reset. Fields are copied, so later
            // edits to oLicense do not alter the saved copy.
            if (!bReverse)
            {
                oLicenseLast.object_id = oLicense.object_id;
                oLicenseLast.activation_code = oLicense.activation_code;
            }
            else
            {
                oLicense.object_id = oLicenseLast.object_id;
                oLicense.activation_code = oLicenseLast.activation_code;
                oRegister.resetLicenseData();
            }
        }

        // Сохраняем конфигурацию программы
        private void saveConfig()
        {
            // The whole file is overwritten with two lines, such as "OBJECT_ID = 42". The saved
            // copy of the license is updated only after the write succeeds.
            StreamWriter oConfigWriter = new StreamWriter(sConfigPath);
            oConfigWriter.WriteLine(hLicenseKeyCode.object_id + " = " + oLicense.object_id);
            oConfigWriter.WriteLine(hLicenseKeyCode.activation_code + " = " + oLicense.activation_code);
            oConfigWriter.Close();
            bConfigExists = true;
            saveLicenseData();
        }

        // Обнуляем результаты подключения оборудования
        private void clearEquipmentSystemsWorkStartActionResult()
        {

            // Проходим все системы оборудования
            foreach (string sEquipmentSystemKey in ApplicationData.hEquipmentSystem.Keys)
            {

                // Меняем результат подключения
                processingWorkStart(sEquipmentSystemKey, hActionList.EQUIPMENT_SERVER_CONNECT, "...", true);
                // Both labels go back to "..." in the error color. The connect result also stores
                // false in the connection state, if its label is found.
                processingWorkStart(sEquipmentSystemKey, hActionList.EQUIPMENT_SERVER_AUTH, "...", true);
            }
        }
        #endregion
        /// <summary>
        /// Класс обработки ответа сервера в блоке запуска работы программы 
        /// </summary>

        #region event_server_answer_failed

        // Обрабатываем сообщения об ошибке в запросе
        private void showWorkStartActionError(string sDataType, string sAction, string sError)
        {
            // Message boxes are shown only for actions the user started. Background checks such as
            // activation_check and ping report only through labels and the error list.
            if(sDataType == "activation_save" || sDataType == "application_data_set" || sDataType == "update")
            {

                // Устанавливаем заголовок сообщения
                string sMessageCaption;
                switch (sAction)
                {

                    // В случае ошибки связи
                    case hActionList.API_SERVER_CONNECT:
                        sMessageCaption = "Связь с единым сервером";
                        break;

                    // В случае ошибки активации
                    case hActionList.LICENSE_ACTIVATE:
                        sMessageCaption = "Лицензия ПО";
                        break;

                    // В остальных случаях
                    default:
                        sMessageCaption = "Ошибка";
                        break;
                }

                // Оповещаем о не успешной операции по сохранению
                MessageBox.Show(sError, sMessageCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // Проверяем результат выполнения операций в блоке запуска программы с сервером
        private async void setWorkStartActionResult(string sEquipmentSystem, string sDataType, string sAction, string sError = "")
        {

            // Выбираем действие
            switch (sAction)
            {
                // This method is async void and callers do not await it. The sendRequest it may
                // start runs on without them.
                case hActionList.API_SERVER_CONNECT:
                    if (sError == "")
                    {
                        bApiServerConnect = true;
                        processingWorkStart("", sAction, "установлена");
                    }
                    else
                    {
                        // Losing the server connection resets the license, the equipment readiness
                        // and every status label at once.
                        bApiServerConnect = false;
                        bLicenseActivated = false;
                        bEquipmentSystemReady = false;
                        processingWorkStart("", hActionList.CONFIG_CHECK, "не верифицирован", true);
                        processingWorkStart("", sAction, "не установлена", true);
                        processingWorkStart("", hActionList.LICENSE_ACTIVATE, "не активирована", true);
                        clearEquipmentSystemsWorkStartActionResult();
                    }
                    break;
                case hActionList.LICENSE_ACTIVATE:
                    // Reaching a license result means the server answered, so the connection is
                    // marked as working even when activation failed.
                    bApiServerConnect = true;
                    if (sError != "")
                    {
                        bLicenseActivated = false;
                        bEquipmentSystemReady = false;
                        if (bConfigExists)
                        {
                            processingWorkStart("", hActionList.CONFIG_CHECK, "не верифицирован", true);
                        }
                        else
                        {
                            processingWorkStart("", hActionList.CONFIG_CHECK, "отсутствует", true);
                        }
                        processingWorkStart("", sAction, "не активирована", true);
                        clearEquipmentSystemsWorkStartActionResult();
                    }
                    else
                    {
                        bLicenseActivated = true;
                        processingWorkStart("", hActionList.CONFIG_CHECK, "верифицирован");
                        processingWorkStart("", sAction, "активирована");
                    }
                    break;
            }

            // Если в передаваемой переменной есть текст
            if (sError != "")
            {

                // Если это сохранение с ошибкой
                if (sDataType == "activation_save")
                {

                    // After a failed save, the user may still keep the entered data, which writes
                    // the config anyway. Otherwise the previous license is restored and checked
                    // again.
                    if (bConfigExists)
                    {
                        processingWorkStart("", hActionList.CONFIG_CHECK, "не верифицирован", true);
                    }
                    else
                    {
                        processingWorkStart("", hActionList.CONFIG_CHECK, "отсутствует", true);
                    }

                    // Предлагаем сохранить лицензию с ошибкой
                    if (MessageBox.Show(sError + ". Сохранить данные лицензии?", "Регистрация", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
                    {

                        // Сохраняем конфигурацию программы
                        saveConfig();
                        
                        // Обновляем конфигурации подключения по оборудованию
                        oRegister.refreshEquipmentSystemConfigList();

                        // Обновляем файл конфигурации
                        processingWorkStart("", hActionList.CONFIG_CHECK, "не верифицирован", true);
                    }
                    else
                    {

                        // Откатываем параметры прежним значениям
                        saveLicenseData(true);

                        // Отправляем запрос на проверку файла активации
                        await sendRequest("", "activation_check");
                    }
                }
                else
                {

                    // Обрабатываем сообщения об ошибке в запросе
                    showWorkStartActionError(sDataType, sAction, sError);
                }

                // Запускаем событие ошибки запроса сервера в классе ApplicationData
                oApplicationData.processingSendRequestError(sEquipmentSystem, sDataType, sAction, sError);
            }
        }
        #endregion

        /// <summary>
        /// Класс событий конфигурации подключения систем оборудования
        /// </summary>

        #region function_connect_equipment_system_validation

        // Класс получения количества ключей конфигурации подключения оборудования
        public static int getEquipmentSystemConfigKeyCount(hEquipmentSystemConfig oEquipmentSystemConfig)
        {
            // Counts the filled fields, from 0 to 3. For example, address and login filled with an
            // empty password gives 2.
            return ((string.IsNullOrEmpty(oEquipmentSystemConfig.sServerAddress)) ? 0 : 1) + ((string.IsNullOrEmpty(oEquipmentSystemConfig.sServerLogin)) ? 0 : 1) + ((string.IsNullOrEmpty(oEquipmentSystemConfig.sServerPassword)) ? 0 : 1);
        }

        // Класс проверки заполненности информации для подключения оборудования
        public static bool checkEquipmentSystemActivity(string sEquipmentSystem)
        {
            // A system is active only when the server sent its config and all three fields are
            // non-empty.
            return hEquipmentSystemConfigList.ContainsKey(sEquipmentSystem) && getEquipmentSystemConfigKeyCount(hEquipmentSystemConfigList[sEquipmentSystem]) == iEquipmentSystemConfigKeyCount;
        }

        #endregion

        /// <summary>
        /// Класс запроса на сервер <br />
        /// data_format: <br />
        /// hActivationSaveRequestData <br />
        /// hApplicationDataSetRequestData <br />
        /// 
        /// </summary>

        #region event_query

        // Класс запроса на сервер
        public async Task sendRequest(string sEquipmentSystem, string sDataType, object Data = null)
        {
            // Data is never null when the body is serialized.
            if (Data == null)
            {
                Data = new VLib.hEmpty();
            }
            VLibWebRequest oWebRequest = new VLibWebRequest();
            string sServerAnswer = await oWebRequest.send(new VLibWebRequest.hSendParamConfig
            {
                sUrl = sApiUrl,
            }, generateRequestJson(sEquipmentSystem, sDataType, Data));
            // Transport failures come back through oError rather than as an exception.
            if (!oWebRequest.oError.hasData())
            {
                // Any exception raised while handling a reply, not only a JSON error, is reported
                // as a lost server connection. That clears the license and equipment state.
                try
                {

                    // Декодирируем полученные от сервера json данные
                    hResponseData oResponseData = JsonConvert.DeserializeObject<hResponseData>(sServerAnswer);

                    // Устанавливаем успешный результат подключения с сервером
                    setWorkStartActionResult(sEquipmentSystem, sDataType, hActionList.API_SERVER_CONNECT);
                    // A reply that parses at all is counted as a working server connection, before
                    // its number, signature or content is checked.
                    string sAction = sDataType == "activation_save" || sDataType == "activation_check" ? hActionList.LICENSE_ACTIVATE : "";

                    // Проверяем последовательность передачи данных
                    string sCheckResponseData = checkResponseData(sEquipmentSystem, sDataType, oResponseData);
                    if (sCheckResponseData == "")
                    {
                        // A valid reply with an empty success value is treated as a failure of the
                        // related action.
                        if (!string.IsNullOrEmpty(oResponseData.success))
                        {

                            // Выбираем тип данных
                            switch (sDataType)
                            {

                                // Если это запрос на проверку или сохранение лицензии
                                case "activation_save":
                                // After a successful save, connection states are cleared. Until
                                // each system reports its connection again,
                                // checkEquipmentSystemServerConnect returns false for it.
                                case "activation_check":

                                    // Если это запрос на сохранение кода активации
                                    if (sDataType == "activation_save")
                                    {

                                        // Сохраняем конфигурацию программы
                                        saveConfig();

                                        // Удаляем успешные подключения по системам безопасности
                                        hEquipmentSystemServerConnectState.Clear();

                                        // Выводим сообщение об успешном сохранении
                                        MessageBox.Show("Регистрация успешно завершена", "Регистрация", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    }

                                    // Устанавливаем успешный результат подключения с сервером и запускаем запрос данных
                                    setWorkStartActionResult(sEquipmentSystem, sDataType, sAction);
                                    // Activation check or save chains into application_data_get,
                                    // which in turn may call startWork.
                                    await sendRequest("", "application_data_get");
                                    break;

                                // Если это запрос на получение или изменения данных с сервера
                                case "application_data_get":
                                // The success text is parsed twice. First it is read into typed
                                // configs, where extra keys are ignored. Then it is read as raw
                                // dictionaries, so that unknown keys can be kept as parameters.
                                case "application_data_set":

                                    // Записываем полученные данные в конфигурацию подключения по системе безопасности
                                    hEquipmentSystemConfigList = JsonConvert.DeserializeObject<Dictionary<string, hEquipmentSystemConfig>>(oResponseData.success);

                                    // Записываем полученные данные в параметры подключения по системе безопасности
                                    Dictionary<string, Dictionary<string, object>> hTempResponseJson = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, object>>>(oResponseData.success);

                                    // Проходим все системы безопасности
                                    foreach (string sEquipmentSystemKey in hTempResponseJson.Keys)
                                    {

                                        // Добавляем массив параметров конфигурации по оборудованию
                                        hEquipmentSystemParamList[sEquipmentSystemKey] = new Dictionary<string, object>();

                                        // Проходим все данные параметров
                                        foreach (string sParameterKey in hTempResponseJson[sEquipmentSystemKey].Keys)
                                        {

                                            // Проверим наличие параметра в конфигурации подключения системы
                                            if (typeof(hEquipmentSystemConfig).GetProperty(sParameterKey) == null)
                                            {
                                                // Only keys that are not properties of
                                                // hEquipmentSystemConfig are kept. For
                                                // {"x":{"sServerAddress":"a","port":80}}, only
                                                // "port" lands in hEquipmentSystemParamList["x"].
                                                // Systems absent from the reply keep their earlier
                                                // parameters.
                                                hEquipmentSystemParamList[sEquipmentSystemKey][sParameterKey] = hTempResponseJson[sEquipmentSystemKey][sParameterKey];
                                            }
                                        }
                                    }

                                    // Обновляем список конфигурации подключений по оборудованию
                                    oRegister.refreshEquipmentSystemConfigList();

                                    // Уведомляем окно о необходимости сбросить состояние проверки подключения к оборудованию
                                    bEquipmentSystemReady = false;

                                    // Задаём все нужные динамические параметры
                                    int iWidth = 110;
                                    // The panel sits at y 80 in the group box, so label tops 5, 25
                                    // and 45 land on rows 85, 105 and 125. Rows 105 and 125 line
                                    // up with the connect and auth captions. Columns start at x 5,
                                    // 125 and 245.
                                    int iHeight = WorkStartActionLicenseActivateResult.Height;
                                    int iTop = 5;
                                    int iLeft = 15;

                                    // Обнуляем старые элементы, освобождая их
                                    foreach (Control eOldElem in WorkStartActionEquipmentSystemBlock.Controls.Cast<Control>().Concat(WorkStartActionEquipmentSystemLastErrorBlock.Controls.Cast<Control>()).ToList())
                                    {
                                        eOldElem.Dispose();
                                    }
                                    WorkStartActionEquipmentSystemBlock.Controls.Clear();
                                    WorkStartActionEquipmentSystemLastErrorBlock.Controls.Clear();

                                    // Проходим все подключения по системе
                                    foreach (string sEquipmentSystemKey in ApplicationData.hEquipmentSystem.Keys)
                                    {

                                        // Если класс не пустой
                                        if (checkEquipmentSystemActivity(sEquipmentSystemKey))
                                        {

                                            // Приводим название к студлирному
                                            string sEquipmentSystemNameStudly = VLib.getStudlyCase(sEquipmentSystemKey);

                                            // Создаём элементы в блоке запуска работы для каждого оборудования
                                            Label eElem = new Label()
                                            {
                                                Text = ApplicationData.hEquipmentSystem[sEquipmentSystemKey],
                                                Width = iWidth,
                                                Height = iHeight,
                                                Top = iTop,
                                                Left = iLeft - 10,
                                                Cursor = Cursors.Hand,
                                            };
                                            // A label does not dispose a font it was given, so the
                                            // underline font is disposed together with the label.
                                            eElem.Font = new Font(eElem.Font, FontStyle.Underline);
                                            eElem.Disposed += (sender, e) => ((Control)sender).Font.Dispose();
                                            eElem.Click += new EventHandler((sender, e) =>
                                            {
                                                // foreach gives each iteration its own variable, so
                                                // every label opens the config of its own system.
                                                showDeviceConfig(sEquipmentSystemKey);
                                            });
                                            WorkStartActionEquipmentSystemBlock.Controls.Add(eElem);
                                            WorkStartActionEquipmentSystemBlock.Controls.Add(new Label()
                                            {
                                                Name = "WorkStartAction" + sEquipmentSystemNameStudly + "EquipmentServerConnectResult",
                                                Text = "...",
                                                Width = iWidth,
                                                Height = iHeight,
                                                Top = iTop + 20,
                                                Left = iLeft - 10,
                                            });
                                            WorkStartActionEquipmentSystemBlock.Controls.Add(new Label()
                                            {
                                                Name = "WorkStartAction" + sEquipmentSystemNameStudly + "EquipmentServerAuthResult",
                                                Text = "...",
                                                Width = iWidth,
                                                Height = iHeight,
                                                Top = iTop + 40,
                                                Left = iLeft - 10,
                                            });

                                            // Создаём элементы в блоке последней отрицательной за запуск работы
                                            eElem = new Label()
                                            {
                                                Name = "WorkStartAction" + sEquipmentSystemNameStudly + "LastErrorResult",
                                                Text = "",
                                                Width = iWidth,
                                                Height = iHeight,
                                                Top = 25,
                                                Left = iLeft - 10,
                                                ForeColor = Color.FromArgb(255, 192, 203),
                                                Cursor = Cursors.Hand,
                                            };
                                            // The name built above is what collectError looks up
                                            // to stamp the time of this system's last error. The
                                            // label's top of 25 inside a panel at y 160 matches
                                            // the general error row at 185.
                                            eElem.Click += new EventHandler(LastErrorResult_Click);
                                            WorkStartActionEquipmentSystemLastErrorBlock.Controls.Add(eElem);

                                            // Смещаем для следующего элемента
                                            iLeft += iWidth + 10;

                                            // Уведомляем класс о том, что имеется подключение по оборудованию
                                            bEquipmentSystemReady = true;
                                        }
                                    }

                                    // Если был запрос на сохранение данных
                                    if (sDataType == "application_data_set")
                                    {

                                        // Оповещаем пользователя об успешном сохранении данных
                                        MessageBox.Show("Данные успешно сохранены", "Сохранение подключений к серверам оборудования", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    }

                                    // Запускаем работу в случае, если есть подключения по оборудованию
                                    if (bEquipmentSystemReady)
                                    {
                                        // Work starts only when at least one system has all three
                                        // connection fields filled.
                                        await startWork();
                                    }
                                    break;

                                // Обновляем ПО
                                case "update":

                                    // Если пришёл положительный ответ
                                    if (oResponseData.success == "update")
                                    {

                                        // Обновляем приложение
                                        updateApplication();
                                    }
                                    else
                                    {

                                        // Выводим сообщение об отсутствии обновлений
                                        MessageBox.Show("У вас установлена последняя версия программного обеспечения. Обновление не требуется.", "Проверка наличия обновлений", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    }
                                    // Only the exact success value "update" starts an update. Any
                                    // other value means the installed version is current.
                                    break;

                                // Проверяем соединение с сервером
                                case "ping":

                                    // Если пришёл положительный ответ
                                    if (oResponseData.success == "update")
                                    {

                                        // Обновляем приложение
                                        updateApplication();
                                    }
                                    // A ping reply of "update" starts the same update as the menu
                                    // item, without asking the user.
                                    break;

                                // Получаем данные конфигурации устройства объекта
                                case "object_device_get":

                                    // Открываем окно вывода
                                    Web oWeb = new Web()
                                    {
                                        Text = "Конфигурация системы"
                                    };

                                    // Отображаем данные в HTMLViewer
                                    oWeb.oBrowser.DocumentText = oResponseData.success;

                                    // Отображаем окно
                                    oWeb.ShowDialog(this);
                                    // ShowDialog blocks until the window closes, so this
                                    // sendRequest call does not finish before then.
                                    break;
                            }
                            // Called for every non-empty success after the type-specific handling
                            // above.
                            oApplicationData.finishSendRequestAnswerProcessing(sEquipmentSystem, sDataType, oResponseData.success);
                        }
                        else
                        {
                            // For data types other than activation, sAction is empty here, so only
                            // the generic error handling runs.
                            setWorkStartActionResult(sEquipmentSystem, sDataType, sAction, "Пустой ответ");
                            collectError(sEquipmentSystem, "web_request", "empty_success", "Пустой ответ");
                        }
                    }
                    else
                    {
                        setWorkStartActionResult(sEquipmentSystem, sDataType, sAction, sCheckResponseData);
                        collectError(sEquipmentSystem, "web_request", "wrong_answer", sCheckResponseData);
                    }
                }
                catch (Exception e)
                {

                    // Устанавливаем результат подключения с сервером с ошибкой
                    setWorkStartActionResult(sEquipmentSystem, sDataType, hActionList.API_SERVER_CONNECT, e.Message);
                    collectError(sEquipmentSystem, "web_request", "unknown", e.Message);
                }
            }
            else
            {

                // Устанавливаем результат подключения с сервером с ошибкой
                setWorkStartActionResult(sEquipmentSystem, sDataType, hActionList.API_SERVER_CONNECT, oWebRequest.oError.sValue);
                collectError(sEquipmentSystem, "web_request", oWebRequest.oError.sCode, oWebRequest.oError.sValue);
            }
        }
        #endregion

        /// <summary>
        /// Класс события нажатия по пункту меню
        /// </summary>

        #region event_menu_item_click

        // Класс выбора пункта меню настройки
        private void MenuRegister_Click(object sender, EventArgs e)
        {

            // Отображаем окно регистрации
            oRegister.ShowDialog(this);
        }

        #endregion
        /// <summary>
        /// Класс таймера
        /// </summary>

        #region timer_work

        // Создаём класс срабатывания таймера
        private async Task timerWork()
        {

            // Если готовы подключения оборудования
            if (bEquipmentSystemReady)
            {

                // Проходим по списку видов оборудований
                foreach (string sEquipmentSystemKey in ApplicationData.hEquipmentSystem.Keys)
                {

                    // Если есть данные подключения и есть параметры подключения
                    if (checkEquipmentSystemServerConnect(sEquipmentSystemKey) && checkEquipmentSystemActivity(sEquipmentSystemKey))
                    {

                        // Обрабатываем событие метода таймера
                        try
                        {
                            // Periodic work runs only for systems that have both full config and a
                            // confirmed connection.
                            await oApplicationData.timerWork(sEquipmentSystemKey);
                        }

                        // Если получена ошибка
                        catch (Exception ex)
                        {

                            // Устанавливаем ошибку
                            collectError(sEquipmentSystemKey, "timer_work", "error", ex.Message);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A positive count creates the countdown before starting the timer, so the tick handler
        /// never finds it missing. A zero or negative count stops the timer.
        /// </summary>
        public void setSendRequestTimerData(int iSecondCount)
        {

            // Если интервал действия должен быть целым
            if (iSecondCount > 0)
            {

                // Создаём таймер обратного отщёта
                setTimerData(ref oSendRequestTimerData, iSecondCount);

                // Активируем обработку таймера
                SendRequestTimer.Enabled = true;

                // Начинаем отсчёт
                SendRequestTimer.Start();
            }

            // Если интервал действия должен быть отключен
            else
            {

                // Прекращаем отчёт
                SendRequestTimer.Stop();

                // Деактивируем обработку таймера
                SendRequestTimer.Enabled = false;

                // Создаём таймер обратного отщёта
                setTimerData(ref oSendRequestTimerData, iSecondCount);
            }
        }

        // Начинаем работу программы
        private async Task startWork()
        {

            // Если готовы подключения оборудования
            if (bEquipmentSystemReady)
            {

                // Запускаем интервал отправки процедуры Ping
                PingTimer.Enabled = true;
                // PingTimer's interval is 900000 ms, so ping is sent every 15 minutes.
                PingTimer.Start();

                // Запускаем отложенное время для отправки запросов
                setTimerData(ref oSendRequestTimerData, 0);

                // Проходим по списку видов оборудований
                foreach (string sEquipmentSystemKey in ApplicationData.hEquipmentSystem.Keys)
                {

                    // Если есть параметры подключения
                    if (checkEquipmentSystemActivity(sEquipmentSystemKey))
                    {

                        // Обрабатываем событие начала обработки данных
                        try
                        {
                            // Start-up needs only the full config. Connection state is not known
                            // yet at this point.
                            await oApplicationData.startWork(sEquipmentSystemKey);
                        }

                        // Если получена ошибка
                        catch (Exception ex)
                        {

                            // Устанавливаем ошибку
                            collectError(sEquipmentSystemKey, "start_work", "error", ex.Message);
                        }
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Класс события свёрнутости приложения
        /// </summary>

        #region event_application_minimize_hide

        // Класс события изменения размера и состояния формы
        private void Starter_Resize(object sender, EventArgs e)
        {

            // Если окно программы свёрнуто
            if (WindowState == FormWindowState.Minimized)
            {

                // Сворачиваем в трей
                TrayIcon.Text = Text;
                // The tray tooltip takes the current caption, including any unregistered suffix.
                TrayIcon.Visible = true;

                // Скрываем форму
                ShowInTaskbar = false;
            }
        }

        // Обработка клика левой клавишей мыши по иконке сворачивания в области уведомления
        private void TrayIcon_MouseClick(object sender, MouseEventArgs e)
        {

            // Отображаем форму
            ShowInTaskbar = true;

            // Разворачиваем состояние окно
            WindowState = FormWindowState.Normal;

            // Скрываем иконку
            TrayIcon.Visible = false;
        }

        #endregion

        /// <summary>
        /// Класс событий интервала
        /// </summary>

        #region event_interval_ping

        // Событие срабатывания таймера для проверки процесса ПО
        private async void PingTimer_Tick(object sender, EventArgs e)
        {

            // Отправляем запрос на проверку подключения
            Dictionary<string, bool> hStateList = new Dictionary<string, bool>();
            // Only systems with full config are reported. With none, an empty map is sent.
            foreach (string sEquipmentSystem in ApplicationData.hEquipmentSystem.Keys)
            {

                // Если есть подключения по оборудованию
                if (checkEquipmentSystemActivity(sEquipmentSystem))
                {
                    hStateList[sEquipmentSystem] = checkEquipmentSystemServerConnect(sEquipmentSystem);
                }
            }
            await sendRequest("", "ping", hStateList);
        }
        #endregion

        /// <summary>
        /// Класс события нажатия по пункту меню
        /// </summary>

        #region event_application_about

        // Класс выбора пункта меню о программе
        private void MenuAbout_Click(object sender, EventArgs e)
        {
            About oAbout = new About();
            oAbout.ShowDialog(this);
        }

        #endregion

        /// <summary>
        /// Класс события кнопки настройки автозапуска
        /// </summary>

        #region event_application_autorun

        // События нажатия на кнопку (Настройка автозапуска)
        private void MenuAutoRun_Click(object sender, EventArgs e)
        {

            // Если пользователь подтвердил переустановку назначенной задачи
            if (MessageBox.Show((MenuAutoRun.Checked ? "Удалить" : "Создать") + " задачу на автозапуск приложения?", "Автозапуск приложения", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {

                // Добавляем класс автозапуска
                AutoRun oAutoRun = new AutoRun();

                // Если задача активна
                if (MenuAutoRun.Checked)
                {

                    // Удаляем задачу из планировщика системы
                    oAutoRun.deleteTask();
                }

                // Если задача не активна
                else
                {

                    // Добавляем задачу в планировщик системы
                    oAutoRun.addTask(Application.ExecutablePath);
                }

                // Перевыбираем активный пункт меню настройки автозапуска
                MenuAutoRun.Checked = oAutoRun.checkTask(true);
            }
        }

        #endregion

        /// <summary>
        /// Класс события кнопки запуска обновления
        /// </summary>

        #region event_application_update

        // Класс вызова окна настойки
        private async void MenuUpdate_Click(object sender, EventArgs e)
        {

            // Если лицензия активна
            if (checkLicenseActivation())
            {

                // Отправляем запрос на обновление
                await sendRequest("", "update");
            }
        }

        #endregion

        /// <summary>
        /// Класс события кнопки перехода в отладку
        /// </summary>

        #region event_application_debug

        // Переходим в установки программы
        private void MenuDebug_Click(object sender, EventArgs e)
        {

            // Отображаем окно отладки
            oDebug.ShowDialog(this);
        }

        #endregion

        /// <summary>
        /// Класс события свёртывания в трей
        /// </summary>

        #region event_work_start_block_minimize

        // Сворачиваем программу
        private void MenuMinimize_Click(object sender, EventArgs e)
        {
            // This raises Starter_Resize, which moves the window to the tray.
            WindowState = FormWindowState.Minimized;
        }

        #endregion

        /// <summary>
        /// Класс события остановки работы приложения
        /// </summary>

        #region event_application_exit

        // Класс отключения программы
        private async void ApplicationExit()
        {
            await sendRequest("", "exit");
            // The flag must be set before Application.Exit, because Exit raises FormClosing, and
            // that handler cancels while the flag is false.
            bCanExit = true;
            Application.Exit();
        }

        // Спрашиваем пользователя о подтверждении закрытия программы
        private void MenuClose_Click(object sender, EventArgs e)
        {

            // Если пользователь подтвердил запрос о выключении
            if (
                MessageBox.Show("Закрытие программы приведёт к отключению объекта от Единой системы мониторинга комплексной безопасности. Вы уверены, что хотите продолжить закрытие программы?", "Внимание! Отключение объекта", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes &&
                MessageBox.Show("Вы подтверждаете отключение объекта от Единой системы мониторинга комплексной безопасности и закрытие программы?", "Подтверждение отключения объекта", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK
                )
            {
                // The form has no control box, so this menu item is the visible way to close it.
                ApplicationExit();
            }
        }
        #endregion

        /// <summary>
        /// Класс закрытия программы
        /// </summary>

        #region event_form_close

        // Класс обработки закрытия формы
        private void Starter_FormClosing(object sender, FormClosingEventArgs e)
        {

            // Отменяем закрытие формы, если нельзя закрыть программу
            e.Cancel = !bCanExit;
        }

        #endregion
        /// <summary>
        /// Класс событий таймера
        /// </summary>

        #region event_application_check_activation_file

        // Событие таймера проверки данных лицензиата на сервере
        private async void ApplicationTimer_Tick(object sender, EventArgs e)
        {

            // Если время проверки наступило
            if (oApplicationTimerData.iSecondsLeft <= 0)
            {

                // Устанавливаем обратный отсчёт времени
                oApplicationTimerData.iSecondsLeft = oApplicationTimerData.iInterval;

                // Если нет актуального подключения с единым сервером
                if (!bApiServerConnect)
                {

                    // Отправляем запрос на проверку файла активации
                    await sendRequest("", "activation_check");
                }
            }
            // Вычитаем секунду из обратного отсчёта
            else
            {
                // With the interval of 15 set in the constructor, activation_check is retried
                // every 16 ticks, and only while the server is not marked connected.
                oApplicationTimerData.iSecondsLeft--;
            }

            // Если готовы подключения оборудования
            if (bEquipmentSystemReady)
            {

                // Проходим по списку видов оборудований
                foreach (string sEquipmentSystemKey in ApplicationData.hEquipmentSystem.Keys)
                {

                    // Если есть параметры подключения
                    if (checkEquipmentSystemActivity(sEquipmentSystemKey))
                    {

                        // Обрабатываем событие метода таймера
                        try
                        {
                            // This per-system hook runs on every tick for each system with full
                            // config, whether or not its connection is confirmed.
                            await oApplicationData.onApplicationTimerTick(sEquipmentSystemKey);
                        }

                        // Если получена ошибка
                        catch (Exception ex)
                        {

                            // Устанавливаем ошибку
                            collectError(sEquipmentSystemKey, "application_timer_tick", "error", ex.Message);
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Обработка клика по блоку оборудования в блоке запуска работы программы
        /// </summary>

        #region event_click_work_start_block

        // Блок последней ошибки
        private void LastErrorResult_Click(object sender, EventArgs e)
        {

            // Отображаем окно отладки
            oDebug.ShowDialog(this);
        }

        // Проверка наличия подключения ко всем системам безопасности готовым к работе
        public static bool checkEquipmentSystemServerConnect(string sEquipmentSystem)
        {
            // A system with no recorded state counts as not connected.
            return hEquipmentSystemServerConnectState.ContainsKey(sEquipmentSystem) && hEquipmentSystemServerConnectState[sEquipmentSystem];
        }

        // Получение конфигурации системы с устройств объекта
        private async void showDeviceConfig(string sEquipmentSystem)
        {

            // Если лицензия активна
            if (checkLicenseActivation())
            {

                // Если есть подключения по оборудованию
                if (checkEquipmentSystemServerConnect(sEquipmentSystem) && checkEquipmentSystemActivity(sEquipmentSystem))
                {

                    // Отправляем запрос на получение конфигурации
                    await sendRequest(sEquipmentSystem, "object_device_get");
                }

                // Иначе
                else
                {

                    // Выводим сообщение об отсутствии подключения
                    MessageBox.Show("Отсутствует связь с системой безопасности", "Конфигурация системы", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        #endregion
    }
}
