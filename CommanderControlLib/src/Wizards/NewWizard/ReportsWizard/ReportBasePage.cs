using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LanneTra.Reports;

namespace CommanderControlLib.Wizards.NewWizard.ReportsWizard
{
	/// <summary>
	/// A page of the reports wizard: it reads the saved options from the wizard, and the wizard
	/// switches it on or off by the evidence of the case and the report type. An inactive page
	/// is passed over and its controls are greyed.
	/// </summary>
	public class ReportBasePage : BasePage
	{
		private ReportsWizard ownWizard;

		public ReportBasePage()
		{
			BackColor = SystemColors.Window;
			Size = new Size(420, 323);
		}

		/// <summary>
		/// The reports wizard the page belongs to.
		/// </summary>
		protected ReportsWizard reportWizard
		{
			get { return ownWizard != null ? ownWizard : wizard as ReportsWizard; }
			set { ownWizard = value; }
		}

		/// <summary>
		/// Shows the page or passes it over, its controls following.
		/// </summary>
		public virtual void SetActiveStatus(bool active)
		{
			this.active = active;
			SetControlEnabling(active);
		}

		/// <summary>
		/// Greys or enables every control of the page.
		/// </summary>
		public void SetControlEnabling(bool enabled)
		{
			foreach (Control c in Controls)
				c.Enabled = enabled;
		}

		#region Building the page
		/// <summary>
		/// A label at the top given, its text from the resources under the name given.
		/// </summary>
		protected Label AddLabel(string header, int top)
		{
			Label label = new Label();
			label.Text = Common.ResourceManager.GetHeader(header);
			label.SetBounds(8, top, 404, 18);
			Controls.Add(label);
			return label;
		}

		/// <summary>
		/// A check box at the top given, its text from the resources under the name given.
		/// </summary>
		protected CheckBox AddCheckBox(string header, int top)
		{
			CheckBox checkBox = new CheckBox();
			checkBox.Text = Common.ResourceManager.GetHeader(header);
			checkBox.SetBounds(8, top, 404, 20);
			Controls.Add(checkBox);
			return checkBox;
		}

		/// <summary>
		/// Three radio buttons, one under the other from the top given, for including all the
		/// evidence, only the checked evidence or none; the checked one is chosen first.
		/// </summary>
		protected RadioButton[] AddIncludingButtons(string prefix, int top)
		{
			Panel panel = new Panel();
			panel.SetBounds(8, top, 404, 66);
			RadioButton[] buttons = new RadioButton[] { new RadioButton(), new RadioButton(), new RadioButton() };
			string[] names = new string[] { "radioButtonIncludeAll", "radioButtonIncludeChecked", "radioButtonDontInclude" };
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].Name = names[i];
				buttons[i].Text = Common.ResourceManager.GetHeader(prefix + names[i]);
				buttons[i].SetBounds(0, i * 22, 404, 20);
				panel.Controls.Add(buttons[i]);
			}
			buttons[1].Checked = true;
			Controls.Add(panel);
			return buttons;
		}

		/// <summary>
		/// All, Checked or No, by the button chosen of those AddIncludingButtons made.
		/// </summary>
		protected static Including GetIncluding(RadioButton[] buttons)
		{
			if (buttons[0].Checked)
				return Including.All;
			if (buttons[1].Checked)
				return Including.Checked;
			return Including.No;
		}

		protected static void SetIncluding(RadioButton[] buttons, Including including)
		{
			buttons[including == Including.All ? 0 : including == Including.Checked ? 1 : 2].Checked = true;
		}

		/// <summary>
		/// A list of properties to tick, named by the resource texts the reports look for, all
		/// ticked first.
		/// </summary>
		protected CheckedListBox AddPropertiesList(int top, int height, params string[] headers)
		{
			CheckedListBox list = new CheckedListBox();
			list.CheckOnClick = true;
			list.SetBounds(8, top, 404, height);
			foreach (string header in headers)
				list.Items.Add(Common.ResourceManager.GetHeader(header), true);
			Controls.Add(list);
			return list;
		}

		/// <summary>
		/// The properties ticked, in the order listed.
		/// </summary>
		protected static List<string> CheckedProperties(CheckedListBox list)
		{
			List<string> result = new List<string>();
			foreach (object item in list.CheckedItems)
				result.Add((string)item);
			return result;
		}

		/// <summary>
		/// Ticks just the properties saved.
		/// </summary>
		protected static void CheckProperties(CheckedListBox list, List<string> saved)
		{
			for (int i = 0; i < list.Items.Count; i++)
				list.SetItemChecked(i, saved.Contains((string)list.Items[i]));
		}
		#endregion
	}
}
