/*
 * Runs a caller-supplied task on a worker thread while showing its progress. The constructor
 * starts the thread and a 500 ms System.Timers.Timer. Each tick polls getProgressDelegate on a
 * timer thread and hands the value to UpdateProgressBar on the UI thread through Invoke. The
 * worker sets completed when it ends, and the next tick's update closes the dialog with OK. Cancel
 * aborts the worker, stops the timer and closes with Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Timers;

namespace MIPSDisassembler
{
    public class ProgressBarDlg : Form
    {
        /// <summary>
        /// The work run by the worker thread.
        /// </summary>
        private ProgressRunDelegate delegateInstruction;
        /// <summary>
        /// Polled each tick. Its value is truncated to int for the bar, so it must stay within the
        /// bar's range, 0 to 100 by default.
        /// </summary>
        private GetProgressDelegate getProgressDelegate;
        private UpdateProgressDelegate updateProgressDelegate;
        private Thread progressRunThread;
        private System.Timers.Timer timer;
        /// <summary>
        /// Written by the worker thread and read on timer ticks.
        /// </summary>
        private bool completed;
        private bool error;
        private ProgressBar progressBar;
        private Label labelProgress;
        private Button buttonCancel;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Worker thread body. Exceptions, save Cancel's abort, are shown and recorded in error.
        /// completed is set in finally, so the dialog also closes after a failure.
        /// </summary>
        private void StartProgressRunThread()
        {
            try
            {
                this.delegateInstruction();
            }
            catch (ThreadAbortException)
            {
                // Cancel aborts the thread; that is no error.
            }
            catch (Exception exception)
            {
                MessageBox.Show("Error " + exception);
                this.error = true;
            }
            finally
            {
                this.completed = true;
            }
        }

        private void UpdateProgressBar(float value)
        {
            // The cast truncates, so 37.9 shows as 37.
            this.progressBar.Value = (int)value;
            // Runs on the UI thread through Invoke, which is what allows closing the form here.
            if (this.completed)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        public ProgressBarDlg(ProgressRunDelegate delegateInstruction, GetProgressDelegate getProgressDelegate)
        {
            bool flag = false;
            try
            {
                this.completed = false;
                this.error = false;
                this.updateProgressDelegate = new UpdateProgressDelegate(this.UpdateProgressBar);
                this.delegateInstruction = delegateInstruction;
                this.getProgressDelegate = getProgressDelegate;
                this.progressRunThread = new Thread(new ThreadStart(this.StartProgressRunThread));
                this.progressRunThread.Start();
                this.timer = new System.Timers.Timer(500.0);
                this.timer.Elapsed += new ElapsedEventHandler(this.TimerElapsed);
                this.timer.Start();
                this.InitializeComponent();
                flag = true;
            }
            finally
            {
                if (!flag)
                    base.Dispose(true);
            }
        }

        public void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            // This tick closes the dialog, so it is the last one.
            if (this.completed)
            {
                ((System.Timers.Timer)sender).Stop();
            }
            float value = this.getProgressDelegate();
            // Invoke blocks this timer thread until UpdateProgressBar has run on the UI thread.
            this.Invoke(new UpdateProgressDelegate(this.UpdateProgressBar), value);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        private void DisposeComponents()
        {
            if (this.components != null)
                this.components.Dispose();
        }

        private void InitializeComponent()
        {
            this.progressBar = new ProgressBar();
            this.labelProgress = new Label();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.progressBar.Location = new Point(12, 40);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(323, 41);
            this.progressBar.Step = 1;
            this.progressBar.TabIndex = 0;
            this.labelProgress.AutoSize = true;
            this.labelProgress.Location = new Point(13, 10);
            this.labelProgress.Name = "labelProgress";
            this.labelProgress.Size = new Size(65, 17);
            this.labelProgress.TabIndex = 1;
            this.labelProgress.Text = "Progress";
            this.buttonCancel.Location = new Point(79, 88);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(169, 28);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            this.AutoScaleDimensions = new SizeF(8f, 16f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(347, 128);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelProgress);
            this.Controls.Add(this.progressBar);
            this.Name = "ProgressBarDlg";
            this.Text = "Progress";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Abort raises ThreadAbortException in the worker, where StartProgressRunThread
                // catches it; exceptions thrown by Abort itself are ignored here.
                this.progressRunThread.Abort();
            }
            catch (Exception)
            {
            }
            // Stopping the timer ends polling before the form closes.
            this.timer.Stop();
            this.timer = null;
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
