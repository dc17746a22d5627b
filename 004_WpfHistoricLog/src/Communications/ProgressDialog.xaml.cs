using System.Windows;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using PearlCommsComponent;
using WpfHistoricLog.Model;
using WpfHistoricLog.Properties;

namespace WpfHistoricLog.Communications
{
    /// <summary>
    /// Runs on a separate thread started when the dialog loads. It reports back only through the
    /// IProgressWorker methods, which marshal to the UI thread themselves.
    /// </summary>
    public delegate void ProgressWorkerThread(IProgressWorker updater);

    /// <summary>
    /// Interaction logic for ProgressDialog.xaml
    /// </summary>
    public partial class ProgressDialog : Window, IProgressWorker
    {
        #region Private Member Variables
        /// <summary>
        /// handle to worker thread method
        /// </summary>
        ProgressWorkerThread _worker;

        /// <summary>
        /// string holding the information passed to the dialog
        /// </summary>
        string _info = "";

        /// <summary>
        /// User cancel flag
        /// </summary>
        bool _isCancelled = false;

        /// <summary>
        /// Busy flag to indicate if the transaction has started
        /// </summary>
        bool _isRunning = false;

        /// <summary>
        /// flag indicates if dialog should close automaically or else have to click the stop button
        /// </summary>
        private bool _autoClose = true;

        #endregion

        #region Constructor
        /// <summary>
        /// Creates the dialog for the given worker thread method
        /// </summary>
        /// <param name="workerThreadMethod"></param>
        /// <param name="title"></param>
        /// <param name="info"></param>
        /// <param name="autoClose"></param>
        /// <param name="isIndeterminate"></param>
        /// <param name="showStopButton"></param>
        public ProgressDialog(ProgressWorkerThread workerThreadMethod, string title, string info, bool autoClose = true, bool isIndeterminate = true, bool showStopButton = false)
        {
            _worker = workerThreadMethod;
            _autoClose = autoClose;

            // set owner
            this.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
            // CenterOwner uses the Owner picked above, the one active window, which is null when
            // no window is active.
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Named controls are null until InitializeComponent runs, so it must come before the
            // assignments below.
            InitializeComponent();

            this.Title = title;
            // The title, not info, is what the dialog shows. Info is only handed back through
            // GetDialogInfo.
            lblInfo.Text = title;
            progressBar1.IsIndeterminate = isIndeterminate;
            if (!showStopButton)
            {
                // Hidden, unlike Collapsed, keeps the button's row height, so the dialog size does
                // not change.
                this.btnStop.Visibility = Visibility.Hidden;
            }
            _info = info;
        }
        #endregion

        #region UI Event Handlers
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_worker == null)
                return;

            // Started on Loaded so every control exists before the first callback. A new Thread is
            // a foreground thread by default and keeps the process alive until the worker returns.
            Thread thread = new Thread(new ThreadStart(MyThread));
            _isRunning = true;
            thread.Start();

            #region local functions
            void MyThread()
            {
                _worker(this);
            }
            #endregion
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            //Disable close button fromm dialog
            if (_isRunning && !_isCancelled)
            {
                e.Cancel = true;
                _isCancelled = true;
                this.DialogResult = false;
                return;
            }

            // A close after the transfer ends reports success to the ShowDialog caller unless it was stopped.
            this.DialogResult = !_isCancelled;
        }

        /// <summary>
        /// disable all the controls on form
        /// </summary>
        private void Disablecontrols()
        {
            progressBar1.Visibility = Visibility.Collapsed;
            lblProgressInfo.Content = DisplayText.txtXferIncomplete;
            btnStop.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// determines what happens when user hits the stop button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            Disablecontrols();
            // The worker sees this only when it next calls IsInterrupted. The transfer thread is
            // not stopped here.
            _isCancelled = true;
            // On a window shown with ShowDialog, setting DialogResult also closes it, which runs
            // Window_Closing.
            this.DialogResult = false;

            if (_autoClose == false)
            {
                this.DialogResult = false;
                Thread.Sleep(600);
                this.Close();
            }
        }
        #endregion

        #region IProgressWorker Implementation
        /// <summary>
        /// Implements interface IWorker.Finished.  This event occurs when 
        /// transaction is complete
        /// </summary>
        public void OnFinished()
        {
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                // Calls from the worker are queued and return at once, so the worker does not wait
                // for the UI. The queued call reruns this method on the UI thread, where the check
                // passes. Background priority runs it after input and rendering, and calls at
                // equal priority keep their order.
                this.Dispatcher.BeginInvoke(
                    DispatcherPriority.Background
                    , new SendOrPostCallback((b) =>
                    {
                        OnFinished();
                    })
                    , null);
                return;
            }

            _isRunning = false;
            progressBar1.Visibility = Visibility.Collapsed;

            // Only a Stop click sets this, so a worker that ends by itself is reported as
            // completed.
            if (_isCancelled == true)
            {
                lblProgressInfo.Content = DisplayText.txtXferIncomplete;
            }
            else // else if transaction did not occur disply correct message
            {
                lblProgressInfo.Content = DisplayText.txtXferCompleted;
            }

            btnStop.Visibility = Visibility.Collapsed;

            if (_autoClose)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Returns true when the user has stopped the transaction
        /// </summary>
        /// <returns></returns>
        public bool IsInterrupted()
        {
            return _isCancelled;
        }

        public string GetDialogInfo()
        {
            return _info;
        }

        /// <summary>
        /// Method called when text message has to be updated
        /// </summary>
        /// <param name="message"></param>
        public void OnUpdateStatusMessage(string message)
        {
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.BeginInvoke(
                    DispatcherPriority.Background
                    , new SendOrPostCallback((b) =>
                    {
                        OnUpdateStatusMessage(message);
                    })
                    , null);
                return;
            }

            lblInfo.Text = message;
        }


        /// <summary>
        /// Worker thread calls this method to update dialog
        /// process bar.  This routines makes certain that the control on which
        /// it is executing was created on the UI thread.
        /// </summary>
        /// <param name="label"></param>
        /// <param name="stepNo"></param>
        /// <param name="totalSteps"></param>
        public void RecordStepXofY(string label, int stepNo, int totalSteps)
        {
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.BeginInvoke(
                    DispatcherPriority.Background
                    , new SendOrPostCallback((b) =>
                    {
                        RecordStepXofY(label, stepNo, totalSteps);
                    })
                    , null);
                return;
            }

            progressBar1.IsIndeterminate = false;
            this.lblProgressInfo.Content = label;
            // Maximum is set before Value because Value is coerced into the Minimum to Maximum
            // range. For example, step 3 of 12 fills a quarter of the bar.
            progressBar1.Maximum = totalSteps;
            progressBar1.Value = stepNo;
        }

        /// <summary>
        /// Worker thread should call this method every time the work thread
        /// updates the progress process bar.  This routines makes certain that 
        /// the control on which it is executing was created on the UI thread.
        /// </summary>
        /// <param name="description"></param>
        public void UpdateIndeterminateStep(string description)
        {
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.BeginInvoke(
                    DispatcherPriority.Background
                    , new SendOrPostCallback((b) =>
                    {
                        UpdateIndeterminateStep(description);
                    })
                    , null);
                return;
            }

            progressBar1.IsIndeterminate = true;
            lblProgressInfo.Content = description;
        }
        #endregion
    }
}
