using System;
using WeifenLuo.WinFormsUI.Docking;

namespace CommanderControlLib.Controls
{
    /// <summary>
    /// Dockable pane of the Wetstone hash and search results.
    /// </summary>
    public class WetstoneControl : DockContent
    {
        public WetstoneControl()
        {
            TabText = Common.ResourceManager.GetHeaderExt("Wetstone.Title");
            Icon = Common.ImageKeeper.GetIcon("storage_wetstone");
            Common.SetCommonFormOptions(this);
        }
    }
}
