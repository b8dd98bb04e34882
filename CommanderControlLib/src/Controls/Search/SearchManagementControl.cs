/*
 * User control with the search buttons: it turns clicks into ButtonPressed events and keeps the
 * buttons in step with a search processor's task state. SetSearchProcessor subscribes to the
 * processor's events after dropping the handlers of any previous one. Each event ends in an Invoke
 * onto the UI thread, where the task's state is looked up in the task pool.
 * SetButtonsState(TaskState) then sets enabled flags and captions and raises
 * SearchProcessorStateChanged. The pause button's Tag records whether it currently means Pause or
 * Resume, and btn_Click reads it back.
 */
using System;
using System.Windows.Forms;

namespace CommanderControlLib.Controls.Search
{
	using LanneTra.Tasks.Helpers;
	using LanneTra.Tasks;
	using LanneTra.Model;

	public partial class SearchManagementControl : UserControl
	{
		#region PublicEvents
		/// <summary>
		/// Raised for every button except Help, which opens the help file directly.
		/// </summary>
		public event EventHandler<ButtonPressedEventArgs> ButtonPressed;
		/// <summary>
		/// Raised at the end of every SetButtonsState(TaskState) call, carrying the state just
		/// applied.
		/// </summary>
		public event EventHandler<TaskStateEventArgs> SearchProcessorStateChanged;
		#endregion

		/// <summary>
		/// Processor whose events are subscribed, or null. SetButtonsState(TaskState) reads its
		/// BaseNode, so a processor must be set before that method is called.
		/// </summary>
		private ISearchProcessor searchProcessor;

		#region PublicTypes

		public class ButtonPressedEventArgs : EventArgs
		{
			private ButtonType buttonType;

			public ButtonPressedEventArgs( ButtonType buttonType )
			{
				this.buttonType = buttonType;
			}

			public ButtonType ButtonType
			{
				get
				{
					return buttonType;
				}
			}
		}

		public class TaskStateEventArgs : EventArgs
		{
			private TaskState taskState;

			public TaskStateEventArgs( TaskState taskState )
			{
				this.taskState = taskState;
			}

			public TaskState TaskState
			{
				get
				{
					return taskState;
				}
			}
		}
		/// <summary>
		/// Pause and Resume share one button and are told apart by that button's Tag.
		/// </summary>
		public enum ButtonType
		{
			Start = 0,
			Stop,
			Pause,
			Resume,
			Browse,
			Reset,
			Default
		}
		#endregion

		public SearchManagementControl()
		{
			InitializeComponent();
			InitControls();
		}

		private void InitControls()
		{
			// btn_Click unboxes this Tag as a ButtonType, so it must be set before the first
			// click.
			btnPause.Tag = ButtonType.Pause;

			btnStart.Text = Common.ResourceManager.GetHeader( "SearchControl.buttonStart" );
			btnPause.Text = Common.ResourceManager.GetHeader( "SearchControl.buttonPause" );
			btnStop.Text = Common.ResourceManager.GetHeader( "SearchControl.buttonStop" );
			btnBrowse.Text = Common.ResourceManager.GetHeader( "SearchControl.buttonBrowse" );
			btnHelp.Text = Common.ResourceManager.GetHeader( "SearchControl.buttonHelp" );
			btnReset.Text = Common.ResourceManager.GetHeader( "SearchControl.buttonReset" );
			btnSetDefault.Text = Common.ResourceManager.GetHeader( "SearchControl.buttonSetDefault" );

			// All seven buttons share one handler, which tells them apart by sender.
			btnStart.Click += new EventHandler( btn_Click );
			btnPause.Click += new EventHandler( btn_Click );
			btnStop.Click += new EventHandler( btn_Click );
			btnBrowse.Click += new EventHandler( btn_Click );
			btnHelp.Click += new EventHandler( btn_Click );
			btnReset.Click += new EventHandler( btn_Click );
			btnSetDefault.Click += new EventHandler( btn_Click );
		}

