/*
 * Builds a composite input row: a Panel holding a Label on the left and a TextBoxWithUnit to its
 * right, with the panel's properties and events forwarding to the inner box. A single split point
 * sets the layout: the label spans from x 4 up to it and the box from it to the panel's right
 * edge. OnHandleCreated and OnLayout reapply that rule, centring the box vertically and stretching
 * it to the right edge after resizes. The companion designer hides the numeric value properties
 * and SelectedIndex from the design-time property list.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SelveFen.Forms
{
	//####################
	//	class TextBoxWithHeadlineDesigner
	//####################
	/// <summary>
	/// デザインを指定する際の情報を提供します。
	/// </summary>
	public class TextBoxWithHeadlineDesigner : ControlDesigner
	{
		//####################
		//	void PostFilterProperties( IDictionary Properties )
		//####################
		/// <summary>
		/// 実装時に、Component に対して記述するプロパティ値を調整することができます。
		/// </summary>
		/// <param name="Properties">調整対象のプロパティ値を含む連想配列。</param>
		protected override void PostFilterProperties( IDictionary Properties )
		{
			// ValueDouble, ValueSingle and ValueInteger are parsed views of the text, so they are
			// not offered at design time; the text itself stays editable through Text.
			Properties.Remove("ValueDouble");
			Properties.Remove("ValueSingle");
			Properties.Remove("ValueInteger");
			Properties.Remove("SelectedIndex");
			GC.KeepAlive( this );
		}
	}//end class TextBoxWithHeadlineDesigner

	//####################
	//	class TextBoxWithHeadline
	//####################
	/// <summary>
	///		ヘッドライン付きのテキストボックスを表します。
	/// </summary>
	[Designer(typeof(TextBoxWithHeadlineDesigner))]
	public class TextBoxWithHeadline : Panel
	{
		/// <summary>
		/// This help topic belongs to the row itself and is independent of the inner
		/// TextBoxWithUnit's own HelpTopic; GetHelpTopic returns only this one.
		/// </summary>
		private string helpTopic;   //ヘルプトピック
		private Label label;   //ラベルテキスト
		private TextBoxWithUnit textBox; //テキストボックス

		//####################
		//	TextBoxWithHeadline( void )
		//####################
		/// <summary>
		/// 新しい TextBoxWithHeadline クラスのインスタンスを初期化します。
		/// </summary>
		public TextBoxWithHeadline()
			:base()
		{
			try
			{
				this.SuspendLayout();

				helpTopic = "";
				//------------------------------
				//label
				//------------------------------
				label = new Label();
				{//label
					label.Name     = "Label";
					// The starting geometry matches DefaultSize 130x22: the label covers x 4 to 50
					// and the box x 50 to 130, the same split that HeadlineWidth 50 produces.
					label.Location = new Point( 4, 0 );
					label.Size     = new Size( 46, 22 );
					label.Text     = "Label";
					label.TextAlign = ContentAlignment.MiddleLeft;
					label.Anchor = (System.Windows.Forms.AnchorStyles)(
						System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom |
						System.Windows.Forms.AnchorStyles.Left );
				}
				//------------------------------
				//テキストボックス
				//------------------------------
				this.textBox = new TextBoxWithUnit();
				{
					this.textBox.Name     = "TextBox";
					this.textBox.Location = new Point( 50, 2 );
					this.textBox.Size     = new Size( 80, 19 );
				}
				this.Controls.Add( textBox );
				this.Controls.Add( label );
				// ResumeLayout(false) skips the immediate layout pass; positions are recomputed by
				// OnLayout and OnHandleCreated when layout next runs.
				this.ResumeLayout( false );

			}
			catch
			{
				// A failure while building the children disposes the panel before rethrowing.
				Dispose(true);
				throw;
			}
		}//end TextBoxWithHeadline()

		//####################
		//	TextBox TextBox
		//####################
		/// <summary>
		///		テキスト ボックス コントロールを取得します。
		/// </summary>
		[Browsable(true)]
		[CategoryAttribute("コントロール")]
		[Description("コンボボックスです。")]
		public System.Windows.Forms.TextBox TextBox
		{
			// The inner box is returned typed as the base System.Windows.Forms.TextBox, so callers
			// need a cast to reach TextBoxWithUnit members; this class also forwards the main ones
			// directly.
			get { return textBox; }
		}

		//####################
		//	Label Label
		//####################
		/// <summary>
		/// ラベルを取得します。
		/// </summary>
		[BrowsableAttribute(true)]
		[CategoryAttribute("コントロール")]
		[Description("ラベルです。")]
		public Label Label
		{
			get { return label; }
		}

		//####################
		//	String HelpTopic
		//####################
		/// <summary>
		/// ヘルプのトピックを取得、設定します。
		/// </summary>
		[BrowsableAttribute(true)]
		[CategoryAttribute("TextBoxWithHeadline")]
		[DefaultValueAttribute("")]
		[Description("ヘルプのトピック")]
		public string HelpTopic
		{
			get{ return helpTopic; }
			set{ helpTopic = value; }
		}

		//####################
		//	Int32 HeadlineWidth
		//####################
		/// <summary>
		///		ヘッドライン部分の幅を取得、設定します。
		/// </summary>
		[BrowsableAttribute(true)]
		[CategoryAttribute("TextBoxWithHeadline")]
		[DefaultValueAttribute(50)]
		[DescriptionAttribute("ラベル部分の幅を設定します")]
		[LocalizableAttribute(true)]
		public int HeadlineWidth
		{
			get
			{
				// The split point is read back from the box's Left, not the label's width, so it
				// reflects any direct move of the box.
				int result = this.textBox.Left;
				GC.KeepAlive( this );
				return result;
			}
			set
			{
				// The label starts at x 4, so value - 4 puts its right edge on the split point.
				// Example: panel Width 130 and value 50 give label width 46, box Left 50 and box
				// width 80.
				this.label.Width = value - 4;
				this.textBox.Left = value;
				int w1 = this.textBox.Left;
				int w2 = this.Width - w1;
				this.textBox.Width = w2;
				GC.KeepAlive( this );
			}
		}

		//####################
		//	String LabelText
		//####################
		/// <summary>
		/// ラベル名を定義します。
		/// </summary>
		[BrowsableAttribute(true)]
		[CategoryAttribute("TextBoxWithHeadline")]
		[DefaultValueAttribute("Label")]
		[DescriptionAttribute("ラベル名を設定します")]
		[LocalizableAttribute(true)]
		public string LabelText
		{
			get{ string result = label.Text; GC.KeepAlive( this ); return result; }
			set{ label.Text = value; GC.KeepAlive( this ); }
		}

		//####################
		//	String Text
		//####################
		/// <summary>
		/// エディットのテキストを定義します。
		/// </summary>
		[DescriptionAttribute("エディットのテキストを設定します")]
		[BrowsableAttribute(true)]
		[CategoryAttribute("TextBoxWithHeadline")]
		[LocalizableAttribute(true)]
		[DefaultValueAttribute("")]
		public override string Text
		{
			get
			{
				// The panel's own Text is not consulted. The inner box returns its unformatted
				// value even while a formatted one is displayed.
				string result = textBox.Text;
				GC.KeepAlive( this );
				return result;
			}
			set
			{
				textBox.Text = value;
				GC.KeepAlive( this );
			}
		}//end Text

		//####################
		//	ValueType ValueType
		//####################
		/// <summary>
		/// 値のタイプを取得または設定します。
		/// </summary>
		[BrowsableAttribute(true)]
		[CategoryAttribute("TextBoxWithHeadline")]
		[DefaultValueAttribute(ValueType.Text)]
		[DescriptionAttribute("値のタイプ")]
		public ValueType ValueType
		{
			get
			{
				// On the inner box this also sets MaxLength (11, 23 or 32766 characters), turns
				// the IME off for Integer and Double, and reformats the shown text.
				ValueType result = textBox.ValueType;
				GC.KeepAlive( this );
				return result;
			}
			set
			{
				textBox.ValueType = value;
				GC.KeepAlive( this );
			}
		}

		//####################
		//	String FormatString
		//####################
		/// <summary>
		///		表示書式を表す値を取得、設定します。
		/// </summary>
		/// <remarks>
		///		この値を設定すると単位の設定は無視されます。
		/// </remarks>
		[BrowsableAttribute(true)]
		[CategoryAttribute("TextBoxWithHeadline")]
		[DefaultValueAttribute("")]
		[DescriptionAttribute("文字列の表示書式を設定します。この値が設定されると単位は無視されます。")]
		[LocalizableAttribute(true)]
		public string FormatString
		{
			get{
				// While the inner box is unfocused, a non-empty format is applied with
				// String.Format to the text parsed as the current ValueType, or to the raw text
				// when parsing fails or the type is Text; empty text or an empty format shows the
				// text unchanged.
				string result = textBox.FormatString;
				GC.KeepAlive( this );
				return result;
			}
			set{
				textBox.FormatString = value;
				GC.KeepAlive( this );
			}
		}//end FormatString

		//####################
		//	Boolean ReadOnly
		//####################
		/// <summary>
		///		読み取り専用かどうかを表す値を取得、設定します。
		/// </summary>
		[BrowsableAttribute(true)]
		[CategoryAttribute("TextBoxWithHeadline")]
		[DefaultValueAttribute(false)]
		[DescriptionAttribute("読み取り専用")]
		public bool ReadOnly
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get{
				bool result = textBox.ReadOnly;
				GC.KeepAlive( this );
				return result;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set{
				textBox.ReadOnly = value;
				GC.KeepAlive( this );
			}
		}//end ReadOnly

		//####################
		//	Double ValueDouble
		//####################
		/// <summary>
		/// ボックスに表示されている浮動小数点数、倍精度浮動小数点数 (Double) 型の数値を取得または設定します。
		/// </summary>
		public double ValueDouble
		{
			get
			{
				// The inner box converts its unformatted Text through DotCAD.Math.StringConvert;
				// the setter writes the number's ToString() form back as Text, which raises the
				// inner TextChanged when the text differs.
				double result = this.textBox.ValueDouble;
				GC.KeepAlive( this );
				return result;
			}
			set
			{
				this.textBox.ValueDouble = value;
				GC.KeepAlive( this );
			}
		}

		//####################
		//	Single ValueSingle
		//####################
		/// <summary>
		/// ボックスに表示されている浮動小数点数、単精度浮動小数点数 (Single) 型の数値を取得または設定します。
		/// </summary>
		public float ValueSingle
		{
			get
			{
				float result = this.textBox.ValueSingle;
				GC.KeepAlive( this );
				return result;
			}
			set
			{
				this.textBox.ValueSingle = value;
				GC.KeepAlive( this );
			}
		}

		//####################
		//	Int32 ValueInteger
		//####################
		/// <summary>
		/// ボックスに表示されている浮動小数点数、32 ビット符号付き整数 (Int32) 型の数値を取得または設定します。
		/// </summary>
		public int   ValueInteger
		{
			get
			{
				int result = this.textBox.ValueInteger;
				GC.KeepAlive( this );
				return result;
			}
			set
			{
				this.textBox.ValueInteger = value;
				GC.KeepAlive( this );
			}
		}

		//####################
		//	Size DefaultSize
		//####################
		/// <summary>
		///		デフォルトのサイズです。
		/// </summary>
		protected override Size DefaultSize
		{
			get
			{
				// 130x22 matches the child layout built in the constructor, so a newly placed row
				// needs no resize to line up.
				Size result = new Size( 130, 22 );
				try
				{
					return result;
				}
				finally
				{
					GC.KeepAlive( this );
				}
			}
		}

		//####################
		//	Padding DefaultMargin
		//####################
		/// <summary>
		///		余白です。
		/// </summary>
		protected override Padding DefaultMargin
		{
			get
			{
				// A zero margin lets rows stack with no gap inside layout panels that honour
				// Margin.
				Padding result = new Padding( 0 );
				try
				{
					return result;
				}
				finally
				{
					GC.KeepAlive( this );
				}
			}
		}

		//####################
		//	String GetHelpTopic()
		//####################
		/// <summary>
		/// ヘルプのトピックを取得して返します。
		/// </summary>
		public virtual string GetHelpTopic()
		{
			return this.helpTopic;
		}

		//####################
		//	void OnHandleCreated( EventArgs eventargs )
		//####################
		/// <summary>
		/// OnHandleCreatedイベントを発生させます。
		/// </summary>
		/// <param name="eventargs">イベントに関連のあるデータです。</param>
		protected override void OnHandleCreated( EventArgs eventargs )
		{
			base.OnHandleCreated(eventargs);
			// The box is centred by Top = (Height + 1 - box height) / 2 with integer division;
			// Height 22 and box height 19 give 2. It is then stretched from its Left to the
			// panel's right edge, so the split point stays fixed while the width follows the
			// panel.
			int h1 = 1 - this.textBox.Height;
			int h2 = ( this.Height + h1 ) / 2;
			this.textBox.Top = h2;
			int w1 = this.textBox.Left;
			int w2 = this.Width - w1;
			this.textBox.Width = w2;
			GC.KeepAlive( this );
		}

		//####################
		//	void OnLayout( LayoutEventArgs eventargs )
		//####################
		/// <summary>
		/// OnLayoutイベントを発生させます。
		/// </summary>
		/// <param name="eventargs">レイアウト イベント データ。</param>
		protected override void OnLayout( LayoutEventArgs eventargs )
		{
			base.OnLayout( eventargs );
			// Same rule as OnHandleCreated, repeated on every layout pass so the box is re-centred
			// and re-stretched after each resize.
			int h1 = 1 - this.textBox.Height;
			int h2 = ( this.Height + h1 ) / 2;
			this.textBox.Top = h2;
			int w1 = this.textBox.Left;
			int w2 = this.Width - w1;
			this.textBox.Width = w2;
			GC.KeepAlive( this );
		}

		//####################
		//	void OnGotFocus( EventArgs eventargs )
		//####################
		/// <summary>
		/// OnGotFocusイベントを発生させます。
		/// </summary>
		/// <param name="eventargs">イベントに関連のあるデータです。</param>
		protected override void OnGotFocus( EventArgs eventargs )
		{
			base.OnGotFocus( eventargs );
			// Focus given to the panel, for example by tabbing, is passed on to the inner box so
			// the caret lands in the editable part.
			this.textBox.Focus();
			GC.KeepAlive( this );
		}

		//####################
		//	event EventHandler TextChanged
		//####################
		/// <summary>
		///		Textプロパティの値がコントロールで変更されたときに発生します。
		/// </summary>
		[BrowsableAttribute(true)]
		[CategoryAttribute("TextBoxWithHeadline")]
		[Description("Textプロパティの値がコントロールで変更されたときに発生するイベントです。")]
		public event EventHandler TextChanged
		{
			add
			{
				// Handlers are attached to the inner box, so their sender is that box, not this
				// panel. The inner box suppresses TextChanged during its focus-driven format
				// swaps, so these handlers see changes to the value but not display reformatting.
				this.textBox.TextChanged += value;
				GC.KeepAlive( this );
			}
			remove
			{
				this.textBox.TextChanged -= value;
				GC.KeepAlive( this );
			}
		}

		//####################
		//	event EventHandler Enter
		//####################
		/// <summary>
		///		コントロールが入力されると発生します。
		/// </summary>
		[Description("コントロールが入力されると発生します。")]
		[CategoryAttribute("TextBoxWithHeadline")]
		[BrowsableAttribute(true)]
		public event EventHandler Enter
		{
			add
			{
				// Enter, like Leave below, reports focus entering or leaving the inner box rather
				// than the panel as a whole.
				this.textBox.Enter += value;
				GC.KeepAlive( this );
			}
			remove
			{
				this.textBox.Enter -= value;
				GC.KeepAlive( this );
			}
		}
		//####################
		//	event EventHandler Leave
		//####################
		/// <summary>
		///		入力フォーカスがコントロールを離れると発生します。
		/// </summary>
		[Description("入力フォーカスがコントロールを離れると発生します。")]
		[CategoryAttribute("TextBoxWithHeadline")]
		[BrowsableAttribute(true)]
		public event EventHandler Leave
		{
			add
			{
				this.textBox.Leave += value;
				GC.KeepAlive( this );
			}
			remove
			{
				this.textBox.Leave -= value;
				GC.KeepAlive( this );
			}
		}

		//####################
		//	event EventHandler LostFocus
		//####################
		/// <summary>
		///		コントロールにフォーカスがなくなると発生します。
		/// </summary>
		[BrowsableAttribute(true)]
		[CategoryAttribute("TextBoxWithHeadline")]
		[Description("コントロールにフォーカスがなくなると発生します。")]
		public event EventHandler LostFocus
		{
			add
			{
				// TextBoxWithUnit swaps in the formatted display text before calling
				// base.OnLostFocus, so by the time these handlers run that swap has already
				// happened.
				this.textBox.LostFocus += value;
				GC.KeepAlive( this );
			}
			remove
			{
				this.textBox.LostFocus -= value;
				GC.KeepAlive( this );
			}
		}

		//####################
		//	event EventHandler CalculateOpening
		//####################
		/// <summary>
		///		計算機が表示される直前に発生します。
		/// </summary>
		[BrowsableAttribute(true)]
		[CategoryAttribute("TextBoxWithHeadline")]
		[Description("計算機が表示される直前に発生するイベントです。")]
		public event EventHandler CalculateOpening
		{
			add
			{
				// The inner box stores these handlers and raises them through
				// raise_CalculateOpening and raise_CalculateClosed; the sender is whatever those
				// calls pass.
				this.textBox.CalculateOpening += value;
				GC.KeepAlive( this );
			}
			remove
			{
				this.textBox.CalculateOpening -= value;
				GC.KeepAlive( this );
			}
		}

		//####################
		//	event EventHandler CalculateClosed
		//####################
		/// <summary>
		///		計算機が閉じられた時に発生します。
		/// </summary>
		[BrowsableAttribute(true)]
		[CategoryAttribute("TextBoxWithHeadline")]
		[Description("計算機が閉じられた時に発生するイベントです。")]
		public event EventHandler CalculateClosed
		{
			add
			{
				this.textBox.CalculateClosed += value;
				GC.KeepAlive( this );
			}
			remove
			{
				this.textBox.CalculateClosed -= value;
				GC.KeepAlive( this );
			}
		}

		//####################
		//	event EventHandler TextBoxClick
		//####################
		/// <summary>
		///		エディットをクリックすると発生します。
		/// </summary>
		[BrowsableAttribute(true)]
		[CategoryAttribute("TextBoxWithHeadline")]
		[Description("エディットをクリックすると発生するイベントです。")]
		public event EventHandler TextBoxClick
		{
			add
			{
				// This maps to the inner box's Click, so clicks on the label or on bare panel area
				// do not raise it.
				this.textBox.Click += value;
				GC.KeepAlive( this );
			}
			remove
			{
				this.textBox.Click -= value;
				GC.KeepAlive( this );
			}
		}
	}//end class TextBoxWithHeadline
}//end namespace SelveFen.Forms
