// Stand-in for the DevExpress WinForms controls the SQLSrvGUI client uses: the unbound TreeList
// (columns, nodes with values, images, focus, hit testing, custom cell text), drawn by itself
// on a System.Windows.Forms.Control. Designer-only options are plain settable properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Columns
{
	public class TreeListOptionsColumn
	{
		public TreeListOptionsColumn() { AllowFocus = AllowSize = AllowSort = true; }
		public bool AllowFocus { get; set; }
		public bool AllowSize { get; set; }
		public bool AllowSort { get; set; }
		public bool ReadOnly { get; set; }
		public bool FixedWidth { get; set; }
	}

	public class TreeListColumn
	{
		int width = 75, visibleIndex = -1;
		string caption = "";
		public TreeListColumn() { OptionsColumn = new TreeListOptionsColumn(); }
		public string Name { get; set; }
		public string FieldName { get; set; }
		public string Caption { get { return caption; } set { caption = value ?? ""; Changed(); } }
		public int MinWidth { get; set; }
		public int Width { get { return width; } set { width = Math.Max(0, value); Changed(); } }
		public bool Visible
		{
			get { return visibleIndex >= 0; }
			set { if (value != Visible) { visibleIndex = value ? (TreeList == null ? 0 : TreeList.Columns.VisibleCount) : -1; Changed(); } }
		}
		public int VisibleIndex { get { return visibleIndex; } set { visibleIndex = value < 0 ? -1 : value; Changed(); } }
		public TreeListOptionsColumn OptionsColumn { get; private set; }
		internal TreeList TreeList { get; set; }
		void Changed() { if (TreeList != null) TreeList.LayoutChanged(false); }
		public override string ToString() { return caption.Length > 0 ? caption : (FieldName ?? ""); }
	}

	public class TreeListColumnCollection : CollectionBase
	{
		readonly TreeList owner;
		internal TreeListColumnCollection(TreeList owner) { this.owner = owner; }
		public TreeListColumn this[int index] { get { return (TreeListColumn)List[index]; } }
		public TreeListColumn Add() { TreeListColumn c = new TreeListColumn(); List.Add(c); return c; }
		public void AddRange(TreeListColumn[] columns) { foreach (TreeListColumn c in columns) List.Add(c); }
		internal int IndexOf(TreeListColumn column) { return List.IndexOf(column); }
		internal TreeListColumn ColumnByFieldName(string fieldName)
		{
			foreach (TreeListColumn c in List) if (c.FieldName == fieldName) return c;
			return null;
		}
		internal int VisibleCount { get { int n = 0; foreach (TreeListColumn c in List) if (c.Visible) n++; return n; } }
		protected override void OnInsertComplete(int index, object value) { ((TreeListColumn)value).TreeList = owner; owner.LayoutChanged(false); }
		protected override void OnRemoveComplete(int index, object value) { ((TreeListColumn)value).TreeList = null; owner.LayoutChanged(false); }
		protected override void OnClear() { foreach (TreeListColumn c in List) c.TreeList = null; }
		protected override void OnClearComplete() { owner.LayoutChanged(false); }
	}
}

namespace DevExpress.XtraTreeList.Nodes
{
	/// <summary>The child nodes of a node, or the root nodes of a tree.</summary>
	public class TreeListNodes : IEnumerable
	{
		internal readonly List<TreeListNode> list = new List<TreeListNode>();
		readonly TreeList tree;
		internal TreeListNodes(TreeList tree) { this.tree = tree; }
		public int Count { get { return list.Count; } }
		public TreeListNode this[int index] { get { return list[index]; } }
		public void Clear() { tree.RemoveNodes(this, new List<TreeListNode>(list)); }
		public void Remove(TreeListNode node) { if (list.Contains(node)) tree.RemoveNodes(this, new List<TreeListNode>(new TreeListNode[] { node })); }
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	/// <summary>One row of the tree: values by column, images, children.</summary>
	public class TreeListNode
	{
		object[] values;
		object tag;
		bool visible = true, expanded;
		int imageIndex = -1, selectImageIndex = -1, stateImageIndex = -1;

		internal TreeListNode(TreeList tree, TreeListNode parent, int id, object[] values)
		{
			TreeList = tree; ParentNode = parent; Id = id;
			this.values = values ?? new object[0];
			Nodes = new TreeListNodes(tree);
		}