		public void SetSearchProcessor( ISearchProcessor searchProcessor )
		{
			// Удаляем обработчики старого процессора (если таковой имеется)
			if( this.searchProcessor != null )
				ClearSearchProcessor();
			// Устанавливаем новый процессор и добавляем обработчики
			this.searchProcessor = searchProcessor;
			if( this.searchProcessor != null )
			{
				this.searchProcessor.SearchUserMessage += new SearchUserMessageDelegate( searchProcessor_SearchUserMessage );
				this.searchProcessor.PausedOnResultsLimit += new SearchProcessorDelegate( searchProcessor_PausedOnResultsLimit );
				this.searchProcessor.ResumedOnResultsLimit += new SearchProcessorDelegate( searchProcessor_ResumedOnResultsLimit );
				this.searchProcessor.Restarted += new SearchProcessorDelegate( searchProcessor_Restarted );
				this.searchProcessor.StateChanged += new SearchProcessorFlagDelegate( searchProcessor_StateChanged );
				// Start gets the SearchNext caption when the processor has already reached its
				// results limit.
				if( this.searchProcessor.MaxResultsCounterReached )
				{
					btnStart.Text = Common.ResourceManager.GetHeader( "SearchControl.SearchNext" );
				}
				else
				{
					btnStart.Text = Common.ResourceManager.GetHeader( "SearchControl.buttonStart" );
				}
			}
			// Refreshes the buttons at once; with a null processor this does nothing.
			SetButtonsState( this.searchProcessor );
		}

		private void ClearSearchProcessor()
		{
			if( searchProcessor != null )
			{
				// Removal works with new delegate instances because delegates compare equal by
				// target and method.
				searchProcessor.SearchUserMessage -= new SearchUserMessageDelegate( searchProcessor_SearchUserMessage );
				searchProcessor.PausedOnResultsLimit -= new SearchProcessorDelegate( searchProcessor_PausedOnResultsLimit );
				searchProcessor.ResumedOnResultsLimit -= new SearchProcessorDelegate( searchProcessor_ResumedOnResultsLimit );
				searchProcessor.Restarted -= new SearchProcessorDelegate( searchProcessor_Restarted );
				searchProcessor.StateChanged -= new SearchProcessorFlagDelegate( searchProcessor_StateChanged );
			}
			searchProcessor = null;
		}

		#region SearchProcessorMethods

		private void searchProcessor_SearchUserMessage( string message )
		{
			// Processor events may arrive on another thread, so the work is marshalled with
			// Invoke, which blocks the caller until the UI thread has run it.
			this.Invoke( new SearchUserMessageDelegate( Inv_searchProcessor_SearchUserMessage ), new object[] { message } );
		}

