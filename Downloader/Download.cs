/*
 * Shows a progress dialog while a download runs on a worker thread. On load, the derived
 * DownloadLoad runs first. The delegates are then wired, the stop event is cleared and a thread
 * starts dlthread, which calls the virtual DownloadData. Derived code reports progress through
 * OnDownloadProgress_th, which updates the controls on the UI thread and returns true once Cancel
 * has been pressed. When the worker ends, OnDownloadFinished sets DialogResult to Cancel, Abort or
 * OK, and FormClosing pumps messages until the worker has exited.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using Dormelia;

namespace Downloader
{
    public partial class Download : Form
    {
        /// <summary>
        /// Set by Cancel and polled without blocking by OnDownloadProgress_th; it is the only way
        /// the worker learns of a cancel request.
        /// </summary>
        ManualResetEvent m_EventStopThread;
        private delegate void DelegateProgress(double s);
        private delegate void DelegateThreadFinished();
        private DelegateProgress DownloadProgress;
        private DelegateThreadFinished DownloadFinished;
        private Thread dl = null;
        public ttr tt = null;
        /// <summary>
        /// Filled only when DownloadData throws, which makes the dialog end with Abort; callers
        /// read except.Message after Abort.
        /// </summary>
        public Exception except = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both flags are read by OnDownloadFinished, where cancel wins over error if both are set.
        /// </summary>
        bool cancel = false;
        bool error = false;

        public Download()
        {
            InitializeComponent();
            m_EventStopThread = new ManualResetEvent(false);
            this.CancelButton = btnCancel;
        }

        private void Download_Load(object sender, EventArgs e)
        {
            /* Call derived load before starting the download thread */
            DownloadLoad();

            DownloadProgress += new DelegateProgress(OnDownloadProgress);
            DownloadFinished += new DelegateThreadFinished(OnDownloadFinished);
            m_EventStopThread.Reset();
            dl = new Thread(new ThreadStart(dlthread));
            dl.Start();
        }

        private void OnDownloadProgress(double progress)
        {
            // Clamps to 0..1 before scaling: 0.4567 gives bar value 45 and label "45.7%", and 1.3
            // gives 100 and "100.0%".
            if (progress < 0) progress = 0;
            if (progress > 1) progress = 1;
            ProgressBar.Value = (int)(progress * 100);
            labProgress.Text = string.Format("{0:0.0}%", progress * 100);
        }

        private void OnDownloadFinished()
        {
            if (cancel)
            {
                this.DialogResult = DialogResult.Cancel;
            }else if (error)
            {
                this.DialogResult = DialogResult.Abort;
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        protected bool OnDownloadProgress_th(double progress, object ctx)
        {
            // Invoke runs the update on the UI thread and returns only once the update has been
            // applied.
            this.Invoke(DownloadProgress, progress);

            // A zero timeout tests the event without waiting; true tells the derived download loop
            // to stop.
            if (m_EventStopThread.WaitOne(0, true))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        protected virtual void DownloadData()
        {
            // derived class
        }

        protected virtual void DownloadLoad()
        {
            // derived class
        }

        private void dlthread()
        {
            try
            {
                // Runs on the worker thread, so overrides must reach controls through Invoke, as
                // OnDownloadProgress_th does.
                DownloadData();
            }
            catch (Exception e)
            {
                error = true;
                except = e;
            }

            // Runs on every exit path of the worker, including after cancel. Posted, not waited
            // for: Mono closes the dialog inside the DialogResult setter, and FormClosing waits for
            // this thread to end.
            this.BeginInvoke(DownloadFinished);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            m_EventStopThread.Set();
            btnCancel.Enabled = false;
            // The event stops the worker; the flag is read later on the UI thread when the finish
            // callback picks the result.
            cancel = true;
        }

        private void Download_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (dl != null)
            {
                // DoEvents keeps processing the worker's Invoke and BeginInvoke calls while
                // waiting, so the worker can finish.
                while (dl.IsAlive)
                    Application.DoEvents();
            }
        }
    }
}