		internal TreeList TreeList { get; private set; }
		public int Id { get; private set; }
		public TreeListNode ParentNode { get; internal set; }
		public TreeListNodes Nodes { get; private set; }
		public int Level { get { return ParentNode == null ? 0 : ParentNode.Level + 1; } }
		internal bool HasChildren { get { return Nodes.Count > 0; } }
		public object Tag { get { return tag; } set { tag = value; } }
		public bool Visible { get { return visible; } set { if (visible != value) { visible = value; Changed(true); } } }
		internal bool Expanded { get { return expanded; } set { if (expanded != value) { expanded = value; Changed(true); } } }
		public int ImageIndex { get { return imageIndex; } set { if (imageIndex != value) { imageIndex = value; Changed(false); } } }
		public int SelectImageIndex { get { return selectImageIndex; } set { if (selectImageIndex != value) { selectImageIndex = value; Changed(false); } } }
		public int StateImageIndex { get { return stateImageIndex; } set { if (stateImageIndex != value) { stateImageIndex = value; Changed(false); } } }

		public object this[object column] { get { return GetValue(column); } set { SetValue(column, value); } }

		/// <summary>column: an int (absolute column index), a TreeListColumn, or a field name.</summary>
		public object GetValue(object column)
		{
			int i = IndexOf(column);
			return i >= 0 && i < values.Length ? values[i] : null;
		}

		public void SetValue(object column, object value)
		{
			int i = IndexOf(column);
			if (i < 0) return;
			if (i >= values.Length) Array.Resize(ref values, i + 1);
			values[i] = value;
			Changed(false);
		}

		/// <summary>The value as text, before any CustomDrawNodeCell handler.</summary>
		internal string GetDisplayText(object column)
		{
			object v = GetValue(column);
			return v == null || v is DBNull ? "" : v.ToString();
		}

		internal void ExpandAll() { Expanded = true; foreach (TreeListNode n in Nodes) n.ExpandAll(); }

		internal object[] Values { get { return values; } }

		int IndexOf(object column)
		{
			if (column is int) return (int)column;
			TreeListColumn c = column as TreeListColumn;
			if (c == null && column is string && TreeList != null) c = TreeList.Columns.ColumnByFieldName((string)column);
			if (c == null) return -1;
			return TreeList == null ? -1 : TreeList.Columns.IndexOf(c);
		}

		void Changed(bool structure) { if (TreeList != null) TreeList.LayoutChanged(structure); }
	}
}

namespace DevExpress.XtraTreeList.Menu
{
	/// <summary>Placeholder: the client only imports this namespace.</summary>
	internal class TreeListMenu { }
}

namespace DevExpress.XtraTreeList
{
	public enum HitInfoType { None, Cell, Button, StateImage, SelectImage }

	public class TreeListHitInfo
	{
		public HitInfoType HitInfoType { get; internal set; }
		public TreeListNode Node { get; internal set; }
	}

	public class FocusedNodeChangedEventArgs : EventArgs { }
	public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

	/// <summary>Raised for each cell before it is drawn; CellText is the text that shows.</summary>
	public class CustomDrawNodeCellEventArgs : EventArgs
	{
		internal CustomDrawNodeCellEventArgs(TreeListNode node, TreeListColumn column, string cellText, Rectangle bounds, Graphics graphics)
		{
			Node = node; Column = column; CellText = cellText; Bounds = bounds; Graphics = graphics;
		}
		public TreeListNode Node { get; private set; }
		public TreeListColumn Column { get; private set; }
		public string CellText { get; set; }
		public Rectangle Bounds { get; private set; }
		public Graphics Graphics { get; private set; }
		public bool Handled { get; set; }
	}
	public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);

	public class TreeListOptionsView
	{
		public TreeListOptionsView() { ShowColumns = ShowRoot = ShowFocusedFrame = ShowHorzLines = ShowVertLines = ShowIndicator = true; }
		public bool ShowColumns { get; set; }
		public bool ShowRoot { get; set; }
		public bool ShowFocusedFrame { get; set; }
		public bool ShowHorzLines { get; set; }
		public bool ShowVertLines { get; set; }
		public bool ShowIndicator { get; set; }
	}

