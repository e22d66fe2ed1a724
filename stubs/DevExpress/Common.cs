// Stand-in for the DevExpress WinForms controls the SQLSrvGUI client uses: appearance and
// look-and-feel objects, repository items and the ButtonEdit editor, built on System.Windows.Forms.
// Designer-only options are plain settable properties that do nothing.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
	public enum HorzAlignment { Default, Near, Center, Far }
	public enum VertAlignment { Default, Top, Center, Bottom }
	public enum DefaultBoolean { True, False, Default }

	public class AppearanceOptions
	{
		public bool UseBackColor { get; set; }
		public bool UseForeColor { get; set; }
		public bool UseFont { get; set; }
		public bool UseBorderColor { get; set; }
		public bool UseTextOptions { get; set; }
		public bool UseImage { get; set; }
	}

	public class TextOptions
	{
		public HorzAlignment HAlignment { get; set; }
		public VertAlignment VAlignment { get; set; }
		public WordWrap WordWrap { get; set; }
	}

	public enum WordWrap { Default, Wrap, NoWrap }

	/// <summary>Colours and font of one visual element; honoured where the stand-in paints.</summary>
	public class AppearanceObject
	{
		public AppearanceObject() { Options = new AppearanceOptions(); TextOptions = new TextOptions(); }
		public Color BackColor { get; set; }
		public Color BackColor2 { get; set; }
		public Color ForeColor { get; set; }
		public Color BorderColor { get; set; }
		public Font Font { get; set; }
		public AppearanceOptions Options { get; private set; }
		public TextOptions TextOptions { get; private set; }
	}

	/// <summary>The appearance set of a TreeList or GridView.</summary>
	public class ViewAppearances
	{
		public ViewAppearances()
		{
			FocusedRow = new AppearanceObject(); HideSelectionRow = new AppearanceObject();
			TreeLine = new AppearanceObject(); Row = new AppearanceObject(); EvenRow = new AppearanceObject();
			OddRow = new AppearanceObject(); HeaderPanel = new AppearanceObject(); Empty = new AppearanceObject();
			FocusedCell = new AppearanceObject(); SelectedRow = new AppearanceObject();
			GroupPanel = new AppearanceObject(); HorzLine = new AppearanceObject(); VertLine = new AppearanceObject();
		}
		public AppearanceObject FocusedRow { get; private set; }
		public AppearanceObject HideSelectionRow { get; private set; }
		public AppearanceObject TreeLine { get; private set; }
		public AppearanceObject Row { get; private set; }
		public AppearanceObject EvenRow { get; private set; }
		public AppearanceObject OddRow { get; private set; }
		public AppearanceObject HeaderPanel { get; private set; }
		public AppearanceObject Empty { get; private set; }
		public AppearanceObject FocusedCell { get; private set; }
		public AppearanceObject SelectedRow { get; private set; }
		public AppearanceObject GroupPanel { get; private set; }
		public AppearanceObject HorzLine { get; private set; }
		public AppearanceObject VertLine { get; private set; }
	}
}

namespace DevExpress.LookAndFeel
{
	public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin }

	public class UserLookAndFeel
	{
		public UserLookAndFeel() { UseDefaultLookAndFeel = true; Style = LookAndFeelStyle.Flat; }
		public LookAndFeelStyle Style { get; set; }
		public bool UseDefaultLookAndFeel { get; set; }
		public bool UseWindowsXPTheme { get; set; }
		public string SkinName { get; set; }
	}
}

namespace DevExpress.XtraEditors.Controls
{
	public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
	public enum ButtonPredefines { Ellipsis, Glyph, Close, Right, Left, Up, Down, OK, Plus, Minus, Delete, Combo }

	public class EditorButton
	{
		public EditorButton() : this(ButtonPredefines.Ellipsis) { }
		public EditorButton(ButtonPredefines kind) { Kind = kind; Visible = true; Enabled = true; Width = -1; Caption = ""; }
		public ButtonPredefines Kind { get; set; }
		public string Caption { get; set; }
		public bool Visible { get; set; }
		public bool Enabled { get; set; }
		public bool IsLeft { get; set; }
		public int Width { get; set; }
		public object Tag { get; set; }
		public Image Image { get; set; }
		public int Index { get; internal set; }
	}

	public class EditorButtonCollection : CollectionBase
	{
		public event EventHandler Changed;
		public EditorButton this[int index] { get { return (EditorButton)List[index]; } }
		public int Add(EditorButton button) { return List.Add(button); }
		public void AddRange(EditorButton[] buttons) { foreach (EditorButton b in buttons) List.Add(b); }
		protected override void OnInsertComplete(int index, object value) { Renumber(); }
		protected override void OnRemoveComplete(int index, object value) { Renumber(); }
		protected override void OnClearComplete() { Renumber(); }
		void Renumber()
		{
			for (int i = 0; i < Count; i++) this[i].Index = i;
			if (Changed != null) Changed(this, EventArgs.Empty);
		}
	}

