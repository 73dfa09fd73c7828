/*
 * Shows text in a resizable multiline textbox and fills it in three ways: lines pushed through the
 * static OnUpdateViewer event, lines from a started process's redirected standard output, and
 * lines a timer polls from an assigned StreamReader. RunProcess starts a child process, shows the
 * form and streams each output line in on a background thread, which marshals to the UI thread.
 * Exited marks the process ended, and the next tick that finds the reader drained then closes it.
 * Closing the window only hides it unless ForceClose was called or the form is disposing. Shown
 * text is mirrored to Trace unless IsLogViewer is set.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DorriTia.Forms
{
    public class GenericViewer : Form
    {
        #region Private Members

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox viewerText;
        private System.Windows.Forms.Timer timer;

        /// <summary>
        /// Read by timer_Tick on every tick, and closed and cleared there once the attached process
        /// has ended.
        /// </summary>
        private System.IO.StreamReader streamReader;
        /// <summary>
        /// When true, the text shown is not echoed to Trace, both in timer_Tick and in
        /// Process_OutputDataReceived.
        /// </summary>
        private bool isLogViewer;
        /// <summary>
        /// Set only by ForceClose; it lets the FormClosing handler allow a real close.
        /// </summary>
        private bool appClosing = false;

        /// <summary>
        /// Three states: null before any RunProcess call, false while the started process runs, and
        /// true after its Exited event.
        /// </summary>
        private bool? attachedProcessedEnded = null;

        /// <summary>
        /// Matches AddText so that Form_UpdateViewer can pass it to Invoke.
        /// </summary>
        private delegate void SetTextCallback(string[] lines, bool append); 

        #endregion

        #region dispose overridden

        protected override void Dispose(bool disposing)
        {
            // The static event no longer holds on to this viewer.
            OnUpdateViewer -= new UpdateViewerHander(Form_UpdateViewer);
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Events and Handlers

        /// <summary>
        /// The event is static, and every GenericViewer subscribes in its constructor, so raising
        /// it once updates all viewers still alive.
        /// </summary>
        public static event UpdateViewerHander OnUpdateViewer;

        // Uses InvokeRequired so that cross thread calls are marshalled to the UI thread
        public void Form_UpdateViewer(object sender, UpdateViewerEventArgs e)
        {
            if (viewerText.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(this.AddText);
                this.Invoke(d, new object[] { e.lines, e.bAppend });
            }
            else
            {
                AddText(e.lines, e.bAppend);
            }
        }

        #endregion

        #region Constructor

        public GenericViewer()
        {
            InitializeComponent();

            OnUpdateViewer += new UpdateViewerHander(Form_UpdateViewer);
        }

        #endregion

        #region InitalizeComponent
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.viewerText = new System.Windows.Forms.TextBox();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // viewerText
            // 
            this.viewerText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.viewerText.Location = new System.Drawing.Point(0, 0);
            this.viewerText.Multiline = true;
            this.viewerText.Name = "viewerText";
            this.viewerText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.viewerText.Size = new System.Drawing.Size(372, 264);
            this.viewerText.TabIndex = 0;
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // GenericViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(372, 264);
            this.Controls.Add(this.viewerText);
            this.Name = "GenericViewer";
            this.Text = "GenericViewer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.GenericViewer_FormClosing);
            this.Load += new System.EventHandler(this.GenericViewer_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Exposed Properties

        public bool AttachedProcessIsRunning
        {
            get
            {
                // Worked: never started gives null, so true; running gives false, so true; only
                // after Exited sets true does this return false.
                return (attachedProcessedEnded == null) || !(bool)attachedProcessedEnded;
            }
        }

        public bool IsLogViewer
        {
            get { return this.isLogViewer; }
            set { this.isLogViewer = value; }
        }

        public StreamReader StreamReader
        {
            get { return this.streamReader; }
            set { this.streamReader = value; }
        }

        #endregion
        

        #region Methods

        /// <summary>
        /// Append adds each line plus a newline by reassigning the whole Text; otherwise Lines
        /// replaces all existing text. It must run on the UI thread.
        /// </summary>
        private void AddText(string[] lines, bool append)
        {
            if (append)
            {
                foreach(string line in lines)
                    viewerText.Text += line + System.Environment.NewLine;
            }
            else
                viewerText.Lines = lines;
        }

        private void GenericViewer_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, so the textbox is written directly here.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (this.streamReader != null)
            {
                // Drains every line available now, which can be many lines on one tick.
                while (!this.streamReader.EndOfStream)
                {
                    string lin = this.streamReader.ReadLine() + Environment.NewLine;
                    this.viewerText.Text += lin;
                    if (!this.isLogViewer)
                        // Also write to trace log...
                        System.Diagnostics.Trace.Write(lin);
                }

                // The reader is released only when it is drained and the process has exited; until
                // then later ticks keep polling it. Setting the field to null stops further ticks
                // from touching it.
                if ((this.streamReader != null) && (this.streamReader.EndOfStream) && (this.attachedProcessedEnded != null) && ((bool)this.attachedProcessedEnded))
                {
                    Trace.Write(Environment.NewLine);
                    Trace.WriteLine("External process ended");
                    this.streamReader.Close();
                    this.streamReader.Dispose();
                    this.streamReader = null;
                }
            }
        }

        private void GenericViewer_FormClosing(object sender, FormClosingEventArgs e)
        {
            Hide();
            // A user close only hides the window so it can be shown again; the close goes through
            // when ForceClose set appClosing or when the form is being disposed.
            e.Cancel = (!appClosing && !this.Disposing);
        }

        public void ForceClose()
        {
            // Must be set before Close so that the FormClosing handler does not cancel.
            appClosing = true;
            Close();
        }

        public void RunProcess(ProcessStartInfo startInfo)
        {
            RunProcess(startInfo, null);
        }

        public void RunProcess(ProcessStartInfo startInfo, string processDescription)
        {
            Process process = new Process();

            process.StartInfo = startInfo;
            // These settings override whatever the caller put in startInfo; UseShellExecute must
            // be false for output to be redirected.
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.CreateNoWindow = true;

            // Without this, Exited never fires and the process is never released.
            process.EnableRaisingEvents = true;

            // A description that is not blank is inserted after "Executing" with a leading space,
            // e.g. "Executing build: tool.exe -x".
            Trace.WriteLine(string.Format("Executing{2}: {0} {1}\r\n",
                process.StartInfo.FileName,
                process.StartInfo.Arguments,
                ((processDescription == null || processDescription.Trim().Length == 0) ? "" : " " + processDescription)
                ));

            process.Exited += new EventHandler(Process_Exited);
            // The output is read off the UI thread and each line is pushed to the viewer as it
            // comes, so nothing waits on the pipe.
            process.OutputDataReceived += new DataReceivedEventHandler(Process_OutputDataReceived);

            // Set before Start so that AttachedProcessIsRunning and timer_Tick see a running
            // process from the outset.
            attachedProcessedEnded = false;

            // Held until the output is being read, so Exited cannot release the process before.
            lock (process)
            {
                process.Start();

                this.Show();
                process.BeginOutputReadLine();
            }
        }

        private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Null marks the end of the output.
            if (e.Data != null && !this.IsDisposed)
            {
                // Runs on a background thread; Form_UpdateViewer marshals each single-line append
                // to the UI thread.
                Form_UpdateViewer(this, new UpdateViewerEventArgs(new string[] { e.Data }, true));
                if (!this.isLogViewer)
                    System.Diagnostics.Trace.WriteLine(e.Data);
            }
        }

        private void Process_Exited(object sender, EventArgs e)
        {
            // Set first so that AttachedProcessIsRunning reports false at once, even while this
            // handler is still waiting below.
            attachedProcessedEnded = true;
            lock (sender)
            {
                // Waits for the last lines of output, then releases the process.
                ((Process)sender).WaitForExit();
                ((Process)sender).Dispose();
            }
            Trace.WriteLine("External process ended");
        }



        #endregion
    }
}
