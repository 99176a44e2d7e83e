/*
 * Shows a modal progress window on its own background STA thread while a worker thread reports
 * progress through static methods that take a ProgressHandle. Start launches that thread and waits
 * until OnShown signals MainThreadBlockEvent. Each later static call waits on MainThreadWaitEvent,
 * then uses Control.Invoke to run the matching private method on the dialog thread. The main bar
 * is split into sections whose Ratio values are slices of its 0 to 1000 range. A user close
 * becomes a cancel signal on MainThreadBlockEvent, which SetValue, PerformStep and SetChildValue
 * report by returning true, and only End really closes the window.
 */
namespace SelveFen.UI.Forms
{
	public class ProgressDialog : global::System.Windows.Forms.Form
	{
		public ProgressDialog(global::SelveFen.ProgressHandle handle)
		{
			// flag becomes true only once setup has finished; if any step throws, the finally
			// block disposes the half-built form before the exception leaves the constructor.
			bool flag = false;
			try
			{
				this.InitializeComponent();
				global::SelveFen.LanguageText.SetupDefaultFont(this);
				this.handle = handle;
				if (!handle.EnabledChildProgress)
				{
					this.childProgressBar.Visible = false;
					// Keeps the gap that was below the child bar and moves it under the main bar:
					// height 200 and a child bottom of 150 give a gap of 50, so a main bar ending
					// at 90 makes the form 140 tall.
					int num = base.Height - this.childProgressBar.Bottom;
					base.Height = this.progressBar.Bottom + num;
				}
				global::System.GC.KeepAlive(this);
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Runs only on the Dispose(true) path and disposes the designer container when one exists.
		/// </summary>
		private void DisposeComponents()
		{
			global::System.ComponentModel.IContainer components = this.components;
			if (components != null)
			{
				components.Dispose();
			}
			global::System.GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			global::System.ComponentModel.ComponentResourceManager componentResourceManager = new global::System.ComponentModel.ComponentResourceManager(typeof(global::SelveFen.UI.Forms.ProgressDialog));
			this.messageLabel = new global::System.Windows.Forms.Label();
			this.progressBar = new global::System.Windows.Forms.ProgressBar();
			this.cancelButton = new global::System.Windows.Forms.Button();
			this.progressLabel = new global::System.Windows.Forms.Label();
			this.childProgressBar = new global::System.Windows.Forms.ProgressBar();
			this.childMessageLabel = new global::System.Windows.Forms.Label();
			this.SuspendLayout();
			componentResourceManager.ApplyResources(this.messageLabel, "messageLabel");
			this.messageLabel.Name = "messageLabel";
			componentResourceManager.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.Maximum = 1000;
			this.progressBar.Name = "progressBar";
			this.progressBar.Step = 1;
			componentResourceManager.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.progressLabel, "progressLabel");
			this.progressLabel.Name = "progressLabel";
			componentResourceManager.ApplyResources(this.childProgressBar, "childProgressBar");
			this.childProgressBar.Maximum = 1000;
			this.childProgressBar.Name = "childProgressBar";
			this.childProgressBar.Step = 1;
			componentResourceManager.ApplyResources(this.childMessageLabel, "childMessageLabel");
			this.childMessageLabel.Name = "childMessageLabel";
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
			global::System.Windows.Forms.IButtonControl cancelButton = this.cancelButton;
			this.CancelButton = cancelButton;
			this.Controls.Add(this.childMessageLabel);
			this.Controls.Add(this.childProgressBar);
			this.Controls.Add(this.progressLabel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.messageLabel);
			this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProgressDialog";
			this.ShowIcon = false;
			this.ResumeLayout(false);
		}

		public static global::SelveFen.ProgressHandle Start(string title, string initializingMessage, global::System.Collections.Generic.List<global::SelveFen.UI.Forms.ProgressDialog.SectionInfo> sectionInfos)
		{
			return global::SelveFen.UI.Forms.ProgressDialog.Start(title, initializingMessage, sectionInfos, false);
		}

		public static global::SelveFen.ProgressHandle Start(string title, string initializingMessage, global::System.Collections.Generic.List<global::SelveFen.UI.Forms.ProgressDialog.SectionInfo> sectionInfos, bool enabledChildProgress)
		{
			global::SelveFen.ProgressHandle progressHandle = new global::SelveFen.ProgressHandle();
			progressHandle.Title = title;
			progressHandle.InitializingMessage = initializingMessage;
			progressHandle.EnabledChildProgress = enabledChildProgress;
			// BlockEvent starts unsignaled so the wait below holds until OnShown sets it;
			// WaitEvent starts signaled so progress calls pass unless a cancel warning is open.
			progressHandle.MainThreadBlockEvent = new global::System.Threading.ManualResetEvent(false);
			progressHandle.MainThreadWaitEvent = new global::System.Threading.ManualResetEvent(true);
			global::System.Threading.Thread thread = new global::System.Threading.Thread(new global::System.Threading.ParameterizedThreadStart(global::SelveFen.UI.Forms.ProgressDialog.CreateProgressDialog));
			progressHandle.ProgressThread = thread;
			// A background thread cannot keep the process alive; Windows Forms needs STA, and
			// copying CurrentUICulture makes the localized resources match the caller's language.
			thread.IsBackground = true;
			progressHandle.ProgressThread.SetApartmentState(global::System.Threading.ApartmentState.STA);
			progressHandle.ProgressThread.CurrentUICulture = global::System.Threading.Thread.CurrentThread.CurrentUICulture;
			progressHandle.ProgressThread.Start(progressHandle);
			progressHandle.MainThreadBlockEvent.WaitOne();
			// Reset so that any later signal on this event means either a user cancel or the form
			// having closed.
			progressHandle.MainThreadBlockEvent.Reset();
			// Invoke returns only after the list is stored on the dialog thread, so the caller's
			// first SetSection already sees it.
			progressHandle.ProgressDialog.Invoke(new global::SelveFen.UI.Forms.ProgressDialog.SetSectionInfosInvoker(progressHandle.ProgressDialog.SetProgressSectionInfos), new object[] { sectionInfos });
			return progressHandle;
		}

		public static void SetSectionInfos(global::SelveFen.ProgressHandle handle, global::System.Collections.Generic.List<global::SelveFen.UI.Forms.ProgressDialog.SectionInfo> sectionInfos)
		{
			// Blocks while the cancel warning box is open, because OnFormClosing resets this event
			// until the user answers.
			handle.MainThreadWaitEvent.WaitOne();
			handle.ProgressDialog.Invoke(new global::SelveFen.UI.Forms.ProgressDialog.SetSectionInfosInvoker(handle.ProgressDialog.SetProgressSectionInfos), new object[] { sectionInfos });
		}

		public static void SetSection(global::SelveFen.ProgressHandle handle, int section, int maxValue)
		{
			handle.MainThreadWaitEvent.WaitOne();
			handle.ProgressDialog.Invoke(new global::SelveFen.UI.Forms.ProgressDialog.SetSectionInvoker(handle.ProgressDialog.SetProgressSection), new object[] { section, maxValue });
		}

		public static bool SetValue(global::SelveFen.ProgressHandle handle, int value)
		{
			handle.MainThreadWaitEvent.WaitOne();
			// Returns true without updating when the current section allows cancel and a user
			// close has signaled MainThreadBlockEvent; WaitOne(0) only tests the event and leaves
			// it set, so every later call returns true as well.
			bool flag = handle.ProgressDialog.cancelButton.Enabled && handle.MainThreadBlockEvent.WaitOne(0);
			bool flag2;
			if (flag)
			{
				flag2 = true;
			}
			else
			{
				handle.ProgressDialog.Invoke(new global::SelveFen.UI.Forms.ProgressDialog.SetValueInvoker(handle.ProgressDialog.SetProgressValue), new object[] { value });
				flag2 = false;
			}
			return flag2;
		}

		public static bool PerformStep(global::SelveFen.ProgressHandle handle)
		{
			handle.MainThreadWaitEvent.WaitOne();
			// Uses the same cancel test as SetValue; when there is no cancel, the step is applied
			// on the dialog thread and false is returned.
			bool flag = handle.ProgressDialog.cancelButton.Enabled && handle.MainThreadBlockEvent.WaitOne(0);
			bool flag2;
			if (flag)
			{
				flag2 = true;
			}
			else
			{
				handle.ProgressDialog.Invoke(new global::SelveFen.UI.Forms.ProgressDialog.PerformStepInvoker(handle.ProgressDialog.ProgressPerformStep));
				flag2 = false;
			}
			return flag2;
		}

		private void VisibleChildProgress(bool labelVisible, bool barVisible)
		{
			// Every visibility change restarts the child bar at zero.
			this.childProgressBar.Value = 0;
			this.childProgressBar.Visible = barVisible;
			this.childMessageLabel.Visible = labelVisible;
			global::System.GC.KeepAlive(this);
		}

		public static void VisibleChildProgress(global::SelveFen.ProgressHandle handle, bool labelVisible, bool barVisible)
		{
			handle.MainThreadWaitEvent.WaitOne();
			handle.ProgressDialog.Invoke(new global::SelveFen.UI.Forms.ProgressDialog.VisibleChildProgressInvoker(handle.ProgressDialog.VisibleChildProgress), new object[] { labelVisible, barVisible });
		}

		private void SetChildMessage(string message)
		{
			this.childMessageLabel.Text = message;
			global::System.GC.KeepAlive(this);
		}

		public static void SetChildMessage(global::SelveFen.ProgressHandle handle, string message)
		{
			handle.MainThreadWaitEvent.WaitOne();
			handle.ProgressDialog.Invoke(new global::SelveFen.UI.Forms.ProgressDialog.SetChildMessageInvoker(handle.ProgressDialog.SetChildMessage), new object[] { message });
		}

		private void SetChildValue(int value)
		{
			// The child bar runs from 0 to 1000 as set in InitializeComponent, and ProgressBar
			// throws for values outside that range.
			this.childProgressBar.Value = value;
			global::System.GC.KeepAlive(this);
		}

		public static bool SetChildValue(global::SelveFen.ProgressHandle handle, int value)
		{
			handle.MainThreadWaitEvent.WaitOne();
			// Uses the same cancel test as SetValue, so a child update also reports a pending
			// cancel.
			bool flag = handle.ProgressDialog.cancelButton.Enabled && handle.MainThreadBlockEvent.WaitOne(0);
			bool flag2;
			if (flag)
			{
				flag2 = true;
			}
			else
			{
				handle.ProgressDialog.Invoke(new global::SelveFen.UI.Forms.ProgressDialog.SetChildValueInvoker(handle.ProgressDialog.SetChildValue), new object[] { value });
				flag2 = false;
			}
			return flag2;
		}

		/// <summary>
		/// Returns false and does nothing when the handle, its dialog, either event or its thread
		/// is null, so a second End on the same handle returns false.
		/// </summary>
		public static bool End(global::SelveFen.ProgressHandle handle)
		{
			bool flag = handle != null;
			bool flag2;
			if (flag)
			{
				bool flag3 = handle.ProgressDialog != null;
				if (flag3)
				{
					bool flag4 = handle.MainThreadBlockEvent != null;
					if (flag4)
					{
						global::System.Threading.ManualResetEvent mainThreadWaitEvent = handle.MainThreadWaitEvent;
						bool flag5 = mainThreadWaitEvent != null && handle.ProgressThread != null;
						if (flag5)
						{
							mainThreadWaitEvent.WaitOne();
							handle.MainThreadBlockEvent.WaitOne(0);
							// Clears any pending cancel signal so that the wait below ends only
							// when OnFormClosed sets the event again.
							handle.MainThreadBlockEvent.Reset();
							// trueClose makes OnFormClosing let this close go through instead of
							// turning it into a cancel.
							handle.ProgressDialog.trueClose = true;
							handle.ProgressDialog.Invoke(new global::SelveFen.UI.Forms.ProgressDialog.EndInvoker(handle.ProgressDialog.ProgressEnd));
							// Waits until OnFormClosed has run on the dialog thread, then drops
							// the thread and events so the handle counts as ended.
							handle.MainThreadBlockEvent.WaitOne();
							handle.ProgressThread = null;
							handle.MainThreadBlockEvent = null;
							handle.MainThreadWaitEvent = null;
							return true;
						}
					}
				}
			}
			flag2 = false;
			return flag2;
		}

		/// <summary>
		/// Entry point of the dialog thread. It builds the dialog here so this thread owns the
		/// window and stores it on the handle before showing it. ShowDialog then runs the message
		/// loop until End closes the window.
		/// </summary>
		private static void CreateProgressDialog(object @object)
		{
			global::SelveFen.ProgressHandle progressHandle = (global::SelveFen.ProgressHandle)@object;
			global::SelveFen.UI.Forms.ProgressDialog progressDialog = new global::SelveFen.UI.Forms.ProgressDialog(progressHandle);
			progressHandle.ProgressDialog = progressDialog;
			((global::System.Windows.Forms.Form)progressDialog).Text = progressHandle.Title;
			progressHandle.ProgressDialog.SetMessage(progressHandle.InitializingMessage);
			progressHandle.ProgressDialog.ShowDialog();
			progressHandle.ProgressDialog = null;
		}

		private void SetProgressSectionInfos(global::System.Collections.Generic.List<global::SelveFen.UI.Forms.ProgressDialog.SectionInfo> sectionInfos)
		{
			this.sectionInfos = sectionInfos;
			base.Update();
		}

		private void SetProgressSection(int section, int maxValue)
		{
			// Every section change restarts the section counter at zero.
			this.currentSection = section;
			this.sectionMaxValue = maxValue;
			this.sectionCurrentValue = 0;
			// A section index beyond the list still works: a generic message is shown, cancel is
			// enabled, and the main bar is left unchanged.
			bool flag = this.currentSection < this.sectionInfos.Count;
			if (flag)
			{
				global::SelveFen.UI.Forms.ProgressDialog.SectionInfo sectionInfo = this.sectionInfos[this.currentSection];
				this.messageLabel.Text = sectionInfo.Message;
				this.cancelButton.Enabled = sectionInfo.Mode != global::SelveFen.UI.Forms.ProgressDialog.SectionInfo.CancelMode.Disabled;
				this.sectionRangeValue = sectionInfo.Ratio;
				this.progressBar.Visible = this.sectionRangeValue != 0;
			}
			else
			{
				this.messageLabel.Text = "Section (" + this.currentSection.ToString() + ") ...";
				this.cancelButton.Enabled = true;
				this.sectionRangeValue = 0;
			}
			int num = 0;
			int num2 = 0;
			// sectionBaseValue is the sum of Ratio over the sections before the current one,
			// stopping at the end of the list: ratios 200, 300, 500 and section 2 give 500, and
			// section 0 gives 0.
			bool flag2 = num2 < this.currentSection;
			if (flag2)
			{
				while (num2 < this.sectionInfos.Count)
				{
					num += this.sectionInfos[num2].Ratio;
					num2++;
					bool flag3 = num2 >= this.currentSection;
					if (flag3)
					{
						break;
					}
				}
			}
			this.sectionBaseValue = num;
			base.Update();
		}

		private void SetProgressValue(int value)
		{
			this.sectionCurrentValue = value;
			int num = this.sectionRangeValue;
			bool flag = num != 0 && this.sectionMaxValue != 0;
			if (flag)
			{
				// Maps the section value into this section's slice of the 0 to 1000 bar. Example:
				// ratio 300, base 200, value 5 of 10 gives 350. A zero sectionMaxValue leaves the
				// bar unchanged, and a result outside 0 to 1000 makes ProgressBar throw.
				this.progressBar.Value = num * value / this.sectionMaxValue + this.sectionBaseValue;
			}
			// The label treats CountText as a format string, with {0} the current value and {1}
			// the section maximum; a section past the list or one without CountText clears the
			// label.
			int num2 = this.currentSection;
			bool flag2 = num2 < this.sectionInfos.Count && !string.IsNullOrEmpty(this.sectionInfos[num2].CountText);
			if (flag2)
			{
				this.progressLabel.Text = string.Format(this.sectionInfos[this.currentSection].CountText, this.sectionCurrentValue, this.sectionMaxValue);
			}
			else
			{
				this.progressLabel.Text = "";
			}
			base.Update();
		}

		private void ProgressPerformStep()
		{
			// Counts up from the last value given, whether it came from SetValue or from an
			// earlier step.
			int num = this.sectionCurrentValue + 1;
			this.sectionCurrentValue = num;
			this.SetProgressValue(num);
		}

		private void SetMessage(string message)
		{
			this.messageLabel.Text = message;
			global::System.GC.KeepAlive(this);
		}

		private void ProgressEnd()
		{
			// Reached only through End, which sets trueClose first so that OnFormClosing lets the
			// close proceed.
			this.Close();
		}

		protected override void OnShown(global::System.EventArgs e)
		{
			base.OnShown(e);
			// Releases Start, which waits for the window to appear before it sends the section
			// list.
			this.handle.MainThreadBlockEvent.Set();
			global::System.GC.KeepAlive(this);
		}

		protected override void OnFormClosed(global::System.Windows.Forms.FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			// Releases End, which waits on this event after asking the form to close.
			this.handle.MainThreadBlockEvent.Set();
			global::System.GC.KeepAlive(this);
		}

		protected override void OnFormClosing(global::System.Windows.Forms.FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			// Unless End started the close, the window is always kept open and the attempt can at
			// most become a cancel request.
			bool flag = !this.trueClose;
			if (flag)
			{
				// closed stops the warning from being asked again once a cancel has been accepted.
				bool flag2 = !this.closed && base.DialogResult == global::System.Windows.Forms.DialogResult.Cancel;
				if (flag2)
				{
					int num = this.currentSection;
					bool flag3 = num < this.sectionInfos.Count && this.sectionInfos[num].Mode == global::SelveFen.UI.Forms.ProgressDialog.SectionInfo.CancelMode.EnabledAndWarning;
					if (flag3)
					{
						// Resetting the wait event holds the worker at its next progress call
						// until the user answers; the question defaults to No.
						this.handle.MainThreadWaitEvent.Reset();
						bool flag4 = global::System.Windows.Forms.MessageBox.Show(this, global::SelveFen.LanguageText.ProgressDialog.Message01, base.Text, global::System.Windows.Forms.MessageBoxButtons.YesNo, global::System.Windows.Forms.MessageBoxIcon.Asterisk, global::System.Windows.Forms.MessageBoxDefaultButton.Button2) == global::System.Windows.Forms.DialogResult.No;
						if (flag4)
						{
							this.handle.MainThreadWaitEvent.Set();
							// Answering No clears the dialog result and keeps the window open, so
							// the worker carries on.
							base.DialogResult = global::System.Windows.Forms.DialogResult.None;
							e.Cancel = true;
							global::System.GC.KeepAlive(this);
							return;
						}
					}
				}
				this.closed = true;
				e.Cancel = true;
				// The cancel signal is sent only while the current section has the cancel button
				// enabled.
				bool enabled = this.cancelButton.Enabled;
				if (enabled)
				{
					this.handle.MainThreadBlockEvent.Set();
					this.handle.MainThreadWaitEvent.Set();
				}
				global::System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// On the disposing path the designer components are disposed before the base form, and the
		/// finally block makes sure the base is disposed even if that step throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			bool flag = disposing;
			if (flag)
			{
				try
				{
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		private global::System.Windows.Forms.Label messageLabel;

		private global::System.Windows.Forms.ProgressBar progressBar;

		private global::System.Windows.Forms.Button cancelButton;

		private global::System.Windows.Forms.Label progressLabel;

		private global::System.Windows.Forms.ProgressBar childProgressBar;

		private global::System.Windows.Forms.Label childMessageLabel;

		private global::System.ComponentModel.Container components;

		private global::System.Collections.Generic.List<global::SelveFen.UI.Forms.ProgressDialog.SectionInfo> sectionInfos;

		private global::SelveFen.ProgressHandle handle;

		private int currentSection;

		/// <summary>
		/// Sum of the Ratio values of the sections before currentSection, on the bar's 0 to 1000
		/// scale.
		/// </summary>
		private int sectionBaseValue;

		/// <summary>
		/// Ratio of the current section, or 0 for an index past the list, which keeps the main bar
		/// still.
		/// </summary>
		private int sectionRangeValue;

		/// <summary>
		/// Maximum passed to SetSection; 0 keeps the main bar from moving.
		/// </summary>
		private int sectionMaxValue;

		private int sectionCurrentValue;

		/// <summary>
		/// Set only by End so that OnFormClosing lets the window close.
		/// </summary>
		private bool trueClose;

		/// <summary>
		/// Set once a user close has been accepted as a cancel.
		/// </summary>
		private bool closed;

		public class SectionInfo
		{
			public string Message;

			/// <summary>
			/// Format string for the count label, given the current value and the section maximum.
			/// </summary>
			public string CountText;

			/// <summary>
			/// Share of the main bar's 0 to 1000 range; 0 hides the main bar for this section.
			/// </summary>
			public int Ratio;

			public global::SelveFen.UI.Forms.ProgressDialog.SectionInfo.CancelMode Mode;

			public SectionInfo(string message, string countText, int ratio, global::SelveFen.UI.Forms.ProgressDialog.SectionInfo.CancelMode cancelMode)
			{
				this.Message = message;
				this.CountText = countText;
				this.Ratio = ratio;
				this.Mode = cancelMode;
			}

			/// <summary>
			/// Disabled greys out the cancel button, and EnabledAndWarning asks a Yes/No question
			/// before cancelling.
			/// </summary>
			public enum CancelMode
			{
				Disabled,
				Enabled,
				EnabledAndWarning
			}
		}

		/// <summary>
		/// These delegates are used with Control.Invoke to run the matching private methods on the
		/// dialog thread.
		/// </summary>
		public delegate void EndInvoker();

		public delegate void PerformStepInvoker();

		public delegate void SetChildMessageInvoker(string message);

		public delegate void SetChildValueInvoker(int value);

		public delegate void SetSectionInfosInvoker(global::System.Collections.Generic.List<global::SelveFen.UI.Forms.ProgressDialog.SectionInfo> sectionInfos);

		public delegate void SetSectionInvoker(int section, int maxValue);

		public delegate void SetValueInvoker(int value);

		public delegate void VisibleChildProgressInvoker(bool labelVisible, bool barVisible);
	}
}