	public class TreeListOptionsBehavior
	{
		public TreeListOptionsBehavior() { Editable = ResizeNodes = true; }
		public bool Editable { get; set; }
		public bool ResizeNodes { get; set; }
	}

	public class TreeListOptionsMenu
	{
		public TreeListOptionsMenu() { EnableColumnMenu = EnableFooterMenu = true; }
		public bool EnableColumnMenu { get; set; }
		public bool EnableFooterMenu { get; set; }
	}

	/// <summary>An unbound tree with columns, drawn by itself.</summary>
	public class TreeList : Control, ISupportInitialize
	{
		// As on .NET, Validating is raised only for a tree that has had the focus: Mono also
		// validates every child when a form closes, which the client's handlers do not expect.
		bool entered;

		protected override void OnEnter(EventArgs e)
		{
			entered = true;
			base.OnEnter(e);
		}

		protected override void OnValidating(CancelEventArgs e)
		{
			if (entered)
				base.OnValidating(e);
		}

		const int LevelWidth = 18;
		readonly TreeListColumnCollection columns;
		readonly TreeListNodes nodes;
		readonly List<TreeListNode> rows = new List<TreeListNode>();
		readonly VScrollBar scroll = new VScrollBar();
		bool rowsDirty = true;
		int nextId, updateCount;
		TreeListNode focused;
		ImageList selectImages, stateImages;
		BorderStyles borderStyle;

