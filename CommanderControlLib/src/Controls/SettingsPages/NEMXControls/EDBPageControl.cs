using System;
using System.Windows.Forms;

namespace CommanderControlLib.Controls.SettingsPages.NEMXControls
{
    /// <summary>
    /// EDB контроль страницы
    /// </summary>
    public partial class EDBPageControl : UserControl
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public EDBPageControl()
        {
            // The constructor only does layout; resource captions and the initial enabled state
            // follow.
            InitializeComponent();

            Common.GetHeaderFromResources("NEMXPage.", new Control[] {
                checkBoxEDBSkipPages, checkBoxEDBCheckLogicalStructure,
                checkBoxEDBIgnoreSignature, checkBoxEDBMessLimit
            });

            // CheckedChanged fires only on a change, so the limit box is synced once here to the
            // starting checkbox state.
            nudEDBMessLimit.Enabled = checkBoxEDBMessLimit.Checked;
        }

        // =======================================================================
        #region // Control Events:

        private void checkBoxEDBMessLimit_CheckedChanged( object sender, EventArgs e )
        {
            // The message limit can be edited only while its checkbox is checked.
            nudEDBMessLimit.Enabled = checkBoxEDBMessLimit.Checked;
        }

        #endregion

    }
}
