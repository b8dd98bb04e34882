/*
 * Moves the explorer manager's start-indexing and clear-indexing requests onto the parent form's
 * UI thread, checks whether the request may run, and then either queues an index task or clears
 * stored index results. Hook subscribes both handlers and Unhook removes them. Each handler calls
 * Invoke when it is off the UI thread and then runs its Inv_ counterpart, which does the work.
 * Both workers refuse, with a warning box, while an index-linking task runs or when a selected
 * node's URL intersects a running indexing task. Exceptions go to the explorer manager's
 * OnProcessException and are not rethrown.
 */
using System;
using System.Windows.Forms;

using LanneTra.Tasks;
using LanneTra.Tasks.Storage;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Storage;

using Common = CommanderControlLib.Common;

namespace CommanderControlLib.EventProcessors
{
    public class IndexEventProcessor : IEventProcessor
    {
        /// <summary>
        /// Used to marshal calls onto its thread and as the owner of the clear-indexing waiting
        /// dialog.
        /// </summary>
        Form parentForm;

        public IndexEventProcessor(Form parent)
        {
            this.parentForm = parent;
        }

        #region IEventProcessor Members

        /// <summary>
        /// Each call adds one subscription per event. Unhook can remove it with a fresh delegate,
        /// because delegate removal matches on target and method.
        /// </summary>
        public void Hook()
        {
            //
            // Subscribe to explorer manager events
            //
            Common.ExplorerManager.StartIndexing += new StartIndexingDelegate(ExplorerManager_StartIndexing);
            Common.ExplorerManager.ClearIndexing += new ClearIndexingDelegate (ExplorerManager_ClearIndexing);
        }

        public void Unhook()
        {
            //
            // Unsubscribe from explorer manager events
            //
            Common.ExplorerManager.StartIndexing -= new StartIndexingDelegate(ExplorerManager_StartIndexing);
            Common.ExplorerManager.ClearIndexing -= new ClearIndexingDelegate(ExplorerManager_ClearIndexing);
        }

        #endregion

        void ExplorerManager_StartIndexing(INodeCollection nodes, IndexTask.IndexingOptions options)
        {
            // Invoke is synchronous, so the raising thread waits until the UI-thread work
            // finishes, including any message boxes it shows.
            if (this.parentForm.InvokeRequired)
            {
                this.parentForm.Invoke(new StartIndexingDelegate(Inv_ExplorerManager_StartIndexing), new object[] { nodes, options });
                return;
            }

            Inv_ExplorerManager_StartIndexing(nodes, options);
        }