		public TreeList()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
				ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, true);
			columns = new TreeListColumnCollection(this);
			nodes = new TreeListNodes(this);
			Appearance = new ViewAppearances();
			LookAndFeel = new UserLookAndFeel();
			OptionsView = new TreeListOptionsView();
			OptionsBehavior = new TreeListOptionsBehavior();
			OptionsMenu = new TreeListOptionsMenu();
			BackColor = SystemColors.Window;
			TabStop = true;
			scroll.Visible = false;
			scroll.TabStop = false;
			scroll.ValueChanged += delegate { Invalidate(); };
			Controls.Add(scroll);
		}

		protected override Size DefaultSize { get { return new Size(200, 150); } }

		public TreeListColumnCollection Columns { get { return columns; } }
		public TreeListNodes Nodes { get { return nodes; } }
		public ViewAppearances Appearance { get; private set; }
		public UserLookAndFeel LookAndFeel { get; private set; }
		public TreeListOptionsView OptionsView { get; private set; }
		public TreeListOptionsBehavior OptionsBehavior { get; private set; }
		public TreeListOptionsMenu OptionsMenu { get; private set; }
		public BorderStyles BorderStyle { get { return borderStyle; } set { borderStyle = value; LayoutChanged(true); } }
		public ImageList SelectImageList { get { return selectImages; } set { selectImages = value; LayoutChanged(false); } }
		public ImageList StateImageList { get { return stateImages; } set { stateImages = value; LayoutChanged(false); } }

		public event FocusedNodeChangedEventHandler FocusedNodeChanged;
		public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;

		public int AllNodesCount { get { return Count(nodes); } }
		static int Count(TreeListNodes list) { int n = list.Count; foreach (TreeListNode c in list) n += Count(c.Nodes); return n; }

		public TreeListNode FocusedNode
		{
			get { return focused; }
			set
			{
				if (value == focused || (value != null && value.TreeList != this)) return;
				focused = value;
				if (value != null)
				{
					for (TreeListNode p = value.ParentNode; p != null; p = p.ParentNode) p.Expanded = true;
					MakeVisible(value);
				}
				Invalidate();
				OnFocusedNodeChanged();
			}
		}

		void OnFocusedNodeChanged()
		{
			if (FocusedNodeChanged != null) FocusedNodeChanged(this, new FocusedNodeChangedEventArgs());
		}

		#region nodes
		public TreeListNode AppendNode(object nodeData, int parentNodeId)
		{
			return AppendNode(nodeData, parentNodeId < 0 ? null : FindNodeByID(parentNodeId));
		}

		public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
		{
			return AppendNode(nodeData, parentNode, -1, -1, -1);
		}

		public TreeListNode AppendNode(object nodeData, int parentNodeId, int imageIndex, int selectImageIndex, int stateImageIndex)
		{
			return AppendNode(nodeData, parentNodeId < 0 ? null : FindNodeByID(parentNodeId), imageIndex, selectImageIndex, stateImageIndex);
		}

		TreeListNode AppendNode(object nodeData, TreeListNode parentNode, int imageIndex, int selectImageIndex, int stateImageIndex)
		{
			object[] values;
			if (nodeData is object[]) values = (object[])((object[])nodeData).Clone();
			else if (nodeData is DataRow) values = ((DataRow)nodeData).ItemArray;
			else if (nodeData == null) values = new object[0];
			else values = new object[] { nodeData };
			if (parentNode != null && parentNode.TreeList != this) parentNode = null;
			TreeListNode node = new TreeListNode(this, parentNode, nextId++, values);
			node.ImageIndex = imageIndex;
			node.SelectImageIndex = selectImageIndex;
			node.StateImageIndex = stateImageIndex;
			(parentNode == null ? nodes : parentNode.Nodes).list.Add(node);
			LayoutChanged(true);
			return node;
		}

		TreeListNode FindNodeByID(int id) { return Find(nodes, id); }
		static TreeListNode Find(TreeListNodes list, int id)
		{
			foreach (TreeListNode n in list)
			{
				if (n.Id == id) return n;
				TreeListNode c = Find(n.Nodes, id);
				if (c != null) return c;
			}
			return null;
		}

		public void ClearNodes() { nodes.Clear(); }

		internal void RemoveNodes(TreeListNodes owner, List<TreeListNode> remove)
		{
			bool focusLost = false;
			int focusRow = focused == null ? -1 : Rows.IndexOf(focused);
			foreach (TreeListNode n in remove)
			{
				for (TreeListNode f = focused; f != null; f = f.ParentNode) if (f == n) focusLost = true;
				owner.list.Remove(n);
			}
			if (nodes.Count == 0) nextId = 0;
			LayoutChanged(true);
			if (focusLost)
			{
				List<TreeListNode> r = Rows;
				TreeListNode next = r.Count == 0 ? null : r[Math.Max(0, Math.Min(focusRow, r.Count - 1))];
				focused = next;
				if (next != null) MakeVisible(next);
				OnFocusedNodeChanged();
			}
		}

		public void ExpandAll() { BeginUpdate(); foreach (TreeListNode n in nodes) n.ExpandAll(); EndUpdate(); }

		public void BeginUnboundLoad() { BeginUpdate(); }
		public void EndUnboundLoad() { EndUpdate(); }
		void BeginUpdate() { updateCount++; }
		void EndUpdate()
		{
			if (updateCount > 0) updateCount--;
			if (updateCount == 0) LayoutChanged(true);
		}
		public void BeginInit() { BeginUpdate(); }
		public void EndInit() { EndUpdate(); }

		/// <summary>Called when a node or column changes; structure = the set of shown rows may change.</summary>
		internal void LayoutChanged(bool structure)
		{
			if (structure) rowsDirty = true;
			if (updateCount > 0) return;
			if (focused == null && Rows.Count > 0) FocusedNode = rows[0];
			UpdateScroll();
			Invalidate();
		}
		#endregion

		#region layout
		/// <summary>The nodes that show, top to bottom (visible, under expanded parents).</summary>
		List<TreeListNode> Rows
		{
			get
			{
				if (rowsDirty) { rows.Clear(); AddRows(nodes); rowsDirty = false; }
				return rows;
			}
		}
		void AddRows(TreeListNodes list)
		{
			foreach (TreeListNode n in list)
				if (n.Visible) { rows.Add(n); if (n.Expanded) AddRows(n.Nodes); }
		}

		int RowH { get { return Math.Max(Font.Height + 4, 18); } }
		int Border { get { return borderStyle == BorderStyles.Style3D ? 2 : 1; } }
		int HeaderH { get { return OptionsView.ShowColumns ? RowH + 4 : 0; } }
		Rectangle Content
		{
			get
			{
				Rectangle r = ClientRectangle; r.Inflate(-Border, -Border);
				if (scroll.Visible) r.Width -= scroll.Width;
				return r;
			}
		}
		int RowsTop { get { return Content.Top + HeaderH; } }
		int PageRows { get { return Math.Max(1, (Content.Height - HeaderH) / RowH); } }

		void UpdateScroll()
		{
			int count = Rows.Count, page = Math.Max(1, (ClientSize.Height - 2 * Border - HeaderH) / RowH);
			bool need = count > page;
			scroll.SetBounds(ClientSize.Width - Border - scroll.Width, Border, scroll.Width, Math.Max(0, ClientSize.Height - 2 * Border));
			scroll.Visible = need;
			if (need)
			{
				scroll.Minimum = 0; scroll.Maximum = count - 1; scroll.LargeChange = page; scroll.SmallChange = 1;
				if (scroll.Value > count - page) scroll.Value = Math.Max(0, count - page);
			}
			else if (scroll.Value != 0) scroll.Value = 0;
		}

		int TopRow { get { return scroll.Visible ? scroll.Value : 0; } }

		void MakeVisible(TreeListNode node)
		{
			if (updateCount > 0) return;
			UpdateScroll();
			int i = Rows.IndexOf(node);
			if (i < 0 || !scroll.Visible) return;
			if (i < scroll.Value) scroll.Value = i;
			else if (i >= scroll.Value + PageRows) scroll.Value = Math.Min(scroll.Maximum - scroll.LargeChange + 1, i - PageRows + 1);
		}

		protected override void OnLayout(LayoutEventArgs e) { base.OnLayout(e); UpdateScroll(); }
		protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); LayoutChanged(false); }

		/// <summary>Shown columns in order, with their left edge and width.</summary>
		List<KeyValuePair<TreeListColumn, Rectangle>> ColumnBounds(int y, int h)
		{
			List<TreeListColumn> shown = new List<TreeListColumn>();
			foreach (TreeListColumn c in columns) if (c.Visible) shown.Add(c);
			shown.Sort(delegate (TreeListColumn a, TreeListColumn b)
			{
				int d = a.VisibleIndex.CompareTo(b.VisibleIndex);
				return d != 0 ? d : columns.IndexOf(a).CompareTo(columns.IndexOf(b));
			});
			Rectangle content = Content;
			List<KeyValuePair<TreeListColumn, Rectangle>> result = new List<KeyValuePair<TreeListColumn, Rectangle>>();
			if (shown.Count == 0) { result.Add(new KeyValuePair<TreeListColumn, Rectangle>(null, new Rectangle(content.Left, y, content.Width, h))); return result; }
			int total = 0; foreach (TreeListColumn c in shown) total += Math.Max(1, c.Width);
			int x = content.Left;
			for (int i = 0; i < shown.Count; i++)
			{
				int w = Math.Max(1, shown[i].Width);
				w = i == shown.Count - 1 ? content.Right - x : w * content.Width / total;
				result.Add(new KeyValuePair<TreeListColumn, Rectangle>(shown[i], new Rectangle(x, y, w, h)));
				x += w;
			}
			return result;
		}

		class RowLayout
		{
			public Rectangle Button, State, Select, Indent;
			public List<KeyValuePair<TreeListColumn, Rectangle>> Cells;
		}

		RowLayout LayoutRow(TreeListNode node, int y)
		{
			int h = RowH;
			RowLayout l = new RowLayout();
			l.Cells = ColumnBounds(y, h);
			Rectangle first = l.Cells[0].Value;
			int levels = node.Level + (OptionsView.ShowRoot ? 1 : 0);
			int x = first.Left + levels * LevelWidth;
			l.Indent = new Rectangle(first.Left, y, x - first.Left, h);
			if (levels > 0 && HasShownChildren(node))
				l.Button = new Rectangle(x - LevelWidth, y, LevelWidth, h);
			if (stateImages != null)
			{
				Size s = stateImages.ImageSize;
				l.State = new Rectangle(x, y + (h - s.Height) / 2, s.Width, s.Height); x += s.Width + 2;
			}
			if (selectImages != null)
			{
				Size s = selectImages.ImageSize;
				l.Select = new Rectangle(x, y + (h - s.Height) / 2, s.Width, s.Height); x += s.Width + 2;
			}
			l.Cells[0] = new KeyValuePair<TreeListColumn, Rectangle>(l.Cells[0].Key, new Rectangle(x, y, Math.Max(0, first.Right - x), h));
			return l;
		}

		static bool HasShownChildren(TreeListNode node) { foreach (TreeListNode c in node.Nodes) if (c.Visible) return true; return false; }
		#endregion

		#region hit test
		public TreeListHitInfo CalcHitInfo(Point pt)
		{
			TreeListHitInfo hi = new TreeListHitInfo();
			// the scroll bar lies outside Content
			if (!Content.Contains(pt) || pt.Y < RowsTop) return hi;
			int r = TopRow + (pt.Y - RowsTop) / RowH;
			if (r >= Rows.Count) return hi;
			TreeListNode node = rows[r];
			hi.Node = node;
			RowLayout l = LayoutRow(node, RowsTop + (r - TopRow) * RowH);
			if (l.Button.Contains(pt)) hi.HitInfoType = HitInfoType.Button;
			else if (l.Indent.Contains(pt)) return hi;
			else if (l.State.Width > 0 && pt.X >= l.State.Left && pt.X < l.State.Right + 2) hi.HitInfoType = HitInfoType.StateImage;
			else if (l.Select.Width > 0 && pt.X >= l.Select.Left && pt.X < l.Select.Right + 2) hi.HitInfoType = HitInfoType.SelectImage;
			else
			{
				foreach (KeyValuePair<TreeListColumn, Rectangle> c in l.Cells)
					if (c.Value.Contains(pt)) hi.HitInfoType = HitInfoType.Cell;
			}
			return hi;
		}
		#endregion

		#region painting
		/// <summary>Stand-in helper: the text the cell shows, after CustomDrawNodeCell handlers.</summary>
		public string GetDisplayText(TreeListNode node, TreeListColumn column)
		{
			using (Bitmap b = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(b))
			{
				Rectangle bounds = new Rectangle(0, 0, column == null ? Content.Width : Math.Max(1, column.Width), RowH);
				int y = RowsTop + Math.Max(0, Rows.IndexOf(node) - TopRow) * RowH;
				foreach (KeyValuePair<TreeListColumn, Rectangle> c in LayoutRow(node, y).Cells) if (c.Key == column) bounds = c.Value;
				return CellText(node, column, bounds, g);
			}
		}

		string CellText(TreeListNode node, TreeListColumn column, Rectangle bounds, Graphics g)
		{
			string text;
			if (column != null) text = node.GetDisplayText(column);
			else
			{
				List<string> parts = new List<string>();
				foreach (object v in node.Values) parts.Add(v == null ? "" : v.ToString());
				text = string.Join("  ", parts.ToArray());
			}
			if (CustomDrawNodeCell == null || column == null) return text;
			CustomDrawNodeCellEventArgs e = new CustomDrawNodeCellEventArgs(node, column, text, bounds, g);
			CustomDrawNodeCell(this, e);
			return e.Handled ? null : (e.CellText ?? "");
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			Graphics g = pe.Graphics;
			g.Clear(BackColor);
			Rectangle content = Content;
			if (OptionsView.ShowColumns)
			{
				foreach (KeyValuePair<TreeListColumn, Rectangle> c in ColumnBounds(content.Top, HeaderH))
				{
					ControlPaint.DrawButton(g, c.Value, ButtonState.Normal);
					Rectangle t = c.Value; t.Inflate(-3, 0);
					if (c.Key != null) DrawText(g, c.Key.ToString(), Font, SystemColors.ControlText, t);
				}
			}
			List<TreeListNode> r = Rows;
			int h = RowH;
			Region clip = g.Clip;
			g.SetClip(new Rectangle(content.Left, RowsTop, content.Width, Math.Max(0, content.Bottom - RowsTop)));
			for (int i = TopRow, y = RowsTop; i < r.Count && y < content.Bottom; i++, y += h)
				PaintRow(g, r[i], y);
			g.Clip = clip;
			if (borderStyle == BorderStyles.Style3D) ControlPaint.DrawBorder3D(g, ClientRectangle, Border3DStyle.Sunken);
			else ControlPaint.DrawBorder(g, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
			base.OnPaint(pe);
		}

		void PaintRow(Graphics g, TreeListNode node, int y)
		{
			RowLayout l = LayoutRow(node, y);
			if (l.Button.Width > 0)
			{
				Rectangle b = new Rectangle(l.Button.Left + (l.Button.Width - 9) / 2, l.Button.Top + (l.Button.Height - 9) / 2, 8, 8);
				g.FillRectangle(SystemBrushes.Window, b);
				g.DrawRectangle(SystemPens.ControlDark, b);
				g.DrawLine(SystemPens.WindowText, b.Left + 2, b.Top + 4, b.Right - 2, b.Top + 4);
				if (!node.Expanded) g.DrawLine(SystemPens.WindowText, b.Left + 4, b.Top + 2, b.Left + 4, b.Bottom - 2);
			}
			if (stateImages != null && node.StateImageIndex >= 0 && node.StateImageIndex < stateImages.Images.Count)
				stateImages.Draw(g, l.State.Left, l.State.Top, node.StateImageIndex);
			int sel = node == focused ? node.SelectImageIndex : node.ImageIndex;
			if (selectImages != null && sel >= 0 && sel < selectImages.Images.Count)
				selectImages.Draw(g, l.Select.Left, l.Select.Top, sel);

			Color back = BackColor, fore = ForeColor;
			if (node == focused)
			{
				AppearanceObject a = ContainsFocus ? Appearance.FocusedRow : Appearance.HideSelectionRow;
				back = a.Options.UseBackColor ? a.BackColor : (ContainsFocus ? SystemColors.Highlight : SystemColors.Control);
				fore = a.Options.UseForeColor ? a.ForeColor : (ContainsFocus ? SystemColors.HighlightText : SystemColors.WindowText);
			}
			foreach (KeyValuePair<TreeListColumn, Rectangle> c in l.Cells)
			{
				if (back != BackColor) using (SolidBrush br = new SolidBrush(back)) g.FillRectangle(br, c.Value);
				string text = CellText(node, c.Key, c.Value, g);
				if (text == null) continue;
				Rectangle t = c.Value; t.Inflate(-2, 0);
				DrawText(g, text, Font, fore, t);
			}
		}

		static void DrawText(Graphics g, string text, Font font, Color color, Rectangle r)
		{
			if (r.Width <= 0 || string.IsNullOrEmpty(text)) return;
			using (StringFormat f = new StringFormat(StringFormatFlags.NoWrap))
			using (SolidBrush b = new SolidBrush(color))
			{
				f.LineAlignment = StringAlignment.Center;
				f.Trimming = StringTrimming.EllipsisCharacter;
				f.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
				g.DrawString(text, font, b, r, f);
			}
		}
		#endregion

		#region input
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (CanFocus && !Focused) Focus();
			TreeListHitInfo hi = CalcHitInfo(e.Location);
			if (e.Button == MouseButtons.Left && hi.HitInfoType == HitInfoType.Button) hi.Node.Expanded = !hi.Node.Expanded;
			else if (hi.Node != null) FocusedNode = hi.Node;
			base.OnMouseDown(e);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			TreeListHitInfo hi = CalcHitInfo(PointToClient(MousePosition));
			if (hi.HitInfoType == HitInfoType.Cell && hi.Node.HasChildren) hi.Node.Expanded = !hi.Node.Expanded;
			base.OnDoubleClick(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (scroll.Visible)
				scroll.Value = Math.Max(0, Math.Min(scroll.Maximum - scroll.LargeChange + 1, scroll.Value - Math.Sign(e.Delta) * 3));
			base.OnMouseWheel(e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up: case Keys.Down: case Keys.Left: case Keys.Right:
				case Keys.Home: case Keys.End: case Keys.PageUp: case Keys.PageDown: return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled || Rows.Count == 0) return;
			int i = focused == null ? -1 : rows.IndexOf(focused);
			switch (e.KeyCode)
			{
				case Keys.Up: i = Math.Max(0, i - 1); break;
				case Keys.Down: i = Math.Min(rows.Count - 1, i + 1); break;
				case Keys.PageUp: i = Math.Max(0, i - PageRows); break;
				case Keys.PageDown: i = Math.Min(rows.Count - 1, i + PageRows); break;
				case Keys.Home: i = 0; break;
				case Keys.End: i = rows.Count - 1; break;
				case Keys.Left:
					if (focused == null) return;
					if (focused.Expanded && HasShownChildren(focused)) { focused.Expanded = false; return; }
					if (focused.ParentNode != null) FocusedNode = focused.ParentNode;
					return;
				case Keys.Right:
					if (focused == null) return;
					if (!focused.Expanded && HasShownChildren(focused)) focused.Expanded = true;
					return;
				default: return;
			}
			if (i >= 0) FocusedNode = rows[i];
			e.Handled = true;
		}

		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }
		protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }
		#endregion
	}
}
