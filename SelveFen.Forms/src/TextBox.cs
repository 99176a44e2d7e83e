/*
 * Replaces the text box's context menu with Cut, Copy and Paste items that share one click
 * handler, which picks the action by item Name. Before the menu shows, Menu_Opening focuses the
 * box and calls the overridable OnContextMenuOpening, which hides the edit items when ReadOnly and
 * enables them from the selection and clipboard. WndProc drops right-button-up messages outside
 * the client area, so no menu appears there.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;

namespace SelveFen.Forms
{
	//####################
	//	class TextBox
	//####################
	/// <summary>
	///		ユーザーが入力したテキストの編集に使用できる Windows のテキスト ボックス コントロールを表します。
	/// </summary>
	public class TextBox : System.Windows.Forms.TextBox
	{
		private const int WM_RBUTTONUP = 0x0205;	//右ボタンを離したときのメッセージ

		/// <summary>
		///		コンストラクタです。
		/// </summary>
		public TextBox()
			:base()
		{
			// If building the menu throws, the half-built control is disposed before the exception
			// is rethrown.
			try
			{
				ContextMenuStrip cms = null;
				ToolStripMenuItem cut   = null;
				ToolStripMenuItem copy  = null;
				ToolStripMenuItem paste = null;
				List<ToolStripItem> tsiList = new List<ToolStripItem>();
                //文脈メニューのItemのClickイベントハンドラ
                EventHandler eh = new EventHandler( MenuItem_Click );

				// Each item's Name, not its Text, is the key matched in OnContextMenuOpening and
				// MenuItem_Click, so those strings must stay in step with these.
				cut = new ToolStripMenuItem();
				cut.Text = "切り取り";
				cut.Name = "cut";
				cut.Click+= eh;
				tsiList.Add( cut );

				copy = new ToolStripMenuItem();
				copy.Text = "コピー";
				copy.Name = "copy";
				copy.Click += eh;
				tsiList.Add( copy );

				paste = new ToolStripMenuItem();
				paste.Text = "貼り付け";
				paste.Name = "paste";
				paste.Click += eh;
				tsiList.Add(paste);

				cms = new ContextMenuStrip();
				{
					cms.SuspendLayout();

					cms.Items.AddRange( tsiList.ToArray() );
					//ContextMenuStripが開こうとするときのイベントハンドラを追加
					cms.Opening += new CancelEventHandler( Menu_Opening );
					this.ContextMenuStrip = cms;


					cms.ResumeLayout(false);
				}
			}
			catch
			{
				Dispose(true);
				throw;
			}
		}

		//####################
		//	void OnContextMenuOpening( CancelEventArgs e )
		//####################
		/// <summary>
		///		文脈メニューが開く前の処理をします。
		/// </summary>
		/// <param name="e">イベントに関連のあるデータです。</param>
		protected virtual void OnContextMenuOpening( CancelEventArgs e )
		{
			// Every item is cast to ToolStripMenuItem, so adding another kind of item to this menu
			// makes the loop throw InvalidCastException.
			foreach( ToolStripMenuItem tsmi in this.ContextMenuStrip.Items )
			{
				if( tsmi.Name == "copy" || tsmi.Name == "cut" )
				{
					// A zero-length selection disables both Cut and Copy.
					tsmi.Enabled = ( 0 < SelectionLength );
				}
				if( tsmi.Name == "cut" )
				{
					tsmi.Visible = !ReadOnly;
					tsmi.Enabled = ( 0 < SelectionLength );
				}
				if( tsmi.Name == "paste" )
				{
					tsmi.Visible = !ReadOnly;
					// Paste is enabled only when the clipboard holds data reporting a Text format;
					// an empty clipboard leaves it disabled.
					IDataObject data = System.Windows.Forms.Clipboard.GetDataObject();
					if( data != null )
					{
						tsmi.Enabled = data.GetDataPresent( DataFormats.Text );
					}
					else
					{
						tsmi.Enabled = false;
					}
				}
			}
		}

		//####################
		//	void WndProc( ref Message m )
		//####################
		/// <summary>
		/// Windows メッセージを処理します。
		/// </summary>
		/// <param name="m">処理対象の Windows メッセージ。</param>
		/// <remarks>
		///		読み取り専用で、かつ右クリックした時に、そこにカーソルを移動するように
		///		文脈メニューを自動表示してくれるので、一瞬カーソルが移って、また戻るように見えて鬱陶しいので、
		///		右クリックメッセージを受け取ったとき、右クリック時のカーソル位置が
		///		コントロールの範囲外であった場合、キャプチャーを解除して、キャプチャーできなくしています。
		/// </remarks>
		protected override void WndProc(ref Message m)
		{
			if( ( m.Msg == WM_RBUTTONUP ) )
			{
				// LParam packs client coordinates as low word X and high word Y; for example
				// 0x00140032 gives X 50 and Y 20. Masking to 16 bits turns a negative coordinate
				// into a large positive one, which still falls outside the rectangle.
				int xPos = (int)( m.LParam.ToInt64() & 0xFFFF );
				int yPos = (int)( m.LParam.ToInt64() >> 16 ) & 0xFFFF;
				if( !this.ClientRectangle.Contains( xPos, yPos ) )
				{
					// Outside the client area the message is not passed on; capture is released
					// instead, so the base control never sees this button-up.
					this.Capture = false;
				}
				else
				{
					base.WndProc( ref m );
				}
			}
			else
			{
				base.WndProc( ref m );
			}
		}

		//####################
		//	void Menu_Opening( object sender, CancelEventArgs e )
		//####################
		/// <summary>
		/// 文脈メニューが開く前のイベントハンドラです。
		/// </summary>
		/// <param name="sender">イベントの発生元。</param>
		/// <param name="e">イベントに関連のあるデータです。</param>
		protected void Menu_Opening( object sender, CancelEventArgs e )
		{
			//右クリック時にフォーカスを移す
			Focus();
			//文脈メニューを用意
			OnContextMenuOpening( e );
		}

		//####################
		//	void MenuItem_Click( object sender, EventArgs e )
		//####################
		/// <summary>
		///		文脈メニューのClickイベントのイベントハンドラです。
		/// </summary>
		/// <param name="sender">イベントの発生元。</param>
		/// <param name="e">イベントに関連のあるデータです。</param>
		protected void MenuItem_Click( object sender, EventArgs e )
		{
			// Senders that are not menu items, and items with any other Name, are ignored.
			ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
			if( tsmi != null )
			{
				if( tsmi.Name == "cut" )
				{
					Cut();
				}
				else if( tsmi.Name == "copy" )
				{
					Copy();
				}
				else if( tsmi.Name == "paste" )
				{
					Paste();
				}
			}
		}
	}//end class TextBox
}//end namespace SelveFen.Forms