        void Inv_ExplorerManager_StartIndexing(INodeCollection nodes, IndexTask.IndexingOptions options)
        {
            try
            {
                // A null or empty selection is ignored without a message.
                if (nodes == null || nodes.Count == 0)
                    return;

                string message = null;

                // проверка перед запуском индексации:
                // 1) образ должен быть сохранен;
                INode node = nodes[0];
                MountPointNode mpNode = null;
                // Walks up from the first node, the node itself included, to the nearest
                // MountPointNode. Only the first node's ancestry is checked.
                while (node != null)
                {
                    mpNode = node as MountPointNode;
                    if (mpNode != null)
                        break;
                    else
                        node = node.Parent;
                }
                if (mpNode == null)
                    throw new Exception(nodes[0].Name + " has no evidence node");
                // For unsaved evidence the user chooses: No cancels indexing; Yes saves the whole
                // active case, clears the message and carries on with the checks.
                if (!mpNode.Saved)
                {
                    message = String.Format(Common.ResourceManager.GetMessage("IndexingFailedCauseEvidenceNotSaved"), Common.Model.ActiveCase.CaseNode.Name);
                    DialogResult dr = System.Windows.Forms.MessageBox.Show(null, message, Common.ResourceManager.GetHeader("Save"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (dr != DialogResult.Yes)
                        return;

                    // Симулируем запрос на сохранение кейса.
                    // Это проще, чем заниматься самому сохранением только нужного
                    // подмножества кейсовых файлов
                    Common.Model.ActiveCase.Save();
                    message = null;
                }
                // A running index-linking task blocks indexing outright, and the per-node
                // intersection check runs only otherwise. The first intersecting node stops the
                // loop.
                if (Common.Model.TaskPool.CheckRunningIndexLinkingTask())
                {
                    message = Common.ResourceManager.GetMessageExt("IndexingFailedCauseIndexLinkingTaskRunning");

                }
                else
                {
                    // 2) не должно быть задачи с пересекающимся носителем данных, 
                    // причем эта задача должна быть запущенной, а не ожидающей своего запуска;
                    foreach (INode issue in nodes)
                    {
                        if (Common.Model.TaskPool.CheckIndexingIntersection(issue.URL, null))
                        {
                            message = Common.ResourceManager.GetMessage("IndexingFailedCauseIntersectionWithRunningTask");
                            break;
                        }
                    }
                }

                if (message != null)
                {
                    System.Windows.Forms.MessageBox.Show(null, message, Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // единственный объект в nodes -- это сам контейнер, который надо сортировать
                // если элементов несколько, то все должны быть из одного контейнера
                INode parentContainer = nodes.Count == 1 ? nodes[0] : nodes[0].Parent;
                if (parentContainer == null)
                    return;

                IndexTask newTask = new IndexTask(parentContainer, options);
                foreach (INode node2 in nodes)
                {
                    // A node that is not a StorageNode makes this cast throw, and the catch below
                    // reports it.
                    newTask.Sources.Add((StorageNode)node2);
                }

                // The task is only added to the pool here, not started directly.
                Common.Model.TaskPool.Add(new ITask[] { newTask });
            }
            catch (Exception exc)
            {
                // Also receives the "has no evidence node" exception thrown above.
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        void ExplorerManager_ClearIndexing(INodeCollection nodes)
        {
            if (this.parentForm.InvokeRequired)
            {
                this.parentForm.Invoke(new ClearIndexingDelegate(Inv_ExplorerManager_ClearIndexing), new object[] { nodes });
                return;
            }

            Inv_ExplorerManager_ClearIndexing(nodes);
        }

        void Inv_ExplorerManager_ClearIndexing(INodeCollection nodes)
        {
            try
            {
                string message = null;
                // Same refusal rules as for starting indexing, so clearing cannot overlap a
                // running index-linking or intersecting task.
                if (Common.Model.TaskPool.CheckRunningIndexLinkingTask())
                {
                    message = Common.ResourceManager.GetMessageExt("IndexingFailedCauseIndexLinkingTaskRunning");
                }
                else
                {
                    foreach (INode node in nodes)
                    {
                        if (Common.Model.TaskPool.CheckIndexingIntersection(node.URL, null))
                        {
                            message = Common.ResourceManager.GetMessage("IndexingFailedCauseIntersectionWithRunningTask");
                            break;
                        }
                    }
                }
                if (message != null)
                {
                    System.Windows.Forms.MessageBox.Show(null, message, Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Same container rule as for starting indexing; this node is refreshed after the
                // clearing finishes.
                StorageNode storageNode1 = nodes.Count == 1 ? nodes[0] as StorageNode : nodes[0].Parent as StorageNode;

                Forms.WaitingForm waitingForm = null;
                // The waiting form runs this delegate, which clears each node's index result
                // through the active case. Its finally closes the form whether the work ends
                // normally, fails or is aborted; an abort is swallowed and other errors are
                // reported.
                waitingForm = new CommanderControlLib.Forms.WaitingForm(delegate
                {
                    try
                    {
                        foreach (StorageNode node in nodes)
                        {
                            Common.Model.ActiveCase.ClearIndexing(node.URL, node.IndexResult);
                        }
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                        // disregard
                    }
                    catch (Exception exc)
                    {
                        Common.ExplorerManager.OnProcessException(exc);
                    }
                    finally
                    {
                        waitingForm.SafeClose();
                    }
                });

                waitingForm.Text = Common.ResourceManager.GetHeader("WaitingForm.ClearSortingTitle");
                waitingForm.Message = Common.ResourceManager.GetHeader("WaitingForm.ClearSorting");
                // ShowDialog blocks until SafeClose closes the form, so the refresh below runs
                // only after every node has been cleared.
                waitingForm.ShowDialog(this.parentForm);

                // The first node's parent is refreshed as well, so its indexed state reflects the
                // cleared children. With several nodes selected, this is the same node as
                // storageNode1, and it is refreshed twice.
                StorageNode storageNode2 = nodes[0].Parent as StorageNode;
                if (storageNode2 != null)
                {
                    storageNode2.ResetIndexCheckPoint();
                    storageNode2.UpdateIndexedData();
                }

                // The cleared node asks again whether it is indexed, though its children were
                // never read.
                storageNode1.ResetIndexCheckPoint();
                storageNode1.UpdateIndexedData();
                // Tells listeners of the model that the hashes database changed, after all
                // refreshes.
                Common.Model.OnHashesDatabaseChanged();
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }
    }
}