		private void Inv_searchProcessor_SearchUserMessage( string message )
		{
			// Exceptions go to the shared handler instead of propagating back through Invoke to
			// the processor.
			try
			{
				MessageBox.Show( this, message,
					LanneTra.Model.Model.MainModel.ResourceManager.GetHeader( "Warning" ), MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
			}
			catch( Exception ex )
			{
				Common.ExplorerManager.OnProcessException( ex);
			}
		}

		private void searchProcessor_ResumedOnResultsLimit( ISearchProcessor searchProcessor )
		{
			this.Invoke( new SearchProcessorDelegate( Inv_searchProcessor_ResumedOnResultsLimit ), new object[] { searchProcessor } );
		}

		/// <summary>
		/// Both results-limit events set the same SearchNext caption and then refresh the buttons.
		/// </summary>
		private void Inv_searchProcessor_ResumedOnResultsLimit( ISearchProcessor searchProcessor )
		{
			try
			{
				btnStart.Text = Common.ResourceManager.GetHeader( "SearchControl.SearchNext" );
				SetButtonsState( searchProcessor );
			}
			catch( Exception ex )
			{
				Common.ExplorerManager.OnProcessException( ex );
			}
		}

		private void searchProcessor_PausedOnResultsLimit( ISearchProcessor searchProcessor )
		{
			this.Invoke( new SearchProcessorDelegate( Inv_searchProcessor_PausedOnResultsLimit ), new object[] { searchProcessor } );
		}

		private void Inv_searchProcessor_PausedOnResultsLimit( ISearchProcessor searchProcessor )
		{
			try
			{
				btnStart.Text = Common.ResourceManager.GetHeader( "SearchControl.SearchNext" );
				SetButtonsState( searchProcessor );
			}
			catch( Exception ex )
			{
				Common.ExplorerManager.OnProcessException( ex );
			}
		}

		/// <summary>
		/// The flag is ignored; only the task's current state is used.
		/// </summary>
		private void searchProcessor_StateChanged( ISearchProcessor searchProcessor, bool flag )
		{
			SetButtonsState( searchProcessor );
		}

		private void searchProcessor_Restarted( ISearchProcessor searchProcessor )
		{
			SetButtonsState( searchProcessor );
		}

		/// <summary>
		/// A null processor makes this a no-op. Invoke called from the UI thread runs the delegate
		/// directly.
		/// </summary>
		private void SetButtonsState( ISearchProcessor searchProcessor )
		{
			if( searchProcessor != null )
			{
				this.Invoke( new SearchProcessorDelegate( Inv_SetButtonsState ), new object[] { searchProcessor } );
			}
		}

		private void Inv_SetButtonsState( ISearchProcessor searchProcessor )
		{
			try
			{
				// The state comes from the task registered under the processor's Id, not from the
				// processor; if no such task exists the buttons are left unchanged.
				ITask task = Common.Model.TaskPool.FindTaskByID( searchProcessor.Id );
				if( task != null )
					SetButtonsState( task.TaskState );
			}
			catch( Exception ex )
			{
				Common.ExplorerManager.OnProcessException( ex );
			}
		}

		/// <summary>
		/// While running, Pause and Stop are enabled and Start, Browse, Reset and Default are
		/// disabled; otherwise the reverse, and Browse also needs the processor's BaseNode to be
		/// non-null.
		/// </summary>
		public void SetButtonsState( TaskState state )
		{
			btnStart.Enabled = !TaskStates.IsRunning( state );
			btnPause.Enabled = TaskStates.IsRunning( state );
			btnStop.Enabled = !btnStart.Enabled;
			btnBrowse.Enabled = btnStart.Enabled && ( searchProcessor.BaseNode != null );
			btnReset.Enabled = btnStart.Enabled;
			btnSetDefault.Enabled = btnStart.Enabled;

			// Any state other than tsPaused resets the pause button to Pause; tsPaused turns it
			// into Resume below.
			if( state != TaskState.tsPaused )
			{
				btnPause.Tag = ButtonType.Pause;
				btnPause.Text = Common.ResourceManager.GetHeader( "SearchControl.buttonPause" );
			}

			switch( state )
			{
				case TaskState.tsPaused:
					btnPause.Tag = ButtonType.Resume;
					btnPause.Text = Common.ResourceManager.GetHeader( "SearchControl.buttonResume" );
					break;
				// tsPaused, Restarted and tsFinished keep Start's current caption, such as
				// SearchNext; every other state restores the plain Start caption.
				case TaskState.Restarted:
				case TaskState.tsFinished:
					break;
				default:
					btnStart.Text = Common.ResourceManager.GetHeader( "SearchControl.buttonStart" );
					break;
			}

			OnSearchProcessorStateChanged( state );
		}
		#endregion

		private void btn_Click( object sender, EventArgs e )
		{
			try
			{
				if( sender == btnStart )
					OnButtonPressed( ButtonType.Start );
				else if( sender == btnPause )
				{
					// The Tag was last set to Pause or Resume by InitControls or SetButtonsState,
					// so the click sends the action the caption shows.
					ButtonType type = (ButtonType)btnPause.Tag;
					if( type == ButtonType.Resume )
						OnButtonPressed( ButtonType.Resume );
					else
						OnButtonPressed( ButtonType.Pause );
				}
				else if( sender == btnStop )
					OnButtonPressed( ButtonType.Stop );
				else if( sender == btnBrowse )
					OnButtonPressed( ButtonType.Browse );
				else if( sender == btnReset )
					OnButtonPressed( ButtonType.Reset );
				else if( sender == btnSetDefault )
					OnButtonPressed( ButtonType.Default );
				else if( sender == btnHelp )
					Help.ShowHelp( this, System.IO.Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "P2Commander.chm" ), "/Search_parameters.htm" );
			}
			catch( Exception ex )
			{
				Common.ExplorerManager.OnProcessException( ex );
			}
		}

		/// <summary>
		/// Does nothing when no handler is attached.
		/// </summary>
		public void OnButtonPressed( ButtonType buttonType )
		{
			if( ButtonPressed != null )
			{
				ButtonPressed( this, new ButtonPressedEventArgs( buttonType ) );
			}
		}

		public void OnSearchProcessorStateChanged( TaskState taskState )
		{
			if( SearchProcessorStateChanged != null )
			{
				SearchProcessorStateChanged( this, new TaskStateEventArgs( taskState ) );
			}
		}
	}
}
