/*
 * Shows the type tree of the active case: switching case clears the tree and adds the case's types
 * root, which is filled with its children and selected at once.
 */
using System;
using System.Windows.Forms;
using CommanderControlLib.NodeControls.TreeControls;
using LanneTra.NodesLogic;
using LanneTra.Model;

namespace CommanderControlLib.Controls
{
	/// <summary>
	/// Дерево типов
	/// </summary>
    public class TypesTreeViewControl : BaseTreeViewControl
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public TypesTreeViewControl()
            : base()
		{
            TabText = Common.ResourceManager.GetHeaderExt("TypesTreeView.Title");
            Icon = Common.ImageKeeper.GetIcon("types");
            Common.SetCommonFormOptions(this);            
        }        

        #region методы Model
        /// <summary>
        /// Добавляет корневой нод
        /// </summary>
        /// <param name="node">нод</param>
        /// <param name="withSelect">выделять - true, иначе - false</param>
        /// <returns>корневой нод</returns>
        public override BaseTreeNode AddRootNode(INode node, bool withSelect)
        {
            // The base call adds and registers the root and selects it when asked or when the tree
            // was empty. The root is then filled and cast to ContainerTreeNode, so the factory
            // must return that type for this node or the cast throws.
            BaseTreeNode baseTreeNode = base.AddRootNode(node, withSelect);

            // заполняем его
            baseTreeNode.NodeRefill(node);

            ContainerTreeNode typesRootTreeNode = (ContainerTreeNode)baseTreeNode;

            // OnSelect is called directly after filling, so selection handling sees the populated
            // root.
            typesRootTreeNode.OnSelect(this);

            return baseTreeNode;
        }

        /// <summary>
        /// Переключение активного кейса
        /// </summary>
        /// <param name="_case">активный кейс</param>
        public void ActiveCaseChanged(Case _case)
        {
            try
            {
                // корректируем дерево
                treeView.Nodes.Clear();
                
                // With no active case the tree stays empty; otherwise the new root is always
                // selected.
                if (_case != null)
                {
                    // только корневой нод
                    AddRootNode(_case.TypesRootNode, true);
                }

                RestoreColumnsWidth();
            }
            catch (Exception e)
            {
                Common.ExplorerManager.OnProcessException(e);
            }
        }
        #endregion
    }
}
