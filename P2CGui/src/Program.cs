/*
 * Starts the application. It can wait for another running copy to exit, allows only one running
 * instance, checks the license, claims the application mutex, and then runs either the search
 * wizard or the main form. A second copy started with arguments opens no window and instead sends
 * its command line over the named pipe that MainForm listens on. Unhandled UI-thread exceptions
 * are logged and shown in an Abort/Retry/Ignore dialog until the main form has closed. An
 * exception that escapes Main is written to a log under Logs before the process ends.
 */
using System;
using System.Text;
using System.Windows.Forms;
using P2CGui.Constructor;
using System.Diagnostics;
using System.IO;
using LanneTra.NativeWrappers;
using LanneTra.Utils;
using LanneTra.NodesLogic;
using LanneTra.Resources;
using LanneTra.Model;
using dorlafen.Interfaces.CaseDB;
using System.Threading;
using dorlafen.Interfaces.Gui;
using System.Collections.Generic;
using dorlafen.Interfaces;
using CommanderControlLib.Managers;

namespace P2CGui
{
    static class Program
    {
        /// <summary>
        /// Held in static fields so that the mutexes stay referenced for the life of the process.
        /// </summary>
        static Mutex namedTestMutex;
        static Mutex appInstanceMutex;
        /// <summary>
        /// Under Mono a named mutex is seen by its own process only: a lock on a file in the temp
        /// folder, where the pipe to the running copy is too, is seen by every copy.
        /// </summary>
        static FileStream namedTestLock;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                List<string> arguments = new List<string>(args);
                // /wait makes this copy block until one other process with the same name exits;
                // the first such process found is chosen, and all Process objects from the query
                // are disposed.
                if (arguments.Contains("/wait"))
                {
                    using (Process currentProcess = Process.GetCurrentProcess())
                    {
                        Process[] processes = Process.GetProcessesByName(currentProcess.ProcessName);
                        try
                        {
                            Process waitProcess = null;
                            foreach (Process process in processes)
                            {
                                if (process.Id != currentProcess.Id)
                                {
                                    waitProcess = process;
                                    break;
                                }
                            }

                            if (waitProcess != null)
                            {
                                waitProcess.WaitForExit();
                            }
                        }
                        finally
                        {
                            foreach (Process process in processes)
                            {
                                process.Dispose();
                            }
                        }
                    }
                }

                bool testSingleInstance = TestSingleAppInstance();

