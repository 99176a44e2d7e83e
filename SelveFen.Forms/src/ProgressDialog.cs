/*
 * Runs a modal progress window on its own STA background thread while a worker thread drives it
 * through static methods that take a ProgressHandle. Start launches that thread and blocks until
 * the window is shown. Every later call first waits on MainThreadWaitEvent, then marshals its
 * change onto the window's thread with Invoke. The main bar spans 0 to 1000 and is divided among
 * sections by their Ratio, with an optional child bar beneath it. A user cancel shows up as
 * MainThreadBlockEvent being set, which SetValue, PerformStep and SetChildValue report as true.
 * End clears that signal, closes the window and waits until it has closed.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace SelveFen.Forms
{
	/// <summary>
	/// 进度对话框。
	/// </summary>
	public class ProgressDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label messageLabel;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label progressLabel;
		private System.Windows.Forms.ProgressBar childProgressBar;
		private System.Windows.Forms.Label childMessageLabel;
		private System.ComponentModel.Container components;

		/// <summary>
		/// Set when Start invokes SetProgressSectionInfos; SetProgressSection, SetProgressValue and
		/// OnFormClosing index into it, so it must be set before any section call.
		/// </summary>
		List<SectionInfo> sectionInfos;
		ProgressHandle handle;
		int currentSection;
		/// <summary>
		/// Sum of the Ratio of every section before currentSection, i.e. where the current section
		/// starts on the main bar.
		/// </summary>
		int sectionBaseValue;
		/// <summary>
		/// Ratio of the current section; zero hides the main bar and keeps SetProgressValue from
		/// moving it.
		/// </summary>
		int sectionRangeValue;
		/// <summary>
		/// Count declared by SetSection; reaching it fills the current section's whole share of the
		/// bar.
		/// </summary>
		int sectionMaxValue;
		int sectionCurrentValue;
		/// <summary>
		/// Set only by End, so OnFormClosing lets that one close through and cancels every other.
		/// </summary>
		bool trueClose;
		/// <summary>
		/// Set once a cancel has gone through, so the warning prompt is not asked again.
		/// </summary>
		bool closed;

		public ProgressDialog( ProgressHandle handle )
		{
			try
			{
				InitializeComponent();

				LanguageText.SetupDefaultFont( this );

				this.handle = handle;

				// Without a child bar the window is shortened, so the margin below the child bar
				// ends up below the main bar.
				if( !handle.EnabledChildProgress )
				{
					childProgressBar.Visible = false;
					this.Height = progressBar.Bottom + (this.Height - childProgressBar.Bottom);
				}
			}
			catch
			{
				// Releases the partly built window before the exception leaves the dialog thread.
				base.Dispose( true );
				throw;
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				try
				{
					if( components != null )
						components.Dispose();
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else
				base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressDialog));
			this.messageLabel = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.cancelButton = new System.Windows.Forms.Button();
			this.progressLabel = new System.Windows.Forms.Label();
			this.childProgressBar = new System.Windows.Forms.ProgressBar();
			this.childMessageLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// messageLabel
			// 
			resources.ApplyResources(this.messageLabel, "messageLabel");
			this.messageLabel.Name = "messageLabel";
			// 
			// progressBar
			// 
			resources.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.Maximum = 1000;
			this.progressBar.Name = "progressBar";
			this.progressBar.Step = 1;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// progressLabel
			// 
			resources.ApplyResources(this.progressLabel, "progressLabel");
			this.progressLabel.Name = "progressLabel";
			// 
			// childProgressBar
			// 
			resources.ApplyResources(this.childProgressBar, "childProgressBar");
			this.childProgressBar.Maximum = 1000;
			this.childProgressBar.Name = "childProgressBar";
			this.childProgressBar.Step = 1;
			// 
			// childMessageLabel
			// 
			resources.ApplyResources(this.childMessageLabel, "childMessageLabel");
			this.childMessageLabel.Name = "childMessageLabel";
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.childMessageLabel);
			this.Controls.Add(this.childProgressBar);
			this.Controls.Add(this.progressLabel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.messageLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProgressDialog";
			this.ShowIcon = false;
			this.ResumeLayout(false);
		}
		#endregion

		public static ProgressHandle Start( string title, string initializingMessage, List<SectionInfo> sectionInfos, [MarshalAs( UnmanagedType.U1 )] bool enabledChildProgress )
		{
			ProgressHandle handle = new ProgressHandle();
			handle.Title = title;
			handle.InitializingMessage = initializingMessage;
			handle.EnabledChildProgress = enabledChildProgress;
			// Block starts unset so the wait below holds until OnShown; Wait starts set so update
			// calls pass until a cancel prompt resets it.
			handle.MainThreadBlockEvent = new ManualResetEvent( false );
			handle.MainThreadWaitEvent = new ManualResetEvent( true );
			handle.ProgressThread = new Thread( new ParameterizedThreadStart( CreateProgressDialog ) );
			handle.ProgressThread.IsBackground = true;
			// Windows Forms needs a single-threaded apartment, and a background thread does not
			// keep the process alive if End is never called.
			handle.ProgressThread.SetApartmentState( ApartmentState.STA );
			// Lets the localized resources load in the caller's language.
			handle.ProgressThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
			handle.ProgressThread.Start( handle );

			handle.MainThreadBlockEvent.WaitOne();
			// Reset at once so the same event can later carry a cancel signal from OnFormClosing.
			handle.MainThreadBlockEvent.Reset();

			// Invoke runs the call on the dialog's thread and returns only when it has finished.
			handle.ProgressDialog.Invoke( new SetSectionInfosInvoker( handle.ProgressDialog.SetProgressSectionInfos ), new object[] { sectionInfos } );

			return handle;
		}
		public static ProgressHandle Start( string title, string initializingMessage, List<SectionInfo> sectionInfos )
		{
			return ProgressDialog.Start( title, initializingMessage, sectionInfos, false );
		}
		public static void SetSectionInfos( ProgressHandle handle, List<SectionInfo> sectionInfos )
		{
			handle.MainThreadWaitEvent.WaitOne();

			handle.ProgressDialog.Invoke( new SetSectionInfosInvoker( handle.ProgressDialog.SetProgressSectionInfos ), new object[] { sectionInfos } );
		}
		public static void SetSection( ProgressHandle handle, int section, int maxValue )
		{
			handle.MainThreadWaitEvent.WaitOne();

			handle.ProgressDialog.Invoke( new SetSectionInvoker( handle.ProgressDialog.SetProgressSection ), new object[] { section, maxValue } );
		}
		[return: MarshalAs( UnmanagedType.U1 )]
		public static bool SetValue( ProgressHandle handle, int value )
		{
			handle.MainThreadWaitEvent.WaitOne();
			// The block event being set while cancel is enabled means the user cancelled; the
			// caller gets true and the bar is left unchanged.
			if( handle.ProgressDialog.cancelButton.Enabled && handle.MainThreadBlockEvent.WaitOne( 0 ) )
				return true;

			handle.ProgressDialog.Invoke( new SetValueInvoker( handle.ProgressDialog.SetProgressValue ), new object[] { value } );

			return false;
		}
		[return: MarshalAs( UnmanagedType.U1 )]
		public static bool PerformStep( ProgressHandle handle )
		{
			handle.MainThreadWaitEvent.WaitOne();
			if( handle.ProgressDialog.cancelButton.Enabled && handle.MainThreadBlockEvent.WaitOne( 0 ) )
				return true;

			handle.ProgressDialog.Invoke( new PerformStepInvoker( handle.ProgressDialog.ProgressPerformStep ) );

			return false;
		}
		void VisibleChildProgress( [MarshalAs( UnmanagedType.U1 )] bool labelVisible, [MarshalAs( UnmanagedType.U1 )] bool barVisible )
		{
			// Each change of visibility starts the child bar over at zero.
			childProgressBar.Value = 0;
			childProgressBar.Visible = barVisible;
			childMessageLabel.Visible = labelVisible;
		}
		public static void VisibleChildProgress( ProgressHandle handle, [MarshalAs( UnmanagedType.U1 )] bool labelVisible, [MarshalAs( UnmanagedType.U1 )] bool barVisible )
		{
			handle.MainThreadWaitEvent.WaitOne();

			handle.ProgressDialog.Invoke( new VisibleChildProgressInvoker( handle.ProgressDialog.VisibleChildProgress ), new object[] { labelVisible, barVisible } );
		}
		void SetChildMessage( string message )
		{
			childMessageLabel.Text = message;
		}
		public static void SetChildMessage( ProgressHandle handle, string message )
		{
			handle.MainThreadWaitEvent.WaitOne();

			handle.ProgressDialog.Invoke( new SetChildMessageInvoker( handle.ProgressDialog.SetChildMessage ), new object[] { message } );
		}
		void SetChildValue( int value )
		{
			// The child bar's Maximum is 1000, so the value must stay in 0..1000 or the
			// ProgressBar setter throws.
			childProgressBar.Value = value;
		}
		[return: MarshalAs( UnmanagedType.U1 )]
		public static bool SetChildValue( ProgressHandle handle, int value )
		{
			handle.MainThreadWaitEvent.WaitOne();
			if( handle.ProgressDialog.cancelButton.Enabled && handle.MainThreadBlockEvent.WaitOne( 0 ) )
				return true;

			handle.ProgressDialog.Invoke( new SetChildValueInvoker( handle.ProgressDialog.SetChildValue ), new object[] { value } );

			return false;
		}
		[return: MarshalAs( UnmanagedType.U1 )]
		public static bool Activate( ProgressHandle handle )
		{
			handle.MainThreadWaitEvent.WaitOne();

			handle.ProgressDialog.Invoke( new ActivateInvoker( handle.ProgressDialog.SetActivate ) );

			return false;
		}
		[return: MarshalAs( UnmanagedType.U1 )]
		public static bool End( ProgressHandle handle )
		{
			if( null != handle && null != handle.ProgressDialog && null != handle.MainThreadBlockEvent )
			{
				ManualResetEvent mainThreadWaitEvent = handle.MainThreadWaitEvent;
				if( (null != mainThreadWaitEvent) && (null != handle.ProgressThread) )
				{
					mainThreadWaitEvent.WaitOne();
					// Clears any pending cancel signal, so the wait after Invoke returns only when
					// OnFormClosed sets it.
					handle.MainThreadBlockEvent.WaitOne( 0 );
					handle.MainThreadBlockEvent.Reset();

					// Must be set before Close, or OnFormClosing would cancel this close too.
					handle.ProgressDialog.trueClose = true;
					handle.ProgressDialog.Invoke( new EndInvoker( handle.ProgressDialog.ProgressEnd ) );
					handle.MainThreadBlockEvent.WaitOne();
		
					// With these nulled, a second End on the same handle returns false.
					handle.ProgressThread = null;
					handle.MainThreadBlockEvent = null;
					handle.MainThreadWaitEvent = null;

					return true;
				}
			}
			return false;
		}

		static void CreateProgressDialog( object @object )
		{
			ProgressHandle handle = (ProgressHandle)@object;
			ProgressDialog progressDialog = new ProgressDialog( handle );
			handle.ProgressDialog = progressDialog;
			progressDialog.Text = handle.Title;
			handle.ProgressDialog.SetMessage( handle.InitializingMessage );

			// Runs the window's message loop on this thread until End closes it;
			// handle.ProgressDialog is set beforehand so Start can Invoke on it.
			handle.ProgressDialog.ShowDialog();
			handle.ProgressDialog = null;
		}

		void SetProgressSectionInfos( List<SectionInfo> sectionInfos )
		{
			this.sectionInfos = sectionInfos;

			Update();
		}
		void SetProgressSection( int section, int maxValue )
		{
			currentSection = section;
			sectionMaxValue = maxValue;
			sectionCurrentValue = 0;

			SectionInfo sectionInfo;
			int sectionCount = sectionInfos.Count;
			// An index past the list still works: a generic message, cancel enabled and no
			// movement of the main bar.
			if( currentSection < sectionCount )
			{
				sectionInfo = sectionInfos[ currentSection ];
				messageLabel.Text = sectionInfo.Message;
				if( sectionInfo.CancelMode == SectionInfo.CancelModes.Disabled )
					cancelButton.Enabled = false;
				else
					cancelButton.Enabled = true;

				sectionRangeValue = sectionInfo.Ratio;
				if( 0 == sectionRangeValue )
					progressBar.Visible = false;
				else
					progressBar.Visible = true;
			}
			else
			{
				messageLabel.Text = "Section (" + currentSection + ") ...";
				cancelButton.Enabled = true;
				sectionRangeValue = 0;
			}

			int sectionBaseValue = 0;
			int i;
			// Adds up the ratios of the sections before the current one; with ratios 200, 300, 500
			// and section 2 it adds 200, then 300, and stops at 500.
			if( 0 < currentSection )
			{
				for( i = 0 ; i < sectionInfos.Count ; i++ )
				{
					sectionBaseValue += sectionInfos[ i ].Ratio;
					if( currentSection <= (i + 1) )
						break;
				}
			}
			this.sectionBaseValue = sectionBaseValue;

			Update();
		}
		void SetProgressValue( int value )
		{
			sectionCurrentValue = value;

			// Multiplies before dividing to keep precision in integers; ratio 300, max 50, value
			// 25 and base 200 give 300*25/50+200 = 350.
			if( sectionRangeValue != 0 && sectionMaxValue != 0 )
				progressBar.Value = sectionRangeValue * value / sectionMaxValue + sectionBaseValue;

			// CountText is a format string fed the current count and the max, so "{0}/{1}" shows
			// "25/50".
			if( currentSection < sectionInfos.Count && sectionInfos[ currentSection ].CountText != null && sectionInfos[ currentSection ].CountText.Length != 0 )
				progressLabel.Text = string.Format( sectionInfos[ currentSection ].CountText, sectionCurrentValue, sectionMaxValue );
			else
				progressLabel.Text = "";

			Update();
		}
		void ProgressPerformStep()
		{
			// Moves one count further with the same bar and label updates as SetValue.
			SetProgressValue( sectionCurrentValue + 1 );
		}
		void SetMessage( string message )
		{
			messageLabel.Text = message;
		}
		void SetActivate()
		{
			Activate();
		}
		void ProgressEnd()
		{
			Close();
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// Disables the title bar's close button and the Close item of the window menu.
				cp.ClassStyle |= 0x0200; // CS_NOCLOSE
				return cp;
			}
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Form.Shown"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnShown( EventArgs e )
		{
			base.OnShown( e );

			// Releases Start, which must not Invoke on the window before it is shown.
			handle.MainThreadBlockEvent.Set();
		}
		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Form.FormClosed"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.FormClosedEventArgs"/> that contains the event data.</param>
		protected override void OnFormClosed( FormClosedEventArgs e )
		{
			base.OnFormClosed( e );

			// Releases End, which waits for this after asking the window to close.
			handle.MainThreadBlockEvent.Set();
		}
		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Form.FormClosing"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.FormClosingEventArgs"/> that contains the event data.</param>
		protected override void OnFormClosing( FormClosingEventArgs e )
		{
			base.OnFormClosing( e );

			if( !this.trueClose )
			{
				// The cancel button's DialogResult of Cancel is what brings a click into this
				// branch.
				if( !closed && DialogResult == DialogResult.Cancel )
				{
					// ワーニング指定されている場合は最終確認を取る
					if( currentSection < sectionInfos.Count && sectionInfos[ currentSection ].CancelMode == SectionInfo.CancelModes.EnabledAndWarning )
					{
						// Holds the worker at its next update call while the confirmation box is
						// open.
						handle.MainThreadWaitEvent.Reset();

						if( System.Windows.Forms.MessageBox.Show( this, LanguageText.ProgressDialog.Message01, Text, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button2 ) == System.Windows.Forms.DialogResult.No )
						{
							// On No the worker resumes and the window stays as it was, with no
							// cancel signalled.
							handle.MainThreadWaitEvent.Set();
							this.DialogResult = System.Windows.Forms.DialogResult.None;
							e.Cancel = true;
							return;
						}
					}
				}

				closed = true;
				// The window is never closed here; it stays up until End, and the cancel is only
				// signalled.
				e.Cancel = true;
				// Setting the block event is the signal the update methods poll; with cancel
				// disabled the close attempt simply does nothing.
				if( cancelButton.Enabled )
				{
					handle.MainThreadBlockEvent.Set();
					handle.MainThreadWaitEvent.Set();
				}
			}
		}

		public class SectionInfo
		{
			public enum CancelModes
			{
				Disabled,
				Enabled,
				EnabledAndWarning,
				// The names the callers use for the same three modes.
				Disenable = Disabled, NoCancel = Disabled,
				Enable = Enabled, CanCancel = Enabled, Process = Enabled,
				Double = EnabledAndWarning, AfterResponse = EnabledAndWarning, AskRollback = EnabledAndWarning,
			}

			public string Message;
			/// <summary>
			/// Optional format string for the count label; null or empty leaves the label blank.
			/// </summary>
			public string CountText;
			/// <summary>
			/// Share of the main bar's 0..1000 range given to this section; zero hides the bar
			/// during it.
			/// </summary>
			public int Ratio;
			public CancelModes CancelMode;

			public SectionInfo( string message, string countText, int ratio, CancelModes cancelMode )
			{
				this.Message = message;
				this.CountText = countText;
				this.Ratio = ratio;
				this.CancelMode = cancelMode;
			}
		}

		/// <summary>
		/// Signatures used to Invoke the private instance methods on the dialog's thread.
		/// </summary>
		public delegate void ActivateInvoker();
		public delegate void EndInvoker();
		public delegate void PerformStepInvoker();
		public delegate void SetChildMessageInvoker( string message );
		public delegate void SetChildValueInvoker( int A_0 );
		public delegate void SetSectionInfosInvoker( List<SectionInfo> A_0 );
		public delegate void SetSectionInvoker( int A_0, int A_1 );
		public delegate void SetValueInvoker( int A_0 );
		public delegate void VisibleChildProgressInvoker( [MarshalAs( UnmanagedType.U1 )] bool A_0, [MarshalAs( UnmanagedType.U1 )] bool A_1 );
	}
}
