/*
 * Starts the application around a main form: it hooks context-parameter processing, then runs Init
 * behind a splash dialog shown modally, so the constructor returns only after that dialog closes.
 * Init resets the log folder, installs a trace file listener, and initializes the shared model
 * with the plugins folder, mutex name and three processor callbacks. Uninit reverses the hook made
 * in the constructor.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CommanderControlLib.Forms;
using LanneTra.NativeWrappers;
using dorlafen.Framework.File;
using LanneTra.Utils;
using System.IO;
using System.Diagnostics;
using WeifenLuo.WinFormsUI.Docking;
using UtilsLib.Generic;
using UtilsLib.Utills;
using CommanderControlLib.EventProcessors;

namespace CommanderControlLib.Wizards.SearchWizard
{
    public class LiteInitializer
    {
        /// <summary>
        /// The callback delegates are kept in fields so they stay referenced for as long as this
        /// object lives.
        /// </summary>
        DongleProcessor dongleProcessor;
        DongleFailDelegate dongleFailCallback;
        DongleForceCloseDelegate dongleForceCloseCallback;
        DongleForceCloseDelegate dongleFoundCallback;

        private ContextParamsProcessor paramProcessor;
        private bool appClosed = false;
        public LiteInitializer(Form mainForm)
        {
            paramProcessor = new ContextParamsProcessor(mainForm, true);
            // appClosed is passed by reference, so the processor's constructor works with this
            // field itself rather than a copy.
            dongleProcessor = new DongleProcessor(mainForm, ref appClosed);

            paramProcessor.Hook();

            SplashForm sf = new SplashForm(new ThreadStart(Init));
            sf.ShowDialog(mainForm);
        }

        void Init()
        {
            try
            {
                // Logging is set up first so trace output written during model initialization goes
                // to the new log file.
                InitLogs();

                dongleFailCallback = new DongleFailDelegate(dongleProcessor.DongleFail);
                dongleForceCloseCallback = new DongleForceCloseDelegate(dongleProcessor.DongleForceClose);
                // The found callback uses DongleForceCloseDelegate, so DongleFound must share that
                // delegate's signature.
                dongleFoundCallback = new DongleForceCloseDelegate(dongleProcessor.DongleFound);

                // The plugins folder is resolved beneath the application's base directory.
                Common.Model.Init(Common.Config, Common.ImageKeeper, NameChecker.PathCombine(AppDomain.CurrentDomain.BaseDirectory, "plugins"),
                   Common.AppInstanceMutexName, null, dongleFailCallback, dongleForceCloseCallback, dongleFoundCallback);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        void InitLogs()
        {
            TraceListener textListener = null;

            try
            {
                string logPath = System.Windows.Forms.Application.StartupPath + @"\Logs";
                string logFilePath = logPath + @"\emx.log";

                // Each start clears the old log and every other file in the Logs folder; a file
                // that cannot be deleted, for example one locked elsewhere, is skipped silently.
                FileInfo fi = new FileInfo(logFilePath);
                if (fi.Exists)
                    fi.Delete();

                if (!Directory.Exists(logPath))
                    Directory.CreateDirectory(logPath);
                else
                {
                    foreach (string filePath in Directory.GetFiles(logPath))
                    {
                        try { File.Delete(filePath); }
                        catch (Exception) { }
                    }
                }

                // The file is overwritten, not appended to, and is written as UTF-16.
                TextWriter tw = new System.IO.StreamWriter(logFilePath, false, System.Text.Encoding.Unicode);
                textListener = new CustomTextWriterTraceListener(tw);
                System.Diagnostics.Trace.Listeners.Add(textListener);
                // AutoFlush writes each trace line at once, so the log stays complete if the
                // process ends abruptly.
                System.Diagnostics.Trace.AutoFlush = true;
            }
            catch { }

            // These header lines are written even if listener setup failed, in which case they
            // reach only listeners already registered.
            const string caption = "EMX batch export wizard";
            System.Diagnostics.Trace.WriteLine(caption + " started version " + System.Windows.Forms.Application.ProductVersion);

            OperatingSystem osInfo = Environment.OSVersion;
            System.Diagnostics.Trace.WriteLine("Host OS: " + osInfo.VersionString);

            System.Diagnostics.Trace.WriteLine("-------------------------------------------");
            System.Diagnostics.Trace.WriteLine("");
        }

        /// <summary>
        /// Call this on shutdown to undo the Hook made in the constructor.
        /// </summary>
        public void Uninit()
        {
            if (paramProcessor != null)
                paramProcessor.Unhook();
        }
    }
}
