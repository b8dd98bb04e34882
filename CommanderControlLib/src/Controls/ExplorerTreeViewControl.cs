using System;

namespace CommanderControlLib.Controls
{
	/// <summary>
	/// Дерево кейса: точки монтирования и их содержимое
	/// </summary>
    public class ExplorerTreeViewControl : BaseTreeViewControl
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public ExplorerTreeViewControl()
            : base()
        {
            TabText = Common.ResourceManager.GetHeaderExt("ExplorerTreeView.Title");
            Icon = Common.ImageKeeper.GetIcon("case");
            Common.SetCommonFormOptions(this);
        }
    }
}
