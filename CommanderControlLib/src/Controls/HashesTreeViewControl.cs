/*
 * A tree-view window for the case's hash sets. Its constructor only sets the tab caption from
 * resources, the md5 icon and the shared form options.
 */
using System;

namespace CommanderControlLib.Controls
{
	/// <summary>
	/// Дерево наборов хешей кейса
	/// </summary>
    public class HashesTreeViewControl : BaseTreeViewControl
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public HashesTreeViewControl()
            : base()
        {
            TabText = Common.ResourceManager.GetHeaderExt("HashesTreeView.Title");
            Icon = Common.ImageKeeper.GetIcon("md5");
            Common.SetCommonFormOptions(this);
        }
    }
}
