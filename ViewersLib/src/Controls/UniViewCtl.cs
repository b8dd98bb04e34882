/*
 * Hosts one viewer at a time, created by a factory from a ViewerType, and relays that viewer's
 * load events as its own. ShowData tears down the current viewer (close file, unsubscribe,
 * dispose), creates the new one, docks it hidden, wires its events and starts loading. The viewer
 * becomes visible when it reports completion. A status panel holding a WaitControl shows progress
 * while loading and shows messages when creation or loading fails. Viewer events may arrive off
 * the UI thread, so the start, completion and error handlers marshal onto it with Invoke.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

using ViewersLib.Generic;
using ViewersLib.Controls.HtmlCtl;

namespace ViewersLib.Controls {
	public partial class UniViewCtl : UserControl {
		/// <summary>
		/// Конструктор элемента управления просмотра связанного файла.
		/// </summary>
		public UniViewCtl( IGuiManager guiManager ) {
			this.guiManager = guiManager;
			InitializeComponent();

			panelStatus.SuspendLayout();
			// The wait control stays inside the status panel, and its visibility is governed by
			// showing and hiding the panel.
			panelStatus.Controls.Add( waitControl );
			waitControl.Visible = true;
		}
		public UniViewCtl():this( new DefaultGuiManager() ) {
		}

		#region Public methods

		/// <summary>
		/// The encoding reaches only the HTML viewer. When the factory returns no viewer, nothing
		/// is loaded and the status panel shows the can't-create message instead.
		/// </summary>
		public void ShowData( Stream inputStream, ViewerType viewType, Encoding encoding, object callerContext ) {
			CreateInternalControl( viewType );

			HTMLControl html = internalControl as HTMLControl;
			if ( html != null )
				html.Encoding = encoding;

			if ( internalControl != null )
				internalControl.LoadFile( inputStream, callerContext );
		}
		public void ShowData( Stream inputStream, ViewerType viewType, Encoding encoding ) {
			ShowData( inputStream, viewType, encoding, null );
		}
		public void ShowData( Stream inputStream, ViewerType viewType, object callerContext ) {
			ShowData( inputStream, viewType, null, callerContext );
		}
		public void ShowData( Stream inputStream, ViewerType viewType ) {
			ShowData( inputStream, viewType, null, null );
		}

		// Clear content.
		public void Clear() {
			AbortReadingAsync();
			WaitControl_StopWait();

			// Clear raises the before-change event and removes the viewer but raises no
			// after-change event. InternalViewerType then reports None.
			RaiseBeforeInternalViewerChanged( this, internalControl, internalViewerType );
			BeforeInternalControlChanged();
		}

		public void AbortReadingAsync() {
			if ( internalControl != null ) {
				internalControl.AbortReadingAsync();
			}
		}

		#endregion

		#region Private Methods

		private void CreateInternalControl ( ViewerType viewType ) {
			// Subscribers receive the outgoing viewer before it is closed and disposed. The after
			// event fires on both branches, with null and None when creation fails.
			RaiseBeforeInternalViewerChanged( this, internalControl, internalViewerType );
			BeforeInternalControlChanged();

			internalControl = ViewFactory.CreateView( viewType );
			if ( internalControl != null ) {
				internalViewerType = viewType;
				AfterInternalControlChanged();
				RaiseAfterInternalViewerChanged( this, internalControl, internalViewerType );
			}
			else {
				internalViewerType = ViewerType.None;
				WaitControl_ShowState( guiManager.GetString( "UniViewCtl.Status.CantCreate" ) );
				RaiseAfterInternalViewerChanged( this, null, ViewerType.None );
			}
		}

		private void BeforeInternalControlChanged () {
			Control htmlCtl = internalControl as Control;

			WaitControl_HideState();
			if ( htmlCtl != null ) {
				htmlCtl.Visible = false;
				Controls.Remove( htmlCtl );
			}

			if ( internalControl != null ) {
				try {
					// Closing, unsubscribing and disposing share one try, so a failure skips the
					// remaining steps and is reported through LoadFileError. The reference is
					// cleared either way.
					internalControl.CloseFile();

					internalControl.LoadFileProperties -= internalControl_LoadFileProperties;
					internalControl.LoadFileCompleted -= internalControl_LoadFileCompleted;
					internalControl.LoadFileStarted -= internalControl_LoadFileStarted;
					internalControl.LoadFileError -= internalControl_LoadFileError;

					internalControl.Dispose();
				}
				catch ( Exception e ) {
					RaiseLoadFileError( this, internalControl, e );
				}
				internalControl = null;
			}
		}
		private void AfterInternalControlChanged() {
			Control htmlCtl = internalControl as Control;

			if ( htmlCtl != null ) {
				// CreateControl creates the handle now. The viewer is added hidden and becomes
				// visible only when it reports a completed load.
				htmlCtl.CreateControl();
				htmlCtl.Visible = false;
				labDef.Visible = false;
				SuspendLayout();
				Controls.Add( htmlCtl );
				htmlCtl.Dock = DockStyle.Fill;
				ResumeLayout();
				BorderStyle = BorderStyle.None;
			} else {
				// A viewer that is not a Control leaves the placeholder label visible inside a
				// bordered frame.
				BorderStyle = BorderStyle.FixedSingle;
				labDef.Visible = true;
			}

			internalControl.LoadFileCompleted += new IViewerLoadFileCompletedDelegate( internalControl_LoadFileCompleted );
			internalControl.LoadFileStarted += new IViewerLoadFileStartedDelegate( internalControl_LoadFileStarted );
			internalControl.LoadFileError += new IViewerLoadFileErrorDelegate( internalControl_LoadFileError );
			internalControl.LoadFileProperties += new IViewerLoadFilePropertiesDelegate( internalControl_LoadFileProperties );
		}

		private void WaitControl_ShowState(string state)
		{
			panelStatus.Visible = true;
			waitControl.ShowStatus(state);
		}
		private void WaitControl_HideState()
		{
			panelStatus.Visible = false;
		}

		private void WaitControl_StartWait()
		{
			panelStatus.Visible = true;
			waitControl.StartWait();
		}
		private void WaitControl_StopWait()
		{
			waitControl.StopWait();
			panelStatus.Visible = false;
		}

		private void UniViewCtl_Resize(object sender, EventArgs e)
		{
			try
			{
				// Centers the placeholder label; for example, width 260 and label width 86 give
				// Left 87.
				labDef.Left = (Width - labDef.Width) / 2;
				labDef.Top = (Height - labDef.Height) / 2;
			}
			catch ( Exception )
			{
			}
}

		#endregion

		#region Properties
		public ViewerType InternalViewerType {
			get {
				// Returns None whenever no viewer is held, even though Clear does not reset the
				// stored type.
				if ( internalControl != null )
					return internalViewerType;
				else
					return ViewerType.None;
			}
		}
		#endregion

		#region Event Handling
		private void internalControl_LoadFileStarted(IViewer sender)
		{
			if (InvokeRequired)
			{
				// Invoke blocks the viewer's thread until the UI thread has run the handler.
				Invoke(new IViewerLoadFileStartedDelegate(Inv_internalControl_LoadFileStarted), new object[] { sender });
			}
			else
			{
				Inv_internalControl_LoadFileStarted(sender);
			}
		}
		private void Inv_internalControl_LoadFileStarted(IViewer sender)
		{
			// Exceptions from the status update or from subscribers are traced and not passed back
			// into the viewer.
			try
			{
				WaitControl_StartWait();
				RaiseLoadFileStarted(this, sender);
			}
			catch ( Exception e )
			{
				System.Diagnostics.Trace.WriteLine(e);
			}
		}

		private void internalControl_LoadFileCompleted(IViewer sender)
		{
			if (InvokeRequired)
			{
				Invoke(new IViewerLoadFileCompletedDelegate(Inv_internalControl_LoadFileCompleted), new object[] { sender });
			}
			else
			{
				Inv_internalControl_LoadFileCompleted(sender);
			}
		}
		private void Inv_internalControl_LoadFileCompleted(IViewer sender)
		{
			try
			{
				WaitControl_StopWait();
				Control htmlCtl = internalControl as Control;

				if ( htmlCtl != null )
					htmlCtl.Visible = true;
				RaiseLoadFileCompleted(this, sender);
			}
			catch ( Exception e )
			{
				System.Diagnostics.Trace.WriteLine(e);
			}
		}

		private void internalControl_LoadFileError(IViewer sender, Exception e)
		{
			if (InvokeRequired)
			{
				Invoke(new IViewerLoadFileErrorDelegate(Inv_internalControl_LoadFileError), new object[] { sender, e });
			}
			else
			{
				Inv_internalControl_LoadFileError(sender, e);
			}
		}
		private void Inv_internalControl_LoadFileError(IViewer sender, Exception e) {
			try
			{
				WaitControl_StopWait();
				WaitControl_ShowState("Can't open file");
				RaiseLoadFileError(this, sender, e);
			}
			catch ( Exception ex )
			{
				System.Diagnostics.Trace.WriteLine(ex);
			}
		}

		private void internalControl_LoadFileProperties(IViewer sender, FilePropertiesEventArgs e ) {
			// Properties are forwarded on whatever thread the viewer raises them.
			RaiseLoadFileProperties( this, sender, e );
		}
		#endregion

		#region Variables
		private IViewer internalControl = null;
		private ViewerType internalViewerType = ViewerType.None;
		private IGuiManager guiManager = null;
		private WaitControl waitControl = new WaitControl();
		#endregion
	}

}
