/*
 * Page type exposing five parameterless events, each raised by its matching virtual On method with
 * empty EventArgs.
 */
using System;

namespace TarpanNET.Controls.PropertyTree
{
	public class PropertyPage:PropertyPageBase
	{

		public event EventHandler EnterPage, LeavePage, ApplyClick, OKClick, CancelClick;

		private void InitializeComponent()
		{
			this.Name = "PropertyPage";
		}

		public PropertyPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Unlike the default constructor, this skips InitializeComponent, so Name comes only from
		/// the base constructor.
		/// </summary>
		public PropertyPage(string Name):base(Name){}

		public PropertyPage(string Name, string ParentPath):base(Name, ParentPath){}

		public virtual void OnEnterPage()
		{
			// Nothing is raised when no handler is attached; an override that skips the base call
			// silences EnterPage.
			if (EnterPage!=null) EnterPage(this, new EventArgs());
		}

		public virtual void OnLeavePage()
		{
			if (LeavePage!=null) LeavePage(this, new EventArgs());
		}

		public virtual void OnApplyClick()
		{
			if (ApplyClick!=null) ApplyClick(this, new EventArgs());
		}

		public virtual void OnOKClick()
		{
			if (OKClick!=null) OKClick(this, new EventArgs());
		}

		public virtual void OnCancelClick()
		{
			if (CancelClick!=null) CancelClick(this, new EventArgs());
		}
	}
}
