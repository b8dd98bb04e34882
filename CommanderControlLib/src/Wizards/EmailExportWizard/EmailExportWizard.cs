using System.Collections.Generic;

using LanneTra.NodesLogic;
using LanneTra.Tasks.Helpers;

namespace CommanderControlLib.Wizards.EmailExportWizard
{
    /// <summary>
    /// Wizard that exports the messages of NEMX storages: the source page chooses the storages,
    /// the output format and, optionally, the filters the messages must match.
    /// </summary>
    public class EmailExportWizard : BaseWizard
    {
        private List<StorageNode> selectedNodes = new List<StorageNode>();
        private ExportOutputFormat outputFormat;
        private bool exportSubFolder;
        private bool recursive;
        private SearchInfo searchInfo;

        /// <summary>
        /// Throws when sourceNodes is empty.
        /// </summary>
        public EmailExportWizard(INodeCollection sourceNodes)
            : base(new BaseWizardPage[] { new SourcePage(sourceNodes) })
        {
            Text = Common.ResourceManager.GetHeader("EmailExportWizard.Title");
            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// The storages to export, as chosen in the browse form.
        /// </summary>
        public List<StorageNode> SelectedNodes
        {
            get { return selectedNodes; }
        }

        public void SetOutputFormat(ExportOutputFormat format)
        {
            outputFormat = format;
        }

        /// <summary>
        /// Whether the sub folders of the chosen storages are exported too.
        /// </summary>
        public bool ExportSubFolder
        {
            get { return exportSubFolder; }
            set { exportSubFolder = value; }
        }

        /// <summary>
        /// The Recursive choice last confirmed in the browse form.
        /// </summary>
        public bool Recursive
        {
            get { return recursive; }
            set { recursive = value; }
        }

        /// <summary>
        /// The filters the messages must match; null exports every message.
        /// </summary>
        public SearchInfo SearchInfo
        {
            get { return searchInfo; }
            set { searchInfo = value; }
        }
    }
}
