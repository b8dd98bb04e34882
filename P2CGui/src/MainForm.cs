/*
 * Hosts the main window. Its constructor starts a background thread that listens on a named pipe
 * for command lines sent by later copies of the program, resets the Logs folder into a fresh trace
 * log, and then builds the Constructor that fills the form. Load, FormClosing and FormClosed are
 * forwarded to that Constructor. On close the form raises a static closed flag, stops the pipe
 * thread through a shared flag plus an event, releases the pipe handles and shuts down tracing. A
 * power-state hook exits the application on suspend or standby for one license type.
 */
using System;
using System.Text;
using System.Windows.Forms;
using P2CGui.Constructor;
using System.Diagnostics;
using System.IO;
using CommanderControlLib;
using LanneTra.Utils;
using LanneTra.NativeWrappers;
using System.Threading;
using System.Security.Cryptography;

namespace P2CGui
{
    public partial class MainForm : Form
    {
        Constructor.Constructor constructor;

        /// <summary>
        /// Static so that Program's thread-exception handler can read it through IsClosed after the
        /// form is gone; guarded by synClosed.
        /// </summary>
        private static object synClosed = new object();
        private static bool closed = false;

        private Thread pipeThread;
        /// <summary>
        /// Set under syncPipe by FormClosed and polled by ThreadRun on each loop turn.
        /// </summary>
        private bool closePipeThread;
        private int namedPipeHandle;
        private int closePipeEvent;

        public MainForm(string[] args)
        {
            InitializeComponent();

            this.Text = CommanderControlLib.Common.GetApplicationTitle();

            using (Elegant.Grid.BoundGridControl grid = new Elegant.Grid.BoundGridControl())   
                grid.Columns.Add(new Elegant.Grid.Column());

            try
            {
                // The event handle is passed to every Listen call and set by FormClosed after it
                // raises closePipeThread; a failure here is only traced, and the form runs without
                // the pipe.
                closePipeEvent = pipeAPI.CreateEvent(IntPtr.Zero, 1, 0, IntPtr.Zero);
                pipeThread = new Thread(ThreadRun);
                pipeThread.IsBackground = true;
                pipeThread.Start();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }

            CustomTextWriterTraceListener traceListener = null;
            try
            {
                string logFolderPath = Path.Combine(Application.StartupPath, "Logs");
                string logFilePath = Path.Combine(logFolderPath, "emx.log");

                // The log is rebuilt on every start: emx.log is deleted, then every other file in
                // an existing Logs folder is removed, and each failed deletion is ignored on its
                // own.
                FileInfo logFileInfo = new FileInfo(logFilePath);

                if (logFileInfo.Exists)
                {
                    logFileInfo.Delete();
                }

                if (!Directory.Exists(logFolderPath))
                {
                    Directory.CreateDirectory(logFolderPath);
                }
                else
                {
                    // remove other logs files in this folder
                    foreach (string filepath in Directory.GetFiles(logFolderPath))
                    {
                        try
                        {
                            File.Delete(filepath);
                        }
                        catch (Exception)
                        {
                            // supress any exception
                        }
                    }
                }

                // The file is overwritten and written as Unicode, and AutoFlush sends each trace
                // line to it at once. Any failure leaves traceListener null, and the Constructor
                // is still built.
                TextWriter logFile = new StreamWriter(logFilePath, false, Encoding.Unicode);
                traceListener = new CustomTextWriterTraceListener(logFile);
                Trace.Listeners.Add(traceListener);
                Trace.AutoFlush = true;
            }
            catch // all exceptions should be suppresed to the log-file-creation make no influence on the work 
            {
            }

            constructor = new Constructor.Constructor(this, traceListener);
            constructor.Build();
        }

        private object syncPipe = new object();

        private void ThreadRun()
        {
            try
            {
                // A zero handle means creation failed; the throw lands in the general catch, which
                // traces it and ends the thread, so no forwarded command lines are processed.
                namedPipeHandle = NamedPipeAPI.Create("emx_runned_instance_pipe_server", 256, 0);

                if (namedPipeHandle == 0)
                {
                    throw new System.Exception("Failed to create pipe channel for commands");
                }

                while (true)
                {
                    lock (syncPipe)
                    {
                        if (closePipeThread)
                        {
                            return;
                        }
                    }

                    // After a client connects, this spins until data arrives, checking the close
                    // flag on each turn so that a silent client cannot block shutdown.
                    if (NamedPipeAPI.Listen(namedPipeHandle, closePipeEvent))
                    {
                        while (!NamedPipeAPI.BytesWaitingOnPipe(namedPipeHandle))
                        {
                            lock (syncPipe)
                            {
                                if (closePipeThread)
                                {
                                    return;
                                }
                            }
                        }

                        string text = NamedPipeAPI.ReadText(namedPipeHandle);
                        // The text is the full command line that a second copy writes in
                        // Program.Main; disconnecting afterwards frees the pipe for the next
                        // client.
                        CommanderControlLib.Common.ExplorerManager.OnPipeArguments(text);

                        NamedPipeAPI.Disconnect(namedPipeHandle);
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // Suppress it on closing
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }

        private const int WM_POWERBROADCAST = 0x218;
        private const int PBT_APMSUSPEND = 0x4;
        private const int PBT_APMSTANDBY = 0x5;

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, so the message is processed normally before the power
            // check.
            base.WndProc (ref m);

            if (m.Msg == WM_POWERBROADCAST)
            {
                // Only the NETMASTER license version reacts: it warns and exits on suspend or
                // standby, and other versions ignore these notifications.
                if (m.WParam.ToInt32() == PBT_APMSUSPEND || m.WParam.ToInt32() == PBT_APMSTANDBY)
                {
                    if(LicenseInfo.LicenseVersion == LanneTra.NativeWrappers.VersionType.NETMASTER)
                    {
                        MessageBox.Show(this, 
                            Common.ResourceManager.GetMessage("CloseOnStandbyWarning"),
                             Common.ResourceManager.GetHeader("Warning"),
                            MessageBoxButtons.OK, MessageBoxIcon.Warning); 
                        
                        Application.Exit();

                        return;
                    }
                }
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (constructor != null)
                {
                    constructor.OnMainFormFormClosing(sender, e);
                }
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                if (constructor != null)
                {
                    constructor.OnMainFormFormClosed(sender, e);
                }

                lock (synClosed)
                {
                    closed = true;
                }

                // The flag is raised before the event is set, so when the pipe thread resumes it
                // sees closePipeThread and returns instead of listening again.
                lock (syncPipe)
                {
                    closePipeThread = true;
                }
                pipeAPI.SetEvent(closePipeEvent);

                if ((pipeThread != null) && pipeThread.IsAlive)
                {
                    // Join waits for ThreadRun to return; the event handle is closed and zeroed
                    // only in this branch.
                    pipeThread.Join();
                    pipeAPI.CloseHandle(closePipeEvent);

                    closePipeEvent = 0;
                }

                if (namedPipeHandle != 0)
                {
                    NamedPipeAPI.Close(namedPipeHandle);
                }
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine(ex);
            }
            finally
            {
                // Runs even when a step above threw, so buffered trace output is written and the
                // log file is released.
                Trace.Flush();
                Trace.Close();
                Trace.Listeners.Clear();
            }
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            try
            {
                if (constructor != null)
                {
                    constructor.OnMainFormLoad();
                }
                else
                {
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }

        public static bool IsClosed
        {
            get
            {
                bool val;
                lock (synClosed)
                {
                    val = closed;
                }

                return val;
            }
        }
    }
}
