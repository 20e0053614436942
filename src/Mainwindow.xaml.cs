/*
 * Runs a firmware update wizard for one USB-connected device, moving through four panels that
 * ChangeProcessStage switches between. The flow starts at CheckRequestShutdown, which uses two
 * named mutexes to tell whether the simulator is running. If it is not, SearchConnectMachine reads
 * the target model, file and version from FDD.dat. It then lists USB devices through a PowerShell
 * WMI query and keeps those whose ID matches the model's DeviceID in modellist_board.ini. After
 * the user picks a device, ConnectMachineInfoDisp opens Board and compares the device's versions
 * with the target. DoUpdate sends the firmware file, waits a fixed time and checks the version
 * again. The chain relies on shared fields: firmwareDefinition is filled during the search,
 * printerName by the Next button, and Board by the version check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace FWUpdater
{
    /// <summary>
    /// Mainwindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Each value selects exactly one of the four panels that ChangeProcessStage makes visible.
        /// </summary>
        private enum Stage
        {
            RequestShutdown,
            Processing,
            ConectMachine,
            UpdateInfo,
        }
        /// <summary>
        /// Set from the selected list item by the Next button, then used to open Board and as the
        /// device name shown in the result text.
        /// </summary>
        private string printerName = "";  //Update対象のデバイス名
        /// <summary>
        /// Time limit for one request in GetResponse; with Delay at 2000 ms, a request gets at most
        /// 5 Receive polls.
        /// </summary>
        private const int Waiting_Time = 10 * 1000;
        /// <summary>
        /// Fixed wait after the firmware is sent, and also the progress bar maximum; 120000 / 2000
        /// gives 60 progress steps.
        /// </summary>
        private const int UPDATE_WAIT_TIME = 120 * 1000;
        /// <summary>
        /// Only the first line is used, as comma-separated model name, firmware file name and
        /// target version.
        /// </summary>
        private const string FDDFilePath = "./Resources/FDD.dat";
        /// <summary>
        /// Filled by SearchConnectMachine, so ConnectMachineInfoDisp and DoUpdate depend on a
        /// search having run first.
        /// </summary>
        private readonly FirmwareDefinition firmwareDefinition = new FirmwareDefinition();
        /// <summary>
        /// Sentinel that both version queries return on failure; callers compare it by value with
        /// the returned string.
        /// </summary>
        private const string VersionGetFailed = "999";
        /// <summary>
        /// When the firmware query returns this value, an update is offered without asking the
        /// device for its CAN version.
        /// </summary>
        private const string VersionRecovery = "0.99";
        private const int Delay = 2000;

        /// <summary>
        /// Replaced on each version check and used for every later Send and Receive, including the
        /// firmware transfer in DoUpdate.
        /// </summary>
        internal Interface.ICommunicator Board { get; set; }

        /// <summary>
        /// Shared by all four button handlers, so a click on one button also blocks the others
        /// until the flag clears.
        /// </summary>
        private volatile bool isProcessing = false;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x00080000;

        /// <summary>
        /// ウィンドウのシステムメニューを非表示にする
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The handle exists only after base.OnSourceInitialized, which is why the style change
            // comes after that call.
            IntPtr handle = new WindowInteropHelper(this).Handle;
            int style = GetWindowLong(handle, GWL_STYLE);
            // Clearing the WS_SYSMENU bit removes the system menu and the title-bar buttons that
            // go with it.
            style &= ~WS_SYSMENU;
            SetWindowLong(handle, GWL_STYLE, style);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainWindow()
        {
            // 表示カルチャーを設定
            Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("ja-JP");
            // CurrentCulture also drives the string CompareTo calls used for version checks below,
            // so those comparisons run under ja-JP rules.
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("ja-JP");

            //フォント設定
            this.FontFamily = new FontFamily("Yu Gothic UI");

            // Must come before CheckRequestShutdown, which touches the named controls this call
            // creates.
            InitializeComponent();

            //シャットダウン要求の確認
            CheckRequestShutdown();
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~MainWindow()
        {
            // Board stays null until a device has been checked, so a window closed before that has
            // nothing to disconnect.
            if (this.Board != null)
            {
                this.Board.Disconnect();
            }
        }

        /// <summary>
        /// 工程を変更
        /// </summary>
        /// <param name="processStage"></param>
        private void ChangeProcessStage(Stage processStage)
        {
            this.RequestShutdown.Visibility = processStage == Stage.RequestShutdown ? Visibility.Visible : Visibility.Collapsed;
            this.ConectMachine.Visibility = processStage == Stage.ConectMachine ? Visibility.Visible : Visibility.Collapsed;
            this.ProcessWaiting.Visibility = processStage == Stage.Processing ? Visibility.Visible : Visibility.Collapsed;
            this.UpdateInfo.Visibility = processStage == Stage.UpdateInfo ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 閉じるボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // 連続クリックされると正常に処理が行われないので、
            // ボタン押下完了と同時に操作可能にするよう前に持っていく
            if (this.isProcessing)
            {
                return;
            }
            // The flag is cleared only at ApplicationIdle priority, after pending input has been
            // handled, so clicks queued during this handler are dropped.
            isProcessing = true;
            this.Dispatcher.BeginInvoke(
                (Action)(() => { isProcessing = false; }),
                System.Windows.Threading.DispatcherPriority.ApplicationIdle);

            // Close raises Window_Closing, which may cancel the close or ask the user to confirm
            // first.
            this.Close();
        }

        /// <summary>
        /// 次へボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            // 連続クリックされると正常に処理が行われないので、
            // ボタン押下完了と同時に操作可能にするよう前に持っていく
            if (this.isProcessing)
            {
                return;
            }
            isProcessing = true;
            this.Dispatcher.BeginInvoke(
                (Action)(() => { isProcessing = false; }),
                System.Windows.Threading.DispatcherPriority.ApplicationIdle);

            // 更新対象が選択されていなければ進まない
            if (this.UpdateTarget.SelectedItem == null)
            {
                return;
            }

            // Retryボタンが押下されたときにリセットをかけるため更新
            this.printerName = ((PrinterInfo) this.UpdateTarget.SelectedItem).DeviceName;

            // Async void, not awaited, so the handler returns while the version check is still
            // running.
            ConnectMachineInfoDisp();
        }

        /// <summary>
        /// リトライボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonRetry_Click(object sender, RoutedEventArgs e)
        {
            // 連続クリックされると正常に処理が行われないので、
            // ボタン押下完了と同時に操作可能にするよう前に持っていく
            if (this.isProcessing)
            {
                return;
            }
            isProcessing = true;
            this.Dispatcher.BeginInvoke(
                (Action)(() => { isProcessing = false; }),
                System.Windows.Threading.DispatcherPriority.ApplicationIdle);

            // Retry restarts the whole flow: the simulator check, reading FDD.dat again and
            // rescanning devices.
            this.CheckRequestShutdown();
        }

        /// <summary>
        /// 更新開始ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonUpdate_Click(object sender, RoutedEventArgs e)
        {
            // 連続クリックされると正常に処理が行われないので、
            // ボタン押下完了と同時に操作可能にするよう前に持っていく
            if (this.isProcessing)
            {
                return;
            }
            isProcessing = true;
            this.Dispatcher.BeginInvoke(
                (Action)(() => { isProcessing = false; }),
                System.Windows.Threading.DispatcherPriority.ApplicationIdle);

            // Sends to the Board opened by the last ConnectMachineInfoDisp call, which is the only
            // place the Update button is made visible.
            DoUpdate();
        }

        /// <summary>
        /// C#シミュレータ動作確認
        /// </summary>
        /// <returns></returns>
        private bool IsSimulatorRunning()
        {
            // Time limit for each of the two mutex waits; a wait that times out is read as the
            // simulator holding that mutex.
            const int WaitMillSec = 300;
            // Retry comes back here while this process still owns both mutexes, so the simulator
            // cannot be running; new Mutex objects would leave the owned ones unreleased.
            if (null != App.SimulatorMutex)
            {
                App.ShowCloseMessage = true;
                return false;
            }

            MutexSecurity mutexSecurity = new MutexSecurity();
            // Giving the world SID Modify and Synchronize rights lets processes of other users or
            // sessions open and wait on the same global mutex.
            mutexSecurity.AddAccessRule(new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.Modify | MutexRights.Synchronize, AccessControlType.Allow));

            bool isCreateNewGlobalMutex;
            // The mutex is created unowned, or opened if it already exists; ownership comes only
            // from the WaitOne below.
            App.SimulatorGlobalMutex = new Mutex(false, "Global\\CanbadgeMC_Simulator", out isCreateNewGlobalMutex, mutexSecurity);

            // C#シミュレータのGlobalミューテックス確認
            if (!App.SimulatorGlobalMutex.WaitOne(WaitMillSec, false))
            {
                // The handle is closed and the field cleared, so the next check creates a fresh
                // one and the top guard does not treat it as owned.
                App.SimulatorGlobalMutex.Close();
                App.SimulatorGlobalMutex = null;
                return true;
            }
            else
            {
                // The session-local mutex is checked only once the global one is owned by this
                // thread.
                App.SimulatorMutex = new Mutex(false, "CanbadgeMC_Simulator");

                // C#シミュレータのミューテックス確認
                if (!App.SimulatorMutex.WaitOne(WaitMillSec, false))
                {
                    App.SimulatorMutex.Close();
                    App.SimulatorMutex = null;
                    // The global mutex was acquired above, so it is released before closing to
                    // leave it free for the simulator.
                    App.SimulatorGlobalMutex.ReleaseMutex();
                    App.SimulatorGlobalMutex.Close();
                    App.SimulatorGlobalMutex = null;

                    return true;
                }
            }

            // Both mutexes stay owned and stored in App, and setting this flag makes closing the
            // window ask for confirmation.
            App.ShowCloseMessage = true;
            return false;
        }

        /// <summary>
        /// 更新対象の検索
        /// </summary>
        private async void SearchConnectMachine()
        {
            ChangeProcessStage(Stage.Processing);
            this.ProcessName1.Text = Properties.Resources.SID_UP_SEARCHING_MESSAGE;
            this.ProcessExplanation.Text = Properties.Resources.SID_UP_SEARCHING_DEVICE;

            // Only one line is read; an empty file leaves firmwareDefinition with its earlier
            // values.
            using (StreamReader sr = new StreamReader(FDDFilePath))
            {
                string line;
                if ((line = sr.ReadLine()) != null)
                {
                    // For example, "ModelA, fw.djf, 1.10" gives model "ModelA", file "fw.djf" and
                    // version "1.10"; the line needs at least three fields.
                    String[] partFDD = line.Split(',');
                    this.firmwareDefinition.ModelName = partFDD[0].Trim();
                    this.firmwareDefinition.DJFName = partFDD[1].Trim();
                    this.firmwareDefinition.Version = partFDD[2].Trim();
                }
            }

            // プリンター情報の確認処理実行
            List<PrinterInfo> validPrinters = await Task.Run(() => GetDevInfo());

            ChangeProcessStage(Stage.ConectMachine);
            // Clearing first stops a retry from adding the same devices twice.
            this.UpdateTarget.Items.Clear();

            // ファームウェア更新対象機能リスト
            string iniFile = "./modellist_board.ini";
            if (File.Exists(iniFile))
            {
                // 1024-byte unmanaged buffer for the section names; it is freed at the end of this
                // branch.
                IntPtr p = Marshal.StringToHGlobalAnsi(new string('\0', 1024));
                int nRet = NativeMethods.GetPrivateProfileSectionNames(p, 1024, iniFile);
                if (nRet > 0)
                {
                    // Names arrive null-separated in nRet characters; for example "A\0B\0" is
                    // trimmed to "A\0B" and split into "A" and "B".
                    Array.ForEach(Marshal.PtrToStringAnsi(p, nRet).TrimEnd('\0').Split('\0'), s =>
                    {
                        StringBuilder model = new StringBuilder(64);
                        // Reads the DeviceID key of section s into a 64-character buffer, with an
                        // empty string if the key is missing.
                        NativeMethods.GetPrivateProfileString(s, "DeviceID", "", model, 64, iniFile);
                        // Only the section named like the FDD model is matched against devices;
                        // the other sections are looked up and ignored.
                        if (s == this.firmwareDefinition.ModelName)
                        {
                            foreach (var device in validPrinters)
                            {
                                // Case-insensitive match between the ini DeviceID and the ID that
                                // GetDevInfo took from the device's HardwareID.
                                if (device.DeviceID.ToLower() == model.ToString().ToLower())
                                {
                                    // ModelNameからPrinterNameを特定
                                    string portName = (device.Port ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
                                    // Each printer queue on that port becomes a separate list
                                    // entry, so one device can appear more than once.
                                    ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_Printer Where PortName = '" + portName + "'");
                                    ManagementObjectCollection collection = searcher.Get();
                                    foreach (ManagementObject obj in collection)
                                    {
                                        // A printer whose Name property is null is listed as
                                        // "---".
                                        this.UpdateTarget.Items.Add(new PrinterInfo(device.Port, device.DeviceID, obj["Name"]?.ToString() ?? "---"));
                                        obj.Dispose();
                                    }
                                    collection.Dispose();
                                    searcher.Dispose();

                                }

                            }
                        }
                    });
                }
                Marshal.FreeHGlobal(p);
            }
        }

        /// <summary>
        /// 更新対象の情報を表示
        /// </summary>
        private async void ConnectMachineInfoDisp()
        {
            ChangeProcessStage(Stage.Processing);
            this.ProcessName1.Text = Properties.Resources.SID_UP_CHECKING_MESSAGE;
            this.ProcessExplanation.Text = Properties.Resources.SID_UP_VERSION_CHECKING;

            // Connect (a retry closes the previous connection first)
            this.Board?.Disconnect();
            // The connection is keyed by printerName, the selected device's name.
            this.Board = new BoardControl(this.printerName);

            // データ受信
            bool isUpdatable = false;
            bool isVersionGetFailed = false;

            // The firmware version decides the path: a failed query stops here, the recovery value
            // allows an update at once, and anything else leads to a CAN version query.
            string currentVersion = await this.GetFirmVersion();
            if (currentVersion == MainWindow.VersionGetFailed) {
                isVersionGetFailed = true;
            } else if (currentVersion == MainWindow.VersionRecovery) {
                isUpdatable = true;
            } else {
                string canVersion = await this.GetCanVersion();
                if (canVersion == MainWindow.VersionGetFailed) {
                    isVersionGetFailed = true;
                } else if (canVersion.CompareTo(this.firmwareDefinition.Version) < 0) {
                    currentVersion = canVersion;
                    isUpdatable = true;
                } else {
                    currentVersion = canVersion;
                    isUpdatable = false;
                }
            }

            ChangeProcessStage(Stage.UpdateInfo);

            this.UpdateMachine.Text = this.printerName;
            // On a failed query, only Retry is shown, which restarts the flow from the simulator
            // check.
            if (isVersionGetFailed) {
                this.ResultMessage.Text = Properties.Resources.SID_UP_FAILED_GET_VERSION;
                this.ButtonUpdate.Visibility = Visibility.Hidden;
                this.ButtonRetry3.Visibility = Visibility.Visible;
                this.ButtonClose.Visibility = Visibility.Hidden;
                this.ButtonCancel3.Visibility = Visibility.Hidden;
            } else if (isUpdatable) { // 更新 
                this.ResultMessage.Text = Properties.Resources.SID_UP_UPDATE_FIRMWARE_INFO;
                // For example, the text becomes "DeviceName    1.05 -> 1.10".
                this.UpdateMachine.Text += "    " + currentVersion + " -> " + this.firmwareDefinition.Version;
                this.ButtonUpdate.Visibility = Visibility.Visible;
                this.ButtonRetry3.Visibility = Visibility.Hidden;
                this.ButtonClose.Visibility = Visibility.Hidden;
                this.ButtonCancel3.Visibility = Visibility.Hidden;
            } else { // 更新不可
                this.ResultMessage.Text = Properties.Resources.SID_UP_UPDATE_NOT_REQUIRED;
                this.UpdateMachine.Text += "    " + currentVersion;
                this.ButtonUpdate.Visibility = Visibility.Hidden;
                this.ButtonRetry3.Visibility = Visibility.Visible;
                this.ButtonClose.Visibility = Visibility.Hidden;
                this.ButtonCancel3.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// アップデートの実行
        /// </summary>
        private async void DoUpdate()
        {
            ChangeProcessStage(Stage.Processing);
            this.ProcessName1.Text = Properties.Resources.SID_UP_UPDATING_MESSAGE;
            this.ProcessExplanation.Text = Properties.Resources.SID_UP_FIRMWARE_UPDATING;
            // The firmware file is looked up under Resources using the file name read from
            // FDD.dat.
            byte[] buff = File.ReadAllBytes(@".\Resources\" + this.firmwareDefinition.DJFName);
            // The whole file goes out in one Send, and no reply is read for it.
            this.Board.Send(buff);
            this.progressBar.IsIndeterminate = false;
            this.progressBar.Maximum = UPDATE_WAIT_TIME;
            this.progressBar.Value = 0;
            // The device gives no progress; the bar just fills in 2000 ms steps, 60 of them over
            // the 120 s wait.
            while (this.progressBar.Value < UPDATE_WAIT_TIME)
            {
                await Task.Delay(MainWindow.Delay);
                this.progressBar.Value += MainWindow.Delay;
            }

            // The update is judged only by this version query after the fixed wait.
            string version = await this.GetCanVersion();
            ChangeProcessStage(Stage.UpdateInfo);

            if (version == VersionGetFailed) {
                this.ResultMessage.Text = Properties.Resources.SID_UP_FAILED_GET_VERSION;
                this.ButtonUpdate.Visibility = Visibility.Hidden;
                this.ButtonRetry3.Visibility = Visibility.Visible;
                this.ButtonClose.Visibility = Visibility.Hidden;
                this.ButtonCancel3.Visibility = Visibility.Visible;
            } else if (0 <= version.CompareTo(this.firmwareDefinition.Version)) {
                this.ResultMessage.Text = Properties.Resources.SID_UP_FIRMWARE_UPDATED;
                this.ButtonUpdate.Visibility = Visibility.Hidden;
                this.ButtonRetry3.Visibility = Visibility.Hidden;
                this.ButtonClose.Visibility = Visibility.Visible;
                this.ButtonCancel3.Visibility = Visibility.Hidden;
            } else {
                this.ResultMessage.Text = Properties.Resources.SID_UP_FAILED_UPDATE;
                this.ButtonUpdate.Visibility = Visibility.Hidden;
                this.ButtonRetry3.Visibility = Visibility.Visible;
                this.ButtonClose.Visibility = Visibility.Hidden;
                this.ButtonCancel3.Visibility = Visibility.Visible;
            }

            // シミュレータ終了処理を抑止
            App.ShowCloseMessage = false;
        }

        /// <summary>
        /// ファームウェアバージョン確認
        /// </summary>
        /// <returns></returns>
        private async Task<string> GetCanVersion()
        {
            int retryLimit = 3,
                count = 0;
            string response = "";
            bool isValid = false;
            // A reply is accepted only when it has at least three comma-separated fields and the
            // third, with its leading zeros stripped, parses to 39. Every attempt counts toward the
            // retry limit, and only an accepted reply gives a version.
            while((response == "" || !isValid) && count < retryLimit)
            {
                // Each attempt sends the request again and waits up to Waiting_Time in
                // GetResponse, so three failures take about 30 s.
                Board.Send("@PJL EXECUTE GETCANBGVER");
                response = await GetResponse(Board);
                count++;
                if(response != "") {
                    try {
                        // For example "a,b,039" gives "039", trimmed to "39", which is accepted; a
                        // lone "0" trims to empty and fails to parse.
                        string val = response.Split(',')[2];
                        isValid = int.Parse(val.TrimStart('0')) == 39;
                    }
                    catch {
                        // Clearing the reply after a parse or index failure keeps the loop going
                        // until the retry limit.
                        response = "";
                    }
                }
            }

            if (isValid)
            {
                // The version returned is whatever ResponseData extracts as Data from the accepted
                // reply.
                ResponseData data = new ResponseData(response);
                return data.Data;
            }
            else
            {
                return MainWindow.VersionGetFailed;
            }
        }

        /// <summary>
        /// ファームウェアバージョン確認
        /// </summary>
        /// <returns></returns>
        private async Task<string> GetFirmVersion()
        {
            int retryLimit = 3,
                count = 0;
            string response = "";
            // Each attempt can wait up to Waiting_Time, so three empty replies take about 3 × 10 s
            // before VersionGetFailed is returned.
            while (response == "" && count < retryLimit)
            {
                Board.Send("@PJL INFO BRFIRMWARE");
                response = await GetResponse(Board);
                count++;
            }
            // Unescapes and drops quotes; for example FIRMVER="1.05" becomes FIRMVER=1.05.
            response = Regex.Unescape(response).Replace("\"", "");
            int index = response.IndexOf("FIRMVER");
            if(response != "" && 0 <= index) {
                // Skips the 7 characters of FIRMVER plus one separator and takes 4 characters, so
                // FIRMVER=1.05 gives "1.05".
                return Regex.Unescape(response).Substring(index + 8, 4);
            }else {
                return MainWindow.VersionGetFailed;
            }
        }

        /// <summary>
        /// シャットダウン要求確認
        /// </summary>
        private void CheckRequestShutdown()
        {
            if (this.IsSimulatorRunning())
            {
                // While the simulator runs, only the shutdown-request panel is shown and no device
                // search starts.
                ChangeProcessStage(Stage.RequestShutdown);
            }
            else
            {
                // DoUpdate switches the bar to determinate mode, so it is set back to
                // indeterminate here for a search after a retry.
                this.progressBar.IsIndeterminate = true;
                // Async void, not awaited, so the constructor and Retry handler return before the
                // search finishes.
                this.SearchConnectMachine();
            }
        }

        /// <summary>
        /// 返事の受領
        /// </summary>
        /// <param name="board"></param>
        /// <returns></returns>
        private async Task<string> GetResponse(Interface.ICommunicator board)
        {
            string response = "";
            int elapsed = 0;
            while (response == "" && elapsed < Waiting_Time)
            {
                // The first Receive happens only after a 2000 ms delay; at most 5 polls fit in
                // Waiting_Time.
                await Task.Delay(MainWindow.Delay);
                elapsed += MainWindow.Delay;
                response = board.Receive();
            }

            // An empty string means no reply within Waiting_Time, which the version queries count
            // as a failed attempt.
            return response;
        }

        /// <summary>
        /// ウィンドウの×ボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // ProcessWaiting状態の×ボタンは非アクティブ
            if (this.ProcessWaiting.Visibility == Visibility.Visible)
            {
                // キャンセルを行う、
                // モーダルにする方法もあるが、ProgressBarが動かないケースがあるため
                // 非表示だが、Formは生きているタイプを使用する
                e.Cancel = true;
            }
            else
            {
                // The confirmation is asked only while ShowCloseMessage is true; any answer other
                // than Yes keeps the window open.
                if (App.ShowCloseMessage)
                {
                    if (MessageBoxResult.Yes != MessageBox.Show(
                        Properties.Resources.SID_UP_PROCESS_INTERRUPTION_CONFIRM,
                        "Fabrikam " + Properties.Resources.SID_UP_APPLICATION_TITLE,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Warning))
                    {
                        // 不本意キャンセル対応
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Command whose output GetDevInfo parses line by line as "Key : Value" properties of each
        /// device.
        /// </summary>
        const string PROC_ARG_GET_WMI_OBJ = "Get-WmiObject Win32_PnPEntity";
        const string DEV_INFO_ITEM_DEV_ID = "DeviceID";
        /// <summary>
        /// A device is kept only when the last '&amp;' segment of its DeviceID starts with this
        /// prefix, and that segment becomes its port.
        /// </summary>
        const string PORT_NAME_PRE = "USB";

        const string DEV_INFO_ITEM_HARD_ID = "HardwareID";
        const int IDX_HARD_ID = 2;
        /// <summary>
        /// For example, "HardwareID : {USBPRINT\ModelX,...}" splits into "HardwareID : ",
        /// "USBPRINT", "ModelX", so index 2 gives "ModelX".
        /// </summary>
        readonly char[] SEP_HARD_ID = new char[] { '{', '\\', ',', '}' };

        const string DEV_INFO_ITEM_DEV_NAME = "Name";
        const int IDX_DEV_NAME = 1;
        /// <summary>
        /// For example, "Name : My Printer" gives " My Printer", trimmed to "My Printer"; a name
        /// containing a colon is cut at that colon.
        /// </summary>
        readonly char SEP_DEV_NAME = ':';

        /// <summary>
        /// デバイス情報を取得
        /// </summary>
        /// <returns></returns>
        private List<PrinterInfo> GetDevInfo()
        {
            string ret = PowerShellUtil.ExecPowerShell(PROC_ARG_GET_WMI_OBJ);
            if (ret == null)
            {
                // A failed PowerShell run yields an empty list, so no devices are offered.
                return new List<PrinterInfo>();
            }
            string[] info = ret.Split(PowerShellUtil.POWER_SHELL_LINE_BREAK, StringSplitOptions.RemoveEmptyEntries);
            List<PrinterInfo> printersInfo = new List<PrinterInfo>();

            string port = string.Empty;
            string hardID = string.Empty;
            string devName;

            // The flag carries over every line until the next DeviceID line, so HardwareID and
            // Name lines of skipped devices are ignored.
            bool ignore = false;
            foreach (string str in info)
            {
                // DeviceIDの文字列にPortの文字列が含まれているかの判定
                if (str.StartsWith(DEV_INFO_ITEM_DEV_ID))
                {
                    // For example, "DeviceID : USBPRINT\MODEL\7&1A&0&USB001" has the last segment
                    // "USB001", which is kept as the port.
                    string[] slicedStr = str.Split('&');
                    if (slicedStr.Length == 1)
                    {
                        ignore = true;
                    }
                    else if (slicedStr[slicedStr.Length - 1].StartsWith(PORT_NAME_PRE))
                    {
                        port = slicedStr[slicedStr.Length - 1];
                        ignore = false;
                    }
                    else
                    {
                        ignore = true;
                    }
                }
                // HardwareIDを取得
                else if (str.StartsWith(DEV_INFO_ITEM_HARD_ID) && !ignore)
                {
                    string[] segments = str.Split(SEP_HARD_ID);
                    if (segments.Length > IDX_HARD_ID)
                    {
                        // hardID keeps its value until the next HardwareID line, so a device with
                        // none reuses the previous device's value.
                        hardID = segments[IDX_HARD_ID];
                    }
                    else
                    {
                        hardID = string.Empty;
                    }
                }
                // デバイス名を取得
                else if (str.StartsWith(DEV_INFO_ITEM_DEV_NAME) && !ignore)
                {
                    string[] segments = str.Split(SEP_DEV_NAME);
                    if (segments.Length > IDX_DEV_NAME)
                    {
                        devName = segments[IDX_DEV_NAME].TrimStart();
                    }
                    else
                    {
                        devName = string.Empty;
                    }
                    // A record is emitted at each Name line with the latest port and hardID, so
                    // each device's Name line must come after its DeviceID and HardwareID lines.
                    printersInfo.Add(new PrinterInfo(port, hardID, devName));
                }
            }
            return printersInfo;
        }
    }
}
