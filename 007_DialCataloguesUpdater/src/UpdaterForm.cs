/*
 * Runs the catalogue update on a worker thread while the window shows its progress. OnShown builds
 * an UpdateRunner whose status, progress and message callbacks each marshal onto the UI thread
 * with Invoke, then starts Run on a background thread. Run passes the command line to the runner,
 * enables Close once the runner returns, and closes the window after a delay if the last
 * UpdateData asks for it.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Dial.Catalogues.Updater.Data;
using Dial.Catalogues.Updater.Properties;

namespace Dial.Catalogues.Updater
{
    /// <summary>
    /// Shows the update that UpdateRunner carries out for the program's arguments: progress text,
    /// progress bar and status. Closes by itself after the delay when CloseUpdaterAutomatically is set.
    /// </summary>
    public class UpdaterForm : Form
    {
        private readonly Label lblProgress = new Label { Location = new Point(60, 15), Size = new Size(370, 45) };
        private readonly ProgressBar pbProgress = new ProgressBar { Location = new Point(60, 65), Size = new Size(370, 20) };
        private readonly Label lblStatus = new Label { Location = new Point(60, 95), Size = new Size(370, 20) };
        private readonly Button btnClose = new Button { Location = new Point(355, 125), Size = new Size(75, 25), Text = "Close", Enabled = false };

        public UpdaterForm()
        {
            this.Text = "Catalogue Updater";
            this.Icon = Resources.app;
            this.ClientSize = new Size(445, 160);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.btnClose.Click += (sender, e) => this.Close();
            this.Controls.Add(new PictureBox { Location = new Point(15, 15), Size = new Size(32, 32), Image = Resources.Download, SizeMode = PictureBoxSizeMode.Zoom });
            this.Controls.AddRange(new Control[] { this.lblProgress, this.pbProgress, this.lblStatus, this.btnClose });
        }

        /// <summary>
        /// Starting here rather than in the constructor means the window handle exists, which the
        /// Invoke calls in the callbacks need.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Invoke blocks the worker until the UI thread has applied each change, so the label
            // and bar updates appear in the order the runner raises them, and ShowMessage hands
            // the message box's answer back to the runner.
            var runner = new UpdateRunner
                {
                    ShowStatus = text => this.Invoke(new Action(() => this.lblStatus.Text = text)),
                    ShowProgress = (text, percent) => this.Invoke(new Action(() =>
                        {
                            this.lblProgress.Text = text;
                            // A negative percent changes only the text, and the bar keeps its
                            // previous value.
                            if (percent >= 0)
                            {
                                this.pbProgress.Value = percent;
                            }
                        })),
                    ShowMessage = (title, text, buttons) => (DialogResult)this.Invoke(new Func<DialogResult>(() => MessageBox.Show(this, text, title, buttons)))
                };
            // IsBackground lets the process end when the window closes, even while the runner is
            // still working.
            new Thread(() => this.Run(runner)) { IsBackground = true }.Start();
        }

        private void Run(UpdateRunner runner)
        {
            // Only the last UpdateData decides about closing; an empty result gives null, and the
            // window then stays open.
            UpdateData last = runner.Run(Environment.GetCommandLineArgs()).LastOrDefault();
            this.Invoke(new Action(() => this.btnClose.Enabled = true));
            if (last != null && last.CloseUpdaterAutomatically)
            {
                // The worker thread waits here, not the UI thread, so the window stays responsive
                // during the delay.
                Thread.Sleep(last.DelayTimeBeforeUpdaterIsClosed);
                this.Invoke(new Action(this.Close));
            }
        }
    }
}
