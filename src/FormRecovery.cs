/*
 * A multi-page wizard form built on WinForms tab pages with Back, Next, Finish and Cancel buttons,
 * plus DevExpress grids and tree lists that show backup history, file lists and a summary. Both
 * constructors start the wizard on its first step. They then fill in as much of the first page as
 * the caller knows: server instance, database, and the backup to restore. Each preset is applied
 * in turn, and the chain stops at the first one that is missing or that the combo box does not
 * take. The parameterless-style constructor delegates to the full one and then falls back to the
 * database focused in the main window's tree.
 */
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace SQLSrvGUI
{
	public partial class FormRecovery : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabPage p1;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.TabPage p2;
		private System.Windows.Forms.TabPage p3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TabPage p4;
		private System.Windows.Forms.TabPage p5;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnFinish;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Label lblDesc2;
		private System.Windows.Forms.Label lblDesc;
		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.TabPage p6;
		private System.Windows.Forms.RichTextBox richTxtSummary;
		private System.Windows.Forms.TabPage tabSumm;
		private System.Windows.Forms.ComboBox cbScriptType;
		private System.Windows.Forms.Label label29;
		private System.Windows.Forms.TabPage tabScript;
		private System.Windows.Forms.ComboBox cbChooseFrom;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblLine;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox cbSqlServ;
		private System.Windows.Forms.ComboBox cbDatabase;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnRemAll;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.Label label26;
		private System.Windows.Forms.ComboBox cbDBToOW;
		private System.Windows.Forms.Label label27;
		private System.Windows.Forms.Label label28;
		private System.Windows.Forms.Label label30;
		private System.Windows.Forms.Label label31;
		private System.Windows.Forms.Label label32;
		private System.Windows.Forms.Label label33;
		private System.Windows.Forms.Button btnBackup;
		private System.Windows.Forms.Label label34;
		private System.Windows.Forms.Label label35;
		private System.Windows.Forms.Label label36;
		private System.Windows.Forms.Label label37;
		private System.Windows.Forms.Label label38;
		private System.Windows.Forms.Label label39;
		private System.Windows.Forms.Button btnDec;
		private System.Windows.Forms.TrackBar trackBar;
		private System.Windows.Forms.Label lblFrom;
		private System.Windows.Forms.Label lblTo;
		private System.Windows.Forms.Label label42;
		private System.Windows.Forms.Label label43;
		private System.Windows.Forms.CheckBox chkSendOnlyFail;
		private System.Windows.Forms.TextBox txtEmailAddr;
		private System.Windows.Forms.Label label45;
		private System.Windows.Forms.CheckBox chkEmail;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.Label label24;
		private System.Windows.Forms.TabPage p7;
		private System.Windows.Forms.TabControl tabControlSummary;
		private System.Windows.Forms.Label label46;

		/// <summary>
		/// The owning main form passed to every constructor; the short constructor reads its
		/// TreeListDB to find a focused database.
		/// </summary>
		private FormMain frmMain;
		private ServerInfo si;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private DevExpress.XtraGrid.GridControl gridControlBKHistory;
		private DevExpress.XtraGrid.Views.Grid.GridView gridViewHistory;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumnRestore;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumnTime;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumnType;
		private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
		private DevExpress.XtraGrid.GridControl gridControlFileList;
		private DevExpress.XtraGrid.Views.Grid.GridView gridViewFileList;
		private System.Windows.Forms.Label labelDbName;
		private System.Windows.Forms.Label labelInstanceName;
		private DataAccessTierClass datc;
		private string instanceName;
		private string dbName;
		private string destDBName;
		private string[] cmdProc;
		private string[] cmdLine;
		private string[] cmdDesc;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnRestoreAs;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnFileName;
		private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit repositoryItemButtonEdit1;
		private System.Windows.Forms.Label labelInstanceName2;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumnRestore2;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumnEncrypt;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumnTime2;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumnType2;
		private System.Data.DataTable tableFileList;
		private System.Data.DataView viewBackupList;
		private System.Data.DataRow rowHeader;
		/// <summary>
		/// The only field given a value at its declaration, so it is already an empty, non-null
		/// list before InitializeComponent runs.
		/// </summary>
		private System.Collections.ArrayList arLogTimes = new System.Collections.ArrayList();
		private DevExpress.XtraGrid.Columns.GridColumn gridColumnFileName;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumnFirstLSN;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumnLastLSN;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumnbkLSN;
		private DevExpress.XtraTreeList.TreeList treeListFile;
		private DevExpress.XtraTreeList.TreeList treeListFileGroup;

		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn3;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn4;
		private System.Windows.Forms.TextBox textBoxNewDB;
		private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit2;
		private System.Windows.Forms.ComboBox comboBoxScriptType;
		private System.Windows.Forms.RadioButton rdBtnOverWrite;
		private System.Windows.Forms.RadioButton rdBtnNewDB;
		private System.Windows.Forms.RadioButton rdBtnBkupLog;
		private System.Windows.Forms.RadioButton rdBtnDiscardLog;
		private System.Windows.Forms.RadioButton rbWithRecv;
		private System.Windows.Forms.RadioButton rbWithNoRecv;
		private System.Windows.Forms.RadioButton rbStandby;
		private DevExpress.XtraEditors.ButtonEdit bteUndoFile;
		private System.Windows.Forms.DateTimePicker timePickerLog;
		private System.Windows.Forms.ComboBox comboBoxLog;
		private System.Windows.Forms.Button btnInc;
		private System.Windows.Forms.CheckBox checkBoxLog;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Panel panelFileList;
		private System.Windows.Forms.Panel panelWarning;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumnID;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumnCkptLSN;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Panel panelTime;
		private System.Windows.Forms.Panel panelDecrypt;
		private System.Windows.Forms.TabPage pageSummary;
		private System.Windows.Forms.TabPage pageScript;
		private System.Windows.Forms.TabPage pp1;
		private System.Windows.Forms.TabPage pp2;
		private System.Windows.Forms.TabControl tabControlBrowseType;
		private System.Windows.Forms.Panel panelBrowseType;
		private System.Windows.Forms.ComboBox cbSqlServ2;
		private DevExpress.XtraGrid.GridControl gridControlFileList2;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn4;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn5;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn6;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn7;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn8;
		private DevExpress.XtraGrid.Columns.GridColumn gridColumn9;
		private System.Windows.Forms.Button btnDecrypt;
		private System.Windows.Forms.TextBox textBoxDecrypt;
		private System.Windows.Forms.Panel panelDecrypt2;
		private System.Windows.Forms.Button btnDecrypt2;
		private System.Windows.Forms.TextBox textBoxDecrypt2;
		private System.Windows.Forms.Label label15;
		private System.Data.DataSet dataSetFileList;
		private System.Data.DataTable dataTableFileList2;
		private System.Data.DataColumn dataColumn1;
		private System.Data.DataColumn dataColumn2;
		private System.Data.DataColumn dataColumn3;
		private System.Data.DataColumn dataColumn4;
		private System.Data.DataColumn dataColumn5;
		private System.Data.DataColumn dataColumn6;
		private System.Data.DataColumn dataColumn7;
		private System.Data.DataColumn dataColumn8;
		private System.Windows.Forms.Panel panelError;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Data.DataColumn dataColumn9;
		private System.Windows.Forms.Panel panelFileList2;
		private System.Data.DataColumn dataColumn10;
		private DevExpress.XtraTreeList.TreeList treeListSummary;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn5;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn6;
		private System.Data.DataColumn dataColumn11;
		private DevExpress.XtraGrid.Views.Grid.GridView gridViewFileList2;
		private System.Windows.Forms.TextBox textBoxScript;
		private System.Windows.Forms.Label labelrestorePoint;
		private System.Windows.Forms.Panel panelWarning2;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.PictureBox pictureBox3;
		#region Constructor
		/// <summary>
		/// Runs the full constructor with no instance, database or backup, so that constructor
		/// returns right after preparing step 0. Control then comes back here to apply the
		/// focused-database default.
		/// </summary>
		public FormRecovery(FormMain parent) : this(parent, null, null, 0) {

			// If there's a focused database, select it in the drop-down list
			if (parent.TreeListDB.FocusedNode != null && parent.TreeListDB.FocusedNode.Level == 1) {
				// Copies the focused node's first column cell; the as-cast gives null instead of
				// throwing when the cell is not a string.
				cbDatabase.Text = parent.TreeListDB.FocusedNode[0] as string;
			}
		}

		/// <summary>
		/// The first arguments are tried in order: instance, then database, then backup ID. Each
		/// later preset only makes sense once the earlier one has been accepted by its control. A
		/// null name or a zero ID ends the presets at that point, keeping whatever step 0 set up.
		/// </summary>
		public FormRecovery(FormMain parent, string instName, string dbName, int backupID) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			frmMain = parent;

			// Set wizard to page 1
			cbChooseFrom.SelectedIndex = 0;
			// Preparing step 0 happens before any preset is applied, so the first page is in place
			// even when every argument is null.
			this.PrepareStep(0);

			if (instName == null) return;
			// Assigning Text is not assumed to succeed: a combo box can end up with different
			// text, for example when the name is not one of its items.
			cbSqlServ.Text = instName;
			// Comparing the text read back with the requested name catches that case and stops
			// before a database is chosen for the wrong server.
			if (cbSqlServ.Text != instName) return;

			if (dbName == null) return;
			cbDatabase.Text = dbName;
			// The same read-back test as for the server; when the database name is not taken, no
			// backup row is searched for.
			if (cbDatabase.Text != dbName) return;

			// Zero is treated as no backup requested, so a caller that only knows the database
			// stops here with no history row marked.
			if (backupID == 0) return;
			// The loop reads gridViewHistory rows, so it depends on the history grid already
			// holding rows for the chosen database. If the grid is empty, or no row matches, the
			// constructor ends with nothing marked or focused.
			for (int i = 0; i < gridViewHistory.RowCount; i++) {
				DataRow row = gridViewHistory.GetDataRow(i);
				// Rows without a backup_id are skipped before the cast, because unboxing a DBNull
				// value to int would throw.
				if (row.IsNull("backup_id")) continue;
				// The unboxing cast requires the column to hold an Int32. For example, a backupID
				// of 42 matches only a row whose backup_id is exactly 42.
				if ((int)row["backup_id"] != backupID) continue;

				// Restore the backup of this database
				row["restore"] = true;
				// Moving focus to the flagged row selects the backup in the grid view as well as
				// setting its restore flag.
				gridViewHistory.FocusedRowHandle = i;
				return;
			}
		}
		#endregion

		#region Dispose
		/// <summary>
		/// The standard dispose pattern: managed components are released only when disposing is
		/// true, that is, on an explicit Dispose call and not from a finalizer.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				// The null check covers the case where no component container was created for this
				// form.
				if (components != null) {
					components.Dispose();
				}
			}
			// The base Form dispose always runs, whatever the value of disposing, so the window
			// handle and child controls are still released.
			base.Dispose( disposing );
		}
		#endregion
	}
}
