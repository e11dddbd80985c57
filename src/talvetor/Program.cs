using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;

namespace talvetor
{
	/// <summary>
	/// Keeps the Starter in a static field because the crash handler has no other way to reach it
	/// to send the report. Crash logs go to crash/yyyy-MM-dd.log, so each day's errors are appended
	/// to one file.
	/// </summary>
	static class Program
	{
        /// <summary>
        /// ссылка на класс запуска
        /// </summary>
        private static Starter oStarterLocal;

        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
		static void Main()
		{
			// WinForms настройки
			Application.EnableVisualStyles();
			// Must run before any window is created, because WinForms throws if it is called
			// afterwards.
			Application.SetCompatibleTextRenderingDefault( false );

            // репозиторий данных
            ApplicationData oApplicationData = new ApplicationData();

            // регистр
            Register oRegister = new Register();

            // отладка
            Debug oDebug = new Debug();

            // класс запуска
            Starter oStarter = new Starter( oApplicationData, oRegister, oDebug );

            // настройка репозитория
            oApplicationData.init( oStarter );

            // подключение обработчиков событий
            oRegister.eGetEquipmentSystemConfigKeyCount += Starter.getEquipmentSystemConfigKeyCount;
            // Everything up to here runs before ThreadException is subscribed, so exceptions
            // raised in the constructors or in init never reach the crash handler.
            oRegister.eSendRequest                      += oStarter.sendRequest;

            // подключение обрабочика ошибок
            Application.ThreadException += onThreadException;

            // запомнить ссылку на класс запуска
            Program.oStarterLocal = oStarter;

            // запуск формы
            Application.Run( oStarter );
		}

        /// <summary>
        /// обработчик ошибок
        /// </summary>
        private static async void onThreadException( object sender, ThreadExceptionEventArgs oArgs )
        {
            // путь до папки данных программы
            string sCrashPath = Application.StartupPath + "/crash";

            // если нет такой папки
            if ( !Directory.Exists( sCrashPath ) )
            {
                // создать папку
                Directory.CreateDirectory( sCrashPath );
            }

            // поток записи файла
            StreamWriter oStreamWriter = new StreamWriter( sCrashPath + "/" + DateTime.Now.ToString( "yyyy-MM-dd" ) + ".log", true );

            // запись в файл
            oStreamWriter.WriteLine( DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss" ) + "\r\n" + oArgs.Exception.ToString() + "\r\n" );

            // закрытие файла
            oStreamWriter.Close();

            // отправить
            await oStarterLocal.sendRequest( "", "crash", oArgs.Exception );

            // закрыть программу
            Environment.Exit( 0 );
        }
    }
}
