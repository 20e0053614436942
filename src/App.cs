/*
 * Keeps process-wide application state: a message flag switched on when the application starts,
 * and two mutex slots that the exit handler releases and closes if they have been assigned.
 */
using System.Windows;

namespace FWUpdater
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : System.Windows.Application
    {
        // 表示メッセージ
        static public bool ShowCloseMessage { get; set; } = false;

        static public System.Threading.Mutex SimulatorMutex { get; set; } = null;
        static public System.Threading.Mutex SimulatorGlobalMutex { get; set; } = null;

        //Startup イベントハンドラ
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            ShowCloseMessage = true;
        }

        //Exit イベントハンドラ
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // ReleaseMutex only succeeds on a thread that owns the mutex; Close then frees its
            // handle. Null slots are skipped.
            if (null != SimulatorGlobalMutex)
            {
                SimulatorGlobalMutex.ReleaseMutex();
                SimulatorGlobalMutex.Close();
            }
            //Mutex破棄.
            if (null != SimulatorMutex)
            {
                SimulatorMutex.ReleaseMutex();
                SimulatorMutex.Close();
            }
        }
    }
}
