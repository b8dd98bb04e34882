/*
 * Hosts an array of pages in one panel and moves between them by index, keeping the title,
 * subtitle and button states in step with the shown page. Each page gets a back-reference to the
 * wizard before the first page is shown. Next and Finish first ask the current page CanLeave and
 * then have it hand over its values through FillData. Subclasses override OnFinish and OnCanceled
 * to keep the wizard open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommanderControlLib.Wizards
{
    /// <summary>
    /// A dialog that shows its pages one after another with Back, Next, Finish and Cancel. Next
    /// and Finish hand the page's values to the wizard first; Finish and Cancel ask OnFinish and
    /// OnCanceled whether the wizard may close.
    /// </summary>
    public class BaseWizard : Form
    {
        private BaseWizardPage[] pages;
        /// <summary>
        /// Holds -1 until the constructor shows page 0, and from then on the index of the page in
        /// the panel.
        /// </summary>
        private int current = -1;
        private Label labelTitle = new Label();
        private Label labelSubtitle = new Label();
        private Panel panelPage = new Panel();
        private Button buttonBack = new Button();
        private Button buttonNext = new Button();
        private Button buttonFinish = new Button();
        private Button buttonCancel = new Button();

        public BaseWizard(BaseWizardPage[] pages)
        {
            this.pages = pages;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(480, 390);
            labelTitle.SetBounds(12, 4, 456, 16);
            labelSubtitle.SetBounds(24, 20, 444, 14);
            labelTitle.Font = new Font(Font, FontStyle.Bold);
            panelPage.SetBounds(6, 36, 468, 300);
            buttonBack.Text = Common.ResourceManager.GetHeader("Wizard.Back");
            buttonNext.Text = Common.ResourceManager.GetHeader("Wizard.Next");
            buttonFinish.Text = Common.ResourceManager.GetHeader("Wizard.Finish");
            buttonCancel.Text = Common.ResourceManager.GetHeader("Cancel");
            buttonBack.SetBounds(150, 352, 75, 23);
            buttonNext.SetBounds(231, 352, 75, 23);
            buttonFinish.SetBounds(312, 352, 75, 23);
            buttonCancel.SetBounds(393, 352, 75, 23);
            buttonBack.Click += new EventHandler(buttonBack_Click);
            buttonNext.Click += new EventHandler(buttonNext_Click);
            buttonFinish.Click += new EventHandler(buttonFinish_Click);
            buttonCancel.Click += new EventHandler(buttonCancel_Click);
            // The back-reference is set on every page before any is shown, so a page can reach the
            // wizard from its first display.
            foreach (BaseWizardPage page in pages)
                page.wizard = this;
            Controls.AddRange(new Control[] { labelTitle, labelSubtitle, panelPage, buttonBack, buttonNext, buttonFinish, buttonCancel });
            ShowPage(0);
        }

        /// <summary>
        /// Whether the wizard may close when the user cancels.
        /// </summary>
        public virtual bool OnCanceled()
        {
            return true;
        }

        /// <summary>
        /// Whether the wizard may close when the user finishes.
        /// </summary>
        public virtual bool OnFinish()
        {
            return true;
        }

        private void ShowPage(int index)
        {
            // An index outside the array is ignored, so the current index and the shown page stay
            // as they were.
            if (index < 0 || index >= pages.Length)
                return;
            current = index;
            // Only the shown page sits in the panel. The other pages stay in the pages array with
            // what was typed into them.
            panelPage.Controls.Clear();
            pages[index].Dock = DockStyle.Fill;
            panelPage.Controls.Add(pages[index]);
            labelTitle.Text = pages[index].Title;
            labelSubtitle.Text = pages[index].Subtitle;
            // Back is off on the first page and Next on the last; nothing here disables Finish or
            // Cancel, so Finish works from any page. With three pages, index 2 enables Back and
            // disables Next.
            buttonBack.Enabled = index > 0;
            buttonNext.Enabled = index < pages.Length - 1;
        }

        protected void buttonBack_Click(object sender, EventArgs e)
        {
            // Going back runs neither CanLeave nor FillData, so values on the page being left are
            // not handed over.
            ShowPage(current - 1);
        }

        protected void buttonNext_Click(object sender, EventArgs e)
        {
            if (!pages[current].CanLeave())
                return;
            pages[current].FillData(this);
            ShowPage(current + 1);
        }

        private void buttonFinish_Click(object sender, EventArgs e)
        {
            if (!pages[current].CanLeave())
                return;
            // Only the page showing at Finish hands over its values now; a page never left by Next
            // has not called FillData.
            pages[current].FillData(this);
            // When OnFinish returns false the wizard stays open on the same page.
            if (OnFinish())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            if (OnCanceled())
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }
    }
}
