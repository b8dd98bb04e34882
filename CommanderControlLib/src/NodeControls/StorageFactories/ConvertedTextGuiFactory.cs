/*
 * Storage GUI factory whose select processor offers the Text viewer as well as the viewers the
 * base storage processor returns. All factories of this type share one static processor.
 */
using System.Collections.Generic;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.Views;
using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.SelectProcessors;
using UtilsLib;

namespace CommanderControlLib.NodeControls.StorageFactories
{   
    public class ConvertedTextSelectProcessor : StorageSelectProcessor
    {
        public override List<SelectViewer> GetSelectViewers(INode node)
        {
            List<SelectViewer> retval = base.GetSelectViewers(node);
            // Text goes after the base viewers, and the list is not checked for an existing Text
            // entry.
            retval.Add(SelectViewer.Text);

            return retval;
        }
    }

    public class ConvertedTextGuiFactory : StorageGuiFactory
    {
        private static ConvertedTextSelectProcessor selectProcessor = new ConvertedTextSelectProcessor();

        public override ISelectProcessor GetSelectProcessor()
        {
            return selectProcessor;
        }
    }
}
