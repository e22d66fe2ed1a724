// Stand-in for the DevExpress WinForms controls the SQLSrvGUI client uses: GridControl with a
// GridView over a DataTable/DataView, shown by an inner System.Windows.Forms.DataGridView
// (row handle = row index in the bound DataView).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Columns
{
	public class OptionsColumn
	{
		bool? allowEdit;
		/// <summary>True unless set; a text column is editable only when this was set to true.</summary>
		public bool AllowEdit { get { return allowEdit ?? true; } set { allowEdit = value; } }
		/// <summary>
		/// A DevExpress column is editable by default without touching AllowEdit. In this stub, an
		/// unset AllowEdit still leaves text columns read-only.
		/// </summary>
		internal bool AllowEditSet { get { return allowEdit == true; } }
	}

	public class GridColumn
	{
		int width = 75, visibleIndex = -1;
		string caption = "", fieldName = "";
		RepositoryItem columnEdit;
		public GridColumn() { OptionsColumn = new OptionsColumn(); }
		public string FieldName { get { return fieldName; } set { fieldName = value ?? ""; Changed(); } }
		public string Caption { get { return caption; } set { caption = value ?? ""; Changed(); } }
		public int Width { get { return width; } set { width = Math.Max(1, value); Changed(); } }
		public bool Visible
		{
			get { return visibleIndex >= 0; }
			set { if (value != Visible) { visibleIndex = value ? (View == null ? 0 : View.Columns.VisibleCount) : -1; Changed(); } }
		}
		public int VisibleIndex { get { return visibleIndex; } set { visibleIndex = value < 0 ? -1 : value; Changed(); } }
		public RepositoryItem ColumnEdit { get { return columnEdit; } set { columnEdit = value; Changed(); } }
		public OptionsColumn OptionsColumn { get; private set; }
		internal GridView View { get; set; }
		internal string GetTextCaption() { return caption.Length > 0 ? caption : fieldName; }
		void Changed() { if (View != null) View.ColumnsChanged(); }
		public override string ToString() { return GetTextCaption(); }
	}

	public class GridColumnCollection : CollectionBase
	{
		readonly GridView view;
		internal GridColumnCollection(GridView view) { this.view = view; }
		public void AddRange(GridColumn[] columns) { foreach (GridColumn c in columns) List.Add(c); }
		internal int IndexOf(GridColumn column) { return List.IndexOf(column); }
		internal int VisibleCount { get { int n = 0; foreach (GridColumn c in List) if (c.Visible) n++; return n; } }
		protected override void OnInsertComplete(int index, object value) { ((GridColumn)value).View = view; view.ColumnsChanged(); }
		protected override void OnRemoveComplete(int index, object value) { ((GridColumn)value).View = null; view.ColumnsChanged(); }
		protected override void OnClear() { foreach (GridColumn c in List) c.View = null; }
		protected override void OnClearComplete() { view.ColumnsChanged(); }
	}
}

namespace DevExpress.XtraGrid.Views.Base
{
	/// <summary>A view of a GridControl.</summary>
	public class BaseView : Component, ISupportInitialize
	{
		GridControl grid;
		internal int initCount;
		public GridControl GridControl
		{
			get { return grid; }
			set { if (grid == value) return; grid = value; if (value != null && value.MainView == null) value.MainView = this as GridView; }
		}
		internal void SetGrid(GridControl g) { grid = g; }
		public virtual void BeginInit() { initCount++; }
		public virtual void EndInit() { if (initCount > 0) initCount--; if (grid != null) grid.RebuildColumns(); }
	}

	/// <summary>
	/// Carries no data in this stub. The DevExpress class also gives the changed cell's RowHandle,
	/// Column and Value.
	/// </summary>
	public class CellValueChangedEventArgs : EventArgs { }
	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

