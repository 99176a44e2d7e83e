namespace SelveFen.UI.Forms
{
	// Token: 0x02000040 RID: 64
	public class ProgressDialog : global::System.Windows.Forms.Form
	{
		// Token: 0x0600045E RID: 1118 RVA: 0x00033E30 File Offset: 0x00032030
		public ProgressDialog(global::SelveFen.ProgressHandle handle)
		{
			// Set only after construction completes; if any step throws, the finally block
			// disposes the half-built form so its window handle and controls are not leaked.
			bool flag = false;
			try
			{
				this.InitializeComponent();
				global::SelveFen.LanguageText.SetupDefaultFont(this);
				this.handle = handle;
				// Without a child bar, the form is shrunk so the bottom margin below the main bar
				// matches the margin that was below the child bar. Example: height 200, child bar
				// bottom 150 gives margin 50; main bar bottom 100 makes height 150.
				if (!handle.EnabledChildProgress)
				{
					this.childProgressBar.Visible = false;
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

		// Token: 0x0600045F RID: 1119 RVA: 0x00033EB8 File Offset: 0x000320B8
		private void DisposeComponents()
		{
			global::System.ComponentModel.IContainer components = this.components;
			if (components != null)
			{
				components.Dispose();
			}
			global::System.GC.KeepAlive(this);
		}

		// Token: 0x06000461 RID: 1121 RVA: 0x00033F8C File Offset: 0x0003218C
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

		// Token: 0x06000462 RID: 1122 RVA: 0x0003418C File Offset: 0x0003238C
		public static global::SelveFen.ProgressHandle Start(string title, string initializingMessage, global::System.Collections.Generic.List<global::SelveFen.UI.Forms.ProgressDialog.SectionInfo> sectionInfos)
		{
			return global::SelveFen.UI.Forms.ProgressDialog.Start(title, initializingMessage, sectionInfos, false);
		}

		/// <summary>
		/// Runs the dialog on its own background STA thread and blocks the caller until the form
		/// has been shown, so every later Invoke has a live window handle to marshal to.
		/// </summary>
		public static global::SelveFen.ProgressHandle Start(string title, string initializingMessage, global::System.Collections.Generic.List<global::SelveFen.UI.Forms.ProgressDialog.SectionInfo> sectionInfos, bool enabledChildProgress)
		{
			global::SelveFen.ProgressHandle progressHandle = new global::SelveFen.ProgressHandle();
			progressHandle.Title = title;
			progressHandle.InitializingMessage = initializingMessage;
			progressHandle.EnabledChildProgress = enabledChildProgress;
			// MainThreadBlockEvent signals shown, cancelled and closed from the dialog thread;
			// MainThreadWaitEvent starts set and is only reset while the cancel confirmation box
			// is open, pausing callers.
			progressHandle.MainThreadBlockEvent = new global::System.Threading.ManualResetEvent(false);
			progressHandle.MainThreadWaitEvent = new global::System.Threading.ManualResetEvent(true);
			global::System.Threading.Thread thread = new global::System.Threading.Thread(new global::System.Threading.ParameterizedThreadStart(global::SelveFen.UI.Forms.ProgressDialog.CreateProgressDialog));
			progressHandle.ProgressThread = thread;
			thread.IsBackground = true;
			// Windows Forms requires a single-threaded apartment for its message loop and dialogs.
			progressHandle.ProgressThread.SetApartmentState(global::System.Threading.ApartmentState.STA);
			// Copies the caller's UI culture so localized resources load in the same language as
			// the rest of the add-in.
			progressHandle.ProgressThread.CurrentUICulture = global::System.Threading.Thread.CurrentThread.CurrentUICulture;
			progressHandle.ProgressThread.Start(progressHandle);
			progressHandle.MainThreadBlockEvent.WaitOne();
			// Reset right after the shown signal so that a later set means cancel or close, which
			// SetValue, PerformStep and SetChildValue poll for.
			progressHandle.MainThreadBlockEvent.Reset();
			// Section infos go through Invoke because the form's fields belong to the dialog
			// thread.
			progressHandle.ProgressDialog.Invoke(new global::SelveFen.UI.Forms.ProgressDialog.SetSectionInfosInvoker(progressHandle.ProgressDialog.SetProgressSectionInfos), new object[] { sectionInfos });
			return progressHandle;
		}

		// Token: 0x06000464 RID: 1124 RVA: 0x00034330 File Offset: 0x00032530
		public static void SetSectionInfos(global::SelveFen.ProgressHandle handle, global::System.Collections.Generic.List<global::SelveFen.UI.Forms.ProgressDialog.SectionInfo> sectionInfos)
		{
			// Blocks while a cancel confirmation is pending so no update lands under the message
			// box.
			handle.MainThreadWaitEvent.WaitOne();
			handle.ProgressDialog.Invoke(new global::SelveFen.UI.Forms.ProgressDialog.SetSectionInfosInvoker(handle.ProgressDialog.SetProgressSectionInfos), new object[] { sectionInfos });
		}

		// Token: 0x06000465 RID: 1125 RVA: 0x000343B4 File Offset: 0x000325B4
		public static void SetSection(global::SelveFen.ProgressHandle handle, int section, int maxValue)
		{
			handle.MainThreadWaitEvent.WaitOne();
			handle.ProgressDialog.Invoke(new global::SelveFen.UI.Forms.ProgressDialog.SetSectionInvoker(handle.ProgressDialog.SetProgressSection), new object[] { section, maxValue });
		}

		// Token: 0x06000466 RID: 1126 RVA: 0x00034444 File Offset: 0x00032644
		public static bool SetValue(global::SelveFen.ProgressHandle handle, int value)
		{
			handle.MainThreadWaitEvent.WaitOne();
			// A set block event reads as a cancel only while the current section allows
			// cancelling; a Disabled section never reports cancel.
			bool flag = handle.ProgressDialog.cancelButton.Enabled && handle.MainThreadBlockEvent.WaitOne(0);
			bool flag2;
			// On cancel the value is not applied and true tells the caller to stop.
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

		// Token: 0x06000467 RID: 1127 RVA: 0x000344D8 File Offset: 0x000326D8
		public static bool PerformStep(global::SelveFen.ProgressHandle handle)
		{
			handle.MainThreadWaitEvent.WaitOne();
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

		// Token: 0x06000468 RID: 1128 RVA: 0x0003456C File Offset: 0x0003276C
		private void VisibleChildProgress(bool labelVisible, bool barVisible)
		{
			this.childProgressBar.Value = 0;
			this.childProgressBar.Visible = barVisible;
			this.childMessageLabel.Visible = labelVisible;
			global::System.GC.KeepAlive(this);
		}

		// Token: 0x06000469 RID: 1129 RVA: 0x000345B4 File Offset: 0x000327B4
		public static void VisibleChildProgress(global::SelveFen.ProgressHandle handle, bool labelVisible, bool barVisible)
		{
			handle.MainThreadWaitEvent.WaitOne();
			handle.ProgressDialog.Invoke(new global::SelveFen.UI.Forms.ProgressDialog.VisibleChildProgressInvoker(handle.ProgressDialog.VisibleChildProgress), new object[] { labelVisible, barVisible });
		}

		// Token: 0x0600046A RID: 1130 RVA: 0x00034640 File Offset: 0x00032840
		private void SetChildMessage(string message)
		{
			this.childMessageLabel.Text = message;
			global::System.GC.KeepAlive(this);
		}

		// Token: 0x0600046B RID: 1131 RVA: 0x00034668 File Offset: 0x00032868
		public static void SetChildMessage(global::SelveFen.ProgressHandle handle, string message)
		{
			handle.MainThreadWaitEvent.WaitOne();
			handle.ProgressDialog.Invoke(new global::SelveFen.UI.Forms.ProgressDialog.SetChildMessageInvoker(handle.ProgressDialog.SetChildMessage), new object[] { message });
		}

		// Token: 0x0600046C RID: 1132 RVA: 0x000346E0 File Offset: 0x000328E0
		private void SetChildValue(int value)
		{
			this.childProgressBar.Value = value;
			global::System.GC.KeepAlive(this);
		}

		// Token: 0x0600046D RID: 1133 RVA: 0x00034708 File Offset: 0x00032908
		public static bool SetChildValue(global::SelveFen.ProgressHandle handle, int value)
		{
			handle.MainThreadWaitEvent.WaitOne();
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

		// Token: 0x0600046E RID: 1134 RVA: 0x0003479C File Offset: 0x0003299C
		public static bool End(global::SelveFen.ProgressHandle handle)
		{
			// Returns false and does nothing if the handle is null, the dialog is gone or the
			// events were already cleared; after a successful End those events are nulled, so a
			// second End is a no-op.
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
							// Zero-timeout wait does not block; the Reset that follows clears any
							// leftover cancel signal so the wait below only returns on the
							// FormClosed signal.
							handle.MainThreadBlockEvent.WaitOne(0);
							handle.MainThreadBlockEvent.Reset();
							// Must be set before Close, otherwise OnFormClosing cancels the close
							// and the wait below never returns.
							handle.ProgressDialog.trueClose = true;
							handle.ProgressDialog.Invoke(new global::SelveFen.UI.Forms.ProgressDialog.EndInvoker(handle.ProgressDialog.ProgressEnd));
							// Waits until OnFormClosed signals, so the dialog thread has left
							// ShowDialog before the handle fields are cleared.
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

		// Token: 0x0600046F RID: 1135 RVA: 0x0003486C File Offset: 0x00032A6C
		private static void CreateProgressDialog(object @object)
		{
			// Runs on the dialog thread; the form is created here so this thread owns its window
			// handle.
			global::SelveFen.ProgressHandle progressHandle = (global::SelveFen.ProgressHandle)@object;
			global::SelveFen.UI.Forms.ProgressDialog progressDialog = new global::SelveFen.UI.Forms.ProgressDialog(progressHandle);
			progressHandle.ProgressDialog = progressDialog;
			((global::System.Windows.Forms.Form)progressDialog).Text = progressHandle.Title;
			progressHandle.ProgressDialog.SetMessage(progressHandle.InitializingMessage);
			// Blocks this thread in the dialog's message loop until the form truly closes.
			progressHandle.ProgressDialog.ShowDialog();
			progressHandle.ProgressDialog = null;
		}

		// Token: 0x06000472 RID: 1138 RVA: 0x00034968 File Offset: 0x00032B68
		private void SetProgressSectionInfos(global::System.Collections.Generic.List<global::SelveFen.UI.Forms.ProgressDialog.SectionInfo> sectionInfos)
		{
			this.sectionInfos = sectionInfos;
			base.Update();
		}

		// Token: 0x06000473 RID: 1139 RVA: 0x00034984 File Offset: 0x00032B84
		private void SetProgressSection(int section, int maxValue)
		{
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
				// A zero ratio hides the main bar for this section, and SetProgressValue then
				// leaves it untouched.
				this.progressBar.Visible = this.sectionRangeValue != 0;
			}
			else
			{
				this.messageLabel.Text = "Section (" + this.currentSection.ToString() + ") ...";
				this.cancelButton.Enabled = true;
				this.sectionRangeValue = 0;
			}
			// Sums the ratios of all sections before the current one to get the bar offset.
			// Example: ratios 200, 300, 500 and section 2 give base 500.
			int num = 0;
			int num2 = 0;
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

		// Token: 0x06000474 RID: 1140 RVA: 0x00034AC8 File Offset: 0x00032CC8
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
			int num2 = this.currentSection;
			bool flag2 = num2 < this.sectionInfos.Count && !string.IsNullOrEmpty(this.sectionInfos[num2].CountText);
			if (flag2)
			{
				// CountText is a format string getting the current value as {0} and the section
				// maximum as {1}.
				this.progressLabel.Text = string.Format(this.sectionInfos[this.currentSection].CountText, this.sectionCurrentValue, this.sectionMaxValue);
			}
			else
			{
				this.progressLabel.Text = "";
			}
			base.Update();
		}

		// Token: 0x06000475 RID: 1141 RVA: 0x00034BA0 File Offset: 0x00032DA0
		private void ProgressPerformStep()
		{
			int num = this.sectionCurrentValue + 1;
			this.sectionCurrentValue = num;
			this.SetProgressValue(num);
		}

		// Token: 0x06000476 RID: 1142 RVA: 0x00034BCC File Offset: 0x00032DCC
		private void SetMessage(string message)
		{
			this.messageLabel.Text = message;
			global::System.GC.KeepAlive(this);
		}

		// Token: 0x06000477 RID: 1143 RVA: 0x00034BEC File Offset: 0x00032DEC
		private void ProgressEnd()
		{
			this.Close();
		}

		// Token: 0x06000478 RID: 1144 RVA: 0x00034BF8 File Offset: 0x00032DF8
		protected override void OnShown(global::System.EventArgs e)
		{
			base.OnShown(e);
			// Releases the caller waiting in Start once the window exists.
			this.handle.MainThreadBlockEvent.Set();
			global::System.GC.KeepAlive(this);
		}

		// Token: 0x06000479 RID: 1145 RVA: 0x00034C28 File Offset: 0x00032E28
		protected override void OnFormClosed(global::System.Windows.Forms.FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			// Releases the caller waiting in End after the close has finished.
			this.handle.MainThreadBlockEvent.Set();
			global::System.GC.KeepAlive(this);
		}

		// Token: 0x0600047A RID: 1146 RVA: 0x00034C58 File Offset: 0x00032E58
		protected override void OnFormClosing(global::System.Windows.Forms.FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			// Any close not started by End, such as the cancel button, Escape or the title bar
			// close box, is turned into a cancel request and the form stays open.
			bool flag = !this.trueClose;
			if (flag)
			{
				// The closed flag makes the confirmation appear at most once; later close attempts
				// skip straight to cancelling.
				bool flag2 = !this.closed && base.DialogResult == global::System.Windows.Forms.DialogResult.Cancel;
				if (flag2)
				{
					int num = this.currentSection;
					bool flag3 = num < this.sectionInfos.Count && this.sectionInfos[num].Mode == global::SelveFen.UI.Forms.ProgressDialog.SectionInfo.CancelMode.EnabledAndWarning;
					if (flag3)
					{
						// Pauses worker updates while the box is modal, so they do not marshal
						// into the dialog during the question.
						this.handle.MainThreadWaitEvent.Reset();
						bool flag4 = global::System.Windows.Forms.MessageBox.Show(this, global::SelveFen.LanguageText.ProgressDialog.Message01, base.Text, global::System.Windows.Forms.MessageBoxButtons.YesNo, global::System.Windows.Forms.MessageBoxIcon.Asterisk, global::System.Windows.Forms.MessageBoxDefaultButton.Button2) == global::System.Windows.Forms.DialogResult.No;
						if (flag4)
						{
							this.handle.MainThreadWaitEvent.Set();
							// Clearing DialogResult keeps ShowDialog from ending, since a modal
							// form closes once DialogResult is set.
							base.DialogResult = global::System.Windows.Forms.DialogResult.None;
							e.Cancel = true;
							global::System.GC.KeepAlive(this);
							return;
						}
					}
				}
				this.closed = true;
				e.Cancel = true;
				// Signals cancel only if the current section allows it; otherwise the close is
				// simply swallowed.
				bool enabled = this.cancelButton.Enabled;
				if (enabled)
				{
					this.handle.MainThreadBlockEvent.Set();
					this.handle.MainThreadWaitEvent.Set();
				}
				global::System.GC.KeepAlive(this);
			}
		}

		// Token: 0x0600047B RID: 1147 RVA: 0x00034D74 File Offset: 0x00032F74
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

		// Token: 0x04000252 RID: 594
		private global::System.Windows.Forms.Label messageLabel;

		// Token: 0x04000253 RID: 595
		private global::System.Windows.Forms.ProgressBar progressBar;

		// Token: 0x04000254 RID: 596
		private global::System.Windows.Forms.Button cancelButton;

		// Token: 0x04000255 RID: 597
		private global::System.Windows.Forms.Label progressLabel;

		// Token: 0x04000256 RID: 598
		private global::System.Windows.Forms.ProgressBar childProgressBar;

		// Token: 0x04000257 RID: 599
		private global::System.Windows.Forms.Label childMessageLabel;

		// Token: 0x04000258 RID: 600
		private global::System.ComponentModel.Container components;

		// Token: 0x04000259 RID: 601
		private global::System.Collections.Generic.List<global::SelveFen.UI.Forms.ProgressDialog.SectionInfo> sectionInfos;

		// Token: 0x0400025A RID: 602
		private global::SelveFen.ProgressHandle handle;

		// Token: 0x0400025B RID: 603
		private int currentSection;

		// Token: 0x0400025C RID: 604
		private int sectionBaseValue;

		// Token: 0x0400025D RID: 605
		private int sectionRangeValue;

		// Token: 0x0400025E RID: 606
		private int sectionMaxValue;

		// Token: 0x0400025F RID: 607
		private int sectionCurrentValue;

		// Token: 0x04000260 RID: 608
		private bool trueClose;

		// Token: 0x04000261 RID: 609
		private bool closed;

		// Token: 0x020000A4 RID: 164
		public class SectionInfo
		{
			/// <summary>
			/// Section shown in the main label while this section is current.
			/// </summary>
			public string Message;

			/// <summary>
			/// Optional format string for the count label; null or empty clears the label.
			/// </summary>
			public string CountText;

			/// <summary>
			/// Share of the main bar's 1000 steps; the ratios of all sections are expected to add
			/// up to no more than 1000.
			/// </summary>
			public int Ratio;

			/// <summary>
			/// Disabled greys out the cancel button, and EnabledAndWarning asks for confirmation
			/// before cancelling.
			/// </summary>
			public global::SelveFen.UI.Forms.ProgressDialog.SectionInfo.CancelMode Mode;

			public SectionInfo(string message, string countText, int ratio, global::SelveFen.UI.Forms.ProgressDialog.SectionInfo.CancelMode cancelMode)
			{
				this.Message = message;
				this.CountText = countText;
				this.Ratio = ratio;
				this.Mode = cancelMode;
			}

			// Token: 0x02000DD6 RID: 3542
			public enum CancelMode
			{
				// Token: 0x04003FB6 RID: 16310
				Disabled,
				// Token: 0x04003FB7 RID: 16311
				Enabled,
				// Token: 0x04003FB8 RID: 16312
				EnabledAndWarning
			}
		}

		// Token: 0x020000A5 RID: 165
		// (Invoke) Token: 0x06000D7E RID: 3454
		public delegate void EndInvoker();

		// Token: 0x020000A6 RID: 166
		// (Invoke) Token: 0x06000D82 RID: 3458
		public delegate void PerformStepInvoker();

		// Token: 0x020000A7 RID: 167
		// (Invoke) Token: 0x06000D86 RID: 3462
		public delegate void SetChildMessageInvoker(string message);

		// Token: 0x020000A8 RID: 168
		// (Invoke) Token: 0x06000D8A RID: 3466
		public delegate void SetChildValueInvoker(int value);

		// Token: 0x020000A9 RID: 169
		// (Invoke) Token: 0x06000D8E RID: 3470
		public delegate void SetSectionInfosInvoker(global::System.Collections.Generic.List<global::SelveFen.UI.Forms.ProgressDialog.SectionInfo> sectionInfos);

		// Token: 0x020000AA RID: 170
		// (Invoke) Token: 0x06000D92 RID: 3474
		public delegate void SetSectionInvoker(int section, int maxValue);

		// Token: 0x020000AB RID: 171
		// (Invoke) Token: 0x06000D96 RID: 3478
		public delegate void SetValueInvoker(int value);

		// Token: 0x020000AC RID: 172
		// (Invoke) Token: 0x06000D9A RID: 3482
		public delegate void VisibleChildProgressInvoker(bool labelVisible, bool barVisible);
	}
}
