/*
 * Runs a supplied worker method on a new thread while showing a progress window, and serves as the
 * IProgressWorker that the worker reports back to. The worker starts once the window has loaded.
 * It polls IsInterrupted to learn of a stop or close request, and calls the update methods and
 * OnFinished from its own thread. Each of those methods reposts itself onto the dispatcher before
 * touching controls. The flags _isRunning and _isCancelled, shared by both threads, decide whether
 * a close is refused and what DialogResult the caller gets.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Threading;
using PearlCommsComponent;

namespace WpfConfigTool.Communications
{
    public delegate void ProgressWorkerThread(IProgressWorker updater);

    /// <summary>
    /// Interaction logic for ProgressDialog.xaml
    /// </summary>
    public partial class ProgressDialog : Window, IProgressWorker
    {
        private ProgressWorkerThread _worker;
        private bool _autoClose;

        private bool _isCancelled = false;
        private bool _isRunning = false;
        private string _info = string.Empty;

        // Use this constructor for the standard progress dialog.
        public ProgressDialog(ProgressWorkerThread workerThreadMethod, string title, string info, 
            bool autoClose = true, bool isIndeterminate = true, bool showStopButton = false)
        {
            _worker = workerThreadMethod;
            _autoClose = autoClose;
            
            // The window active at construction becomes the owner so the dialog centres over it.
            // With no active window, Owner is left null.
            Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            InitializeComponent();
            Title = title;
            // The label shows the title. The info text is kept only for the worker to fetch
            // through GetDialogInfo.
            lblInfo.Text = title;
            progressBar1.IsIndeterminate = isIndeterminate;

            if(!showStopButton)
                btnStop.Visibility = Visibility.Collapsed;

            _info = info;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Start the async process
            if (_worker != null)
            {
                // The worker receives this dialog as its updater.
                Thread t = new Thread(() => {_worker(this);});
                _isRunning = true;
                t.Start();
            }
        }

        /// <summary>
        /// A close while the worker runs is refused once and stops the worker; the result is true
        /// unless the transfer was stopped.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // A close while running is refused and turned into a stop request. The worker notices
            // it through IsInterrupted and calls OnFinished, which clears _isRunning. If autoClose
            // is set, the second close then passes and yields DialogResult false because
            // _isCancelled is set.
            if (_isRunning && !_isCancelled)
            {
                e.Cancel = true;
                _isCancelled = true;
                DialogResult = false;
                return;
            }

            DialogResult = !_isCancelled;
        }

        private void Disablecontrols()
        {
            progressBar1.Visibility = Visibility.Hidden;
            lblProgressInfo.Content = ConfigStrings.txtXferIncomplete;
            btnStop.Visibility = Visibility.Hidden;
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {

            // With autoClose set, the window stays open until the worker's OnFinished closes it.
            // Otherwise it closes itself after 600 ms, and Closing does not refuse because
            // _isCancelled is already set.
            Disablecontrols();
            // provide clean shutdown of comm
            _isCancelled = true;

            if (!_autoClose)
            {
                // don't autoclose, so close here.
                DialogResult = false;
                Thread.Sleep(600);
                Close();
            }
        }


        #region IProgressWorker Members


        public void OnFinished()
        {
            // Off the UI thread, the call is queued at Background priority to rerun on the
            // dispatcher, and the worker continues without waiting.
            if (!this.Dispatcher.Thread.Equals(Thread.CurrentThread))
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                    new System.Threading.SendOrPostCallback(delegate(object args)
                    {
                        OnFinished();
                    }), null);
                return;
            }
            // stream controller will notify of ending thread via invoke 
            _isRunning = false;
            progressBar1.Visibility = Visibility.Hidden;
            if (_isCancelled)
                lblProgressInfo.Content = ConfigStrings.txtXferIncomplete;
            else
                lblProgressInfo.Content = ConfigStrings.txtXferCompleted;

            btnStop.Visibility = Visibility.Hidden;

            // Without autoClose, the window stays open showing the result until the user closes
            // it.
            if (_autoClose)
                Close();

        }




        #endregion

        #region IProgressWorker Members


        public bool IsInterrupted()
        {
            // The worker thread polls this flag. It turns true on a stop click or on a close
            // attempt while running.
            return _isCancelled;
        }

        #endregion

        #region IProgressWorker Members


        public string GetDialogInfo()
        {
            return _info;
        }

        #endregion


        #region IProgressWorker Members


        public void OnUpdateStatusMessage(string message)
        {
            if (!this.Dispatcher.Thread.Equals(Thread.CurrentThread))
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                    new System.Threading.SendOrPostCallback(delegate(object args)
                    {
                        OnUpdateStatusMessage(message);
                    }), null);
                return;
            }
        }

        #endregion

        #region IProgressWorker Members

        public void RecordStepXofY(string label, int stepNo, int totalSteps)
        {
            if (!this.Dispatcher.Thread.Equals(Thread.CurrentThread))
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                    new System.Threading.SendOrPostCallback(delegate (object args)
                    {
                        // The arguments are captured by the closure, so the queued call redraws
                        // with the same values.
                        RecordStepXofY(label, stepNo, totalSteps);
                    }), null);
                return;
            }
            // Update the layout of the window.
            progressBar1.IsIndeterminate = false;
            lblProgressInfo.Content = label;
            // For example, a label with step 3 of 10 sets Maximum 10 and Value 3, so the bar is
            // 30% full.
            progressBar1.Maximum = totalSteps;
            progressBar1.Value = stepNo;
        }
        #endregion

        #region IProgressWorker Members

        public void UpdateIndeterminateStep(string description)
        {
            if (!this.Dispatcher.Thread.Equals(Thread.CurrentThread))
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                    new System.Threading.SendOrPostCallback(delegate(object args)
                    {
                        UpdateIndeterminateStep(description);
                    }), null);
                return;
            }
            // Switches back to an indeterminate bar for work whose length is unknown.
            progressBar1.IsIndeterminate = true;
            lblProgressInfo.Content = description;
        }

        #endregion
    }
}