	public class FocusedRowChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Both handles are ignored in this stub. The DevExpress class exposes them as
		/// PrevFocusedRowHandle and FocusedRowHandle.
		/// </summary>
		public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle) { }
	}
	public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

	/// <summary>Raised for each text cell before it is drawn; DisplayText is the text that shows.</summary>
	public class RowCellCustomDrawEventArgs : EventArgs
	{
		/// <summary>
		/// Only column, text, bounds and graphics are passed here. The DevExpress event also
		/// supplies RowHandle, CellValue and Appearance, which this stub lacks.
		/// </summary>
		internal RowCellCustomDrawEventArgs(GridColumn column, string displayText, Rectangle bounds, Graphics graphics)
		{
			Column = column; DisplayText = displayText; Bounds = bounds; Graphics = graphics;
		}
		public GridColumn Column { get; private set; }
		public string DisplayText { get; set; }
		public Rectangle Bounds { get; private set; }
		public Graphics Graphics { get; private set; }
		public bool Handled { get; set; }
	}
	public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid
{
	/// <summary>The rows of the grid's bound DataView; handles are indexes in that view.</summary>
	public class GridView : BaseView
	{
		int focusedRow = GridControl.InvalidRowHandle;

		public GridView()
		{
			Columns = new GridColumnCollection(this);
		}

		public GridColumnCollection Columns { get; private set; }

		public event EventHandler Click;
		public event CellValueChangedEventHandler CellValueChanged;
		public event FocusedRowChangedEventHandler FocusedRowChanged;
		public event EventHandler DataManagerReset;
		public event RowCellCustomDrawEventHandler CustomDrawCell;

		/// <summary>The DataView the grid shows, or null.</summary>
		public DataView DataSource { get { return GridControl == null ? null : GridControl.BoundView; } }
		public int RowCount { get { DataView v = DataSource; return v == null ? 0 : v.Count; } }
		bool IsValidRowHandle(int rowHandle) { return rowHandle >= 0 && rowHandle < RowCount; }

		public DataRow GetDataRow(int rowHandle) { return IsValidRowHandle(rowHandle) ? DataSource[rowHandle].Row : null; }

		public void DeleteRow(int rowHandle) { if (IsValidRowHandle(rowHandle)) DataSource[rowHandle].Delete(); }

		public int FocusedRowHandle
		{
			get { return focusedRow; }
			set { SetFocusedRow(value, true); }
		}

		internal void SetFocusedRow(int handle, bool syncGrid)
		{
			int count = RowCount;
			if (count == 0) handle = GridControl.InvalidRowHandle;
			else if (handle != GridControl.InvalidRowHandle) handle = Math.Max(0, Math.Min(count - 1, handle));
			int prev = focusedRow;
			focusedRow = handle;
			if (syncGrid && GridControl != null) GridControl.SyncCurrentCell();
			if (prev != handle && FocusedRowChanged != null) FocusedRowChanged(this, new FocusedRowChangedEventArgs(prev, handle));
		}

		/// <summary>The bound data was replaced or reset.</summary>
		internal void OnDataReset(bool newSource)
		{
			int h = focusedRow;
			if (newSource || h == GridControl.InvalidRowHandle) h = 0;
			SetFocusedRow(h, true);
			if (DataManagerReset != null) DataManagerReset(this, EventArgs.Empty);
		}

		internal void OnRowsChanged() { SetFocusedRow(focusedRow == GridControl.InvalidRowHandle ? 0 : focusedRow, true); }

		internal void ColumnsChanged() { if (GridControl != null) GridControl.RebuildColumns(); }
		internal void RaiseClick(EventArgs e) { if (Click != null) Click(this, e); }
		internal void RaiseCellValueChanged(CellValueChangedEventArgs e) { if (CellValueChanged != null) CellValueChanged(this, e); }
		internal bool HasCustomDraw { get { return CustomDrawCell != null; } }
		internal void RaiseCustomDrawCell(RowCellCustomDrawEventArgs e) { if (CustomDrawCell != null) CustomDrawCell(this, e); }
	}
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
	/// <summary>Placeholder: the client only imports this namespace.</summary>
	internal class BandedGridView { }
}

namespace DevExpress.XtraGrid.Menu
{
	/// <summary>Placeholder: the client only imports this namespace.</summary>
	internal class GridViewMenu { }
}

