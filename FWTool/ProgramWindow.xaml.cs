/*
 * Drives the update dialog. The constructor loads the language file and sets the text and buttons
 * from Program.c_result, closing the window at once for 1. Next starts two things together:
 * updateThread running Program.update, and a BackgroundWorker whose loop paces a progress bar
 * while watching Program.uFlag and the thread. Progress reports move the bar on the UI thread, and
 * when it reaches 100 the text is chosen from Program.u_result; completion then sets the final
 * buttons. Confirm, shown only after a successful update, starts a restart of the machine.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Diagnostics;

namespace FWUpdater
{
    /// <summary>
    /// ProgramWindow.xaml 的互動邏輯
    /// </summary>
    public partial class ProgramWindow : Window
    {
        /// <summary>
        /// Loop counter kept as a field so the worker loop can move it back to 99 or forward to
        /// 100.
        /// </summary>
        private int i;
        private BackgroundWorker worker = new BackgroundWorker();
        private Program mProgram = new Program();
        /// <summary>
        /// Created with the window, so its IsAlive state is what the worker loop checks while
        /// update runs.
        /// </summary>
        Thread updateThread = new Thread(Program.update);
        public ProgramWindow()
        {
            InitializeComponent();
            // The range matches the 0 to 100 values the worker reports, so the Value == Maximum
            // tests see the last report.
            UpdateProgress.Minimum = 0;
            UpdateProgress.Maximum = 100;
            try
            {
                Multi_Language ML_Class = new Multi_Language();
                // Must precede the Translate calls below, which read the path it sets.
                ML_Class.IniInitial("");
                TxtGadgetName.Text = Multi_Language.Translate("Aura IC FW Update Tool");
                Console.WriteLine("check Flag:"+ Program.cFlag);
                if (Program.cFlag)
                {
                    if (Program.c_result == 1)
                    {
                        // Closing in the constructor ends the dialog before it is shown.
                        this.Close();
                    }
                    else if (Program.c_result == 2)
                    {
                        // For 2 only Close stays visible; Start is hidden, so no update can be
                        // started.
                        TextDescription.Text = Multi_Language.Translate("The firmware is the last version. Do not need to update.");
                        BtnClose.Visibility = Visibility.Visible;
                        BtnClose.Content = Multi_Language.Translate("Close");
                        BtnStart.Visibility = Visibility.Hidden;
                        BtnStart.Content = Multi_Language.Translate("Next");
                        BtnConfirm.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        TextDescription.Text = Multi_Language.Translate("Please click next to start the firmware update.");
                        BtnClose.Visibility = Visibility.Visible;
                        BtnClose.Content = Multi_Language.Translate("Close");
                        BtnStart.Visibility = Visibility.Visible;
                        BtnStart.Content = Multi_Language.Translate("Next");
                        BtnConfirm.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while setting up the UI shows the error and shuts the application
                // down.
                System.Windows.MessageBox.Show(e.Message);
                System.Windows.Application.Current.Shutdown();
            }
        }

        #region --- Background Worker based Message Box ---
        /// <summary>
        /// Handlers are attached here, after the first render, and RunWorkerAsync in BtnStart_Click
        /// depends on DoWork being attached by then.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            worker.WorkerReportsProgress = true;
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
        }
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
                     
            for (i = 0; i <= 100; i++)
            {
                // The bar is held at 99 while the update thread runs without a result. With 800 ms
                // per step the bar reaches 99 after about 80 seconds and then waits there; if the
                // thread ends without setting uFlag, 100 is reported and the update shows failed.
                if (100 <= i && !Program.uFlag && updateThread.IsAlive)
                {
                    i = 99;
                }
                // Once uFlag is set the counter jumps to 100: if this happens at i = 30, 100 is
                // reported after the next sleep and the loop ends as i becomes 101.
                if (Program.uFlag)
                {
                    i = 100;
                }
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }               
                System.Threading.Thread.Sleep(800);
                (sender as BackgroundWorker).ReportProgress(i);
            }
        }
        /// <summary>
        /// Runs on the UI thread for each report; every call hides the buttons and resets the
        /// waiting text, so the final state appears only with the last report.
        /// </summary>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            BtnClose.Visibility = Visibility.Hidden;
            BtnClose.Content = Multi_Language.Translate("Close");
            BtnStart.Visibility = Visibility.Hidden;
            TextDescription.Text = Multi_Language.Translate("Please wait while the firmware updates.");
            UpdateProgress.Value = e.ProgressPercentage;
            // The result text is chosen only when the bar reaches Maximum; without a result
            // u_result is still -1. The checks run in order, so a result of 2 overrides
            // "Update Fail."
            if (UpdateProgress.Value == UpdateProgress.Maximum)
            {
                BtnClose.Visibility = Visibility.Visible;
                // With u_result -1 only the second test matches, so "Update Fail." stays.
                if (Program.u_result == 0)
                {
                    TextDescription.Text = Multi_Language.Translate("Update successful. You must restart to apply custom lighting effects. Would you like to restart now?");
                }
                if (Program.u_result != 0)
                {
                    TextDescription.Text = Multi_Language.Translate("Update Fail.");
                }
                if (Program.u_result == 2)
                {
                    TextDescription.Text = Multi_Language.Translate("There is no new version to update.");                    
                }
            }
        }
        /// <summary>
        /// Runs after the loop ends; when no result was read (uFlag false), Close keeps the "Close"
        /// label set during progress and Confirm stays hidden.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BtnClose.Visibility = Visibility.Visible;
            BtnStart.Visibility = Visibility.Hidden;
            if (Program.uFlag)
            {
                if (UpdateProgress.Value == UpdateProgress.Maximum)
                {
                    BtnClose.IsEnabled = true;
                }
                // Success swaps the buttons to Confirm and Cancel, so the user chooses whether to
                // restart.
                if (Program.u_result == 0)
                {
                    BtnConfirm.Visibility = Visibility.Visible;
                    BtnConfirm.Content = Multi_Language.Translate("Confirm");
                    BtnClose.Content = Multi_Language.Translate("Cancel");
                }
                if (Program.u_result != 0)
                {
                    BtnClose.Content = Multi_Language.Translate("Close");
                }
            }

        }
        #endregion
        #region --- Buttons ---
        private void BtnStart_Click(object sender, RoutedEventArgs e)
        {
            // The worker and updateThread each start only once. A second Start on the same Thread
            // object throws, so the button hides at the first click.
            BtnStart.Visibility = Visibility.Hidden;
            UpdateProgress.Value = 0;
            worker.RunWorkerAsync();
            updateThread.IsBackground = true;
            updateThread.Start();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // FW.exe runs as its own process, so aborting this thread does not end it; since
            // updateThread is a background thread, it does not keep the program running after the
            // window closes.
            updateThread.Abort();
            this.Close();
        }
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Only a successful update (u_result 0) leads to the restart.
            if(Program.u_result == 0)
            {                
                RebootComputer();
                // The two-second sleep runs on the UI thread, so the window does not respond
                // before it closes.
                Thread.Sleep(2000);
                this.Close();
            }
        }
        #endregion
        
        #region --- Drag Windows ---
        private void Window_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be moved by dragging wherever this handler is attached while the
            // left button is held.
            this.DragMove();
        }
        #endregion

        private void RebootComputer()
        {
            try
            {
                // shutdown /r /t 0 asks Windows to restart with no delay; if the process cannot
                // start, the error is shown and nothing else happens.
                ProcessStartInfo psi = new ProcessStartInfo("shutdown", "/r /t 0");
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                Process.Start(psi);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }

        }
    }
}