                // With no arguments, or with /wizard, there is nothing to forward, so the user is
                // warned; this /wizard check is case-sensitive, while the later one is not.
                if (!testSingleInstance)
                {
                    if ((arguments.Count == 0) || arguments.Contains("/wizard"))
                    {
                        MessageBox.Show(Common.ResourceManager.GetMessageExt("CannotStartTheSecondInstance"),
                            Common.ResourceManager.GetHeader("Warning"),
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        // Otherwise the whole command line goes to the running copy's pipe, which
                        // MainForm.ThreadRun reads; if the connection returns zero, nothing is
                        // sent and this copy still exits.
                        int namedPipeHandle = NamedPipeAPI.Connect("emx_runned_instance_pipe_server");

                        if (namedPipeHandle != 0)
                        {
                            NamedPipeAPI.WriteText(namedPipeHandle, Environment.CommandLine);
                            NamedPipeAPI.Close(namedPipeHandle);
                        }
                    }

                    return;
                }

                int days = 0;
                int exec = 0;

                bool restartRequested = false;
                // days and exec are filled through ref and captured by the callback, so a trial
                // form shows their values as they stand when the callback runs.
                LicenseInfo.CheckRegistrationStatus(ref exec, ref days, delegate(int licenseCode)
                {
                    MessageBoxIcon messageBoxIcon = MessageBoxIcon.Warning;
                    String message = null;
                    
                    // Each status maps either to a message and icon or to a trial dialog; OK and
                    // any unlisted code set nothing, so no box appears.
                    switch ((RegistrationStatus)licenseCode)
                    {
                        case RegistrationStatus.KeyCorrupted:
                            {
                                message = Common.ResourceManager.GetMessage(@"Register.KeyCorrupted");
                            }
                            break;
                        case RegistrationStatus.InvalidHardwareLicense:
                            {
                                message = String.Format(Common.ResourceManager.GetMessage(@"Register.InvalidHardwareLicense"), LicenseInfo.GetHardwareId());
                            }
                            break;
                        case RegistrationStatus.NoKey:
                            {
                                CommanderControlLib.Forms.TrialWarningForm trialWarningForm = new CommanderControlLib.Forms.TrialWarningForm(false, days, exec);
                                trialWarningForm.ShowDialog();
                                // The captured flag lets the trial dialog cancel startup: Main
                                // returns below before the application mutex is taken.
                                restartRequested = trialWarningForm.RestartRequested;
                            }
                            break;
                        case RegistrationStatus.Trial:
                            {
                                CommanderControlLib.Forms.TrialWarningForm trialWarningForm = new CommanderControlLib.Forms.TrialWarningForm(true, days, exec);
                                trialWarningForm.ShowDialog();
                                restartRequested = trialWarningForm.RestartRequested;
                            }
                            break;
                        case RegistrationStatus.Temporary:
                        {
                            // A temporary key shows an information box only when it is not also a
                            // permanent key; otherwise this case shows nothing.
                            if(!LanneTra.NativeWrappers.LicenseInfo.IsPermanentKey())
                            {
                                message = Common.ResourceManager.GetHeader(@"Register.TemporaryKey");
                                messageBoxIcon = MessageBoxIcon.Information;
                                break;
                            }
                            break;
                        }
                        case RegistrationStatus.TrialManipulated:                            
                            message = Common.ResourceManager.GetMessage(@"Register.TrialManipulated");
                            break;
                        case RegistrationStatus.Disabled:
                            message = Common.ResourceManager.GetMessage(@"Register.KeyDisabled");
                            messageBoxIcon = MessageBoxIcon.Information;
                            break;
                        case RegistrationStatus.NOIACIS:
                            message = Common.ResourceManager.GetMessageExt(@"Register.NoIACIS");
                            messageBoxIcon = MessageBoxIcon.Information;
                            break;
                        case RegistrationStatus.IACISDisabled:
                            message = Common.ResourceManager.GetMessageExt(@"Register.IACISDisabled");
                            messageBoxIcon = MessageBoxIcon.Information;
                            break;
                        case RegistrationStatus.TemporaryNotAllowed:
                            message = Common.ResourceManager.GetMessage(@"Register.TemporaryKeyNotAllowed");
                            messageBoxIcon = MessageBoxIcon.Stop;
                            break;
                        case RegistrationStatus.OK:
                            break;
                    }
                    
                    if (message != null)
                    {
                        // The header is Warning only for the warning icon; the Stop and
                        // Information icons both get the Information header, so
                        // TemporaryNotAllowed shows a stop icon under an Information title.
                        MessageBox.Show(message, Common.ResourceManager.GetHeader(messageBoxIcon == MessageBoxIcon.Warning ? "Warning" : "Information"),
                            MessageBoxButtons.OK, messageBoxIcon);
                    }
                });

                if (restartRequested)
                {
                    return;
                }

                bool createdApp;
                // The mutex is created already owned by this thread. If the name already exists,
                // the constructor does not grant ownership, and WaitOne(0) then fails unless the
                // mutex is free, which throws into the outer catch.
                appInstanceMutex = new Mutex(true, CommanderControlLib.Common.AppInstanceMutexName, out createdApp);
                
                if (!appInstanceMutex.WaitOne(0, true))
                {
                    throw new Exception("App instance mutex is not signed");
                }

                // Registered before any Application.Run, so UI-thread exceptions from either the
                // wizard or the main form reach the handler.
                Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);