namespace DevExpress.XtraGrid
{
	public class ViewCollection : CollectionBase
	{
		internal void Add(BaseView view) { List.Add(view); }
		public void AddRange(BaseView[] views) { foreach (BaseView v in views) if (!List.Contains(v)) List.Add(v); }
		internal bool Contains(BaseView view) { return List.Contains(view); }
	}

	/// <summary>A data grid: MainView (a GridView) over DataSource, shown by an inner DataGridView.</summary>
	public class GridControl : Control, ISupportInitialize
	{
		public const int InvalidRowHandle = -2147483648;

		readonly DataGridView grid = new DataGridView();
		object dataSource;
		DataView bound;
		GridView mainView;
		int initCount;
		bool syncing, retryPending;

		public GridControl()
		{
			ViewCollection = new ViewCollection();
			RepositoryItems = new RepositoryItemCollection();
			grid.Dock = DockStyle.Fill;
			grid.AutoGenerateColumns = false;
			grid.AllowUserToAddRows = false;
			grid.AllowUserToDeleteRows = false;
			grid.AllowUserToResizeRows = false;
			grid.MultiSelect = false;
			grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			grid.BackgroundColor = SystemColors.Window;
			grid.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
			grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			grid.RowTemplate.Height = Math.Max(18, Font.Height + 6);
			grid.DataError += delegate (object s, DataGridViewDataErrorEventArgs e) { e.ThrowException = false; };
			grid.CellMouseDown += delegate (object s, DataGridViewCellMouseEventArgs e)
			{
				if (e.RowIndex >= 0 && mainView != null) mainView.SetFocusedRow(e.RowIndex, false);
			};
			grid.CurrentCellChanged += delegate
			{
				if (!syncing && mainView != null && grid.CurrentCell != null && grid.ContainsFocus && grid.Rows.Count == mainView.RowCount)
					mainView.SetFocusedRow(grid.CurrentCell.RowIndex, false);
			};
			grid.CellClick += delegate (object s, DataGridViewCellEventArgs e) { ToggleCheck(e.RowIndex, e.ColumnIndex); };
			grid.KeyDown += delegate (object s, KeyEventArgs e)
			{
				if (e.KeyCode == Keys.Space && grid.CurrentCell != null) { ToggleCheck(grid.CurrentCell.RowIndex, grid.CurrentCell.ColumnIndex); e.Handled = true; }
				if (!e.Handled) OnKeyDown(e);
			};
			grid.CellValueChanged += OnGridCellValueChanged;
			grid.CellPainting += OnCellPainting;
			grid.DataBindingComplete += delegate { SyncCurrentCell(); };
			grid.HandleCreated += delegate { BeginInvoke(new MethodInvoker(SyncCurrentCell)); };
			grid.Click += delegate (object s, EventArgs e) { OnClick(e); if (mainView != null) mainView.RaiseClick(e); };
			grid.DoubleClick += delegate (object s, EventArgs e) { OnDoubleClick(e); };
			grid.MouseDown += delegate (object s, MouseEventArgs e) { OnMouseDown(e); };
			grid.MouseUp += delegate (object s, MouseEventArgs e) { OnMouseUp(e); };
			Controls.Add(grid);
		}

		protected override Size DefaultSize { get { return new Size(400, 200); } }

		public ViewCollection ViewCollection { get; private set; }
		public RepositoryItemCollection RepositoryItems { get; private set; }

		public event EventHandler DataSourceChanged;

		public GridView MainView
		{
			get { return mainView; }
			set
			{
				if (mainView == value) return;
				mainView = value;
				if (value != null) { value.SetGrid(this); if (!ViewCollection.Contains(value)) ViewCollection.Add(value); }
				RebuildColumns();
				if (value != null) value.OnDataReset(true);
			}
		}

		public object DataSource { get { return dataSource; } set { dataSource = value; Rebind(); } }

		/// <summary>The DataView that DataSource resolves to.</summary>
		internal DataView BoundView { get { return bound; } }

