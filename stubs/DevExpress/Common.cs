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
	public class AppearanceOptions
	{
		public bool UseBackColor { get; set; }
		public bool UseForeColor { get; set; }
		public bool UseFont { get; set; }
	}

	/// <summary>Colours and font of one visual element; honoured where the stand-in paints.</summary>
	public class AppearanceObject
	{
		public AppearanceObject() { Options = new AppearanceOptions(); }
		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
		public Font Font { get; set; }
		public AppearanceOptions Options { get; private set; }
	}

	/// <summary>The appearance set of a TreeList.</summary>
	public class ViewAppearances
	{
		public ViewAppearances() { FocusedRow = new AppearanceObject(); HideSelectionRow = new AppearanceObject(); TreeLine = new AppearanceObject(); }
		public AppearanceObject FocusedRow { get; private set; }
		public AppearanceObject HideSelectionRow { get; private set; }
		public AppearanceObject TreeLine { get; private set; }
	}
}

namespace DevExpress.LookAndFeel
{
	public enum LookAndFeelStyle { Style3D }

	public class UserLookAndFeel
	{
		public UserLookAndFeel() { UseDefaultLookAndFeel = true; }
		public LookAndFeelStyle Style { get; set; }
		public bool UseDefaultLookAndFeel { get; set; }
	}
}

namespace DevExpress.XtraEditors.Controls
{
	public enum BorderStyles { Default, Style3D }

	/// <summary>An ellipsis button of a ButtonEdit.</summary>
	public class EditorButton { }

	public class EditorButtonCollection : CollectionBase
	{
		internal event EventHandler Changed;
		public EditorButton this[int index] { get { return (EditorButton)List[index]; } }
		public void AddRange(EditorButton[] buttons) { foreach (EditorButton b in buttons) List.Add(b); }
		protected override void OnInsertComplete(int index, object value) { OnChanged(); }
		protected override void OnRemoveComplete(int index, object value) { OnChanged(); }
		protected override void OnClearComplete() { OnChanged(); }
		void OnChanged() { if (Changed != null) Changed(this, EventArgs.Empty); }
	}

	public class ButtonPressedEventArgs : EventArgs { }
	public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);
}

namespace DevExpress.XtraEditors.Repository
{
	using DevExpress.LookAndFeel;
	using DevExpress.XtraEditors.Controls;

	/// <summary>Editor settings shared by a column or an editor; designer options only.</summary>
	public class RepositoryItem : Component, ISupportInitialize
	{
		public RepositoryItem() { LookAndFeel = new UserLookAndFeel(); }
		public BorderStyles BorderStyle { get; set; }
		public UserLookAndFeel LookAndFeel { get; private set; }
		public void BeginInit() { }
		public void EndInit() { }
	}

	/// <summary>Marks a grid column as an editable check box.</summary>
	public class RepositoryItemCheckEdit : RepositoryItem { }

	public class RepositoryItemButtonEdit : RepositoryItem
	{
		public RepositoryItemButtonEdit() { Buttons = new EditorButtonCollection(); }
		public EditorButtonCollection Buttons { get; private set; }
	}

	public class RepositoryItemCollection : CollectionBase
	{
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
			box.TextChanged += delegate { OnTextChanged(EventArgs.Empty); };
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
		public void PerformClick(EditorButton button) { OnButtonClick(); }

		void OnButtonClick() { if (ButtonClick != null) ButtonClick(this, new ButtonPressedEventArgs()); }

		void RebuildButtons()
		{
			buttonPanel.Controls.Clear();
			int width = 0;
			for (int i = 0; i < properties.Buttons.Count; i++)
			{
				Button b = new Button();
				b.Text = "...";
				b.Width = 22;
				b.Dock = DockStyle.Left;
				b.FlatStyle = FlatStyle.System;
				b.Click += delegate { OnButtonClick(); };
				buttonPanel.Controls.Add(b);
				width += b.Width;
			}
			buttonPanel.Width = width;
		}
	}
}
