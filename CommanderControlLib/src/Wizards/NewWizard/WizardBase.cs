using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CommanderControlLib.Wizards.NewWizard
{
    /// <summary>
    /// A dialog that shows the pages given to AddPages one after another, under a header with the
    /// page's title and text, with Help, Back, Next, Finish and Cancel. Next and Finish stay on a
    /// page whose ValidatePage refuses, else hand the page's values on first; Finish and Cancel ask
    /// OnFinish and OnCanceled whether to close. Back and Next pass over the pages that are not active.
    /// </summary>
    public class WizardBase : Form
    {
        protected List<BasePage> pages = new List<BasePage>();
        private int current = -1;
        private Label labelTitle = new Label();
        private Label labelText = new Label();
        private Panel panelPage = new Panel();
        private Button buttonHelp = new Button();
        private Button buttonBack = new Button();
        private Button buttonNext = new Button();
        private Button buttonFinish = new Button();
        private Button buttonCancel = new Button();

        public WizardBase()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(520, 440);
            labelTitle.SetBounds(12, 8, 496, 20);
            labelTitle.Font = new Font(Font, FontStyle.Bold);
            labelText.SetBounds(24, 30, 484, 30);
            panelPage.SetBounds(6, 64, 508, 332);
            buttonHelp.Text = Common.ResourceManager.GetHeader("Help");
            buttonBack.Text = Common.ResourceManager.GetHeader("Wizard.Back");
            buttonNext.Text = Common.ResourceManager.GetHeader("Wizard.Next");
            buttonFinish.Text = Common.ResourceManager.GetHeader("Wizard.Finish");
            buttonCancel.Text = Common.ResourceManager.GetHeader("Cancel");
            buttonHelp.SetBounds(12, 406, 75, 23);
            buttonBack.SetBounds(190, 406, 75, 23);
            buttonNext.SetBounds(271, 406, 75, 23);
            buttonFinish.SetBounds(352, 406, 75, 23);
            buttonCancel.SetBounds(433, 406, 75, 23);
            buttonHelp.Click += delegate { ShowHelp(); };
            buttonBack.Click += delegate { OnPageChange(PreviousActive(current)); };
            buttonNext.Click += delegate { Next(); };
            buttonFinish.Click += delegate { Finish(); };
            buttonCancel.Click += delegate
            {
                if (OnCanceled())
                {
                    DialogResult = DialogResult.Cancel;
                    Close();
                }
            };
            Controls.AddRange(new Control[] { labelTitle, labelText, panelPage, buttonHelp, buttonBack, buttonNext, buttonFinish, buttonCancel });
        }

        /// <summary>
        /// Appends the pages in the order shown and shows the first one.
        /// </summary>
        protected void AddPages(params BasePage[] newPages)
        {
            pages.AddRange(newPages);
            foreach (BasePage page in newPages)
                page.wizard = this;
            if (current < 0)
                OnPageChange(0);
        }

        /// <summary>
        /// Shows the page at index, if there is one.
        /// </summary>
        protected void OnPageChange(int index)
        {
            if (index < 0 || index >= pages.Count)
                return;
            current = index;
            panelPage.Controls.Clear();
            pages[index].Dock = DockStyle.Fill;
            panelPage.Controls.Add(pages[index]);
            labelTitle.Text = pages[index].HeaderTitle;
            labelText.Text = pages[index].HeaderText;
            buttonBack.Enabled = PreviousActive(index) >= 0;
            buttonNext.Enabled = NextActive(index) >= 0;
        }

        /// <summary>
        /// Brings the buttons in line with the pages that are active now.
        /// </summary>
        public void RefreshPages()
        {
            if (current >= 0)
                OnPageChange(current);
        }

        /// <summary>
        /// The first active page after index, or -1.
        /// </summary>
        private int NextActive(int index)
        {
            for (int i = index + 1; i < pages.Count; i++)
                if (pages[i].Active)
                    return i;
            return -1;
        }

        /// <summary>
        /// The last active page before index, or -1.
        /// </summary>
        private int PreviousActive(int index)
        {
            for (int i = index - 1; i >= 0; i--)
                if (pages[i].Active)
                    return i;
            return -1;
        }

        /// <summary>
        /// The page shown.
        /// </summary>
        public int CurrentPage
        {
            get { return current; }
        }

        protected void Next()
        {
            if (!pages[current].ValidatePage())
                return;
            pages[current].FillData();
            OnPageChange(NextActive(current));
        }

        private void Finish()
        {
            if (!pages[current].ValidatePage())
                return;
            pages[current].FillData();
            if (OnFinish())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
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

        protected virtual void ShowHelp()
        {
        }
    }
}