		void Rebind()
		{
			DataView view = null;
			// Only a DataView, a DataTable or a DataSet's first table binds here. Any other
			// source, such as a List or a BindingSource, leaves the grid empty, while DevExpress
			// GridControl binds any IList or IListSource.
			if (dataSource is DataView) view = (DataView)dataSource;
			else if (dataSource is DataTable) view = ((DataTable)dataSource).DefaultView;
			else if (dataSource is DataSet)
			{
				DataSet ds = (DataSet)dataSource;
				DataTable t = ds.Tables.Count > 0 ? ds.Tables[0] : null;
				if (t != null) view = t.DefaultView;
			}
			if (bound != null) bound.ListChanged -= OnListChanged;
			bound = view;
			if (bound != null) bound.ListChanged += OnListChanged;
			RebuildColumns();
			syncing = true;
			try { grid.DataSource = bound; }
			catch (Exception) { }
			finally { syncing = false; }
			if (mainView != null) mainView.OnDataReset(true);
			if (DataSourceChanged != null) DataSourceChanged(this, EventArgs.Empty);
		}

		void OnListChanged(object sender, ListChangedEventArgs e)
		{
			if (mainView == null) return;
			if (e.ListChangedType == ListChangedType.Reset) mainView.OnDataReset(false);
			else if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted) mainView.OnRowsChanged();
		}

		/// <summary>Moves the DataGridView's current row to the view's focused row.</summary>
		internal void SyncCurrentCell()
		{
			if (mainView == null || syncing) return;
			if (grid.Rows.Count != mainView.RowCount)
			{
				// the DataGridView has not made its rows yet: try again once it has
				if (IsHandleCreated && !retryPending) { retryPending = true; BeginInvoke(new MethodInvoker(delegate { retryPending = false; SyncCurrentCell(); })); }
				return;
			}
			syncing = true;
			try
			{
				int h = mainView.FocusedRowHandle;
				if (h == InvalidRowHandle) { grid.ClearSelection(); }
				else
				{
					DataGridViewColumn c = grid.Columns.GetFirstColumn(DataGridViewElementStates.Visible);
					if (grid.BindingContext != null && bound != null)
					{
						CurrencyManager cm = grid.BindingContext[bound] as CurrencyManager;
						if (cm != null && cm.Position != h && h < cm.Count) cm.Position = h;
					}
					if (c != null && (grid.CurrentCell == null || grid.CurrentCell.RowIndex != h)) grid.CurrentCell = grid[c.Index, h];
					if (h < grid.Rows.Count && !grid.Rows[h].Selected) grid.Rows[h].Selected = true;
				}
			}
			catch (Exception) { }
			finally { syncing = false; }
		}

		bool IsCheckColumn(GridColumn c)
		{
			if (c.ColumnEdit is RepositoryItemCheckEdit) return true;
			return c.ColumnEdit == null && bound != null && bound.Table.Columns.Contains(c.FieldName) && bound.Table.Columns[c.FieldName].DataType == typeof(bool);
		}

		bool IsEditable(GridColumn c)
		{
			return mainView != null && (c.ColumnEdit is RepositoryItemCheckEdit ? c.OptionsColumn.AllowEdit : c.OptionsColumn.AllowEditSet);
		}

		/// <summary>Makes one DataGridView column per visible GridColumn of the main view.</summary>
		internal void RebuildColumns()
		{
			if (initCount > 0 || mainView == null || mainView.initCount > 0) return;
			GridView v = mainView;
			List<GridColumn> shown = new List<GridColumn>();
			foreach (GridColumn c in v.Columns) if (c.Visible) shown.Add(c);
			shown.Sort(delegate (GridColumn a, GridColumn b)
			{
				int d = a.VisibleIndex.CompareTo(b.VisibleIndex);
				return d != 0 ? d : v.Columns.IndexOf(a).CompareTo(v.Columns.IndexOf(b));
			});
			syncing = true;
			try
			{
				grid.Columns.Clear();
				foreach (GridColumn c in shown)
				{
					DataGridViewColumn dc;
					if (IsCheckColumn(c)) dc = new DataGridViewCheckBoxColumn();
					else dc = new DataGridViewTextBoxColumn();
					dc.ReadOnly = dc is DataGridViewCheckBoxColumn || !IsEditable(c);
					dc.DataPropertyName = c.FieldName;
					dc.HeaderText = c.GetTextCaption();
					dc.Name = c.FieldName;
					dc.Width = c.Width;
					dc.FillWeight = Math.Max(1, c.Width);
					// Clicking a column header never sorts in this stub. A DevExpress GridView
					// sorts on header click by default.
					dc.SortMode = DataGridViewColumnSortMode.NotSortable;
					dc.Tag = c;
					grid.Columns.Add(dc);
				}
				grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
				grid.RowHeadersWidth = 24;
			}
			catch (Exception) { }
			finally { syncing = false; }
			SyncCurrentCell();
		}