                foreach (string arg in args)
                {
                    // Matched case-insensitively; the first /wizard argument runs the search
                    // wizard in place of the main form.
                    if (arg.ToLower() == @"/wizard")
                    {
                        Application.Run(new CommanderControlLib.Wizards.SearchWizard.SearchWizard(true));
                        return;
                    }
                }

                Application.Run(new MainForm(args));
            }
            catch (Exception ex)
            {
                // Fewer than two listeners means the form's log listener is not attached, as when
                // the failure came before MainForm set it up or after FormClosed cleared the list;
                // a new emx.log is then opened for the exception.
                if (Trace.Listeners.Count < 2)
                {
                    string logFolderPath = Path.Combine(Application.StartupPath, "Logs");
                    string logFilePath = Path.Combine(logFolderPath, "emx.log");

                    // Only IOException is swallowed here; other failures while opening the log
                    // escape Main.
                    try
                    {
                        FileInfo logFileInfo = new FileInfo(logFilePath);

                        if (logFileInfo.Exists)
                        {
                            logFileInfo.Delete();
                        }

                        if (!Directory.Exists(logFolderPath))
                        {
                            Directory.CreateDirectory(logFolderPath);
                        }

                        TextWriter logFile = new StreamWriter(logFilePath, true, Encoding.Unicode);

                        Trace.Listeners.Add(new CustomTextWriterTraceListener(logFile));
                    }
                    catch (IOException)
                    {
                    }
                }

                Trace.WriteLine(ex);
                Trace.Flush();
                Trace.Close();
                Trace.Listeners.Clear();
            }
        }

        /// <summary>
        /// True only when this process owns the test mutex and its lock file. WaitOne(0) and Lock
        /// never block, so if another copy already holds either this returns false at once.
        /// </summary>
        static bool TestSingleAppInstance()
        {
            bool createdTestMutex = false;
            namedTestMutex = new Mutex(true, "emx_testing_single_app_mutex", out createdTestMutex);
            // FileShare.ReadWrite lets every copy open the file, so only the one-byte Lock below
            // conflicts between processes; a lock already held by another copy raises IOException.
            namedTestLock = new FileStream(Path.Combine(Path.GetTempPath(), "emx_testing_single_app_mutex"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            try
            {
                namedTestLock.Lock(0, 1);
            }
            catch (IOException)
            {
                return false;
            }
            // The mutex is tried only after the file lock succeeds; because it is created with
            // initial ownership, it returns true at once when this call created it.
            return namedTestMutex.WaitOne(0, true);
        }

        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            DialogResult res = DialogResult.Ignore;

            // After the main form has closed, exceptions are dropped with no logging and no
            // dialog.
            if(MainForm.IsClosed)
            {
                return;
            }
            
            try
            {
                Trace.WriteLine(e.Exception);

                // COM exceptions are only logged; every other exception opens the dialog.
                if (!(e.Exception is System.Runtime.InteropServices.COMException))
                {
                    res = ShowThreadExceptionDialog(e.Exception);
                }
            }
            catch (Exception ex)
            {
                // If logging or the dialog itself throws, the failure is wrapped and logged, and
                // the application exits.
                try
                {
                    Trace.WriteLine(new Exception("Fatal exception when trying to process exception", ex));
                }
                finally
                {
                    Application.Exit();
                }
            }
            
            // Abort exits; Retry and Ignore both leave the application running.
            if (res == DialogResult.Abort)
            {
                Application.Exit();
            }
        }

        /// <summary>
        /// Creates and displays the error message.
        /// </summary>
        static DialogResult ShowThreadExceptionDialog(Exception e)
        {
            // The text joins a fixed prefix, the exception message and its stack trace; the chosen
            // button is returned for the handler to act on.
            string errorMsg = "An error occurred please contact the developer with the following information:\n\n";
            errorMsg = errorMsg + e.Message + "\r\n\r\nStack Trace:\r\n" + e.StackTrace;

            return MessageBox.Show(errorMsg, "Application Error",
                MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Stop);
        }
    }
}
