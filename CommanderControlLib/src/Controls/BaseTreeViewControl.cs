/*
 * Hosts a dockable explorer pane around one GTLTreeView and keeps two lookup maps for it. The
 * first maps model nodes to the tree nodes that show them, and the second maps counter URLs to the
 * counter tree nodes that display them. Tree nodes register and unregister themselves through the
 * map methods, while PopulateNode and RestoreTreeNode read the map to find, select, expand or
 * rebuild the visible node for a model node. Counter updates from the model are marshalled to the
 * UI thread and handed to every counter node registered under the container's URL. Color and font
 * option changes likewise walk the map on the UI thread, and both maps are cleared on refill and
 * on dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using GlacialComponents.Controls.GlacialTreeList;
using LanneTra.Model;
using LanneTra.NodesLogic;
using WeifenLuo.WinFormsUI.Docking;
using CommanderControlLib.NodeControls.TreeControls;
using LanneTra.CounterLogic;
using CommanderControlLib.NodeControls;

namespace CommanderControlLib.Controls
{
    /// <summary>
    /// Базовый класс для дерева
    /// </summary>
    public class BaseTreeViewControl : DockContent, ITreeMap, ICounterTreeMap
    {
        // словарь соответствия ноды и набора деревьев (может быть одно дерево, если у ноды нет детей, или несколько деревьев с одинаковыми корнялми, например массив узлов)
        private Dictionary<INode, List<BaseTreeNode>> treeNodesMap = new Dictionary<INode, List<BaseTreeNode>>();
        // словарь соответствия ноды и набора деревьев для визуализации счетчиков
        private Dictionary<string, List<CounterTreeNode>> counterTreeNodesMap = new Dictionary<string, List<CounterTreeNode>>();
        // дерево на панеле
        protected GTLTreeView treeView;

        /// <summary>
        /// Конструктор
        /// </summary>
        public BaseTreeViewControl()
        {
            // Form setup runs first, so the size, captions and disabled close button are in place
            // before the tree view is added.
            this.InitializeComponent();

            // Only the Document flag is removed from the allowed dock areas, so the pane cannot be
            // placed in the document area while the other allowed areas stay as they were.
            this.DockAreas = this.DockAreas & ~DockAreas.Document;
            
            // дерево
            treeView = new ReportCheckedTreeView(this);
            treeView.ImageList = Common.ImageKeeper.SmallIconsList;
            // Layout is suspended while the fill-docked tree is added, so it is laid out once on
            // ResumeLayout.
            this.SuspendLayout();
            treeView.Dock = DockStyle.Fill;
            this.Controls.Add(treeView);
            this.ResumeLayout();

            treeView.FixColumnsSize();
            // These three subscriptions are removed again in Dispose, and the two configuration
            // ones are also removed in OnClosed.
            Model.MainModel.UpdateCounters += new UpdateCountersDelegate(MainModel_UpdateCounters);
            Common.Config.ColorOptionsChanged += new ColorOptionsChangedDelegate(ColorOptions_Changed);
            Common.Config.FontSizeOptionsChanged += new FontSizeOptionsChangedDelegate(FontSizeOptions_Changed);
            // Font and color options are applied to the whole pane first, and then the tree
            // background is set explicitly from the configured default.
            Common.SetCommonFontSizeAndColorOptions(this);

            treeView.BackColor = Common.Config.DefaultBackgroundColor;
        }

        /// <summary>
        /// Инициализация компонентов формы
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(266, 544);
            this.CloseButton = false;
            this.Name = "BaseTreeViewControl";
            this.TabText = "Explorer";
            this.Text = "Explorer";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Рассылка подавленного события выделения ноды
        /// </summary>
        public void SuppressAfterSelectTreeNode()
        {
            // Runs the selection handling for the first selected tree node on demand; nothing
            // happens if nothing is selected or if the selection is not a BaseTreeNode.
            if (treeView.SelectedNodes.Count > 0)
            {
                BaseTreeNode treeNode = treeView.SelectedNodes[0] as BaseTreeNode;
                if (treeNode != null)
                    treeNode.OnSelect(treeView);
            }
        }

        /// <summary>
        /// Добавляет нод в мапу счетчиков
        /// </summary>
        /// <param name="treeNode"></param>
        /// <returns></returns>
        public bool AddCounterTreeNodeToMap(CounterTreeNode treeNode)
        {
            // Groups counter tree nodes by the URL of their model node. It returns true when this
            // node starts a new group and false when it joins an existing one. A node without a
            // model node is not stored but still returns true. Example: registering two nodes with
            // the same URL returns true, then false, and the list then holds both.
            lock (counterTreeNodesMap)
            {
                if (treeNode.INode != null)
                {
                    List<CounterTreeNode> treeNodes = null;
                    if (counterTreeNodesMap.TryGetValue(treeNode.INode.URL, out treeNodes) && treeNodes != null)
                    {
                        treeNodes.Add(treeNode);
                        return false;
                    }
                    else
                    {
                        treeNodes = new List<CounterTreeNode>();
                        treeNodes.Add(treeNode);
                        counterTreeNodesMap.Add(treeNode.INode.URL, treeNodes);
                        return true;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Удаляет нод из мапы счетчиков
        /// </summary>
        /// <param name="treeNode">нод</param>
        public void RemoveCounterTreeNodeFromMap(CounterTreeNode treeNode)
        {
            // Removes the node from its URL group; an emptied list stays in the map, so
            // GetCounterTreeNodes can later return true with an empty list, and UpdateCounters
            // then loops zero times.
            lock (counterTreeNodesMap)
            {
                List<CounterTreeNode> treeNodes = null;
                if (counterTreeNodesMap.TryGetValue(treeNode.INode.URL, out treeNodes) && treeNodes != null)
                {
                    treeNodes.Remove(treeNode);
                }
            }
        }

        /// <summary>
        /// Возвращает ноды соостветствующие url
        /// </summary>
        /// <param name="url">url</param>
        /// <param name="treeNodes">ноды</param>
        /// <returns>true - есть такие ноды, false - иначе</returns>
        public bool GetCounterTreeNodes(String url, out List<CounterTreeNode> treeNodes)
        {
            lock (treeNodesMap)
            {
                // Returns the stored list itself, not a copy, so callers see later additions and
                // removals.
                return counterTreeNodesMap.TryGetValue(url, out treeNodes);
            }
        }

        /// <summary>
        /// Обновить содержимое счетчиков
        /// </summary>
        /// <param name="countContainer">обновленный атрибут-счетчик</param>
        public void MainModel_UpdateCounters(ICounterContainer countContainer)
        {
            // BeginInvoke queues UpdateCounters on the UI thread without waiting for it. Before
            // the window handle exists the update is skipped, because BeginInvoke needs a handle.
            if (IsHandleCreated)
                BeginInvoke(new UpdateCountersDelegate(UpdateCounters), new object[]{countContainer});
        }

        /// <summary>
        /// Обновить содержимое счетчиков
        /// </summary>
        /// <param name="countContainer">обновленный атрибут-счетчик</param>
        public void UpdateCounters(ICounterContainer countContainer)
        {
            List<CounterTreeNode> treeNodes = null;
            // Every tree node registered under the container's URL is updated, so the same counter
            // shown in several places stays in step.
            if (GetCounterTreeNodes(countContainer.URL, out treeNodes))
            {
                foreach (CounterTreeNode treeNode in treeNodes)
                {
                    treeNode.UpdateCount(countContainer);
                }
            }
        }

        /// <summary>
        /// Выполняет делегат с перечислением операций на дереве
        /// </summary>
        /// <param name="del">делегат</param>
        public void LockProcessing(ThreadStart del)
        {
            // Unlock sits in finally, so an exception from the delegate cannot leave the tree
            // locked.
            try
            {
                treeView.Lock();
                del();
            }
            finally
            {
                treeView.Unlock();
            }
        }

        /// <summary>
        /// Подключение подписчиков к событиям
        /// </summary>
        public virtual void Hook()
        {
            // Hook and Unhook must be paired: each Hook adds one Enter handler and each Unhook
            // removes one, so calling Hook twice makes Pane_GotFocus run twice per focus.
            treeView.Enter += new EventHandler(Pane_GotFocus);
        }

        /// <summary>
        /// Отключение подписчиков от событий
        /// </summary>
        public virtual void Unhook()
        {
            treeView.Enter -= new EventHandler(Pane_GotFocus);
        }
    
        /// <summary>
        /// Панел получила фокус
        /// </summary>
        /// <param name="sender">отправитель</param>
        /// <param name="e">параметры события</param>
        private void Pane_GotFocus(object sender, EventArgs e)
        {
            // The node view is shown only when this content is the active one in its pane and the
            // selected model node reports that it can be viewed.
            if (Pane != null && Pane.ActiveContent == this && SelectedNode != null && SelectedNode.CanView)
            {
                Common.ExplorerManager.OnShowNodeView(SelectedNode);
            }
        }

        #region Tree Methods
        /// <summary>
        /// Добавляет корневой нод
        /// </summary>
        /// <param name="node">нод</param>
        /// <returns>корневой нод</returns>
        public BaseTreeNode AddRootNode(INode node)
        {
            // Passes withSelect as false; the root is still selected when the tree was empty.
            return AddRootNode(node, false);
        }

        /// <summary>
        /// Добавляет корневой нод 
        /// </summary>
        /// <param name="node">нод</param>
        /// <param name="withSelect">выделять - true, иначе - false</param>
        /// <returns>корневой нод</returns>
        public virtual BaseTreeNode AddRootNode(INode node, bool withSelect)
        {
            // Checked before the add, so the first root added to an empty tree is always selected.
            bool forceSelect = (treeView.Nodes.Count == 0);
            BaseTreeNode baseTreeNode = MainFactory.CreateTreeNode(node);
            // The node is put into the tree before AddToTreeMap is called with that tree.
            treeView.Nodes.Add(baseTreeNode);
            // добавляем в карту
            baseTreeNode.AddToTreeMap(treeView);

            if (forceSelect || withSelect)
            {
                try
                {
                    // Selection is made between Lock and Unlock, with Unlock in finally so that a
                    // failing selection does not leave the tree locked.
                    treeView.Lock();
                    baseTreeNode.Selected = true;
                }
                finally
                {
                    treeView.Unlock();
                }
            }

            return baseTreeNode;
        }

        /// <summary>
        /// Передает управление ноду, для заполнения его данными
        /// </summary>
        /// <param name="node">нод</param>
        public void PopulateNode(INode node)
        {
            // Declared outside the try so that the finally block can expand the chosen node after
            // the tree is unlocked.
            BaseTreeNode populatedNode = null;
            try
            {
                treeView.Lock();

                // получаем все ноды соответствующие данному оригоналу
                List<BaseTreeNode> baseTreeNodes = GetTreeNodes(node);

                // The map list can hold nodes whose TreeView differs, and only the first live node
                // per tree view is selected, even if the model node appears several times in that
                // view.
                List<GTLTreeView> processedTreeView = new List<GTLTreeView>();

                if (baseTreeNodes != null)
                {
                    // The list itself is locked and iterated over a copy, so stale entries can be
                    // removed during the loop.
                    lock (baseTreeNodes)
                    {
                        foreach (BaseTreeNode tn in baseTreeNodes.ToArray())
                        {
                            // A tree node with no TreeView is no longer in a tree and is dropped
                            // from the map here.
                            if (tn.TreeView == null)
                            {
                                baseTreeNodes.Remove(tn);
                                continue;
                            }

                            if (!processedTreeView.Contains(tn.TreeView))
                            {
                                processedTreeView.Add(tn.TreeView);
                                tn.EnsureVisible();
                                // If the model node appears in two tree views, a node is selected
                                // in each, and populatedNode ends up as the last one, so only that
                                // one is expanded.
                                tn.Selected = true;
                                // сохраняем нод для раскрытия
                                populatedNode = tn;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors go to the explorer manager's handler and are not rethrown.
                Common.ExplorerManager.OnProcessException(e);
            }
            finally
            {
                treeView.Unlock();
                
                // Expansion happens after Unlock and only for the last selected node; with no map
                // entry, nothing is expanded.
                if (populatedNode != null)
                {
                    populatedNode.EnsureVisible();
                    populatedNode.Expand();
                }
            }
        }

        /// <summary>
        /// Перезаполняет корневой нод
        /// </summary>
        /// <param name="node">нод</param>
        public void RefillRootNode(INode node)
        {
            try
            {
                // EndNodeListChange is in finally, so the tree leaves the node-list-change state
                // even if refilling throws.
                treeView.BeginNodeListChange();
                
                // The old nodes and both maps are cleared before the new root registers, so later
                // lookups cannot find entries of the removed tree.
                treeView.Nodes.Clear();

                // очищаем карту
                ClearTreeNodesMap();

                // создаем заного корневой нод
                BaseTreeNode baseTreeNode = MainFactory.CreateTreeNode(node);
                // The order is: add to the tree, register in the map, then fill the children, so
                // the root is already in the map when NodeRefill runs.
                treeView.Nodes.Add(baseTreeNode);

                // добавляем в карту
                baseTreeNode.AddToTreeMap(treeView);

                // заполняем его
                baseTreeNode.NodeRefill(node);                
            }
            finally
            {
                treeView.EndNodeListChange();
            }
        }

        /// <summary>
        /// Восстановить ширину колонок
        /// </summary>
        public void RestoreColumnsWidth()
        {
            treeView.RestoreColumnsWidth();
        }
        #endregion

        #region TreeNodeMap
        /// <summary>
        /// Проверяет наличие указанного нода в мапе
        /// </summary>
        /// <param name="node">нод</param>
        /// <returns>true - есть, false - иначе</returns>
        public bool ContainsKey(INode node)
        {
            lock (treeNodesMap)
            {
                return treeNodesMap.ContainsKey(node);
            }
        }

        /// <summary>
        /// Очищает мапу treeNodesMap
        /// </summary>
        public void ClearTreeNodesMap()
        {
            // Both maps are cleared, each under its own lock.
            lock (treeNodesMap)
            {
                treeNodesMap.Clear();
            }

            lock (counterTreeNodesMap)
            {
                counterTreeNodesMap.Clear();
            }
        }

        /// <summary>
        /// Добавляет нод в соответствии к оригинальному ноду
        /// </summary>
        /// <param name="treeNode">нод</param>
        /// <returns>true - первый на ноде, false - иначе</returns>
        public bool AddTreeNodeToMap(BaseTreeNode treeNode)
        {
            // Keys by the model node and returns true when this tree node is the first for it, or
            // false when it joins an existing list. ProcessingTreeNode instances and nodes without
            // a model node are never stored, yet they return true.
            lock (treeNodesMap)
            {
                if (!(treeNode is ProcessingTreeNode) && treeNode.INode != null)
                {
                    List<BaseTreeNode> baseTreeNodes = null;
                    if (treeNodesMap.TryGetValue(treeNode.INode, out baseTreeNodes) && baseTreeNodes != null)
                    {
                        baseTreeNodes.Add(treeNode);
                        return false;
                    }
                    else
                    {
                        baseTreeNodes = new List<BaseTreeNode>();
                        baseTreeNodes.Add(treeNode);
                        treeNodesMap.Add(treeNode.INode, baseTreeNodes);
                        return true;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Удаляет нод в соответствии к оригинальному ноду
        /// </summary>
        /// <param name="treeNode">нод</param>
        public void RemoveTreeNodeFromMap(BaseTreeNode treeNode)
        {
            lock (treeNodesMap)
            {
                List<BaseTreeNode> baseTreeNodes = null;
                // An emptied list is left in the map, so ContainsKey stays true for that model
                // node.
                if (treeNodesMap.TryGetValue(treeNode.INode, out baseTreeNodes) && baseTreeNodes != null)
                {
                    baseTreeNodes.Remove(treeNode);
                }
            }
        }

        /// <summary>
        /// Возвращает список нод соответствующий оригинальному ноду
        /// </summary>
        /// <param name="node">оригинальный нод</param>
        /// <returns>ноды</returns>
        public List<BaseTreeNode> GetTreeNodes(INode node)
        {
            // Returns null when the model node has no entry; otherwise it returns the stored list
            // itself, which callers such as PopulateNode lock before changing it.
            lock (treeNodesMap)
            {
                List<BaseTreeNode> treeNodes = null;
                treeNodesMap.TryGetValue(node, out treeNodes);
                return treeNodes;
            }
        }

        /// <summary>
        /// Возвращает список нод соответствующий оригинальному ноду
        /// </summary>
        /// <param name="node">оригинальный нод</param>
        /// <param name="treeNodes">ноды</param>
        /// <returns>True - есть такой в словаре, false - в противном случае</returns>
        public bool GetTreeNodes(INode node, out List<BaseTreeNode> treeNodes)
        {
            lock (treeNodesMap)
            {
                return treeNodesMap.TryGetValue(node, out treeNodes);
            }
        }

        /// <summary>
        /// Восстановить нод
        /// </summary>
        /// <param name="node">нод</param>
        /// <returns>нод</returns>
        public BaseTreeNode RestoreTreeNode(INode node)
        {
            // Climbs from the given model node through Parent until an ancestor has a tree node in
            // this tree view, then fills the tree back down to the given node.
            BaseTreeNode treeNode = null;
            INode nodeToSearchIn = node;
            // список нодов не входящих в mapcode
            INodeCollection nodeCollecton = new INodeCollection();

            // ищем нод mapcode, в который входит указанный нод
            while (true)
            {
                // The map lock is taken once per step, so it is not held while moving to the
                // parent or while refilling below.
                lock (treeNodesMap)
                {
                    // A null here means the climb passed the top without finding any ancestor
                    // shown in this tree.
                    if (nodeToSearchIn == null)
                        break;

                    List<BaseTreeNode> baseTreeNodes = null;
                    if (treeNodesMap.TryGetValue(nodeToSearchIn, out baseTreeNodes) && baseTreeNodes != null)
                    {
                        lock (baseTreeNodes)
                        {
                            // перебираем все ноды соответствующие нужному ноду
                            foreach (BaseTreeNode tn in baseTreeNodes.ToArray())
                            {
                                if (tn.TreeView == null)
                                {
                                    baseTreeNodes.Remove(tn);
                                    continue;
                                }

                                // Only a node belonging to this control's tree counts; nodes of
                                // other tree views in the same list are skipped.
                                if (tn.TreeView == treeView)
                                {
                                    treeNode = tn;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (treeNode != null || nodeToSearchIn == null)
                {
                    // нашли, или разрыв наследования
                    break;
                }
                else
                {
                    // Inserting at the front keeps the path ordered from top to bottom. Example:
                    // for C under B under A, with only A in this tree, the collection becomes [B,
                    // C] and the search stops at A.
                    nodeCollecton.Insert(0, nodeToSearchIn);
                    nodeToSearchIn = nodeToSearchIn.Parent;
                }
            }

            // Null is returned when neither the node nor any ancestor is shown in this tree.
            if (nodeToSearchIn == null || treeNode == null)
                return null;

            foreach (INode n in nodeCollecton)
            {
                // досоздаем дерево до нужного нода
                bool isSuccessed = false;
                // Each step refills the current tree node from its model node, then looks among
                // its direct children for the next model node on the path, compared by reference.
                // Continuing the example, A is refilled to find B, then B is refilled to find C.
                treeNode.NodeRefill(treeNode.INode);

                foreach (BaseTreeNode child in treeNode.Nodes)
                {
                    if (child.INode == n)
                    {
                        isSuccessed = true;
                        treeNode = child;
                        break;
                    }
                }

                // If no child matches after refill, the walk stops and the deepest node reached is
                // returned, so the result can be an ancestor of the requested node.
                if (!isSuccessed)
                    break;
            }

            return treeNode;
        }

        /// <summary>
        /// Выполняет делегат блокируя доступ к карте нодов этого дерева
        /// </summary>
        /// <param name="del">делегат</param>
        public void TreeNodeLockedAccess(ThreadStart del)
        {
            // C# locks are reentrant, so the delegate may call the other map methods on the same
            // thread, while other threads wait until it returns.
            lock (treeNodesMap)
            {
                del();
            }
        }
        #endregion

        #region Прочее
        /// <summary>
        /// Выделенный нод
        /// </summary>
        public INode SelectedNode
        {
            get
            {
                // Only the first selected node is used; the result is null when nothing is
                // selected or when the selection is not a BaseTreeNode.
                if (treeView.SelectedNodes.Count > 0)
                {
                    BaseTreeNode treeNode = treeView.SelectedNodes[0] as BaseTreeNode;
                    if (treeNode != null)
                        return treeNode.INode;
                }

                return null;
            }
        }

        /// <summary>
        /// Дерево
        /// </summary>
        public GTLTreeView TreeView
        {
            get { return treeView; }
        }
        #endregion

        #region overrided methods
        /// <summary>
        /// Освобождает занятые ресурсы
        /// </summary>
        /// <param name="disposing">освобождать управляемые ресурсы - true, иначе - false</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // When disposing, both maps are cleared, DockPanel is set to null and all three
                // event handlers are removed, so the publishers stop calling into a disposed
                // control.
                ClearTreeNodesMap();
                DockPanel = null;
                Model.MainModel.UpdateCounters -= new UpdateCountersDelegate(MainModel_UpdateCounters);
                Common.Config.ColorOptionsChanged -= new ColorOptionsChangedDelegate(ColorOptions_Changed);
                Common.Config.FontSizeOptionsChanged -= new FontSizeOptionsChangedDelegate(FontSizeOptions_Changed);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Установка цветов
        /// </summary>
        private void ColorOptions_Changed()
        {
            // Invoke is synchronous, so the thread that raised the option change waits until
            // colors are applied on the UI thread.
            if (InvokeRequired)
            {
                Invoke(new ColorOptionsChangedDelegate(Inv_ColorOptions_Changed));
                return;
            }
            Inv_ColorOptions_Changed();
        }
        
        /// <summary>
        /// Установка цветов
        /// </summary>
        private void Inv_ColorOptions_Changed()
        {
            try
            {
                Common.SetCommonColorOptions(this);

                treeView.BackColor = Common.Config.DefaultBackgroundColor;
                if (treeView == null)
                    return;
                // Only map keys that are BaseContainerNode are notified, and because the loop runs
                // over keys, each model node is notified once however many tree nodes show it.
                lock (treeNodesMap)
                {
                    foreach (INode node in treeNodesMap.Keys)
                    {
                        BaseContainerNode cNode = node as BaseContainerNode;
                        if (cNode != null)
                            cNode.OnUpdateColor();
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are passed to the explorer manager's handler and are not rethrown.
                Common.ExplorerManager.OnProcessException(e);
            }
        }

        /// <summary>
        /// Установка шрифтов
        /// </summary>
        private void FontSizeOptions_Changed()
        {
            if (InvokeRequired)
            {
                Invoke(new FontSizeOptionsChangedDelegate(Inv_FontSizeOptions_Changed));
                return;
            }
            Inv_FontSizeOptions_Changed();
        }

        /// <summary>
        /// Установка шрифтов
        /// </summary>
        private void Inv_FontSizeOptions_Changed()
        {
            try
            {
                Common.SetCommonFontSizeOptions(this);
                if (treeView == null)
                    return;
                
                // Fonts are updated per tree node, so every visible copy of a model node gets
                // UpdateFont.
                lock (treeNodesMap)
                {
                    foreach (List<BaseTreeNode> nodes in treeNodesMap.Values)
                    {
                        foreach (BaseTreeNode node in nodes)
                        {
                            node.UpdateFont();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Common.ExplorerManager.OnProcessException(e);
            }
        }
        #endregion
        protected override void OnClosed(EventArgs e)
        {
            // Removes the two configuration handlers when the pane closes; Dispose removes them
            // again, which does nothing further because removing a handler that is not subscribed
            // has no effect.
            Common.Config.ColorOptionsChanged -= new ColorOptionsChangedDelegate(ColorOptions_Changed);
            Common.Config.FontSizeOptionsChanged -= new FontSizeOptionsChangedDelegate(FontSizeOptions_Changed);
            base.OnClosed(e);
        }
    }
}