		internal int ColumnWidth(GridColumn c)
		{
			foreach (DataGridViewColumn dc in grid.Columns) if (dc.Tag == c) return dc.Width;
			return c.Width;
		}

		/// <summary>A click on an editable check cell flips the value in the DataRow.</summary>
		void ToggleCheck(int row, int col)
		{
			if (row < 0 || col < 0 || mainView == null || row >= mainView.RowCount) return;
			DataGridViewColumn dc = grid.Columns[col];
			GridColumn c = dc.Tag as GridColumn;
			if (!(dc is DataGridViewCheckBoxColumn) || c == null || !IsEditable(c)) return;
			DataRow r = mainView.GetDataRow(row);
			if (r == null || !r.Table.Columns.Contains(c.FieldName)) return;
			object cur = r[c.FieldName];
			try { r[c.FieldName] = !(cur is bool && (bool)cur); }
			catch (Exception) { return; }
			mainView.RaiseCellValueChanged(new CellValueChangedEventArgs());
		}

		void OnGridCellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (syncing || mainView == null || e.RowIndex < 0 || e.ColumnIndex < 0) return;
			GridColumn c = grid.Columns[e.ColumnIndex].Tag as GridColumn;
			if (c == null || grid.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn) return;
			DataRowView rv = grid.Rows[e.RowIndex].DataBoundItem as DataRowView;
			try { if (rv != null) rv.EndEdit(); } catch (Exception) { }
			mainView.RaiseCellValueChanged(new CellValueChangedEventArgs());
		}

		void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.RowIndex < 0 || e.ColumnIndex < 0 || mainView == null || !mainView.HasCustomDraw) return;
			DataGridViewColumn dc = grid.Columns[e.ColumnIndex];
			GridColumn c = dc.Tag as GridColumn;
			// Check-box columns never raise CustomDrawCell in this stub. DevExpress raises the
			// event for every data cell, whatever its editor.
			if (c == null || dc is DataGridViewCheckBoxColumn) return;
			bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
			string text = e.FormattedValue == null ? "" : e.FormattedValue.ToString();
			RowCellCustomDrawEventArgs args = new RowCellCustomDrawEventArgs(c, text, e.CellBounds, e.Graphics);
			mainView.RaiseCustomDrawCell(args);
			e.Handled = true;
			// When a handler leaves Handled false, this stub paints the background, border and
			// text itself with the cell style. Appearance changes a DevExpress handler would make
			// have no place to go here.
			if (args.Handled) return;
			using (SolidBrush back = new SolidBrush(selected ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor)) e.Graphics.FillRectangle(back, e.CellBounds);
			e.Paint(e.CellBounds, DataGridViewPaintParts.Border);
			Rectangle r = e.CellBounds; r.Inflate(-2, 0);
			using (StringFormat f = new StringFormat(StringFormatFlags.NoWrap))
			using (SolidBrush fore = new SolidBrush(selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor))
			{
				f.LineAlignment = StringAlignment.Center;
				f.Trimming = StringTrimming.EllipsisCharacter;
				e.Graphics.DrawString(args.DisplayText ?? "", e.CellStyle.Font ?? Font, fore, r, f);
			}
		}

		public void BeginInit() { initCount++; }
		public void EndInit() { if (initCount > 0) initCount--; RebuildColumns(); }
	}
}