	public class ButtonPressedEventArgs : EventArgs
	{
		public ButtonPressedEventArgs(EditorButton button) { Button = button; }
		public EditorButton Button { get; private set; }
	}
	public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

	public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
	public enum CheckStyles { Standard, Radio, UserDefined }
}

namespace DevExpress.XtraEditors.Repository
{
	using DevExpress.LookAndFeel;
	using DevExpress.Utils;
	using DevExpress.XtraEditors.Controls;

	/// <summary>Editor settings shared by a column or an editor; designer options only.</summary>
	public class RepositoryItem : Component, ISupportInitialize
	{
		public RepositoryItem() { LookAndFeel = new UserLookAndFeel(); Appearance = new AppearanceObject(); AutoHeight = true; }
		public string Name { get; set; }
		public bool AutoHeight { get; set; }
		public bool ReadOnly { get; set; }
		public BorderStyles BorderStyle { get; set; }
		public UserLookAndFeel LookAndFeel { get; private set; }
		public AppearanceObject Appearance { get; private set; }
		public void BeginInit() { }
		public void EndInit() { }
	}

	/// <summary>Marks a grid column as an editable check box.</summary>
	public class RepositoryItemCheckEdit : RepositoryItem
	{
		public string Caption { get; set; }
		public CheckStyles CheckStyle { get; set; }
		public object ValueChecked { get; set; }
		public object ValueUnchecked { get; set; }
	}

	public class RepositoryItemTextEdit : RepositoryItem { }

	public class RepositoryItemButtonEdit : RepositoryItemTextEdit
	{
		public RepositoryItemButtonEdit() { Buttons = new EditorButtonCollection(); }
		public EditorButtonCollection Buttons { get; private set; }
		public TextEditStyles TextEditStyle { get; set; }
		public event ButtonPressedEventHandler ButtonClick;
		internal void RaiseButtonClick(object sender, ButtonPressedEventArgs e) { if (ButtonClick != null) ButtonClick(sender, e); }
	}

	public class RepositoryItemCollection : CollectionBase
	{
		public RepositoryItem this[int index] { get { return (RepositoryItem)List[index]; } }
		public int Add(RepositoryItem item) { return List.Add(item); }
		public void AddRange(RepositoryItem[] items) { foreach (RepositoryItem i in items) List.Add(i); }
	}
}

namespace DevExpress.XtraEditors
{
	using DevExpress.XtraEditors.Controls;
	using DevExpress.XtraEditors.Repository;

	/// <summary>A text box with buttons at its right edge; each button raises ButtonClick.</summary>
	public class ButtonEdit : Control
	{
		readonly TextBox box = new TextBox();
		readonly Panel buttonPanel = new Panel();
		readonly RepositoryItemButtonEdit properties = new RepositoryItemButtonEdit();

		public ButtonEdit()
		{
			box.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			box.Dock = DockStyle.Fill;
			box.TextChanged += delegate { OnTextChanged(EventArgs.Empty); if (EditValueChanged != null) EditValueChanged(this, EventArgs.Empty); };
			box.KeyDown += delegate (object s, KeyEventArgs e) { OnKeyDown(e); };
			buttonPanel.Dock = DockStyle.Right;
			buttonPanel.Width = 0;
			Controls.Add(box);
			Controls.Add(buttonPanel);
			properties.Buttons.Changed += delegate { RebuildButtons(); };
		}

		protected override Size DefaultSize { get { return new Size(100, 21); } }

		public RepositoryItemButtonEdit Properties { get { return properties; } }

		public event ButtonPressedEventHandler ButtonClick;
		public event EventHandler EditValueChanged;

		public override string Text
		{
			get { return box.Text; }
			set { box.Text = value ?? ""; }
		}

		public object EditValue
		{
			get { return box.Text; }
			set { box.Text = value == null ? "" : value.ToString(); }
		}

		/// <summary>Raises ButtonClick as a press of the given button would.</summary>
		public void PerformClick(EditorButton button)
		{
			ButtonPressedEventArgs e = new ButtonPressedEventArgs(button);
			OnButtonClick(e);
		}

		protected virtual void OnButtonClick(ButtonPressedEventArgs e)
		{
			if (ButtonClick != null) ButtonClick(this, e);
			properties.RaiseButtonClick(this, e);
		}

		void RebuildButtons()
		{
			buttonPanel.Controls.Clear();
			int width = 0;
			for (int i = properties.Buttons.Count - 1; i >= 0; i--)
			{
				EditorButton eb = properties.Buttons[i];
				if (!eb.Visible) continue;
				Button b = new Button();
				b.Text = eb.Kind == ButtonPredefines.Ellipsis ? "..." : (eb.Caption ?? "");
				b.Width = eb.Width > 0 ? eb.Width : 22;
				b.Dock = DockStyle.Left;
				b.Enabled = eb.Enabled;
				b.FlatStyle = FlatStyle.System;
				EditorButton captured = eb;
				b.Click += delegate { OnButtonClick(new ButtonPressedEventArgs(captured)); };
				buttonPanel.Controls.Add(b);
				width += b.Width;
			}
			buttonPanel.Width = width;
		}
	}
}
