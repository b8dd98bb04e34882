/*
 * Mounts a list of evidence sources on a worker thread and hands the outcome back to the owning
 * form on its UI thread. Start launches ThreadRun, which calls CreateMountPoint for each source
 * and traces a log entry for every mount that yields a node. Failures are routed by exception type
 * to a message box, a list of failed sources, or the shared exception handler. When the loop ends,
 * and only while the shared closed flag is false, ThreadRun queues FinishCreateMountPoint on the
 * form's thread with BeginInvoke. That method re-enables the form, reports the collected failures,
 * and sets DialogResult to OK only when every source mounted.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using Common;
using static CommanderControlLib.Common;
using UtilsLib.Generic;
using LanneTra;
using LanneTra.Nodes;
using LanneTra.Nodes.Storage;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using DORLAFENControlLib;

namespace CommanderControlLib.Forms
{
	public class MountPointThread
	{
        List<String> sources;
        int mountType;
        String pluginId;
        Form parentForm;
        /// <summary>
        /// Holds either a bare source (unsupported file) or a formatted message with source and
        /// error text. Filled on the worker thread and read on the UI thread only after the loop
        /// has finished.
        /// </summary>
        List<String> failedMountEvidences = new List<String>();
        /// <summary>
        /// Becomes true once any source fails with a Win32 native error. Nothing clears it within a
        /// run, so one such failure triggers the refresh in FinishCreateMountPoint.
        /// </summary>
        Boolean lastMountWinError;
        Connection connection;
        /// <summary>
        /// Starts at the number of sources and drops by one per mounted node. Example: 3 sources
        /// with 2 mounted leaves 1, so DialogResult is not set.
        /// </summary>
        int addedEvidenceCount;
        /// <summary>
        /// Shared with the form, where Value true means the window is closed. Both ThreadRun and
        /// FinishCreateMountPoint read it under a lock on this object.
        /// </summary>
        ObjectRef<Boolean> synClosed;

        public MountPointThread(List<String> sources, int mountSourceType, String pluginId,
            Form parentForm, Connection connection, ObjectRef<Boolean> formSyncLock)
        {
            this.sources = sources;
            addedEvidenceCount = sources.Count;
            this.mountType = mountSourceType;
            this.pluginId = pluginId;
            this.parentForm = parentForm;
            this.connection = connection;
            this.synClosed = formSyncLock;
        }

        public Thread Start()
        {
            // Returns the running thread so the caller can keep a handle to it.
            Thread result = new Thread(new ThreadStart(ThreadRun));
            result.Start();
            return result;
        }

        public void ThreadRun()
        {
            // Reset at the start of each run so a previous run's Win32 failure does not cause a
            // refresh.
            lastMountWinError = false;

            try
            {
                ObjectRef<MountPointNode> mountPointNode;
                foreach (String source in sources)
                {
                    try
                    {
                        // A fresh holder per source keeps an earlier node from being counted
                        // again. If Value is still null without an exception, the source counts as
                        // neither added nor failed.
                        mountPointNode = new ObjectRef<MountPointNode>(null);
                        Common.Model.ActiveCase.CaseNode.CreateMountPoint(source, null,
                            (MountSourceType)mountType, connection.IpAddress, connection.Port, pluginId, mountPointNode);
                        if (mountPointNode.Value != null)
                        {
                            addedEvidenceCount--;

                            ////////////////////////////////////////////////////////////
                            // log
                            StringBuilder sb = new StringBuilder();
                            String logPrefix = "NewEvidenceForm.Log.";
                            sb.AppendFormat(ResourceManager.GetMessage(logPrefix + "AddedEvidence"), mountPointNode.Value.Name);
                            sb.Append("\r\n\t" + ResourceManager.GetMessage(logPrefix + "Source"));
                            sb.Append(mountPointNode.Value.Source);
                            // The "mounted as" line is written only when the node carries a plugin
                            // id. Its header is looked up under the "EvidenceType." prefix.
                            if (mountPointNode.Value.PluginId != null)
                            {
                                sb.Append("\r\n\t" + ResourceManager.GetMessage(logPrefix + "MountedAs"));
                                sb.Append(ResourceManager.GetHeader("EvidenceType." + mountPointNode.Value.PluginId));
                            }
                            sb.Append("\r\n\t" + ResourceManager.GetMessage(logPrefix + "MountedStorage"));
                            foreach (StorageNode storageNode in mountPointNode.Value.Nodes)
                            {
                                // Storage types are joined by single spaces, leaving one trailing
                                // space.
                                sb.Append(storageNode.StorageType);
                                sb.Append(" ");
                            }

                            List<Object> pars = mountPointNode.Value.GetLogableParams();
                            if (pars != null && pars.Count > 0)
                            {
                                sb.Append("\r\n\t" + ResourceManager.GetMessage(logPrefix + "MountedParameters"));
                                bool first = true;
                                foreach (Object par in pars)
                                {
                                    if (first) first = false;
                                    else sb.Append("\r\n\t");
                                    // Tabs inside a parameter's own text gain four extra spaces.
                                    // After the final replace below, nested lines are indented
                                    // eight spaces while the parameter line gets four.
                                    sb.Append(par.ToString().Replace("\t", "\t    "));
                                }
                            }

                            Trace.WriteLine(sb.Replace("\t", "    ").ToString());
                        }
                    }
                    catch (System.Threading.ThreadAbortException) {}
                    catch (LanneTra.NativeWrappers.InterruptedException) {}
                    catch (LanneTra.NativeWrappers.OpenFailedException o)
                    {
                        // MessageBox.Show blocks the worker until it is dismissed, so the
                        // remaining sources wait.
                        MessageBox.Show(o.Message, "Warning", 
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    catch (LanneTra.NativeWrappers.Win32FailNativeException o)
                    {
                        // Always true here because the caught exception is not null. It triggers
                        // ManualRefresh later.
                        lastMountWinError = (o != null);

                        String notMountedMessage = ResourceManager.GetMessage("EvidenceOpenFailed");

                        MessageBox.Show(notMountedMessage, "Warning", 
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    catch (LanneTra.NativeWrappers.NotSupportedNativeException)
                    {
                        // unsupported file (no description loader / no icon loader)
                        failedMountEvidences.Add(source);
                    }
                    catch (LanneTra.NativeWrappers.BaseNativeException o)
                    {
                        String mountFailedMessage = o.Message;
                        // Any other native failure is recorded with the source and the exception
                        // message for the summary.
                        failedMountEvidences.Add(String.Format(
                            ResourceManager.GetMessage("Exception.AddingEvidenceFailed"), source, mountFailedMessage));
                    }
                    catch (Exception o)
                    {
                        // Non-native exceptions go to the shared handler, and the loop moves on to
                        // the next source.
                        ExplorerManager.OnProcessException(o);
                    }
                }

                // pass the results back to the GUI thread
                lock (synClosed)
                {
                    // BeginInvoke only posts the call, so the lock is released before the UI
                    // thread runs the callback.
                    if (!synClosed.Value)
                        parentForm.BeginInvoke(new ThreadStart(FinishCreateMountPoint));
                }
            }
            catch (System.Threading.ThreadAbortException) {}
            catch (Exception o)
            {
                // If an exception escapes the per-source handlers or the posting step, the
                // callback is never queued and the form stays disabled.
                ExplorerManager.OnProcessException(o);
            }
        }

        private void FinishCreateMountPoint()
        {
            try
            {
                lock (synClosed)
                {
                    // Checked again because the form may close between posting and execution.
                    if (synClosed.Value)
                        return;    // the window is already closed
                }
                // the form may be manipulated now

                // enable the form
                parentForm.Enabled = true;
                // A refresh is needed only after a Win32 failure, and only on the new-evidence
                // form.
                if (lastMountWinError && parentForm is NewEvidenceForm)
                {
                    ((NewEvidenceForm)parentForm).ManualRefresh();
                }

                // report the failures
                if (failedMountEvidences.Count != 0)
                {
                    // Each failure goes on its own tab-indented line inside the
                    // MultipleMountFailed text. That detail goes only to the trace under the
                    // "Common" category, while the user sees the generic FilesNotMounted message.
                    StringBuilder messageBuilder = new StringBuilder();
                    foreach (String source in failedMountEvidences)
                    {
                        messageBuilder.Append("\t");
                        messageBuilder.Append(source);
                        messageBuilder.Append("\r\n");
                    }

                    String failedMessage = String.Format(
                        ResourceManager.GetMessage("Exception.MultipleMountFailed"),
                        messageBuilder.ToString());

                    Trace.WriteLine(failedMessage, "Common");

                    MessageBox.Show(
                        ResourceManager.GetMessage("Exception.FilesNotMounted"),
                        "Warning",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                // every source was added successfully
                if (addedEvidenceCount == 0)
                {
                    // For a form shown with ShowDialog, setting DialogResult closes it. A partial
                    // success therefore leaves the dialog open.
                    parentForm.DialogResult = DialogResult.OK;
                }
            }
            catch (Exception o)
            {
                // Errors while updating the form go to the shared handler rather than escaping the
                // UI-thread callback.
                ExplorerManager.OnProcessException(o);
            }
        }
	}
}
