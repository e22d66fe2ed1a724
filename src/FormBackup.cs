/*
 * Collects SQL Server backup settings into bdDetail through a seven-page wizard, then either runs
 * the backup at once through the main form or registers it as a scheduled SQL Server Agent job in
 * msdb. btnNext_Click first calls FinishStep for the current page, which validates its controls
 * and copies them into bdDetail, then moves on and calls PrepareStep to fill the next page from
 * the server or from bdDetail; the file-group page is skipped unless file-group backup is chosen.
 * FinishStep(0) must run before anything that touches si or datc, since it picks the ServerInfo
 * and data access object of the chosen instance. Database selection lives only in each tree node's
 * ImageIndex, using TreeImageIndex values, and helper methods keep parent nodes and the
 * 'selected/total' text in column 1 in step with their children. PrepareStep(6) turns bdDetail
 * into the procedure call text and a summary tree, and btnFinish_Click may save the settings as
 * XML before executing or scheduling that text.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.IO;
using System.Xml;
using System.Text;
using Microsoft.Win32;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;

namespace SQLSrvGUI{
	/// <summary>
	/// FormBackup 的摘要说明。
	/// </summary>
	public class FormBackup : System.Windows.Forms.Form{
		private System.Windows.Forms.Panel panelTop;
		protected System.Windows.Forms.Label lblDesc;
		protected System.Windows.Forms.Button btnBack;
		protected System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Button btnFinish;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblDesc2;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.TabPage p1;
		private System.Windows.Forms.TabPage p2;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox chkUseTemplate;
		private System.Windows.Forms.Button btnDel;
		private System.Windows.Forms.Label lblLine2;
		private System.Windows.Forms.Label lblTemplate;
		private System.Windows.Forms.Label lblLine;
		private System.Windows.Forms.Label lblSql;
		private System.Windows.Forms.RadioButton rdBtnFileGroup;
		private System.Windows.Forms.CheckBox chkTruncateLog;
		protected System.Windows.Forms.RadioButton rdBtnFull;
		private System.Windows.Forms.RadioButton rdBtnDiff;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label llbKB;
		private System.Windows.Forms.Label lblTransRate;
		private System.Windows.Forms.NumericUpDown UpDownThread;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label lblOptimize;
		private System.Windows.Forms.ComboBox cbExpireUnit;
		private System.Windows.Forms.NumericUpDown UpDownDay;
		private System.Windows.Forms.Label lblExpireDate;
		private System.Windows.Forms.CheckBox chkOverWrite;
		private System.Windows.Forms.CheckBox chkDel;
		private System.Windows.Forms.CheckBox chkAutoName;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.TrackBar trackBarCompressRate;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Button btnCompress;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.Label label27;
		private System.Windows.Forms.CheckBox chkCompress;
		private System.Windows.Forms.CheckBox chkEncrypt;
		private System.Windows.Forms.CheckBox chkVerity;
		private System.Windows.Forms.CheckBox chkEmail;
		private System.Windows.Forms.CheckBox chkRedunct;
		private System.Windows.Forms.TextBox txtComfirm;
		private System.Windows.Forms.TextBox txtPasswd;
		private System.Windows.Forms.ComboBox cbEncryptLength;
		private System.Windows.Forms.CheckBox chkSendOnlyFail;
		private System.Windows.Forms.TextBox txtEmailAddr;
		private System.Windows.Forms.CheckBox chkMultiThread;
		private System.Windows.Forms.CheckBox chkDelBefBack;
		protected System.Windows.Forms.ComboBox cbInstance;
		private System.Windows.Forms.ComboBox cbDB;
		private System.Windows.Forms.CheckBox cbFilter;
		private System.Windows.Forms.Label lblMaxRate;
		private System.Windows.Forms.TabControl tabControlSummary;
		private System.Windows.Forms.TabPage tabSumm;
		private System.Windows.Forms.TabPage tabScript;
		private System.Windows.Forms.ComboBox cbScriptType;
		private System.Windows.Forms.Label label29;
		private System.Windows.Forms.Label label28;
		private System.Windows.Forms.CheckBox chkSaved;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label30;
		private System.Windows.Forms.TabPage pSch1;
		private System.Windows.Forms.Button btnSchCreate;
		private System.Windows.Forms.Button btnSchDel;
		protected System.Windows.Forms.RadioButton rdBtnLog;
		protected DevExpress.XtraTreeList.TreeList treeViewDB;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn1;
		private System.Windows.Forms.ImageList imageList;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn2;
		private DevExpress.XtraEditors.ButtonEdit bteCopyTo;
		private DevExpress.XtraEditors.ButtonEdit bteBackupDir;
		private System.Windows.Forms.TextBox txtFileName;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.Windows.Forms.TabPage p4;
		private System.Windows.Forms.TabPage p5;
		private System.Windows.Forms.TabPage p6;
		private System.Windows.Forms.TabPage p7;
		private System.Windows.Forms.TabPage p3;
		private System.Windows.Forms.Label label31;
		private System.Windows.Forms.Label label32;
		private DevExpress.XtraTreeList.TreeList treeListFileGroup;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn3;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn4;
		private System.Windows.Forms.ListBox LBSch1;
		private DevExpress.XtraTreeList.TreeList treeListSummary;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn5;
		private System.Windows.Forms.RadioButton radioButtonRun;
		private System.Windows.Forms.RadioButton radioButtonSchedule;
		private System.Windows.Forms.TextBox txtBoxTplName;
		private System.Windows.Forms.TextBox textBoxGetParam;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label33;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.NumericUpDown UpDownBlockSize;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.NumericUpDown UpDownMaxTransferSize;
		private System.Windows.Forms.TabControl tabControlSchedule;
		protected System.Windows.Forms.TabControl tabControlSteps;
		private System.Windows.Forms.TextBox textBoxScript;
		private System.Windows.Forms.ListBox listBoxTemplate;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.ImageList imageListEx;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn6;
		/// <summary>
		/// Set by FinishStep(0) to the ServerInfo tagged on the main tree node whose text matches
		/// cbInstance; CanChoose, the folder dialogs and PrepareStep(1) read it.
		/// </summary>
		private ServerInfo	si;
		/// <summary>
		/// Data access object of si, also taken in FinishStep(0); the reader queries in this form
		/// lock on it so that readers on the shared object do not overlap.
		/// </summary>
		private DataAccessTierClass		datc;
		/// <summary>
		/// 存储备份的详细设置
		/// </summary>
		protected internal BakDetail			bdDetail;
		/// <summary>
		/// Source of the instance tree (TreeListDB) and target of BackupDatabases and UpdateDBInfo.
		/// </summary>
		private	FormMain	frmMain;
		/// <summary>
		/// Only read in btnFinish_Click: when non-null it is passed as the completion callback to
		/// frmMain.BackupDatabases for an immediate run.
		/// </summary>
		protected System.AsyncCallback	backupEndCallback;
		/// <summary>
		/// Values follow the order of the imageList keys, so a node's ImageIndex doubles as its
		/// selection state (EMPTY, INCLUDE, PART_INCLUDE, DISABLE), while database status goes in
		/// StateImageIndex (the DB_ values). In exclude mode cbDB swaps SelectImageList to
		/// imageListEx, whose first four icons redraw the same indices differently.
		/// </summary>
		protected enum TreeImageIndex:int
		{
			EMPTY=0,//灰色
			INCLUDE=1,//绿色对勾
			PART_INCLUDE=2,//黄色方形
			DISABLE=3,//灰色对勾
			INSTANCE=4,//实例
			DB_ONLINE=5,//数据库(在线)
			DB_READONLY=6,//数据库(只读)
			DB_RESTORING=7,//数据库（还原中）
			DB_OFFLINE=8,//数据库（离线）
			DB_EMERGENCY=9//数据库（紧急）
		}

		/// <summary>
		/// Builds the controls, creates the empty settings object, then fills the instance list;
		/// PrepareStep(0) reads frmMain, so it runs last. This is the only call of PrepareStep(0),
		/// because Next never lands on page 0 and Back prepares nothing, so instances are never
		/// added twice.
		/// </summary>
		public FormBackup(FormMain parent)
		{
			InitializeComponent();
			bdDetail = new BakDetail();
			frmMain = parent;
			// 修正下拉列表的选择
			cbExpireUnit.SelectedIndex		= 0;
			// cbExpireUnit starts at its first item, which FinishStep(4) maps to TimeUnit.Day;
			// cbEncryptLength starts at its second item.
			cbEncryptLength.SelectedIndex	= 1;
			PrepareStep(0);
		}
		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing ){
			if( disposing ){
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent(){
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormBackup));
			this.panelTop = new System.Windows.Forms.Panel();
			this.lblDesc2 = new System.Windows.Forms.Label();
			this.lblDesc = new System.Windows.Forms.Label();
			this.btnBack = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.btnFinish = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.chkUseTemplate = new System.Windows.Forms.CheckBox();
			this.tabControlSteps = new System.Windows.Forms.TabControl();
			this.p1 = new System.Windows.Forms.TabPage();
			this.label15 = new System.Windows.Forms.Label();
			this.btnDel = new System.Windows.Forms.Button();
			this.listBoxTemplate = new System.Windows.Forms.ListBox();
			this.lblLine2 = new System.Windows.Forms.Label();
			this.lblTemplate = new System.Windows.Forms.Label();
			this.cbInstance = new System.Windows.Forms.ComboBox();
			this.lblLine = new System.Windows.Forms.Label();
			this.lblSql = new System.Windows.Forms.Label();
			this.p2 = new System.Windows.Forms.TabPage();
			this.label33 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.treeViewDB = new DevExpress.XtraTreeList.TreeList();
			this.treeListColumn1 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.treeListColumn2 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.cbDB = new System.Windows.Forms.ComboBox();
			this.cbFilter = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.rdBtnFileGroup = new System.Windows.Forms.RadioButton();
			this.chkTruncateLog = new System.Windows.Forms.CheckBox();
			this.rdBtnLog = new System.Windows.Forms.RadioButton();
			this.rdBtnFull = new System.Windows.Forms.RadioButton();
			this.rdBtnDiff = new System.Windows.Forms.RadioButton();
			this.p3 = new System.Windows.Forms.TabPage();
			this.treeListFileGroup = new DevExpress.XtraTreeList.TreeList();
			this.treeListColumn3 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.treeListColumn4 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.label31 = new System.Windows.Forms.Label();
			this.label32 = new System.Windows.Forms.Label();
			this.p4 = new System.Windows.Forms.TabPage();
			this.btnSchDel = new System.Windows.Forms.Button();
			this.btnSchCreate = new System.Windows.Forms.Button();
			this.label17 = new System.Windows.Forms.Label();
			this.label30 = new System.Windows.Forms.Label();
			this.tabControlSchedule = new System.Windows.Forms.TabControl();
			this.pSch1 = new System.Windows.Forms.TabPage();
			this.LBSch1 = new System.Windows.Forms.ListBox();
			this.radioButtonSchedule = new System.Windows.Forms.RadioButton();
			this.radioButtonRun = new System.Windows.Forms.RadioButton();
			this.p5 = new System.Windows.Forms.TabPage();
			this.label6 = new System.Windows.Forms.Label();
			this.UpDownBlockSize = new System.Windows.Forms.NumericUpDown();
			this.label7 = new System.Windows.Forms.Label();
			this.llbKB = new System.Windows.Forms.Label();
			this.UpDownMaxTransferSize = new System.Windows.Forms.NumericUpDown();
			this.lblTransRate = new System.Windows.Forms.Label();
			this.UpDownThread = new System.Windows.Forms.NumericUpDown();
			this.label8 = new System.Windows.Forms.Label();
			this.chkMultiThread = new System.Windows.Forms.CheckBox();
			this.label9 = new System.Windows.Forms.Label();
			this.lblOptimize = new System.Windows.Forms.Label();
			this.chkDelBefBack = new System.Windows.Forms.CheckBox();
			this.cbExpireUnit = new System.Windows.Forms.ComboBox();
			this.UpDownDay = new System.Windows.Forms.NumericUpDown();
			this.lblExpireDate = new System.Windows.Forms.Label();
			this.chkOverWrite = new System.Windows.Forms.CheckBox();
			this.chkDel = new System.Windows.Forms.CheckBox();
			this.chkAutoName = new System.Windows.Forms.CheckBox();
			this.txtFileName = new System.Windows.Forms.TextBox();
			this.bteBackupDir = new DevExpress.XtraEditors.ButtonEdit();
			this.label10 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.p6 = new System.Windows.Forms.TabPage();
			this.bteCopyTo = new DevExpress.XtraEditors.ButtonEdit();
			this.label27 = new System.Windows.Forms.Label();
			this.chkRedunct = new System.Windows.Forms.CheckBox();
			this.chkSendOnlyFail = new System.Windows.Forms.CheckBox();
			this.txtEmailAddr = new System.Windows.Forms.TextBox();
			this.label25 = new System.Windows.Forms.Label();
			this.chkEmail = new System.Windows.Forms.CheckBox();
			this.chkVerity = new System.Windows.Forms.CheckBox();
			this.label22 = new System.Windows.Forms.Label();
			this.label23 = new System.Windows.Forms.Label();
			this.label21 = new System.Windows.Forms.Label();
			this.label20 = new System.Windows.Forms.Label();
			this.txtComfirm = new System.Windows.Forms.TextBox();
			this.txtPasswd = new System.Windows.Forms.TextBox();
			this.label19 = new System.Windows.Forms.Label();
			this.cbEncryptLength = new System.Windows.Forms.ComboBox();
			this.chkEncrypt = new System.Windows.Forms.CheckBox();
			this.btnCompress = new System.Windows.Forms.Button();
			this.lblMaxRate = new System.Windows.Forms.Label();
			this.label16 = new System.Windows.Forms.Label();
			this.trackBarCompressRate = new System.Windows.Forms.TrackBar();
			this.chkCompress = new System.Windows.Forms.CheckBox();
			this.label13 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.p7 = new System.Windows.Forms.TabPage();
			this.txtBoxTplName = new System.Windows.Forms.TextBox();
			this.label28 = new System.Windows.Forms.Label();
			this.chkSaved = new System.Windows.Forms.CheckBox();
			this.tabControlSummary = new System.Windows.Forms.TabControl();
			this.tabSumm = new System.Windows.Forms.TabPage();
			this.treeListSummary = new DevExpress.XtraTreeList.TreeList();
			this.treeListColumn5 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.treeListColumn6 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.tabScript = new System.Windows.Forms.TabPage();
			this.textBoxScript = new System.Windows.Forms.TextBox();
			this.cbScriptType = new System.Windows.Forms.ComboBox();
			this.label29 = new System.Windows.Forms.Label();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.textBoxGetParam = new System.Windows.Forms.TextBox();
			this.imageListEx = new System.Windows.Forms.ImageList(this.components);
			this.panelTop.SuspendLayout();
			this.tabControlSteps.SuspendLayout();
			this.p1.SuspendLayout();
			this.p2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.treeViewDB)).BeginInit();
			this.p3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.treeListFileGroup)).BeginInit();
			this.p4.SuspendLayout();
			this.tabControlSchedule.SuspendLayout();
			this.pSch1.SuspendLayout();
			this.p5.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.UpDownBlockSize)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.UpDownMaxTransferSize)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.UpDownThread)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.UpDownDay)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bteBackupDir.Properties)).BeginInit();
			this.p6.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.bteCopyTo.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarCompressRate)).BeginInit();
			this.p7.SuspendLayout();
			this.tabControlSummary.SuspendLayout();
			this.tabSumm.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.treeListSummary)).BeginInit();
			this.tabScript.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// panelTop
			// 
			this.panelTop.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.panelTop.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelTop.Controls.Add(this.lblDesc2);
			this.panelTop.Controls.Add(this.lblDesc);
			this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelTop.Location = new System.Drawing.Point(0, 0);
			this.panelTop.Name = "panelTop";
			this.panelTop.Padding = new System.Windows.Forms.Padding(10, 10, 0, 0);
			this.panelTop.Size = new System.Drawing.Size(634, 36);
			this.panelTop.TabIndex = 0;
			// 
			// lblDesc2
			// 
			this.lblDesc2.Location = new System.Drawing.Point(112, 10);
			this.lblDesc2.Name = "lblDesc2";
			this.lblDesc2.Size = new System.Drawing.Size(546, 26);
			this.lblDesc2.TabIndex = 1;
			this.lblDesc2.Text = "选择要备份的 SQL Server 并可选择相应的模板";
			// 
			// lblDesc
			// 
			this.lblDesc.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.lblDesc.Location = new System.Drawing.Point(10, 10);
			this.lblDesc.Name = "lblDesc";
			this.lblDesc.Size = new System.Drawing.Size(110, 26);
			this.lblDesc.TabIndex = 0;
			this.lblDesc.Text = "备份第一步:";
			// 
			// btnBack
			// 
			this.btnBack.Enabled = false;
			this.btnBack.Location = new System.Drawing.Point(272, 512);
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new System.Drawing.Size(75, 23);
			this.btnBack.TabIndex = 9;
			this.btnBack.Text = "<上一步(&B)";
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// btnNext
			// 
			this.btnNext.Location = new System.Drawing.Point(352, 512);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(75, 23);
			this.btnNext.TabIndex = 10;
			this.btnNext.Text = "下一步>(&N)";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// btnFinish
			// 
			this.btnFinish.Enabled = false;
			this.btnFinish.Location = new System.Drawing.Point(432, 512);
			this.btnFinish.Name = "btnFinish";
			this.btnFinish.Size = new System.Drawing.Size(75, 23);
			this.btnFinish.TabIndex = 11;
			this.btnFinish.Text = "完成(&F)";
			this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(512, 512);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 12;
			this.btnCancel.Text = "取消(&C)";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// chkUseTemplate
			// 
			this.chkUseTemplate.Enabled = false;
			this.chkUseTemplate.Location = new System.Drawing.Point(32, 136);
			this.chkUseTemplate.Name = "chkUseTemplate";
			this.chkUseTemplate.Size = new System.Drawing.Size(120, 24);
			this.chkUseTemplate.TabIndex = 22;
			this.chkUseTemplate.Text = "使用模板(&T)";
			this.toolTip.SetToolTip(this.chkUseTemplate, "Help!!!");
			// 
			// tabControlSteps
			// 
			this.tabControlSteps.Controls.Add(this.p1);
			this.tabControlSteps.Controls.Add(this.p2);
			this.tabControlSteps.Controls.Add(this.p3);
			this.tabControlSteps.Controls.Add(this.p4);
			this.tabControlSteps.Controls.Add(this.p5);
			this.tabControlSteps.Controls.Add(this.p6);
			this.tabControlSteps.Controls.Add(this.p7);
			this.tabControlSteps.Location = new System.Drawing.Point(-2, 16);
			this.tabControlSteps.Name = "tabControlSteps";
			this.tabControlSteps.SelectedIndex = 0;
			this.tabControlSteps.Size = new System.Drawing.Size(644, 480);
			this.tabControlSteps.TabIndex = 15;
			this.tabControlSteps.TabStop = false;
			this.tabControlSteps.SelectedIndexChanged += new System.EventHandler(this.tabControlSteps_SelectedIndexChanged);
			// 
			// p1
			// 
			this.p1.Controls.Add(this.label15);
			this.p1.Controls.Add(this.chkUseTemplate);
			this.p1.Controls.Add(this.btnDel);
			this.p1.Controls.Add(this.listBoxTemplate);
			this.p1.Controls.Add(this.lblLine2);
			this.p1.Controls.Add(this.lblTemplate);
			this.p1.Controls.Add(this.cbInstance);
			this.p1.Controls.Add(this.lblLine);
			this.p1.Controls.Add(this.lblSql);
			this.p1.Location = new System.Drawing.Point(4, 21);
			this.p1.Name = "p1";
			this.p1.Size = new System.Drawing.Size(636, 455);
			this.p1.TabIndex = 0;
			this.p1.Text = "p1";
			// 
			// label15
			// 
			this.label15.BackColor = System.Drawing.SystemColors.Window;
			this.label15.ForeColor = System.Drawing.SystemColors.InactiveCaption;
			this.label15.Location = new System.Drawing.Point(216, 200);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(104, 16);
			this.label15.TabIndex = 23;
			this.label15.Text = "没有已保存的模板";
			// 
			// btnDel
			// 
			this.btnDel.Enabled = false;
			this.btnDel.Location = new System.Drawing.Point(32, 256);
			this.btnDel.Name = "btnDel";
			this.btnDel.Size = new System.Drawing.Size(75, 24);
			this.btnDel.TabIndex = 21;
			this.btnDel.Text = "删除(&D)";
			// 
			// listBoxTemplate
			// 
			this.listBoxTemplate.ItemHeight = 12;
			this.listBoxTemplate.Location = new System.Drawing.Point(32, 160);
			this.listBoxTemplate.Name = "listBoxTemplate";
			this.listBoxTemplate.Size = new System.Drawing.Size(504, 88);
			this.listBoxTemplate.TabIndex = 20;
			// 
			// lblLine2
			// 
			this.lblLine2.BackColor = System.Drawing.SystemColors.ControlText;
			this.lblLine2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblLine2.Location = new System.Drawing.Point(56, 112);
			this.lblLine2.Name = "lblLine2";
			this.lblLine2.Size = new System.Drawing.Size(552, 1);
			this.lblLine2.TabIndex = 19;
			this.lblLine2.Text = "label2";
			// 
			// lblTemplate
			// 
			this.lblTemplate.ForeColor = System.Drawing.SystemColors.Highlight;
			this.lblTemplate.Location = new System.Drawing.Point(16, 104);
			this.lblTemplate.Name = "lblTemplate";
			this.lblTemplate.Size = new System.Drawing.Size(32, 23);
			this.lblTemplate.TabIndex = 18;
			this.lblTemplate.Text = "模板";
			// 
			// cbInstance
			// 
			this.cbInstance.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbInstance.Location = new System.Drawing.Point(32, 48);
			this.cbInstance.Name = "cbInstance";
			this.cbInstance.Size = new System.Drawing.Size(272, 20);
			this.cbInstance.TabIndex = 17;
			this.cbInstance.Validating += new System.ComponentModel.CancelEventHandler(this.cbInstance_Validating);
			// 
			// lblLine
			// 
			this.lblLine.BackColor = System.Drawing.SystemColors.ControlText;
			this.lblLine.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblLine.Location = new System.Drawing.Point(96, 24);
			this.lblLine.Name = "lblLine";
			this.lblLine.Size = new System.Drawing.Size(512, 1);
			this.lblLine.TabIndex = 16;
			this.lblLine.Text = "label2";
			// 
			// lblSql
			// 
			this.lblSql.ForeColor = System.Drawing.SystemColors.Highlight;
			this.lblSql.Location = new System.Drawing.Point(16, 16);
			this.lblSql.Name = "lblSql";
			this.lblSql.Size = new System.Drawing.Size(72, 23);
			this.lblSql.TabIndex = 15;
			this.lblSql.Text = "SQL Server";
			// 
			// p2
			// 
			this.p2.Controls.Add(this.label33);
			this.p2.Controls.Add(this.label5);
			this.p2.Controls.Add(this.treeViewDB);
			this.p2.Controls.Add(this.cbDB);
			this.p2.Controls.Add(this.cbFilter);
			this.p2.Controls.Add(this.label2);
			this.p2.Controls.Add(this.label1);
			this.p2.Controls.Add(this.label3);
			this.p2.Controls.Add(this.label4);
			this.p2.Controls.Add(this.rdBtnFileGroup);
			this.p2.Controls.Add(this.chkTruncateLog);
			this.p2.Controls.Add(this.rdBtnLog);
			this.p2.Controls.Add(this.rdBtnFull);
			this.p2.Controls.Add(this.rdBtnDiff);
			this.p2.Location = new System.Drawing.Point(4, 21);
			this.p2.Name = "p2";
			this.p2.Size = new System.Drawing.Size(636, 455);
			this.p2.TabIndex = 1;
			this.p2.Text = "p2";
			// 
			// label33
			// 
			this.label33.BackColor = System.Drawing.SystemColors.ControlText;
			this.label33.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label33.Location = new System.Drawing.Point(320, 24);
			this.label33.Name = "label33";
			this.label33.Size = new System.Drawing.Size(292, 1);
			this.label33.TabIndex = 50;
			this.label33.Text = "label2";
			// 
			// label5
			// 
			this.label5.BackColor = System.Drawing.SystemColors.ControlText;
			this.label5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label5.Location = new System.Drawing.Point(80, 24);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(112, 1);
			this.label5.TabIndex = 49;
			this.label5.Text = "label2";
			// 
			// treeViewDB
			// 
			this.treeViewDB.Appearance.FocusedRow.BackColor = System.Drawing.SystemColors.Window;
			this.treeViewDB.Appearance.FocusedRow.ForeColor = System.Drawing.SystemColors.WindowText;
			this.treeViewDB.Appearance.FocusedRow.Options.UseBackColor = true;
			this.treeViewDB.Appearance.FocusedRow.Options.UseForeColor = true;
			this.treeViewDB.Appearance.HideSelectionRow.BackColor = System.Drawing.SystemColors.Window;
			this.treeViewDB.Appearance.HideSelectionRow.ForeColor = System.Drawing.SystemColors.WindowText;
			this.treeViewDB.Appearance.HideSelectionRow.Options.UseBackColor = true;
			this.treeViewDB.Appearance.HideSelectionRow.Options.UseForeColor = true;
			this.treeViewDB.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
			this.treeViewDB.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
																									  this.treeListColumn1,
																									  this.treeListColumn2});
			this.treeViewDB.Location = new System.Drawing.Point(232, 80);
			this.treeViewDB.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
			this.treeViewDB.LookAndFeel.UseDefaultLookAndFeel = false;
			this.treeViewDB.Name = "treeViewDB";
			this.treeViewDB.OptionsBehavior.Editable = false;
			this.treeViewDB.OptionsBehavior.ResizeNodes = false;
			this.treeViewDB.OptionsMenu.EnableColumnMenu = false;
			this.treeViewDB.OptionsMenu.EnableFooterMenu = false;
			this.treeViewDB.OptionsView.ShowColumns = false;
			this.treeViewDB.OptionsView.ShowFocusedFrame = false;
			this.treeViewDB.OptionsView.ShowHorzLines = false;
			this.treeViewDB.OptionsView.ShowIndicator = false;
			this.treeViewDB.OptionsView.ShowVertLines = false;
			this.treeViewDB.SelectImageList = this.imageList;
			this.treeViewDB.Size = new System.Drawing.Size(376, 320);
			this.treeViewDB.StateImageList = this.imageList;
			this.treeViewDB.TabIndex = 48;
			this.treeViewDB.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeViewDB_MouseUp);
			this.treeViewDB.Validating += new System.ComponentModel.CancelEventHandler(this.treeViewDB_Validating);
			// 
			// treeListColumn1
			// 
			this.treeListColumn1.FieldName = "treeListColumn1";
			this.treeListColumn1.MinWidth = 43;
			this.treeListColumn1.Name = "treeListColumn1";
			this.treeListColumn1.OptionsColumn.AllowFocus = false;
			this.treeListColumn1.OptionsColumn.AllowSize = false;
			this.treeListColumn1.OptionsColumn.AllowSort = false;
			this.treeListColumn1.OptionsColumn.ReadOnly = true;
			this.treeListColumn1.Visible = true;
			this.treeListColumn1.VisibleIndex = 0;
			this.treeListColumn1.Width = 220;
			// 
			// treeListColumn2
			// 
			this.treeListColumn2.Caption = "treeListColumn2";
			this.treeListColumn2.FieldName = "treeListColumn2";
			this.treeListColumn2.Name = "treeListColumn2";
			this.treeListColumn2.OptionsColumn.AllowFocus = false;
			this.treeListColumn2.OptionsColumn.ReadOnly = true;
			this.treeListColumn2.Visible = true;
			this.treeListColumn2.VisibleIndex = 1;
			this.treeListColumn2.Width = 30;
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "IconEmpty");
			this.imageList.Images.SetKeyName(1, "IconInclude");
			this.imageList.Images.SetKeyName(2, "IconPartialInclude");
			this.imageList.Images.SetKeyName(3, "IconDisable");
			this.imageList.Images.SetKeyName(4, "IconInstance");
			this.imageList.Images.SetKeyName(5, "IconDatabaseOnline");
			this.imageList.Images.SetKeyName(6, "IconDatabaseReadonly");
			this.imageList.Images.SetKeyName(7, "IconDatabaseRestoring");
			this.imageList.Images.SetKeyName(8, "IconDatabaseOffline");
			this.imageList.Images.SetKeyName(9, "IconDatabaseEmergency");
			// 
			// cbDB
			// 
			this.cbDB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDB.Items.AddRange(new object[] {
													  "包含",
													  "排除"});
			this.cbDB.Location = new System.Drawing.Point(232, 48);
			this.cbDB.Name = "cbDB";
			this.cbDB.Size = new System.Drawing.Size(112, 20);
			this.cbDB.TabIndex = 47;
			this.cbDB.SelectedIndexChanged += new System.EventHandler(this.cbDB_SelectedIndexChanged);
			// 
			// cbFilter
			// 
			this.cbFilter.Location = new System.Drawing.Point(232, 408);
			this.cbFilter.Name = "cbFilter";
			this.cbFilter.Size = new System.Drawing.Size(248, 24);
			this.cbFilter.TabIndex = 46;
			this.cbFilter.Text = "只显示能进行备份的数据库(&H)";
			this.cbFilter.CheckedChanged += new System.EventHandler(this.cbFilter_CheckedChanged);
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.SystemColors.ControlText;
			this.label2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label2.Location = new System.Drawing.Point(368, -5);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(200, 5);
			this.label2.TabIndex = 43;
			this.label2.Text = "label2";
			// 
			// label1
			// 
			this.label1.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label1.Location = new System.Drawing.Point(216, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 23);
			this.label1.TabIndex = 42;
			this.label1.Text = "要备份的数据库";
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.SystemColors.ControlText;
			this.label3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label3.Location = new System.Drawing.Point(64, -5);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(200, 5);
			this.label3.TabIndex = 41;
			this.label3.Text = "label2";
			// 
			// label4
			// 
			this.label4.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label4.Location = new System.Drawing.Point(16, 16);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(56, 23);
			this.label4.TabIndex = 40;
			this.label4.Text = "备份类型";
			// 
			// rdBtnFileGroup
			// 
			this.rdBtnFileGroup.Location = new System.Drawing.Point(32, 144);
			this.rdBtnFileGroup.Name = "rdBtnFileGroup";
			this.rdBtnFileGroup.Size = new System.Drawing.Size(128, 24);
			this.rdBtnFileGroup.TabIndex = 36;
			this.rdBtnFileGroup.Text = "文件和文件组(&G)";
			this.rdBtnFileGroup.CheckedChanged += new System.EventHandler(this.rdBtnFileGroup_CheckedChanged);
			// 
			// chkTruncateLog
			// 
			this.chkTruncateLog.Checked = true;
			this.chkTruncateLog.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkTruncateLog.Enabled = false;
			this.chkTruncateLog.Location = new System.Drawing.Point(48, 120);
			this.chkTruncateLog.Name = "chkTruncateLog";
			this.chkTruncateLog.Size = new System.Drawing.Size(136, 24);
			this.chkTruncateLog.TabIndex = 35;
			this.chkTruncateLog.Text = "备份后截断日志(&T)";
			// 
			// rdBtnLog
			// 
			this.rdBtnLog.Location = new System.Drawing.Point(32, 96);
			this.rdBtnLog.Name = "rdBtnLog";
			this.rdBtnLog.Size = new System.Drawing.Size(104, 24);
			this.rdBtnLog.TabIndex = 34;
			this.rdBtnLog.Text = "事务日志(&L)";
			this.rdBtnLog.CheckedChanged += new System.EventHandler(this.rdBtnLog_CheckedChanged);
			// 
			// rdBtnFull
			// 
			this.rdBtnFull.Checked = true;
			this.rdBtnFull.Location = new System.Drawing.Point(32, 48);
			this.rdBtnFull.Name = "rdBtnFull";
			this.rdBtnFull.Size = new System.Drawing.Size(104, 24);
			this.rdBtnFull.TabIndex = 32;
			this.rdBtnFull.TabStop = true;
			this.rdBtnFull.Text = "完全(&U)";
			this.rdBtnFull.CheckedChanged += new System.EventHandler(this.rdBtnFull_CheckedChanged);
			// 
			// rdBtnDiff
			// 
			this.rdBtnDiff.Location = new System.Drawing.Point(32, 72);
			this.rdBtnDiff.Name = "rdBtnDiff";
			this.rdBtnDiff.Size = new System.Drawing.Size(104, 24);
			this.rdBtnDiff.TabIndex = 33;
			this.rdBtnDiff.Text = "差异(&D)";
			this.rdBtnDiff.CheckedChanged += new System.EventHandler(this.rdBtnDiff_CheckedChanged);
			// 
			// p3
			// 
			this.p3.Controls.Add(this.treeListFileGroup);
			this.p3.Controls.Add(this.label31);
			this.p3.Controls.Add(this.label32);
			this.p3.Location = new System.Drawing.Point(4, 21);
			this.p3.Name = "p3";
			this.p3.Size = new System.Drawing.Size(636, 455);
			this.p3.TabIndex = 6;
			this.p3.Text = "p3";
			// 
			// treeListFileGroup
			// 
			this.treeListFileGroup.Appearance.FocusedRow.BackColor = System.Drawing.SystemColors.Window;
			this.treeListFileGroup.Appearance.FocusedRow.ForeColor = System.Drawing.SystemColors.WindowText;
			this.treeListFileGroup.Appearance.FocusedRow.Options.UseBackColor = true;
			this.treeListFileGroup.Appearance.FocusedRow.Options.UseForeColor = true;
			this.treeListFileGroup.Appearance.HideSelectionRow.BackColor = System.Drawing.SystemColors.Window;
			this.treeListFileGroup.Appearance.HideSelectionRow.ForeColor = System.Drawing.SystemColors.WindowText;
			this.treeListFileGroup.Appearance.HideSelectionRow.Options.UseBackColor = true;
			this.treeListFileGroup.Appearance.HideSelectionRow.Options.UseFont = true;
			this.treeListFileGroup.Appearance.HideSelectionRow.Options.UseForeColor = true;
			this.treeListFileGroup.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
			this.treeListFileGroup.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
																											 this.treeListColumn3,
																											 this.treeListColumn4});
			this.treeListFileGroup.Location = new System.Drawing.Point(32, 40);
			this.treeListFileGroup.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
			this.treeListFileGroup.LookAndFeel.UseDefaultLookAndFeel = false;
			this.treeListFileGroup.Name = "treeListFileGroup";
			this.treeListFileGroup.OptionsBehavior.Editable = false;
			this.treeListFileGroup.OptionsView.ShowFocusedFrame = false;
			this.treeListFileGroup.OptionsView.ShowHorzLines = false;
			this.treeListFileGroup.OptionsView.ShowIndicator = false;
			this.treeListFileGroup.OptionsView.ShowVertLines = false;
			this.treeListFileGroup.SelectImageList = this.imageList;
			this.treeListFileGroup.Size = new System.Drawing.Size(576, 400);
			this.treeListFileGroup.TabIndex = 89;
			this.treeListFileGroup.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeListFileGroup_MouseUp);
			// 
			// treeListColumn3
			// 
			this.treeListColumn3.Caption = "名称";
			this.treeListColumn3.FieldName = "treeListColumn3";
			this.treeListColumn3.MinWidth = 43;
			this.treeListColumn3.Name = "treeListColumn3";
			this.treeListColumn3.OptionsColumn.AllowFocus = false;
			this.treeListColumn3.OptionsColumn.ReadOnly = true;
			this.treeListColumn3.Visible = true;
			this.treeListColumn3.VisibleIndex = 0;
			this.treeListColumn3.Width = 140;
			// 
			// treeListColumn4
			// 
			this.treeListColumn4.Caption = "路径";
			this.treeListColumn4.FieldName = "路径";
			this.treeListColumn4.Name = "treeListColumn4";
			this.treeListColumn4.OptionsColumn.AllowFocus = false;
			this.treeListColumn4.OptionsColumn.ReadOnly = true;
			this.treeListColumn4.Visible = true;
			this.treeListColumn4.VisibleIndex = 1;
			this.treeListColumn4.Width = 400;
			// 
			// label31
			// 
			this.label31.BackColor = System.Drawing.SystemColors.ControlText;
			this.label31.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label31.Location = new System.Drawing.Point(104, 24);
			this.label31.Name = "label31";
			this.label31.Size = new System.Drawing.Size(512, 1);
			this.label31.TabIndex = 88;
			this.label31.Text = "label2";
			// 
			// label32
			// 
			this.label32.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label32.Location = new System.Drawing.Point(16, 16);
			this.label32.Name = "label32";
			this.label32.Size = new System.Drawing.Size(80, 23);
			this.label32.TabIndex = 87;
			this.label32.Text = "文件组和文件";
			// 
			// p4
			// 
			this.p4.Controls.Add(this.btnSchDel);
			this.p4.Controls.Add(this.btnSchCreate);
			this.p4.Controls.Add(this.label17);
			this.p4.Controls.Add(this.label30);
			this.p4.Controls.Add(this.tabControlSchedule);
			this.p4.Controls.Add(this.radioButtonSchedule);
			this.p4.Controls.Add(this.radioButtonRun);
			this.p4.Location = new System.Drawing.Point(4, 21);
			this.p4.Name = "p4";
			this.p4.Size = new System.Drawing.Size(636, 455);
			this.p4.TabIndex = 4;
			this.p4.Text = "p4";
			// 
			// btnSchDel
			// 
			this.btnSchDel.Enabled = false;
			this.btnSchDel.Location = new System.Drawing.Point(136, 408);
			this.btnSchDel.Name = "btnSchDel";
			this.btnSchDel.Size = new System.Drawing.Size(75, 23);
			this.btnSchDel.TabIndex = 89;
			this.btnSchDel.Text = "删除(&D)";
			this.btnSchDel.Click += new System.EventHandler(this.btnSchDel_Click);
			// 
			// btnSchCreate
			// 
			this.btnSchCreate.Enabled = false;
			this.btnSchCreate.Location = new System.Drawing.Point(48, 408);
			this.btnSchCreate.Name = "btnSchCreate";
			this.btnSchCreate.Size = new System.Drawing.Size(75, 23);
			this.btnSchCreate.TabIndex = 87;
			this.btnSchCreate.Text = "创建(&R)";
			this.btnSchCreate.Click += new System.EventHandler(this.btnSchCreate_Click);
			// 
			// label17
			// 
			this.label17.BackColor = System.Drawing.SystemColors.ControlText;
			this.label17.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label17.Location = new System.Drawing.Point(80, 24);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(532, 1);
			this.label17.TabIndex = 86;
			this.label17.Text = "label2";
			// 
			// label30
			// 
			this.label30.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label30.Location = new System.Drawing.Point(16, 16);
			this.label30.Name = "label30";
			this.label30.Size = new System.Drawing.Size(72, 23);
			this.label30.TabIndex = 85;
			this.label30.Text = "作业调度";
			// 
			// tabControlSchedule
			// 
			this.tabControlSchedule.Controls.Add(this.pSch1);
			this.tabControlSchedule.Enabled = false;
			this.tabControlSchedule.ItemSize = new System.Drawing.Size(0, 17);
			this.tabControlSchedule.Location = new System.Drawing.Point(48, 104);
			this.tabControlSchedule.Name = "tabControlSchedule";
			this.tabControlSchedule.SelectedIndex = 0;
			this.tabControlSchedule.Size = new System.Drawing.Size(560, 296);
			this.tabControlSchedule.TabIndex = 84;
			// 
			// pSch1
			// 
			this.pSch1.Controls.Add(this.LBSch1);
			this.pSch1.Location = new System.Drawing.Point(4, 21);
			this.pSch1.Name = "pSch1";
			this.pSch1.Size = new System.Drawing.Size(552, 271);
			this.pSch1.TabIndex = 0;
			this.pSch1.Text = "周期计划列表";
			// 
			// LBSch1
			// 
			this.LBSch1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.LBSch1.ItemHeight = 12;
			this.LBSch1.Location = new System.Drawing.Point(0, 0);
			this.LBSch1.Name = "LBSch1";
			this.LBSch1.Size = new System.Drawing.Size(552, 268);
			this.LBSch1.TabIndex = 0;
			this.LBSch1.SelectedIndexChanged += new System.EventHandler(this.LBSch1_SelectedIndexChanged);
			// 
			// radioButtonSchedule
			// 
			this.radioButtonSchedule.Location = new System.Drawing.Point(32, 80);
			this.radioButtonSchedule.Name = "radioButtonSchedule";
			this.radioButtonSchedule.Size = new System.Drawing.Size(144, 24);
			this.radioButtonSchedule.TabIndex = 92;
			this.radioButtonSchedule.Text = "制定周期计划(&S)";
			this.radioButtonSchedule.Click += new System.EventHandler(this.radioButtonSchedule_Click);
			// 
			// radioButtonRun
			// 
			this.radioButtonRun.Checked = true;
			this.radioButtonRun.Location = new System.Drawing.Point(32, 48);
			this.radioButtonRun.Name = "radioButtonRun";
			this.radioButtonRun.Size = new System.Drawing.Size(104, 24);
			this.radioButtonRun.TabIndex = 91;
			this.radioButtonRun.TabStop = true;
			this.radioButtonRun.Text = "立即运行(&I)";
			this.radioButtonRun.Click += new System.EventHandler(this.radioButtonRun_Click);
			// 
			// p5
			// 
			this.p5.Controls.Add(this.label6);
			this.p5.Controls.Add(this.UpDownBlockSize);
			this.p5.Controls.Add(this.label7);
			this.p5.Controls.Add(this.llbKB);
			this.p5.Controls.Add(this.UpDownMaxTransferSize);
			this.p5.Controls.Add(this.lblTransRate);
			this.p5.Controls.Add(this.UpDownThread);
			this.p5.Controls.Add(this.label8);
			this.p5.Controls.Add(this.chkMultiThread);
			this.p5.Controls.Add(this.label9);
			this.p5.Controls.Add(this.lblOptimize);
			this.p5.Controls.Add(this.chkDelBefBack);
			this.p5.Controls.Add(this.cbExpireUnit);
			this.p5.Controls.Add(this.UpDownDay);
			this.p5.Controls.Add(this.lblExpireDate);
			this.p5.Controls.Add(this.chkOverWrite);
			this.p5.Controls.Add(this.chkDel);
			this.p5.Controls.Add(this.chkAutoName);
			this.p5.Controls.Add(this.txtFileName);
			this.p5.Controls.Add(this.bteBackupDir);
			this.p5.Controls.Add(this.label10);
			this.p5.Controls.Add(this.label11);
			this.p5.Controls.Add(this.label12);
			this.p5.Location = new System.Drawing.Point(4, 21);
			this.p5.Name = "p5";
			this.p5.Size = new System.Drawing.Size(636, 455);
			this.p5.TabIndex = 2;
			this.p5.Text = "p5";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label6.Location = new System.Drawing.Point(200, 332);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(17, 12);
			this.label6.TabIndex = 88;
			this.label6.Text = "KB";
			this.label6.Visible = false;
			// 
			// UpDownBlockSize
			// 
			this.UpDownBlockSize.Location = new System.Drawing.Point(144, 328);
			this.UpDownBlockSize.Maximum = new decimal(new int[] {
																	 10240,
																	 0,
																	 0,
																	 0});
			this.UpDownBlockSize.Minimum = new decimal(new int[] {
																	 4096,
																	 0,
																	 0,
																	 0});
			this.UpDownBlockSize.Name = "UpDownBlockSize";
			this.UpDownBlockSize.Size = new System.Drawing.Size(48, 21);
			this.UpDownBlockSize.TabIndex = 87;
			this.UpDownBlockSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.UpDownBlockSize.Value = new decimal(new int[] {
																   4096,
																   0,
																   0,
																   0});
			this.UpDownBlockSize.Visible = false;
			// 
			// label7
			// 
			this.label7.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label7.Location = new System.Drawing.Point(24, 332);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(112, 17);
			this.label7.TabIndex = 86;
			this.label7.Text = "最大数据块(&D)：";
			this.label7.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.label7.Visible = false;
			// 
			// llbKB
			// 
			this.llbKB.AutoSize = true;
			this.llbKB.ForeColor = System.Drawing.SystemColors.ControlText;
			this.llbKB.Location = new System.Drawing.Point(200, 308);
			this.llbKB.Name = "llbKB";
			this.llbKB.Size = new System.Drawing.Size(17, 12);
			this.llbKB.TabIndex = 85;
			this.llbKB.Text = "KB";
			// 
			// UpDownMaxTransferSize
			// 
			this.UpDownMaxTransferSize.Increment = new decimal(new int[] {
																			 64,
																			 0,
																			 0,
																			 0});
			this.UpDownMaxTransferSize.Location = new System.Drawing.Point(144, 304);
			this.UpDownMaxTransferSize.Maximum = new decimal(new int[] {
																		   4096,
																		   0,
																		   0,
																		   0});
			this.UpDownMaxTransferSize.Minimum = new decimal(new int[] {
																		   64,
																		   0,
																		   0,
																		   0});
			this.UpDownMaxTransferSize.Name = "UpDownMaxTransferSize";
			this.UpDownMaxTransferSize.Size = new System.Drawing.Size(48, 21);
			this.UpDownMaxTransferSize.TabIndex = 84;
			this.UpDownMaxTransferSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.UpDownMaxTransferSize.Value = new decimal(new int[] {
																		 1024,
																		 0,
																		 0,
																		 0});
			this.UpDownMaxTransferSize.ValueChanged += new System.EventHandler(this.UpDownMaxTransferSize_ValueChanged);
			// 
			// lblTransRate
			// 
			this.lblTransRate.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblTransRate.Location = new System.Drawing.Point(24, 308);
			this.lblTransRate.Name = "lblTransRate";
			this.lblTransRate.Size = new System.Drawing.Size(112, 17);
			this.lblTransRate.TabIndex = 83;
			this.lblTransRate.Text = "最大传输大小(&R)：";
			this.lblTransRate.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// UpDownThread
			// 
			this.UpDownThread.Location = new System.Drawing.Point(144, 256);
			this.UpDownThread.Minimum = new decimal(new int[] {
																  1,
																  0,
																  0,
																  0});
			this.UpDownThread.Name = "UpDownThread";
			this.UpDownThread.Size = new System.Drawing.Size(48, 21);
			this.UpDownThread.TabIndex = 82;
			this.UpDownThread.Value = new decimal(new int[] {
																1,
																0,
																0,
																0});
			// 
			// label8
			// 
			this.label8.Enabled = false;
			this.label8.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label8.Location = new System.Drawing.Point(64, 260);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(72, 17);
			this.label8.TabIndex = 81;
			this.label8.Text = "线程数(&T)：";
			this.label8.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// chkMultiThread
			// 
			this.chkMultiThread.Enabled = false;
			this.chkMultiThread.Location = new System.Drawing.Point(32, 232);
			this.chkMultiThread.Name = "chkMultiThread";
			this.chkMultiThread.Size = new System.Drawing.Size(128, 24);
			this.chkMultiThread.TabIndex = 80;
			this.chkMultiThread.Text = "使用多线程(&M)";
			this.chkMultiThread.CheckedChanged += new System.EventHandler(this.chkMultiThread_CheckedChanged);
			// 
			// label9
			// 
			this.label9.BackColor = System.Drawing.SystemColors.ControlText;
			this.label9.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label9.Location = new System.Drawing.Point(64, 216);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(548, 1);
			this.label9.TabIndex = 79;
			this.label9.Text = "label9";
			// 
			// lblOptimize
			// 
			this.lblOptimize.ForeColor = System.Drawing.SystemColors.Highlight;
			this.lblOptimize.Location = new System.Drawing.Point(16, 208);
			this.lblOptimize.Name = "lblOptimize";
			this.lblOptimize.Size = new System.Drawing.Size(72, 23);
			this.lblOptimize.TabIndex = 78;
			this.lblOptimize.Text = "优化";
			// 
			// chkDelBefBack
			// 
			this.chkDelBefBack.Location = new System.Drawing.Point(120, 144);
			this.chkDelBefBack.Name = "chkDelBefBack";
			this.chkDelBefBack.Size = new System.Drawing.Size(120, 24);
			this.chkDelBefBack.TabIndex = 77;
			this.chkDelBefBack.Text = "备份前删除(&E)";
			// 
			// cbExpireUnit
			// 
			this.cbExpireUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbExpireUnit.Items.AddRange(new object[] {
															  "日",
															  "小时"});
			this.cbExpireUnit.Location = new System.Drawing.Point(240, 120);
			this.cbExpireUnit.Name = "cbExpireUnit";
			this.cbExpireUnit.Size = new System.Drawing.Size(56, 20);
			this.cbExpireUnit.TabIndex = 76;
			// 
			// UpDownDay
			// 
			this.UpDownDay.Location = new System.Drawing.Point(184, 120);
			this.UpDownDay.Maximum = new decimal(new int[] {
															   1440,
															   0,
															   0,
															   0});
			this.UpDownDay.Minimum = new decimal(new int[] {
															   1,
															   0,
															   0,
															   0});
			this.UpDownDay.Name = "UpDownDay";
			this.UpDownDay.Size = new System.Drawing.Size(48, 21);
			this.UpDownDay.TabIndex = 75;
			this.UpDownDay.Value = new decimal(new int[] {
															 1,
															 0,
															 0,
															 0});
			// 
			// lblExpireDate
			// 
			this.lblExpireDate.AutoSize = true;
			this.lblExpireDate.Location = new System.Drawing.Point(120, 124);
			this.lblExpireDate.Name = "lblExpireDate";
			this.lblExpireDate.Size = new System.Drawing.Size(65, 12);
			this.lblExpireDate.TabIndex = 74;
			this.lblExpireDate.Text = "所有大于：";
			// 
			// chkOverWrite
			// 
			this.chkOverWrite.Checked = true;
			this.chkOverWrite.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkOverWrite.Location = new System.Drawing.Point(104, 72);
			this.chkOverWrite.Name = "chkOverWrite";
			this.chkOverWrite.Size = new System.Drawing.Size(184, 24);
			this.chkOverWrite.TabIndex = 72;
			this.chkOverWrite.Text = "覆盖已存在的同名文件(&V)";
			// 
			// chkDel
			// 
			this.chkDel.Location = new System.Drawing.Point(104, 96);
			this.chkDel.Name = "chkDel";
			this.chkDel.Size = new System.Drawing.Size(312, 24);
			this.chkDel.TabIndex = 73;
			this.chkDel.Text = "删除该目录中已存在的选定数据库的备份文件(&D)";
			this.chkDel.CheckedChanged += new System.EventHandler(this.chkDel_CheckedChanged);
			// 
			// chkAutoName
			// 
			this.chkAutoName.Checked = true;
			this.chkAutoName.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAutoName.Location = new System.Drawing.Point(456, 64);
			this.chkAutoName.Name = "chkAutoName";
			this.chkAutoName.Size = new System.Drawing.Size(112, 24);
			this.chkAutoName.TabIndex = 71;
			this.chkAutoName.Text = "自动命名(&A)";
			this.chkAutoName.Visible = false;
			this.chkAutoName.CheckedChanged += new System.EventHandler(this.chkAutoName_CheckedChanged);
			// 
			// txtFileName
			// 
			this.txtFileName.Enabled = false;
			this.txtFileName.Location = new System.Drawing.Point(456, 40);
			this.txtFileName.Name = "txtFileName";
			this.txtFileName.Size = new System.Drawing.Size(96, 21);
			this.txtFileName.TabIndex = 70;
			this.txtFileName.Text = "<auto>.vbf";
			// 
			// bteBackupDir
			// 
			this.bteBackupDir.EditValue = "";
			this.bteBackupDir.Location = new System.Drawing.Point(104, 40);
			this.bteBackupDir.Name = "bteBackupDir";
			this.bteBackupDir.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
			this.bteBackupDir.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																												 new DevExpress.XtraEditors.Controls.EditorButton()});
			this.bteBackupDir.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
			this.bteBackupDir.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
			this.bteBackupDir.Size = new System.Drawing.Size(336, 23);
			this.bteBackupDir.TabIndex = 69;
			this.bteBackupDir.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.bteBackupDir_ButtonClick);
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(32, 48);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(72, 16);
			this.label10.TabIndex = 68;
			this.label10.Text = "文件夹(&P)：";
			// 
			// label11
			// 
			this.label11.BackColor = System.Drawing.SystemColors.ControlText;
			this.label11.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label11.Location = new System.Drawing.Point(80, 24);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(532, 1);
			this.label11.TabIndex = 67;
			this.label11.Text = "label2";
			// 
			// label12
			// 
			this.label12.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label12.Location = new System.Drawing.Point(16, 16);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(72, 23);
			this.label12.TabIndex = 66;
			this.label12.Text = "备份路径";
			// 
			// p6
			// 
			this.p6.Controls.Add(this.bteCopyTo);
			this.p6.Controls.Add(this.label27);
			this.p6.Controls.Add(this.chkRedunct);
			this.p6.Controls.Add(this.chkSendOnlyFail);
			this.p6.Controls.Add(this.txtEmailAddr);
			this.p6.Controls.Add(this.label25);
			this.p6.Controls.Add(this.chkEmail);
			this.p6.Controls.Add(this.chkVerity);
			this.p6.Controls.Add(this.label22);
			this.p6.Controls.Add(this.label23);
			this.p6.Controls.Add(this.label21);
			this.p6.Controls.Add(this.label20);
			this.p6.Controls.Add(this.txtComfirm);
			this.p6.Controls.Add(this.txtPasswd);
			this.p6.Controls.Add(this.label19);
			this.p6.Controls.Add(this.cbEncryptLength);
			this.p6.Controls.Add(this.chkEncrypt);
			this.p6.Controls.Add(this.btnCompress);
			this.p6.Controls.Add(this.lblMaxRate);
			this.p6.Controls.Add(this.label16);
			this.p6.Controls.Add(this.trackBarCompressRate);
			this.p6.Controls.Add(this.chkCompress);
			this.p6.Controls.Add(this.label13);
			this.p6.Controls.Add(this.label14);
			this.p6.Location = new System.Drawing.Point(4, 21);
			this.p6.Name = "p6";
			this.p6.Size = new System.Drawing.Size(636, 455);
			this.p6.TabIndex = 3;
			this.p6.Text = "p6";
			// 
			// bteCopyTo
			// 
			this.bteCopyTo.EditValue = "";
			this.bteCopyTo.Location = new System.Drawing.Point(120, 288);
			this.bteCopyTo.Name = "bteCopyTo";
			this.bteCopyTo.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
			this.bteCopyTo.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																											   new DevExpress.XtraEditors.Controls.EditorButton()});
			this.bteCopyTo.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
			this.bteCopyTo.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
			this.bteCopyTo.Size = new System.Drawing.Size(440, 23);
			this.bteCopyTo.TabIndex = 96;
			this.bteCopyTo.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.bteCopyTo_ButtonClick);
			// 
			// label27
			// 
			this.label27.Location = new System.Drawing.Point(48, 296);
			this.label27.Name = "label27";
			this.label27.Size = new System.Drawing.Size(72, 16);
			this.label27.TabIndex = 95;
			this.label27.Text = "文件夹(&L)：";
			// 
			// chkRedunct
			// 
			this.chkRedunct.Location = new System.Drawing.Point(32, 264);
			this.chkRedunct.Name = "chkRedunct";
			this.chkRedunct.Size = new System.Drawing.Size(272, 24);
			this.chkRedunct.TabIndex = 93;
			this.chkRedunct.Text = "拷贝备份文件到网络上的共享目录(&P)";
			this.chkRedunct.CheckedChanged += new System.EventHandler(this.chkRedunct_CheckedChanged);
			// 
			// chkSendOnlyFail
			// 
			this.chkSendOnlyFail.Enabled = false;
			this.chkSendOnlyFail.Location = new System.Drawing.Point(120, 368);
			this.chkSendOnlyFail.Name = "chkSendOnlyFail";
			this.chkSendOnlyFail.Size = new System.Drawing.Size(152, 24);
			this.chkSendOnlyFail.TabIndex = 92;
			this.chkSendOnlyFail.Text = "只在失败后发送(&I)";
			// 
			// txtEmailAddr
			// 
			this.txtEmailAddr.Enabled = false;
			this.txtEmailAddr.Location = new System.Drawing.Point(120, 344);
			this.txtEmailAddr.Name = "txtEmailAddr";
			this.txtEmailAddr.Size = new System.Drawing.Size(273, 21);
			this.txtEmailAddr.TabIndex = 91;
			// 
			// label25
			// 
			this.label25.AutoSize = true;
			this.label25.Enabled = false;
			this.label25.Location = new System.Drawing.Point(48, 352);
			this.label25.Name = "label25";
			this.label25.Size = new System.Drawing.Size(71, 12);
			this.label25.TabIndex = 90;
			this.label25.Text = "发送到(&T)：";
			// 
			// chkEmail
			// 
			this.chkEmail.Location = new System.Drawing.Point(32, 320);
			this.chkEmail.Name = "chkEmail";
			this.chkEmail.Size = new System.Drawing.Size(136, 24);
			this.chkEmail.TabIndex = 89;
			this.chkEmail.Text = "发送Email通知(&A)";
			this.chkEmail.CheckedChanged += new System.EventHandler(this.chkEmail_CheckedChanged);
			// 
			// chkVerity
			// 
			this.chkVerity.Location = new System.Drawing.Point(32, 232);
			this.chkVerity.Name = "chkVerity";
			this.chkVerity.Size = new System.Drawing.Size(136, 24);
			this.chkVerity.TabIndex = 87;
			this.chkVerity.Text = "校验备份文件(&V)";
			// 
			// label22
			// 
			this.label22.BackColor = System.Drawing.SystemColors.ControlText;
			this.label22.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label22.Location = new System.Drawing.Point(72, 208);
			this.label22.Name = "label22";
			this.label22.Size = new System.Drawing.Size(536, 1);
			this.label22.TabIndex = 86;
			this.label22.Text = "label2";
			// 
			// label23
			// 
			this.label23.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label23.Location = new System.Drawing.Point(16, 200);
			this.label23.Name = "label23";
			this.label23.Size = new System.Drawing.Size(72, 23);
			this.label23.TabIndex = 85;
			this.label23.Text = "完成后";
			// 
			// label21
			// 
			this.label21.AutoSize = true;
			this.label21.Enabled = false;
			this.label21.Location = new System.Drawing.Point(352, 148);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(83, 12);
			this.label21.TabIndex = 84;
			this.label21.Text = "确认密码(&N)：";
			// 
			// label20
			// 
			this.label20.AutoSize = true;
			this.label20.Enabled = false;
			this.label20.Location = new System.Drawing.Point(120, 152);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(59, 12);
			this.label20.TabIndex = 83;
			this.label20.Text = "密码(&P)：";
			// 
			// txtComfirm
			// 
			this.txtComfirm.Enabled = false;
			this.txtComfirm.Location = new System.Drawing.Point(440, 144);
			this.txtComfirm.Name = "txtComfirm";
			this.txtComfirm.PasswordChar = '*';
			this.txtComfirm.Size = new System.Drawing.Size(128, 21);
			this.txtComfirm.TabIndex = 82;
			this.txtComfirm.Validating += new System.ComponentModel.CancelEventHandler(this.txtComfirm_Validating);
			// 
			// txtPasswd
			// 
			this.txtPasswd.Enabled = false;
			this.txtPasswd.Location = new System.Drawing.Point(208, 144);
			this.txtPasswd.Name = "txtPasswd";
			this.txtPasswd.PasswordChar = '*';
			this.txtPasswd.Size = new System.Drawing.Size(128, 21);
			this.txtPasswd.TabIndex = 81;
			this.txtPasswd.Validating += new System.ComponentModel.CancelEventHandler(this.txtPasswd_Validating);
			// 
			// label19
			// 
			this.label19.AutoSize = true;
			this.label19.Enabled = false;
			this.label19.Location = new System.Drawing.Point(120, 124);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(83, 12);
			this.label19.TabIndex = 80;
			this.label19.Text = "加密长度(&S)：";
			// 
			// cbEncryptLength
			// 
			this.cbEncryptLength.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbEncryptLength.Enabled = false;
			this.cbEncryptLength.Items.AddRange(new object[] {
																 "128位",
																 "256位"});
			this.cbEncryptLength.Location = new System.Drawing.Point(208, 120);
			this.cbEncryptLength.Name = "cbEncryptLength";
			this.cbEncryptLength.Size = new System.Drawing.Size(72, 20);
			this.cbEncryptLength.TabIndex = 79;
			// 
			// chkEncrypt
			// 
			this.chkEncrypt.Location = new System.Drawing.Point(32, 112);
			this.chkEncrypt.Name = "chkEncrypt";
			this.chkEncrypt.Size = new System.Drawing.Size(80, 24);
			this.chkEncrypt.TabIndex = 77;
			this.chkEncrypt.Text = "加密(&E)";
			this.chkEncrypt.CheckedChanged += new System.EventHandler(this.chkEncrypt_CheckedChanged);
			// 
			// btnCompress
			// 
			this.btnCompress.Enabled = false;
			this.btnCompress.Location = new System.Drawing.Point(480, 49);
			this.btnCompress.Name = "btnCompress";
			this.btnCompress.Size = new System.Drawing.Size(75, 23);
			this.btnCompress.TabIndex = 75;
			this.btnCompress.Text = "压缩分析";
			// 
			// lblMaxRate
			// 
			this.lblMaxRate.Location = new System.Drawing.Point(376, 52);
			this.lblMaxRate.Name = "lblMaxRate";
			this.lblMaxRate.Size = new System.Drawing.Size(66, 28);
			this.lblMaxRate.TabIndex = 74;
			this.lblMaxRate.Text = "最大压缩率 标准速度";
			// 
			// label16
			// 
			this.label16.Location = new System.Drawing.Point(120, 52);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(66, 28);
			this.label16.TabIndex = 73;
			this.label16.Text = "最小压缩率 最高速度";
			// 
			// trackBarCompressRate
			// 
			this.trackBarCompressRate.LargeChange = 1;
			this.trackBarCompressRate.Location = new System.Drawing.Point(184, 46);
			this.trackBarCompressRate.Maximum = 9;
			this.trackBarCompressRate.Minimum = 1;
			this.trackBarCompressRate.Name = "trackBarCompressRate";
			this.trackBarCompressRate.Size = new System.Drawing.Size(184, 42);
			this.trackBarCompressRate.TabIndex = 72;
			this.trackBarCompressRate.Value = 1;
			this.trackBarCompressRate.ValueChanged += new System.EventHandler(this.trackBarCompressRate_ValueChanged);
			// 
			// chkCompress
			// 
			this.chkCompress.Checked = true;
			this.chkCompress.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkCompress.Location = new System.Drawing.Point(32, 48);
			this.chkCompress.Name = "chkCompress";
			this.chkCompress.Size = new System.Drawing.Size(80, 24);
			this.chkCompress.TabIndex = 70;
			this.chkCompress.Text = "压缩(&M)";
			this.chkCompress.CheckedChanged += new System.EventHandler(this.chkCompress_CheckedChanged);
			// 
			// label13
			// 
			this.label13.BackColor = System.Drawing.SystemColors.ControlText;
			this.label13.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label13.Location = new System.Drawing.Point(80, 24);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(532, 1);
			this.label13.TabIndex = 69;
			this.label13.Text = "label2";
			// 
			// label14
			// 
			this.label14.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label14.Location = new System.Drawing.Point(16, 16);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(72, 23);
			this.label14.TabIndex = 68;
			this.label14.Text = "备份处理";
			// 
			// p7
			// 
			this.p7.Controls.Add(this.txtBoxTplName);
			this.p7.Controls.Add(this.label28);
			this.p7.Controls.Add(this.chkSaved);
			this.p7.Controls.Add(this.tabControlSummary);
			this.p7.Location = new System.Drawing.Point(4, 21);
			this.p7.Name = "p7";
			this.p7.Size = new System.Drawing.Size(636, 455);
			this.p7.TabIndex = 5;
			this.p7.Text = "p7";
			// 
			// txtBoxTplName
			// 
			this.txtBoxTplName.Enabled = false;
			this.txtBoxTplName.Location = new System.Drawing.Point(96, 416);
			this.txtBoxTplName.Name = "txtBoxTplName";
			this.txtBoxTplName.Size = new System.Drawing.Size(352, 21);
			this.txtBoxTplName.TabIndex = 86;
			// 
			// label28
			// 
			this.label28.AutoSize = true;
			this.label28.Location = new System.Drawing.Point(32, 420);
			this.label28.Name = "label28";
			this.label28.Size = new System.Drawing.Size(59, 12);
			this.label28.TabIndex = 85;
			this.label28.Text = "名称(&A)：";
			this.label28.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// chkSaved
			// 
			this.chkSaved.Enabled = true;
			this.chkSaved.Location = new System.Drawing.Point(16, 392);
			this.chkSaved.Name = "chkSaved";
			this.chkSaved.Size = new System.Drawing.Size(112, 24);
			this.chkSaved.TabIndex = 84;
			this.chkSaved.Text = "保存为模板(&S)";
			this.chkSaved.CheckedChanged += new System.EventHandler(this.chkSaved_CheckedChanged);
			// 
			// tabControlSummary
			// 
			this.tabControlSummary.Controls.Add(this.tabSumm);
			this.tabControlSummary.Controls.Add(this.tabScript);
			this.tabControlSummary.Location = new System.Drawing.Point(16, 16);
			this.tabControlSummary.Name = "tabControlSummary";
			this.tabControlSummary.SelectedIndex = 0;
			this.tabControlSummary.Size = new System.Drawing.Size(600, 368);
			this.tabControlSummary.TabIndex = 1;
			// 
			// tabSumm
			// 
			this.tabSumm.Controls.Add(this.treeListSummary);
			this.tabSumm.Location = new System.Drawing.Point(4, 21);
			this.tabSumm.Name = "tabSumm";
			this.tabSumm.Size = new System.Drawing.Size(592, 343);
			this.tabSumm.TabIndex = 0;
			this.tabSumm.Text = "总结";
			// 
			// treeListSummary
			// 
			this.treeListSummary.Appearance.FocusedRow.BackColor = System.Drawing.SystemColors.Window;
			this.treeListSummary.Appearance.FocusedRow.ForeColor = System.Drawing.SystemColors.WindowText;
			this.treeListSummary.Appearance.FocusedRow.Options.UseBackColor = true;
			this.treeListSummary.Appearance.FocusedRow.Options.UseForeColor = true;
			this.treeListSummary.Appearance.HideSelectionRow.BackColor = System.Drawing.SystemColors.Window;
			this.treeListSummary.Appearance.HideSelectionRow.ForeColor = System.Drawing.SystemColors.WindowText;
			this.treeListSummary.Appearance.HideSelectionRow.Options.UseBackColor = true;
			this.treeListSummary.Appearance.HideSelectionRow.Options.UseFont = true;
			this.treeListSummary.Appearance.HideSelectionRow.Options.UseForeColor = true;
			this.treeListSummary.Appearance.TreeLine.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.treeListSummary.Appearance.TreeLine.ForeColor = System.Drawing.SystemColors.Window;
			this.treeListSummary.Appearance.TreeLine.Options.UseFont = true;
			this.treeListSummary.Appearance.TreeLine.Options.UseForeColor = true;
			this.treeListSummary.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
			this.treeListSummary.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
																											this.treeListColumn5,
																											this.treeListColumn6});
			this.treeListSummary.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeListSummary.Location = new System.Drawing.Point(0, 0);
			this.treeListSummary.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
			this.treeListSummary.LookAndFeel.UseDefaultLookAndFeel = false;
			this.treeListSummary.Name = "treeListSummary";
			this.treeListSummary.OptionsBehavior.Editable = false;
			this.treeListSummary.OptionsView.ShowColumns = false;
			this.treeListSummary.OptionsView.ShowFocusedFrame = false;
			this.treeListSummary.OptionsView.ShowHorzLines = false;
			this.treeListSummary.OptionsView.ShowIndicator = false;
			this.treeListSummary.OptionsView.ShowRoot = false;
			this.treeListSummary.OptionsView.ShowVertLines = false;
			this.treeListSummary.Size = new System.Drawing.Size(592, 343);
			this.treeListSummary.TabIndex = 0;
			// 
			// treeListColumn5
			// 
			this.treeListColumn5.Name = "treeListColumn5";
			this.treeListColumn5.OptionsColumn.AllowFocus = false;
			this.treeListColumn5.OptionsColumn.FixedWidth = true;
			this.treeListColumn5.OptionsColumn.ReadOnly = true;
			this.treeListColumn5.Visible = true;
			this.treeListColumn5.VisibleIndex = 0;
			this.treeListColumn5.Width = 200;
			// 
			// treeListColumn6
			// 
			this.treeListColumn6.Name = "treeListColumn6";
			this.treeListColumn6.OptionsColumn.AllowFocus = false;
			this.treeListColumn6.OptionsColumn.ReadOnly = true;
			this.treeListColumn6.Visible = true;
			this.treeListColumn6.VisibleIndex = 1;
			this.treeListColumn6.Width = 150;
			// 
			// tabScript
			// 
			this.tabScript.Controls.Add(this.textBoxScript);
			this.tabScript.Controls.Add(this.cbScriptType);
			this.tabScript.Controls.Add(this.label29);
			this.tabScript.Location = new System.Drawing.Point(4, 21);
			this.tabScript.Name = "tabScript";
			this.tabScript.Size = new System.Drawing.Size(592, 343);
			this.tabScript.TabIndex = 1;
			this.tabScript.Text = "脚本";
			this.tabScript.Visible = false;
			// 
			// textBoxScript
			// 
			this.textBoxScript.BackColor = System.Drawing.SystemColors.Window;
			this.textBoxScript.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.textBoxScript.Font = new System.Drawing.Font("Courier New", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.textBoxScript.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.textBoxScript.Location = new System.Drawing.Point(0, 39);
			this.textBoxScript.Multiline = true;
			this.textBoxScript.Name = "textBoxScript";
			this.textBoxScript.ReadOnly = true;
			this.textBoxScript.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxScript.Size = new System.Drawing.Size(592, 304);
			this.textBoxScript.TabIndex = 81;
			// 
			// cbScriptType
			// 
			this.cbScriptType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbScriptType.Items.AddRange(new object[] {
															  "存储过程",
															  "命令行"});
			this.cbScriptType.Location = new System.Drawing.Point(104, 11);
			this.cbScriptType.Name = "cbScriptType";
			this.cbScriptType.Size = new System.Drawing.Size(81, 20);
			this.cbScriptType.TabIndex = 3;
			this.cbScriptType.SelectedIndexChanged += new System.EventHandler(this.cbScriptType_SelectedIndexChanged);
			// 
			// label29
			// 
			this.label29.AutoSize = true;
			this.label29.Location = new System.Drawing.Point(16, 16);
			this.label29.Name = "label29";
			this.label29.Size = new System.Drawing.Size(83, 12);
			this.label29.TabIndex = 2;
			this.label29.Text = "脚本类型(&T)：";
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// textBoxGetParam
			// 
			this.textBoxGetParam.Location = new System.Drawing.Point(144, 512);
			this.textBoxGetParam.Name = "textBoxGetParam";
			this.textBoxGetParam.Size = new System.Drawing.Size(16, 21);
			this.textBoxGetParam.TabIndex = 26;
			this.textBoxGetParam.Text = resources.GetString("textBoxGetParam.Text");
			this.textBoxGetParam.Visible = false;
			// 
			// imageListEx
			// 
			this.imageListEx.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListEx.ImageStream")));
			this.imageListEx.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListEx.Images.SetKeyName(0, "IconExclude");
			this.imageListEx.Images.SetKeyName(1, "IconEmpty");
			this.imageListEx.Images.SetKeyName(2, "IconPartEx");
			this.imageListEx.Images.SetKeyName(3, "IconDisableEx");
			// 
			// FormBackup
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(634, 555);
			this.Controls.Add(this.textBoxGetParam);
			this.Controls.Add(this.panelTop);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnFinish);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.tabControlSteps);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormBackup";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "备份";
			this.panelTop.ResumeLayout(false);
			this.tabControlSteps.ResumeLayout(false);
			this.p1.ResumeLayout(false);
			this.p2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.treeViewDB)).EndInit();
			this.p3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.treeListFileGroup)).EndInit();
			this.p4.ResumeLayout(false);
			this.tabControlSchedule.ResumeLayout(false);
			this.pSch1.ResumeLayout(false);
			this.p5.ResumeLayout(false);
			this.p5.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.UpDownBlockSize)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.UpDownMaxTransferSize)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.UpDownThread)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.UpDownDay)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bteBackupDir.Properties)).EndInit();
			this.p6.ResumeLayout(false);
			this.p6.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.bteCopyTo.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarCompressRate)).EndInit();
			this.p7.ResumeLayout(false);
			this.p7.PerformLayout();
			this.tabControlSummary.ResumeLayout(false);
			this.tabSumm.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.treeListSummary)).EndInit();
			this.tabScript.ResumeLayout(false);
			this.tabScript.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		
		/// <summary>
		/// The current page is validated and stored before leaving it; a nonzero result from
		/// FinishStep keeps the user on the page with the error marker shown.
		/// </summary>
		protected void btnNext_Click( object sender, EventArgs e ){
			if( FinishStep(tabControlSteps.SelectedIndex) != 0){
				return;
			}
			// 如果位于第二页，但选择的不是文件组备份，则下一步转至第四页（因为没有第三页）
			if( tabControlSteps.SelectedIndex == 1 && !rdBtnFileGroup.Checked){
				// Index 1 is the type and database page and index 2 the file-group page, so
				// without file-group backup the wizard jumps from 1 straight to 3, the schedule
				// page.
				tabControlSteps.SelectedIndex += 2;
			}
			else{
				tabControlSteps.SelectedIndex += 1;
			}
			// All three buttons stay disabled while the next page is prepared; EnableButtons turns
			// the right ones back on, and on the last page it leaves Next disabled.
			btnBack.Enabled = btnNext.Enabled = btnFinish.Enabled = false;
			this.Cursor = Cursors.WaitCursor;
			// The cursor is restored in finally even if PrepareStep throws.
			try{
				// 更新
				PrepareStep(tabControlSteps.SelectedIndex);
			}
			finally{
				this.Cursor = Cursors.Default;
			}
			EnableButtons(tabControlSteps.SelectedIndex);
		}

		/// <summary>
		/// Moves back without calling FinishStep, so values entered on the page being left are
		/// stored only when Next passes over it again.
		/// </summary>
		private void btnBack_Click( object sender, EventArgs e ){
			// 如果位于第四页，但上次选择的不是文件组备份，则上一步转至第二页（因为没有第三页）
			if( tabControlSteps.SelectedIndex == 3 && !rdBtnFileGroup.Checked){
				// Mirror of the skip in btnNext_Click: from schedule page 3 back to page 1 when
				// page 2 was not used.
				tabControlSteps.SelectedIndex -= 2;
			}
			else{
				tabControlSteps.SelectedIndex -= 1;
			}
			EnableButtons(tabControlSteps.SelectedIndex);
		}

		private void btnCancel_Click( object sender, EventArgs e ){
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
		/// <summary>
		/// Shows the schedule dialog modally with this form passed in, then rebuilds LBSch1 from
		/// bdDetail.SchSet, so the list shows whatever schedules are held there once the dialog
		/// closes.
		/// </summary>
		private void btnSchCreate_Click(object sender, System.EventArgs e)
		{
			FormSch	fSchedule = new FormSch(this);
			fSchedule.ShowDialog();
			LBSch1.Items.Clear();
			foreach( BakDetail.ScheduleSet setTemp in bdDetail.SchSet )
			{
				string	strTemp = setTemp.strDesc;
				LBSch1.Items.Add( strTemp );
			}
			fSchedule.Dispose();
		}

		/// <summary>
		/// Toggles the clicked node of the database tree and spreads the change up and down.
		/// Levels: 0 is the All node, 1 the system and user groups, 2 the databases.
		/// </summary>
		private void treeViewDB_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DevExpress.XtraTreeList.TreeListHitInfo h = treeViewDB.CalcHitInfo(new Point(e.X, e.Y));
			// Only clicks on the row's cell or its images count; clicks on expand buttons or empty
			// space leave the selection alone.
			if(!(h.HitInfoType == DevExpress.XtraTreeList.HitInfoType.Cell || h.HitInfoType == DevExpress.XtraTreeList.HitInfoType.StateImage || h.HitInfoType == DevExpress.XtraTreeList.HitInfoType.SelectImage))
				return;
			// A database that CanChoose rejects for the current backup type cannot be toggled;
			// group nodes always pass.
			if(treeViewDB.FocusedNode.Level == 2 && !CanChoose(treeViewDB.FocusedNode))//仅数据库级备份
				return;
			// File-group backup works on exactly one database: group clicks are ignored and every
			// database is cleared first, so clicking even the already selected database leaves
			// just that one selected.
			if(rdBtnFileGroup.Checked)
			{
				// 是备份文件（组），只允许选择数据库级
				if(treeViewDB.FocusedNode.Level < 2)
					return;
				// 将所有数据库节点置为未选中，保证只选中一个数据库
				SetAllNodes(false);
			}
			// 未选择的显示为选择，已经选择的显示为未选择
			if(IsNotChoosed(treeViewDB.FocusedNode))//未选中
				treeViewDB.FocusedNode.SelectImageIndex = treeViewDB.FocusedNode.ImageIndex = (int)TreeImageIndex.INCLUDE;
			else//已选中
				UnChoose(treeViewDB.FocusedNode);

			// True when the click selected the node; it decides whether the subtree is selected or
			// cleared.
			bool	flag = (treeViewDB.FocusedNode.ImageIndex == (int)TreeImageIndex.INCLUDE);
			// 如果是特殊结点，则同时处理其子树
			if(treeViewDB.FocusedNode.Level < 2)
			{
				// 如果是[全部]结点，处理全树
				if(treeViewDB.FocusedNode.Id == 0)
				{
					// Node Id 0 is treated as the All node, the first node appended in
					// PrepareStep(1).
					SetAllNodes(flag);
				}
				else
				{
					// 处理[系统数据库]或[用户数据库]结点
					SetChildren(treeViewDB.FocusedNode, flag);
					// After a group changes, the All node is recomputed from both groups.
					ParentNoticed(treeViewDB.FocusedNode.ParentNode);
				}
			}
				// 如果是数据库结点，则更新父节点
			else
			{
				ParentNoticed(treeViewDB.FocusedNode.ParentNode);
			}
			
			// Counts are refreshed bottom-up: the All node sums the 'selected/total' text of the
			// two group nodes, so those must be updated first.
			UpdateNodeDesc(treeViewDB.Nodes[0].Nodes[0]);
			UpdateNodeDesc(treeViewDB.Nodes[0].Nodes[1]);
			UpdateNodeDesc(treeViewDB.Nodes[0]);
		}

		/// <summary>
		/// Optionally saves the settings as XML, then either hands the generated procedure text to
		/// the main form for an immediate run or creates an Agent job with one schedule per
		/// bdDetail.SchSet entry and one step running that text.
		/// </summary>
		private void btnFinish_Click( object sender, EventArgs e ){
			if( chkSaved.Checked ){
				string	strFilePath;
				// Settings go to a fixed file path, created empty when missing; the writer then
				// overwrites it.
				strFilePath = @"c:\sqlbackupjob.dat";
				
				if( !File.Exists( strFilePath ) ){
					FileStream	fileSetup = File.Create( strFilePath );
					fileSetup.Close();
				}
				XmlTextWriter	xmlWriter = null;
				try{
					xmlWriter = new XmlTextWriter( strFilePath, Encoding.UTF8);
					xmlWriter.WriteStartDocument();
					xmlWriter.WriteStartElement("Backup");
					xmlWriter.WriteStartElement("Type");
					// Exactly one backup-type attribute is written, named after the checked radio
					// button; log backups add TRUNC with Y or N.
					if( rdBtnFull.Checked ){
						xmlWriter.WriteAttributeString("FULL", "Y");
					}
					else if( rdBtnDiff.Checked ){
						xmlWriter.WriteAttributeString("DIFF", "Y");
					}
					else if( rdBtnLog.Checked ){
						xmlWriter.WriteAttributeString("LOG", "Y");
						if( chkTruncateLog.Checked ){
							xmlWriter.WriteAttributeString("TRUNC", "Y");
						}
						else{
							xmlWriter.WriteAttributeString("TRUNC", "N");
						}
					}
					else if( rdBtnFileGroup.Checked ){
						xmlWriter.WriteAttributeString("FILEGROUPS", "Y");
						// Each selected file group becomes one attribute whose value joins its
						// entries with '*'; an empty list shows a message and returns from the
						// whole handler, so neither the run nor the job below happens.
						foreach( string strFG in bdDetail.htFileGroup.Keys ){
							ArrayList arrFile = (ArrayList)bdDetail.htFileGroup[strFG];
							if( arrFile.Count==0 ){
								MessageBox.Show( this, "选择了文件组备份但没有文件(组)被选中！", "错误", MessageBoxButtons.OK,MessageBoxIcon.Error );
								return;
							}
							// 一个文件组只能写一个同名属性，多个文件以 * 分隔
							xmlWriter.WriteAttributeString( strFG, string.Join( "*", (string[])arrFile.ToArray( typeof(string) ) ) );
						}
					}
					// Database names each get a trailing '*', so databases a and b give 'a*b*' and
					// an empty list gives an empty string.
					xmlWriter.WriteStartElement("Selection");
					xmlWriter.WriteAttributeString( "Instance", bdDetail.SelSet.strInst );
					string	strDB="";
					foreach( string strtemp in bdDetail.SelSet.strDB ){
						strDB += strtemp;
						strDB += "*";
					}
					xmlWriter.WriteAttributeString( "DBList", strDB );
					xmlWriter.WriteAttributeString( "Include", bdDetail.SelSet.bInclude.ToString() );
					xmlWriter.WriteEndElement();
					xmlWriter.WriteStartElement("Target");
					string	strBackupPath="";
					// Folders follow the same pattern: the primary folder first, then the copy
					// folder when chkRedunct was set in FinishStep(5).
					for( int i=0; i<bdDetail.TgSet.arrDir.Count; i++ ){
						strBackupPath += bdDetail.TgSet.arrDir[i];
						strBackupPath += '*';
					}
					xmlWriter.WriteAttributeString("BackupPath", strBackupPath );
					xmlWriter.WriteAttributeString("AutoName", bdDetail.TgSet.bAutoName.ToString() );
					xmlWriter.WriteAttributeString("BackupSetName", bdDetail.TgSet.strBackupSetName );
					xmlWriter.WriteAttributeString("OverWrite", bdDetail.TgSet.bOverWrite.ToString() );
					xmlWriter.WriteAttributeString("DelSameDBBS", bdDetail.TgSet.bDelSameDBBS.ToString() );
					xmlWriter.WriteAttributeString("DelBeforeBackup", bdDetail.TgSet.bDelBefBac.ToString() );
					xmlWriter.WriteAttributeString("DelLongerThan", bdDetail.TgSet.iDelLongerThan.ToString() );
					// Written as Days for TimeUnit.Day and Hours for anything else.
					xmlWriter.WriteAttributeString("Unit", bdDetail.TgSet.unit==BakDetail.TimeUnit.Day?"Days":"Hours" );
					xmlWriter.WriteEndElement();
					xmlWriter.WriteStartElement("Option");
					xmlWriter.WriteAttributeString("Type", bdDetail.OptSet.Type.ToString() );
					xmlWriter.WriteAttributeString("MultiThreaded", bdDetail.OptSet.bMultiThread.ToString());
					xmlWriter.WriteAttributeString("Threads", bdDetail.OptSet.iThread.ToString() );
					xmlWriter.WriteAttributeString("MaxBlock", bdDetail.OptSet.iMaxBlock.ToString() );
					xmlWriter.WriteAttributeString("MaxTrans", bdDetail.OptSet.iMaxTrans.ToString() );
					xmlWriter.WriteAttributeString("Compress", bdDetail.OptSet.bCompress.ToString() );
					xmlWriter.WriteAttributeString("CompressRate", bdDetail.OptSet.CompressRate.ToString() );
					xmlWriter.WriteAttributeString("Encrypt", bdDetail.OptSet.bEncrypt.ToString() );
					xmlWriter.WriteAttributeString("EncryptLenth", bdDetail.OptSet.strEncryptLength );
					// Holds the value FinishStep(5) produced with Encrypt.EncryptString, not the
					// text typed in the box.
					xmlWriter.WriteAttributeString("Passwd", bdDetail.OptSet.strPasswd );
					xmlWriter.WriteAttributeString("Email", bdDetail.OptSet.bEmail.ToString() );
					xmlWriter.WriteAttributeString("EmailAddr", bdDetail.OptSet.strEmailAddr );
					xmlWriter.WriteAttributeString("MailOnlyFail", bdDetail.OptSet.bEmailOnlyAfterFail.ToString() );
					xmlWriter.WriteAttributeString("Verified", bdDetail.OptSet.bVerify.ToString() );
					xmlWriter.WriteEndElement();
					// The Schedule element is written empty; schedules are not part of the saved
					// XML.
					xmlWriter.WriteStartElement("Schedule");
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndDocument();
				}
				catch( XmlException xmlE ){
					// Only XmlException is caught here; the finally block closes the writer in
					// every case.
					MessageBox.Show( this, "保存XML失败：" + xmlE.Message, "错误", MessageBoxButtons.OK,MessageBoxIcon.Error );
				}
				finally{
					if( xmlWriter != null){
						xmlWriter.Close();
					}
				}
			}
			// The stored text starts with the procedure name, so prefixing exec makes it a
			// runnable batch: master..vtbackup '...' becomes exec master..vtbackup '...'.
			if( bdDetail.bImmediateRun ){	
				string		strText;
				strText = bdDetail.strProc.Replace( "master..vtbackup", "exec master..vtbackup" );
				// The dialog closes before the backup starts; the calls below still run because
				// Close does not end this method.
				this.DialogResult = DialogResult.OK;
				this.Close();
				if( backupEndCallback != null){
					// With a callback the overload taking it is used and the method returns;
					// otherwise the two-argument overload runs.
					frmMain.BackupDatabases( datc, strText, backupEndCallback );
					return;
				}
				frmMain.BackupDatabases( datc, strText );
			}
			else{
				{
					// 添加作业
					string			strJobID;
					string			dataCommand;
					SqlDataReader	dataReader;
					// 指定作业信息
					string			jobName = "Zalsazo SQL Backup " + ((bdDetail.OptSet.Type == BakDetail.IncType.Full) ? "完全" :
					                     (bdDetail.OptSet.Type == BakDetail.IncType.Diff) ? "差异" :
					                     (bdDetail.OptSet.Type == BakDetail.IncType.Log || bdDetail.OptSet.Type == BakDetail.IncType.LogTrunc) ? "事务日志" :
					                     "文件(组)") + "备份作业 创建于 " + GetDate().ToString("g");
					// The job name holds the backup type in words and the server time from GetDate
					// in the general short format. The batch gets the new job id through an output
					// uniqueidentifier and selects the return code and that id as one row.
					string			jobDeclareText = "declare @P1 uniqueidentifier, @rs int ; " +
						"exec @rs = msdb..sp_add_job @job_name = N'" + jobName + "', @enabled  = 1, @job_id = @P1 output; select @rs, @P1;";
					// 添加作业
					try{
						// Locking datc keeps other code that locks the same object off its
						// connection while this reader is open.
						lock( datc ){
							using( dataReader = datc.ExecReader( jobDeclareText ) ){
								// A missing row or a nonzero return code stops here with a
								// message; the later steps need the job id from column 1.
								if( !dataReader.Read() || dataReader.GetSqlInt32(0)!=0){
									MessageBox.Show( this, "添加作业失败：系统存储过程 sp_add_job 返回错误！", "错误", MessageBoxButtons.OK,MessageBoxIcon.Error );
									return;
								}
								strJobID = dataReader.GetSqlGuid(1).ToString();
								dataReader.Close();
							}
						}
						
						// 添加作业服务器
						dataCommand = "declare @rs int; exec @rs = msdb..sp_add_jobserver @job_id = '" + strJobID + "'; select @rs";
						// Registers the job with a server through sp_add_jobserver, using the job
						// id read above.
						lock( datc ){
							using( dataReader = datc.ExecReader( dataCommand ) ){
								if( !dataReader.Read() || dataReader.GetSqlInt32(0)!=0 ){
									MessageBox.Show( this, "添加作业失败：系统存储过程 sp_add_jobserver 返回错误！", "错误", MessageBoxButtons.OK,MessageBoxIcon.Error );
									return;
								}
								dataReader.Close();
							}
						}

						// 创建作业调度
						int	n=0;
						// Schedules are named Schedule 1, Schedule 2 and so on in list order.
						foreach( BakDetail.ScheduleSet setSch in bdDetail.SchSet ){
							n++;
							// Dates go out as yyyyMMdd and times as HHmmss, the integer forms
							// sp_add_jobschedule takes; without an end date a fixed far-future
							// date is passed, so the schedule has no practical end.
							dataCommand = "declare @rs int; exec @rs = msdb..sp_add_jobschedule "+
								"@job_id = '" + strJobID + 
								"', @name = N'Schedule " + n.ToString() + "' " +
								", @enabled = 1" +
								", @freq_type = " + setSch.freq_type.ToString() +
								", @freq_interval = " + setSch.freq_interval.ToString() +
								", @freq_subday_type = " + setSch.freq_subday_type.ToString() +
								", @freq_subday_interval = " + setSch.freq_subday_interval.ToString() +
								", @freq_relative_interval = " + setSch.freq_relative_interval.ToString() +
								", @freq_recurrence_factor = " + setSch.freq_recurrence_factor.ToString() +
								", @active_start_date = " + setSch.active_start_date.ToString( "yyyyMMdd") +
								", @active_start_time = " + setSch.active_start_time.ToString( "HHmmss") +
								", @active_end_date = " + ( setSch.bHasEndDate ? setSch.active_end_date.ToString( "yyyyMMdd" ) : "99991231") +
								", @active_end_time = " +setSch.active_end_time.ToString( "HHmmss") + "; select @rs";
							lock( datc ){
								using( dataReader = datc.ExecReader( dataCommand ) ){
									if( !dataReader.Read() || dataReader.GetSqlInt32(0)!=0){
										MessageBox.Show( this, "添加作业失败：系统存储过程 sp_add_jobschedule 返回错误！", "错误", MessageBoxButtons.OK,MessageBoxIcon.Error );
										return;
									}
									dataReader.Close();
								}
							}
						}

						// 添加作业步骤
						string				strStepText;
						// The procedure text is placed inside N'...', so its single quotes are
						// doubled once more before exec is prefixed. The step quits reporting
						// success on success (action 1) and quits reporting failure on failure
						// (action 2), with no retries.
						strStepText = String.Format(@"declare @rs int
exec @rs = msdb..sp_add_jobstep
 @job_id = '{0}',
 @step_id = 1,
 @step_name = N'execute master..vtbackup',
 @command = N'{1}',
 @on_success_action = 1, @on_fail_action = 2, @database_name = N'master', @retry_attempts = 0
select @rs", strJobID, bdDetail.strProc.Replace("'", "''").Replace( "master..vtbackup", "exec master..vtbackup" ));
						lock( datc ){
							using( dataReader = datc.ExecReader( strStepText ) ){
								if( !dataReader.Read() || dataReader.GetSqlInt32(0)!=0){
									MessageBox.Show( this, "添加作业失败：系统存储过程 sp_add_jobstep 返回错误！", "错误", MessageBoxButtons.OK,MessageBoxIcon.Error );
								}
								else{
									// The reader is closed before UpdateDBInfo because that call
									// uses the same datc; the Close below then runs on a reader
									// that is already closed.
									dataReader.Close();	// 刷新实例信息要用同一连接
									frmMain.UpdateDBInfo( datc );
									MessageBox.Show( this, "作业已添加到周期计划中！", "信息", MessageBoxButtons.OK, MessageBoxIcon.Information );
									this.DialogResult = DialogResult.OK;
									this.Close();
								}
								dataReader.Close();
							}
						}
					}
					catch( Exception e1){
						// Any exception raised by the job batches lands here, and the dialog stays
						// open.
						MessageBox.Show( this, "添加作业失败：" + e1.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error );
					}
				}
			}
		}

		/// <summary>
		/// File-group mode forces include mode and clears every database, because it works on a
		/// single database whose files are listed on the next page.
		/// </summary>
		private void rdBtnFileGroup_CheckedChanged(object sender, System.EventArgs e)
		{
			if(rdBtnFileGroup.Checked)
			{
				cbDB.Text		= "包含";
				cbDB.Enabled	= false;
				// 将所有数据库节点设置为未选中
				SetAllNodes(false);
			}
			else
			{
				cbDB.Enabled	= true;
			}
			// Radio CheckedChanged fires for both the button losing the check and the one gaining
			// it, so switching types runs BackupTypeChange twice.
			BackupTypeChange();
		}

		private void rdBtnLog_CheckedChanged(object sender, System.EventArgs e)
		{
			// Truncation applies only to log backups, so its checkbox follows the log button.
			chkTruncateLog.Enabled = rdBtnLog.Checked;
			BackupTypeChange();
		}

		/// <summary>
		/// Browses folders through FolderDialog on the machine named by si, starting at the current
		/// text; errors are shown in a message instead of being thrown.
		/// </summary>
		private void bteBackupDir_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			try{
				FolderDialog		pfd = new FolderDialog( datc );
				pfd.HostName = si.MachineName;
				pfd.SelectedPath = bteBackupDir.Text;
				if( pfd.ShowDialog() == DialogResult.OK ){
					bteBackupDir.Text = pfd.SelectedPath;
				}
			}
			catch( Exception err ){
				MessageBox.Show( "目录浏览窗口出错: " + err.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}			
		}

		private void chkAutoName_CheckedChanged(object sender, System.EventArgs e)
		{
			txtFileName.Enabled		= !chkAutoName.Checked;
		}

		private void chkDel_CheckedChanged(object sender, System.EventArgs e)
		{
			// The age limit, its unit and delete-before-backup matter only when old backup files
			// are to be deleted.
			UpDownDay.Enabled = cbExpireUnit.Enabled = chkDelBefBack.Enabled = chkDel.Checked;
		}

		private void chkMultiThread_CheckedChanged(object sender, System.EventArgs e)
		{
			UpDownThread.Enabled = chkMultiThread.Checked;
		}

		private void chkCompress_CheckedChanged(object sender, System.EventArgs e)
		{
			// The rate slider and its two end labels follow the compress box.
			if( chkCompress.Checked ){
				label16.Enabled = true;
				trackBarCompressRate.Enabled = true;
				lblMaxRate.Enabled = true;
			}
			else{
				label16.Enabled = false;
				trackBarCompressRate.Enabled = false;
				lblMaxRate.Enabled = false;
			}
		}

		private void chkEncrypt_CheckedChanged(object sender, System.EventArgs e)
		{
			// The password fields follow the encrypt box; the length combo and its label are not
			// touched here.
			label20.Enabled = label21.Enabled = txtPasswd.Enabled = txtComfirm.Enabled = chkEncrypt.Checked;
		}

		private void chkRedunct_CheckedChanged(object sender, System.EventArgs e)
		{
			// Unchecking also clears any error marker left on the copy folder.
			label27.Enabled = bteCopyTo.Enabled = chkRedunct.Checked;
			if( !chkRedunct.Checked ){
				errorProvider.SetError( bteCopyTo, "" );
			}
		}

		private void chkEmail_CheckedChanged(object sender, System.EventArgs e)
		{
			// The address, its label and the only-on-failure box follow the email box; unchecking
			// clears the address error.
			label25.Enabled = txtEmailAddr.Enabled = chkSendOnlyFail.Enabled = chkEmail.Checked;
			if( !chkEmail.Checked ){
				errorProvider.SetError( txtEmailAddr, "" );
			}
		}

		private void trackBarCompressRate_ValueChanged(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Only clears the error once an instance is chosen; Cancel is never set to true, so focus
		/// can always leave.
		/// </summary>
		private void cbInstance_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if( cbInstance.Text != "" ){
				errorProvider.SetError( cbInstance, "" );
				e.Cancel = false;
			}
		}

		private void treeViewDB_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Column 1 of the All node holds 'selected/total', so a leading '0' means nothing is
			// selected: '0/7' keeps the error and '3/7' clears it.
			if( ( (string)treeViewDB.Nodes[0][1])[0] != '0' ){
				errorProvider.SetError( treeViewDB, "" );
			}
		}


		private void txtComfirm_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Runs as the user leaves the box; FinishStep(5) repeats this check, so here it only
			// gives early feedback.
			if( chkEncrypt.Checked && txtComfirm.Text != txtPasswd.Text ){
				errorProvider.SetError( txtComfirm, "密码不匹配" );
			}
			else{
				errorProvider.SetError( txtComfirm, "" );
			}
		}

		private void txtPasswd_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Same early check for an empty password; FinishStep(5) enforces it again.
			if( chkEncrypt.Checked && txtPasswd.Text == "" ){
				errorProvider.SetError( txtPasswd, "密码为空" );
			}
			else{
				errorProvider.SetError( txtPasswd, "" );
			}
		}

		private void cbScriptType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The command-line item shows strCmd, which is strProc without its leading 'master..';
			// any other item shows strProc.
			if( cbScriptType.Text == "命令行")
			{
				textBoxScript.Text = bdDetail.strCmd;
			}
			else
			{
				textBoxScript.Text = bdDetail.strProc;
			}
		}

		private void cbFilter_CheckedChanged(object sender, System.EventArgs e)
		{
			// Filtering hides databases CanChoose rejects; unfiltering shows them all again and
			// re-greys the rejected ones.
			if( cbFilter.Checked ){
				HideDBS();
			}
			else{
				ShowDBSHided();
				DisabledCannotBackupNode();
			}
			// 刷新显示内容
			UpdateNodeDesc(treeViewDB.Nodes[0].Nodes[0]);
			UpdateNodeDesc(treeViewDB.Nodes[0].Nodes[1]);
			UpdateNodeDesc(treeViewDB.Nodes[0]);
		}

		/// <summary>
		/// Toggles a file group or file between INCLUDE and EMPTY. A group's files follow it, and a
		/// file's group becomes PART_INCLUDE when its siblings now differ or takes the file's state
		/// when all match. Example: group G with files A and B both included; clicking A gives A
		/// EMPTY, B INCLUDE, G PART_INCLUDE; clicking B as well gives G EMPTY.
		/// </summary>
		private void treeListFileGroup_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// With no nodes there is no focused node to toggle.
			if( treeListFileGroup.Nodes.Count == 0 ){
				return;
			}
			DevExpress.XtraTreeList.TreeListHitInfo h = treeListFileGroup.CalcHitInfo(new Point(e.X, e.Y));
			if(!(	h.HitInfoType == DevExpress.XtraTreeList.HitInfoType.Cell ||
				h.HitInfoType == DevExpress.XtraTreeList.HitInfoType.StateImage ||
				h.HitInfoType == DevExpress.XtraTreeList.HitInfoType.SelectImage))
				return;
			TreeListNode	nodeFocus = treeListFileGroup.FocusedNode;
			// A PART_INCLUDE group counts as not included, so clicking it selects the whole group.
			if( nodeFocus.ImageIndex != (int)TreeImageIndex.INCLUDE ){
				nodeFocus.ImageIndex = nodeFocus.SelectImageIndex = (int)TreeImageIndex.INCLUDE;
				foreach( TreeListNode nodeTemp in nodeFocus.Nodes ){
					nodeTemp.ImageIndex = nodeTemp.SelectImageIndex = (int)TreeImageIndex.INCLUDE;
				}
			}
			else{
				nodeFocus.ImageIndex = nodeFocus.SelectImageIndex = (int)TreeImageIndex.EMPTY;
                foreach( TreeListNode nodeTemp in nodeFocus.Nodes){
					nodeTemp.ImageIndex = nodeTemp.SelectImageIndex = (int)TreeImageIndex.EMPTY;
				}
			}
			if( nodeFocus.ParentNode != null ){
				// 更改其父节点的选中情况
				bool	bSame = true;
				foreach( TreeListNode nodeTemp in nodeFocus.ParentNode.Nodes ){
					if( nodeTemp != nodeFocus ){
						if( nodeTemp.ImageIndex != nodeFocus.ImageIndex ){
							bSame = false;
							break;
						}
					}
				}
				if( !bSame ){
					nodeFocus.ParentNode.ImageIndex = nodeFocus.ParentNode.SelectImageIndex = (int)TreeImageIndex.PART_INCLUDE;
				}
				else{
					nodeFocus.ParentNode.ImageIndex = nodeFocus.ParentNode.SelectImageIndex = nodeFocus.ImageIndex;
				}
			}
		}

		private void rdBtnDiff_CheckedChanged(object sender, System.EventArgs e)
		{
			BackupTypeChange();
		}

		private void rdBtnFull_CheckedChanged(object sender, System.EventArgs e)
		{
			BackupTypeChange();
		}

		private void chkImmediateRun_CheckedChanged(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// Removes every schedule whose description equals the selected line, so duplicates with
		/// the same text go together, and rebuilds the list.
		/// </summary>
		private void btnSchDel_Click(object sender, EventArgs e)
		{
			if( LBSch1.SelectedIndex == -1 )
			{
				return;
			}
			string strLBContent = LBSch1.Items[LBSch1.SelectedIndex].ToString();
			LBSch1.Items.Clear();
			// Walking SchSet backwards lets Remove run during the loop, and inserting each kept
			// description at 0 restores the original order.
			for( int i = bdDetail.SchSet.Count - 1; i >= 0; i-- )
			{
				BakDetail.ScheduleSet setSch = (BakDetail.ScheduleSet)bdDetail.SchSet[i];
				string	strTemp = setSch.strDesc;
				if( strTemp == strLBContent )
				{
					bdDetail.SchSet.Remove( setSch );
				}
				else
				{
					LBSch1.Items.Insert( 0, strTemp );
				}
			}
			// Clear dropped the selection, so Delete stays off until a new line is picked.
			btnSchDel.Enabled = false;
		}

		private void LBSch1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if( LBSch1.SelectedIndex == -1 )
			{
				btnSchDel.Enabled = false;
			}
			else
			{
				btnSchDel.Enabled = true;
			}
		}

		private void radioButtonRun_Click(object sender, EventArgs e)
		{
			// The run mode goes into bdDetail at once; FinishStep(3) and btnFinish_Click read it.
			bdDetail.bImmediateRun = true;
			tabControlSchedule.Enabled = btnSchCreate.Enabled = btnSchDel.Enabled = false;
		}

		private void radioButtonSchedule_Click(object sender, EventArgs e)
		{
			bdDetail.bImmediateRun = false;
			tabControlSchedule.Enabled = btnSchCreate.Enabled = btnSchDel.Enabled = true;
		}

		private void chkSaved_CheckedChanged(object sender, EventArgs e){
			txtBoxTplName.Enabled = chkSaved.Checked;
		}

		private void tabControlSteps_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Sets the banner text for the page now shown; it fires on every SelectedIndex change,
			// including the two-page skips made by Next and Back.
			switch( tabControlSteps.SelectedIndex ){
				case 0:
					lblDesc.Text = "备份第一步:";
					lblDesc2.Text = "选择要备份的 SQL Server 并可选择相应的模板";					
					break;
				case 1:
					lblDesc.Text = "备份第二步:";
					lblDesc2.Text = "选择备份类型及数据库";
					break;
				case 2:
					lblDesc.Text = "备份第二步(续):";
					lblDesc2.Text = "选择文件组或文件";
					break;
				case 3:
					lblDesc.Text = "备份第三步:";
					lblDesc2.Text = "选择作业运行时间";
					break;
				case 4:
					lblDesc.Text = "备份第四步:";
					lblDesc2.Text = "选择备份文件选项";
					break;
				case 5:
					lblDesc.Text = "备份第五步:";
					lblDesc2.Text = "选择压、加密、备份结束选项";
					break;
				case 6:
					lblDesc.Text = "备份第六步:";
					lblDesc2.Text = "回顾作业摘要信息";
					break;
				default:
					break;
			}
		}
		
		// 改变备份类型后，将不能备份但被选中的数据库设为未选中
		private void DisableCannotBackupDB()
		{
			// Clears selected databases the current type no longer allows, then recomputes each
			// group and the All node; only INCLUDE nodes are touched, so unselected rejected ones
			// keep their mark.
			DevExpress.XtraTreeList.Nodes.TreeListNode allNode = treeViewDB.Nodes[0];
			for (int i = 0; i < 2; i++)
			{
				DevExpress.XtraTreeList.Nodes.TreeListNode parentNode = allNode.Nodes[i];
				foreach(DevExpress.XtraTreeList.Nodes.TreeListNode node in parentNode.Nodes)
				{
					if(!CanChoose(node))
					{
						if(node.ImageIndex == (int)TreeImageIndex.INCLUDE)
						{
							UnChoose(node);
						}
					}
				}
				ParentNoticed(parentNode);
			}
			ParentNoticed(allNode);
		}

		private void cbDB_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Exclude mode draws the same indices from imageListEx, so a node left EMPTY appears
			// as excluded and one set to INCLUDE appears empty; the stored state does not change.
			if( cbDB.Text == "包含" ){
				treeViewDB.SelectImageList = imageList;
			}
			else{
				treeViewDB.SelectImageList = imageListEx;
			}
			// 如果只有空树，则什么也不做
			if(treeViewDB.Nodes.Count == 0)
			{
				// Setting SelectedIndex in PrepareStep(1) right after clearing the tree arrives
				// here with no nodes.
				return;
			}
			// 灰化
			EnabledCannotBackupNode();
			// Grey marks are cleared to EMPTY and set again for every database CanChoose rejects,
			// and Refresh redraws with the new image list.
			DisabledCannotBackupNode();
			this.treeViewDB.Refresh();
			
			// 修正数目
			DevExpress.XtraTreeList.Nodes.TreeListNode	allNode = treeViewDB.Nodes[0];
			// UpdateNodeDesc counts EMPTY nodes as selected in exclude mode, so the counts follow
			// the mode; groups first, then All.
			UpdateNodeDesc(allNode.Nodes[0]);
			UpdateNodeDesc(allNode.Nodes[1]);
			UpdateNodeDesc(allNode);
		}

		private void bteCopyTo_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			try{
				FolderDialog		pfd = new FolderDialog( datc );
				pfd.HostName = si.MachineName;
				pfd.SelectedPath = bteCopyTo.Text;
				if( pfd.ShowDialog() == DialogResult.OK ){
					bteCopyTo.Text = pfd.SelectedPath;
				}
			}
			catch( Exception err ){
				MessageBox.Show( "目录浏览窗口出错: " + err.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}			
		}

		private void UpDownMaxTransferSize_ValueChanged(object sender, System.EventArgs e)
		{
			// Keeps the transfer size a multiple of 64 KB by rounding down: 1000 becomes 1000 - 40
			// = 960. Setting Value raises this event again, which then finds no remainder and
			// stops.
			if( UpDownMaxTransferSize.Value % 64 != 0){
				UpDownMaxTransferSize.Value = UpDownMaxTransferSize.Value - UpDownMaxTransferSize.Value % 64;
			}
		}

		/// <summary>
		/// Returns server time when the query works and local time otherwise; every error is
		/// swallowed.
		/// </summary>
		private DateTime GetDate(){
			DateTime	time = DateTime.Now;
			try{
				time = (DateTime)datc.ExecScalar("select getdate()");
			}
			catch{}
			return time;
		}


		/// <summary>
		/// Fills the page about to be shown; returns 0 except on page 6, which returns -1 when a
		/// chosen file group has no entries.
		/// </summary>
		private int PrepareStep( int iStep ){
			switch( iStep ){
				case 0:		// SQL Server 界面，把可用的 SQL Server 加入到 cbInstance 中 
					{
						int	dTemp = 0;
						// The instance to preselect is the main tree's focused node if it is at
						// level 0, or its parent if a database is focused; null when nothing is
						// focused.
						TreeListNode	nodeInstance = frmMain.TreeListDB.FocusedNode == null?null:frmMain.TreeListDB.FocusedNode.Level == 0? frmMain.TreeListDB.FocusedNode:frmMain.TreeListDB.FocusedNode.ParentNode;
						foreach( TreeListNode node in frmMain.TreeListDB.Nodes ){
							ServerInfo.InstanceStatus	iStatus = ((ServerInfo)node.Tag).Status;
							// Instances marked FAILED, NOTINSTALLED or EXPIRED are left out; dTemp
							// counts only added items, so it equals the new item's index in
							// cbInstance.
							if( iStatus != ServerInfo.InstanceStatus.FAILED && iStatus != ServerInfo.InstanceStatus.NOTINSTALLED && iStatus != ServerInfo.InstanceStatus.EXPIRED ){ 
								cbInstance.Items.Add( node.GetValue(0) ); 
								if( node == nodeInstance ){
									cbInstance.SelectedIndex = dTemp;
								}
								dTemp ++;
							}
						}
					}
					break;
				case 1:		// 选择备份文件和数据库模式
					{
						// Name of the database focused in the main tree, only when it belongs to
						// the chosen instance; otherwise an empty string, which matches no row
						// below.
						string	strTemp = (frmMain.TreeListDB.FocusedNode == null)?"":(frmMain.TreeListDB.FocusedNode.Level == 0)?"":((string)frmMain.TreeListDB.FocusedNode.ParentNode.GetValue(0)) != cbInstance.Text?"":(string)frmMain.TreeListDB.FocusedNode.GetValue(0);
						// The page is rebuilt on every Next from page 0, so earlier tree choices
						// are reset to full backup and the main form's focus.
						rdBtnFull.Checked = true;
						treeViewDB.BeginUnboundLoad();
						treeViewDB.Nodes.Clear();
						cbDB.SelectedIndex = 0;

						// AppendNode takes data, parent id, image, select image and state image:
						// the All node gets state image 4 (INSTANCE), the two groups 5, and every
						// node starts with ImageIndex 0 (EMPTY).
						DevExpress.XtraTreeList.Nodes.TreeListNode	allNode = treeViewDB.AppendNode(new object[]{"全部"}, -1, 0, 0, 4);
						DevExpress.XtraTreeList.Nodes.TreeListNode	sysNode = treeViewDB.AppendNode(new object[]{"系统数据库"}, allNode.Id, 0, 0, 5);
						DevExpress.XtraTreeList.Nodes.TreeListNode	userNode = treeViewDB.AppendNode(new object[]{"用户数据库"}, allNode.Id, 0, 0, 5);
						DevExpress.XtraTreeList.Nodes.TreeListNode	DBNode = null;
						foreach( DataRow drow1 in si.TableDBInfo.Rows ){
							int		iIndex;
							// Checks run in order and the first match wins: a read-only or standby
							// database shows DB_READONLY even when it is also online, and
							// CanChoose then rejects it because only DB_ONLINE passes.
							if((int)drow1["IsReadOnly"] == 1 || (int)drow1["IsInStandby"] == 1){
								iIndex = (int)TreeImageIndex.DB_READONLY;
							}
							else if((int)drow1["IsRestoring"] == 1 ){
								iIndex = (int)TreeImageIndex.DB_RESTORING;
							}
							else if((int)drow1["IsEmergency"] == 1 || (int)drow1["IsSuspect"] == 1){
								iIndex = (int)TreeImageIndex.DB_EMERGENCY;
							}
							else if((int)drow1["IsOnline"] == 1){
								iIndex = (int)TreeImageIndex.DB_ONLINE;
							}
							else{
								iIndex = (int)TreeImageIndex.DB_OFFLINE;
							}
							if((int)drow1["IsSystemDatabase"] == 1){
								DBNode = treeViewDB.AppendNode(new object[]{drow1["DatabaseName"]}, sysNode.Id, 0, 0, iIndex);
							}
							else{
								DBNode = treeViewDB.AppendNode(new object[]{drow1["DatabaseName"]}, userNode.Id, 0, 0, iIndex);
							}
							// The database focused in the main form starts selected, and its group
							// and the All node are recomputed.
							if((drow1["DatabaseName"] as string) == strTemp){
								DBNode.ImageIndex = DBNode.SelectImageIndex = (int)TreeImageIndex.INCLUDE;
								ParentNoticed(DBNode.ParentNode);
							}
						}
						treeViewDB.ExpandAll();
						// Grey marks are set once all nodes exist; counts then go groups first so
						// the All node can sum them.
						DisabledCannotBackupNode();
						UpdateNodeDesc(sysNode);
						UpdateNodeDesc(userNode);
						UpdateNodeDesc(allNode);
						treeViewDB.EndUnboundLoad();

						// 将所有不能备份的同时被选中的现为不被选中
						// 函数中还根据rdBtnFull.checked的值（也即这时备份类型）为依据，下同
						DisableCannotBackupDB();
						// 如果选中了只显示能进行备份的数据库，则应该调用一次
						if(cbFilter.Checked)
						{
							HideDBS();
						}
					}
					break;
				case 2:		// 如果是文件备份
					{
						// Lists the files of the first selected database with their file groups;
						// only strDB[0] is read because file-group mode allows one database.
						bdDetail.htFileGroup.Clear();
						// The database name is wrapped in brackets with any ']' doubled, so a name
						// a]b is written as [a]]b].
						string				strSearch = string.Format( @"select a.groupname, b.name, b.filename
 from {0}..sysfilegroups as a , {0}..sysfiles as b
 where a.groupid = b.groupid", "[" + bdDetail.SelSet.strDB[0].Replace("]", "]]") + "]");
						try{
							lock( datc ){
								using( SqlDataReader reader = datc.ExecReader(strSearch) ){
									while(reader.Read()){
										string strGroupName = (string)reader.GetSqlString(0);
										string strLogicalName = ((string)reader.GetSqlString(1)).Trim();
										string strPhysicalName = ((string)reader.GetSqlString(2)).Trim();
										// The Hashtable indexer returns null for a missing key,
										// which is when the group's list is created; entries are
										// logical name and physical path pairs.
										if( bdDetail.htFileGroup[ strGroupName ] == null ){
											bdDetail.htFileGroup[ strGroupName ] = new ArrayList();
										}
										((ArrayList)bdDetail.htFileGroup[ strGroupName ]).Add( new DictionaryEntry(strLogicalName, strPhysicalName) );
									}
									reader.Close();
								}
							}
						}
						catch( Exception e ){
							// On failure the message is shown and the tree is built from whatever
							// was read, possibly nothing.
							MessageBox.Show( this, "查询数据库 " + bdDetail.SelSet.strDB[0] + " 文件(组)信息失败：" + e.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error );
						}
						
						treeListFileGroup.BeginUnboundLoad();
						treeListFileGroup.ClearNodes();

						foreach( string strTemp in bdDetail.htFileGroup.Keys ){
							// Groups are root nodes and files their children, all starting
							// INCLUDE, so by default every group is backed up whole.
							TreeListNode	nodeFG = treeListFileGroup.AppendNode( new object[]{strTemp}, -1, (int)TreeImageIndex.INCLUDE, (int)TreeImageIndex.INCLUDE, -1 );
							for( int i=0; i<((ArrayList)bdDetail.htFileGroup[strTemp]).Count; i++ ){
								DictionaryEntry	daryTemp = (DictionaryEntry)((ArrayList)bdDetail.htFileGroup[strTemp])[i];
								treeListFileGroup.AppendNode( new object[]{daryTemp.Key, daryTemp.Value}, nodeFG.Id, (int)TreeImageIndex.INCLUDE, (int)TreeImageIndex.INCLUDE, -1 );
							}
						}
						treeListFileGroup.ExpandAll();

						treeListFileGroup.EndUnboundLoad();
					}
					break;
				case 3:		// 调度界面
					break;
				case 4:		// 选项界面
					{
						// With more than one database automatic naming is forced on and locked;
						// with one it is only made visible.
						if( bdDetail.SelSet.strDB.Length > 1){
							chkAutoName.Checked		= true;
							chkAutoName.Enabled		= false;
						}
						else{
							chkAutoName.Visible		= true;
						}
						// These are disabled every time the page is entered, whatever their
						// checkboxes show.
						UpDownDay.Enabled = cbExpireUnit.Enabled = chkDelBefBack.Enabled = UpDownThread.Enabled = false;
					}
					break;
				case 5:		// 高级界面
					{
						// The copy folder follows chkRedunct, which keeps its state when the user
						// comes back to this page.
						label27.Enabled = bteCopyTo.Enabled = chkRedunct.Checked;
					}
					break;
				case 6:		// 完成界面
					{	
						// 生成脚本
						cbScriptType.SelectedIndex = 0;
						// Builds the BACKUP statement passed as one quoted argument to
						// master..vtbackup. Example, full backup of a and b at 1024 KB: BACKUP
						// DATABASE [ a, b ] TO VIRTUAL_DEVICE = ''vtvdi'' WITH BUFFERCOUNT = 4,
						// MAXTRANSFERSIZE = 1048576.
						StringBuilder	stb = new StringBuilder( "BACKUP ", 1024);
						if(bdDetail.OptSet.Type.ToString() == "Full" || bdDetail.OptSet.Type.ToString() == "Diff" || bdDetail.OptSet.Type.ToString() == "FileGroup"){
							stb.Append("DATABASE");
						}
						else if(bdDetail.OptSet.Type.ToString() == "Log" || bdDetail.OptSet.Type.ToString() == "LogTrunc" ){
							stb.Append("LOG");
						}
						// Exclude mode puts EXCLUDE before the list; with nothing excluded tempdb
						// fills the empty list, giving EXCLUDE [ tempdb ].
						if(bdDetail.SelSet.bInclude){
							stb.Append(" [ ");
						}
						else{
							stb.Append(" EXCLUDE [ ");
						}
						foreach( string strDBName in bdDetail.SelSet.strDB ){
							stb.Append(strDBName.Replace("'", "''")).Append(", ");
						}
						if(!bdDetail.SelSet.bInclude && bdDetail.SelSet.strDB.Length == 0){
							stb.Append("tempdb, ");
						}
						// Drops the last ', ' and closes the bracket: '[ a, b, ' becomes '[ a, b
						// ]'.
						stb.Remove(stb.Length - 2, 2).Append(" ]");
						// 文件与文件组
						if(bdDetail.OptSet.Type.ToString() == "FileGroup"){
							foreach( string strTemp in bdDetail.htFileGroup.Keys ){
								ArrayList	arrTemp = (ArrayList)bdDetail.htFileGroup[strTemp];
								if( arrTemp.Count == 0 ){
									MessageBox.Show( this, "选择了文件组备份但没有文件(组)被选中！", "错误", MessageBoxButtons.OK,MessageBoxIcon.Error );
									return -1;
								}
								// A group chosen whole carries the #FILEGROUP# marker from
								// FinishStep(2) and becomes one FILEGROUP clause, while a partial
								// group lists its chosen files; quotes are doubled twice because
								// each name sits inside ''...'' within the outer quoted argument.
								if( (string)arrTemp[0] == "#FILEGROUP#" ){
									stb.Append(" FILEGROUP = ''").Append(strTemp.Replace("'", "''''")).Append("'',");
								}
								else{
									for( int i=0; i<arrTemp.Count; i++ ){
										stb.Append(" FILE = ''").Append(Convert.ToString(arrTemp[i]).Replace("'", "''''")).Append("'',");
									}
								}
							}
							// Removes the trailing comma of the last FILE or FILEGROUP clause.
							stb.Remove(stb.Length - 1, 1);
						}
						// iMaxTrans is already in bytes, KB times 1024 from FinishStep(4).
						stb.Append(" TO VIRTUAL_DEVICE = ''vtvdi'' WITH BUFFERCOUNT = 4, MAXTRANSFERSIZE = ").Append( bdDetail.OptSet.iMaxTrans.ToString() );
						if(bdDetail.OptSet.Type.ToString() == "Diff"){
							stb.Append(", DIFFERENTIAL");
						}
						// Only the non-truncating log type gets NO_TRUNCATE; LogTrunc adds
						// nothing.
						if(bdDetail.OptSet.Type.ToString() == "Log"){
							stb.Append(", NO_TRUNCATE");
						}
						if( bdDetail.OptSet.bNoRecovery ){
							stb.Append(", NORECOVERY");
						}
						// Wraps the statement as the -S value: master..vtbackup '-S "BACKUP ..."',
						// with the closing single quote added at the very end after all switches.
						stb.Insert(0, @"master..vtbackup '-S """).Append(@"""");
						if( bdDetail.OptSet.bEncrypt ){
							stb.Append( " -P \"" + bdDetail.OptSet.strPasswd + "\"" );
						}
						if( bdDetail.OptSet.bCompress ){
							stb.Append( " -C \"" + bdDetail.OptSet.CompressRate + "\"" );
						}
						// The primary folder gets a backslash unless it ends in '\' or '/', then
						// the backup set name follows: D:\bak with name x gives -L "D:\bak\x".
						string	strTemp2 = (string)bdDetail.TgSet.arrDir[0];
						if( strTemp2[strTemp2.Length-1] != '\\' && strTemp2[strTemp2.Length-1] != '/' ){
							strTemp2 += @"\";
						}
						stb.Append(@" -L """ + strTemp2.Replace( "'", "''") + bdDetail.TgSet.strBackupSetName.Replace( "'", "''") +@"""" );
				
						// 镜像
						if( bdDetail.TgSet.arrDir.Count>1){
							// The copy folder from chkRedunct goes as -l, as a folder without the
							// file name.
							strTemp2 = (string)bdDetail.TgSet.arrDir[1];
							if( strTemp2[strTemp2.Length-1] != '\\' && strTemp2[strTemp2.Length-1] != '/' ){
								strTemp2 += @"\";
							}
							stb.Append(@" -l """ + strTemp2.Replace( "'", "''") + @"""" );
						}
						// The age is always given in hours, so 3 days becomes 72; the switch is -T
						// when bDelBefBac is set and -t otherwise.
						if( bdDetail.TgSet.bDelSameDBBS ){
							if( bdDetail.TgSet.bDelBefBac ){
								stb.Append(" -T ");
							}
							else{
								stb.Append(" -t " );
							}
							if( bdDetail.TgSet.unit == BakDetail.TimeUnit.Day ){
								stb.Append( bdDetail.TgSet.iDelLongerThan*24 );
							}
							else{
								stb.Append( bdDetail.TgSet.iDelLongerThan );
							}
						}
						if( bdDetail.OptSet.bVerify ){
							stb.Append(" -V");
						}
						if( bdDetail.TgSet.bOverWrite ){
							stb.Append(" -R");
						}
						if( bdDetail.OptSet.bEmail ){
						
							if( bdDetail.OptSet.bEmailOnlyAfterFail ){
								stb.Append(" -m \"");
							}
							else{
								stb.Append(" -M \"");
							}
							stb.Append( bdDetail.OptSet.strEmailAddr.Replace( "'", "''") + "\"");
						}
						// Closes the single-quoted argument opened before -S.
						stb.Append("'");
						bdDetail.strProc = stb.ToString();
						// Remove(0, 8) cuts the eight characters 'master..', so strCmd starts with
						// vtbackup; this changes stb after strProc was already copied out.
						bdDetail.strCmd = stb.Remove(0,8).ToString();
						this.textBoxScript.Text = bdDetail.strProc;
						// 生成总结
						treeListSummary.BeginUnboundLoad();
						// Summary tree: five root sections for general, location, file management,
						// processing and completion, each with name and value rows.
						treeListSummary.Nodes.Clear();
						// 常规
						TreeListNode	nodeGeneral;
						nodeGeneral = treeListSummary.AppendNode( new object[]{"常规："}, -1 );
						treeListSummary.AppendNode( new object[]{"SQL Server", bdDetail.SelSet.strInst}, nodeGeneral );
						// 备份数据库的情况
						if( bdDetail.SelSet.bInclude ){
							// 多个数据库
							if( bdDetail.SelSet.strDB.GetLength(0) == 1 ){
								// One database shows its name; several show a count, in both
								// include and exclude mode.
								treeListSummary.AppendNode( new object[]{"数据库", bdDetail.SelSet.strDB[0]}, nodeGeneral );
							}
							else{
								treeListSummary.AppendNode( new object[]{"数据库数目", bdDetail.SelSet.strDB.GetLength(0).ToString()}, nodeGeneral );
							}
						}
						else{
							if( bdDetail.SelSet.strDB.GetLength(0) == 1 ){
								treeListSummary.AppendNode( new object[]{"排除数据库", bdDetail.SelSet.strDB[0]}, nodeGeneral );
							}
							else{
								treeListSummary.AppendNode( new object[]{"排除数据库数目", bdDetail.SelSet.strDB.GetLength(0).ToString()}, nodeGeneral );
							}
						}
						// Anything other than Full, Diff, Log or LogTrunc is shown as a
						// file(group) backup.
						treeListSummary.AppendNode( new object[]{"备份类型", (int)bdDetail.OptSet.Type == (int)BakDetail.IncType.Full?"数据库-完全":
							(bdDetail.OptSet.Type == BakDetail.IncType.Diff)?"数据库-差异":
							(bdDetail.OptSet.Type == BakDetail.IncType.Log)? "事务日志":
							(bdDetail.OptSet.Type == BakDetail.IncType.LogTrunc)? "事务日志(截断)":
							 "文件(组)"}, nodeGeneral );
						// 是否为不可操作的
						if(bdDetail.OptSet.bNoRecovery){
							treeListSummary.AppendNode( new object[]{"结束状态", "不可操作(NORECOVERY)"}, nodeGeneral );
						}

						// 备份位置
						TreeListNode	nodeBackup;
						nodeBackup = treeListSummary.AppendNode( new object[]{"备份位置："}, -1 );
						treeListSummary.AppendNode( new object[]{"文件名", bdDetail.TgSet.strBackupSetName}, nodeBackup );
						treeListSummary.AppendNode( new object[]{"备份位置", bdDetail.TgSet.arrDir[0]}, nodeBackup );
						if( bdDetail.TgSet.arrDir.Count>1){
							treeListSummary.AppendNode( new object[]{"镜像位置", bdDetail.TgSet.arrDir[1]}, nodeBackup );
						}
						else{
							treeListSummary.AppendNode( new object[]{"镜像位置", "无"}, nodeBackup );
						}

						// 文件管理
						TreeListNode	nodeFile;
						nodeFile = treeListSummary.AppendNode( new object[]{"文件管理："}, -1 );
						treeListSummary.AppendNode( new object[]{"覆盖已存在的同名文件", bdDetail.TgSet.bOverWrite?"是":"否"}, nodeFile );
						// Shows the age number without its unit.
						treeListSummary.AppendNode( new object[]{"删除超过指定时间的文件", bdDetail.TgSet.bDelSameDBBS? bdDetail.TgSet.iDelLongerThan.ToString():"否"}, nodeFile );
						treeListSummary.AppendNode( new object[]{"备份前删除", bdDetail.TgSet.bDelBefBac? "是":"否"}, nodeFile );

						// 处理
						TreeListNode	nodeProcess;
						nodeProcess = treeListSummary.AppendNode( new object[]{"处理："}, -1 );
						treeListSummary.AppendNode( new object[]{"压缩", bdDetail.OptSet.bCompress?bdDetail.OptSet.CompressRate.ToString():"否"}, nodeProcess );
						treeListSummary.AppendNode( new object[]{"加密", bdDetail.OptSet.bEncrypt?bdDetail.OptSet.strEncryptLength:"否"}, nodeProcess );

						// 完成后
						TreeListNode	nodeFinish;
						nodeFinish = treeListSummary.AppendNode( new object[]{"完成后："}, -1 );
						treeListSummary.AppendNode( new object[]{"检查备份文件", bdDetail.OptSet.bVerify? "是":"否"}, nodeFinish );
						treeListSummary.AppendNode( new object[]{"发送通知邮件", !bdDetail.OptSet.bEmail?"否":(bdDetail.OptSet.bEmailOnlyAfterFail)?"仅失败时":"总是"}, nodeFinish );
						treeListSummary.ExpandAll();
						treeListSummary.EndUnboundLoad();
					}
					break;
				default:
					break;
			}
			return 0;
		}
		
		/// <summary>
		/// Validates the page being left and copies its values into bdDetail; returns -1 with an
		/// error marker on the offending control, or 0 to allow moving on. errorProvider is cleared
		/// first so stale markers vanish.
		/// </summary>
		private	int FinishStep( int iStep ){
			errorProvider.Clear();
			int	iFlag;
			switch( iStep ){
				// 选择 SQL Server
				case 0:
					// Empty text means cbInstance has no items, since it is a drop-down list.
					if( cbInstance.Text.Length == 0 ){
						errorProvider.SetError( cbInstance, "无可用 SQL Server" );
						return -1;
					}
					bdDetail.SelSet.strInst = cbInstance.Text;
					// The ServerInfo is found by matching the instance text against column 0 of
					// the main tree's root nodes.
					foreach( TreeListNode node in frmMain.TreeListDB.Nodes ){
						if( (string)node.GetValue(0)==cbInstance.Text ){
							si = node.Tag as ServerInfo;
							break;
						}
					}
					if( si == null || si.Datc == null ){
						errorProvider.SetError( cbInstance, "无可用 SQL Server" );
						return -1;
					}
					datc = si.Datc;
					// 1.计算服务器名
					string	strMachineName = datc.ServerName;
					string	strMachineP = "(local)";
					// The instance part after the backslash is used, so HOST\INST gives INST; a
					// name without a backslash is passed as (local).
					if (strMachineName.IndexOf("\\") != -1){
						strMachineP = strMachineName.Remove(0, strMachineName.IndexOf("\\") + 1);
					}
					// 2.取出备份路径、自动文件名（用户还可改写）
					try{
						// The hidden text box holds a query format string with {0} for the
						// instance part, and its first row gives the default folder and file name.
						// A missing row or nulls keep the current values, and errors are ignored
						// so the wizard can go on.
						using( SqlDataReader rdr = datc.ExecReader(string.Format( this.textBoxGetParam.Text, strMachineP )) ){
							if( !rdr.Read() || rdr.IsDBNull(0) || rdr.IsDBNull(1) ){
								return 0;
							}
							bteBackupDir.Text = rdr.GetString(0);
							txtFileName.Text = rdr.GetString(1);
							rdr.Close();
						}
					}
					catch( Exception ){};
					break;
				// 选择备份文件和数据库模式
				case 1:
					// Log with truncation maps to LogTrunc; when no other radio button matches,
					// the type is FileGroup.
					if(this.rdBtnFull.Checked){
						bdDetail.OptSet.Type = BakDetail.IncType.Full;
					}
					else if(this.rdBtnDiff.Checked){
						bdDetail.OptSet.Type = BakDetail.IncType.Diff;
					}
					else if(this.rdBtnLog.Checked){
						if( this.chkTruncateLog.Checked ){
							bdDetail.OptSet.Type = BakDetail.IncType.LogTrunc;
						}
						else{
							bdDetail.OptSet.Type = BakDetail.IncType.Log;
						}
					}
					else{
						bdDetail.OptSet.Type = BakDetail.IncType.FileGroup;
					}
					if( cbDB.Text == "包含" ){
						bdDetail.SelSet.bInclude = true;
					}
					else{
						bdDetail.SelSet.bInclude = false;
					}
					DevExpress.XtraTreeList.Nodes.TreeListNode	allNode = this.treeViewDB.Nodes[0];
					ArrayList	arrayTemp = new ArrayList();
					// Both groups are read: include mode collects INCLUDE databases, exclude mode
					// all the others, the ones shown as excluded. Hidden databases are read too,
					// since Visible is not checked.
					for( iFlag = 0; iFlag < 2; iFlag++){
						// 根据不同模式选择数据库
						foreach(DevExpress.XtraTreeList.Nodes.TreeListNode nodeTemp in allNode.Nodes[iFlag].Nodes){
							if(bdDetail.SelSet.bInclude && nodeTemp.SelectImageIndex == (int)TreeImageIndex.INCLUDE){
								arrayTemp.Add( nodeTemp.GetValue(0) );
							}
							else if(!bdDetail.SelSet.bInclude && nodeTemp.SelectImageIndex != (int)TreeImageIndex.INCLUDE){
								arrayTemp.Add( nodeTemp.GetValue(0) );
							}
						}						
					}
					// Cpy list to string[]
					if( bdDetail.SelSet.bInclude && arrayTemp.Count == 0 ||
						!bdDetail.SelSet.bInclude && allNode.ImageIndex == (int)TreeImageIndex.EMPTY ){
						// Include mode needs at least one database; exclude mode fails when the
						// All node is EMPTY, meaning every database would be excluded.
						errorProvider.SetError( treeViewDB, "你还没有选中任何数据库" );
						return -1;
					}
					else{
						bdDetail.SelSet.strDB = (string[])arrayTemp.ToArray( Type.GetType("System.String") );
					}
					break;
				// 选择文件和文件组
				case 2:		// 生成需要备份的文件组和文件
					// Replaces the table built in PrepareStep(2): a whole group maps to a list
					// holding only #FILEGROUP#, a partial group to the logical names of its
					// included files.
					bdDetail.htFileGroup.Clear();
					foreach( TreeListNode nodeFG in treeListFileGroup.Nodes ){
						if( IsNotChoosed(nodeFG) ){
							continue;
						}
						if( nodeFG.ImageIndex == (int)TreeImageIndex.INCLUDE ){
							bdDetail.htFileGroup[nodeFG[0]] = new ArrayList();
							((ArrayList)bdDetail.htFileGroup[nodeFG[0]]).Add( "#FILEGROUP#" );
						}
						else{
							bdDetail.htFileGroup[nodeFG[0]] = new ArrayList();
							foreach( TreeListNode nodeFile in nodeFG.Nodes){
								if( nodeFile.ImageIndex == (int)TreeImageIndex.INCLUDE ){
									((ArrayList)bdDetail.htFileGroup[nodeFG[0]]).Add( nodeFile[0] );
								}
							}
						}
					}
					// At least one group or file must be chosen.
					if( bdDetail.htFileGroup.Count == 0 ){
						errorProvider.SetError( treeListFileGroup, "请选择文件组" );
						return -1;
					}
					break;
				// 调度
				case 3:
					// A scheduled run needs at least one schedule in SchSet.
					if( !bdDetail.bImmediateRun && bdDetail.SchSet.Count == 0 ){
						errorProvider.SetError( tabControlSchedule, "请选择作业运行时间" );
						return -1;
					}
					break;
				// 文件目录及文件选项页
				case 4:
					//错误检查
					bdDetail.TgSet.arrDir = new ArrayList();
					if( bteBackupDir.Text == "" ){
						errorProvider.SetError( bteBackupDir, "请选择目录" );
						return -1;
					}
					// The primary folder must be a drive path: D:\bak passes, while a share path
					// or a relative path fails.
					if( !Regex.IsMatch(bteBackupDir.Text, @"^[A-Za-z]:\\[^"":*?<>|\r\n\t]*$")){
						errorProvider.SetError( bteBackupDir, "路径格式错误" );
						return -1;
					}

					// arrDir was just recreated, so the primary folder is always index 0.
					bdDetail.TgSet.arrDir.Add( bteBackupDir.Text );

					bdDetail.TgSet.bAutoName		= chkAutoName.Checked;
					bdDetail.TgSet.strBackupSetName	= txtFileName.Text;
					bdDetail.TgSet.bOverWrite		= chkOverWrite.Checked;
					bdDetail.TgSet.bDelSameDBBS		= chkDel.Checked;
					bdDetail.TgSet.bDelBefBac		= chkDelBefBack.Checked;
					bdDetail.TgSet.iDelLongerThan	= Convert.ToInt32( UpDownDay.Value );
					if( cbExpireUnit.Text == "日" ){
						bdDetail.TgSet.unit = BakDetail.TimeUnit.Day;
					}
					else{
						bdDetail.TgSet.unit = BakDetail.TimeUnit.Hour;
					}
					bdDetail.OptSet.bMultiThread	= chkMultiThread.Checked;
					// Stored as decimal after an int conversion.
					bdDetail.OptSet.iThread			= (decimal)Convert.ToInt32(UpDownThread.Value);
					// The control works in KB and the stored value is bytes, so 1024 gives
					// 1048576.
					bdDetail.OptSet.iMaxTrans		= Convert.ToInt32( UpDownMaxTransferSize.Value*1024 );
					bdDetail.OptSet.iMaxBlock		= Convert.ToInt32( UpDownBlockSize.Value );
					break;
				// 高级设置（压缩、加密、完成后处理）
				case 5:
					//错误检查
					bdDetail.OptSet.bCompress			= chkCompress.Checked;
					// The slider's range of 1 to 9 goes straight into CompressRate.
					bdDetail.OptSet.CompressRate		= trackBarCompressRate.Value;
					bdDetail.OptSet.bEncrypt			= chkEncrypt.Checked;
					bdDetail.OptSet.strEncryptLength	= cbEncryptLength.Text;
					if( chkEncrypt.Checked && txtPasswd.Text == "" ){
						errorProvider.SetError( txtPasswd, "密码不能为空" );
						return -1;
					}
					if( chkEncrypt.Checked && txtPasswd.Text != txtComfirm.Text ){
						errorProvider.SetError( txtComfirm, "密码不匹配" );
						return -1;
					}
					// The password is stored only after Encrypt.EncryptString, and this runs even
					// when encryption is off.
					bdDetail.OptSet.strPasswd			= new Encrypt().EncryptString( txtPasswd.Text );
					bdDetail.OptSet.bVerify				= chkVerity.Checked;
					bdDetail.OptSet.bEmail				= chkEmail.Checked;
					if( chkEmail.Checked ){
						if( txtEmailAddr.Text == "" ){
							errorProvider.SetError( txtEmailAddr, "邮件地址不能为空" );
							return -1;
						}
						// Accepts word characters joined by -, + or . before @, then either four
						// dotted numbers or dotted names ending in a 2 to 4 letter suffix.
						if( !Regex.IsMatch(txtEmailAddr.Text, @"^\w+([-+.]\w+)*@((([0-9]{1,3}\.){3}[0-9]{1,3})|(([\w-]+\.)+[a-zA-Z]{2,4}))$")){
							errorProvider.SetError( txtEmailAddr, "邮件地址格式错误" );
							return -1;
						}
						bdDetail.OptSet.strEmailAddr			= txtEmailAddr.Text;
						bdDetail.OptSet.bEmailOnlyAfterFail		= chkSendOnlyFail.Checked;
					}
					else{
						bdDetail.OptSet.strEmailAddr			= "";
						bdDetail.OptSet.bEmailOnlyAfterFail		= false;
					}
					if( chkRedunct.Checked ){
						if( bteCopyTo.Text == "" ){
							errorProvider.SetError( bteCopyTo, "目录不能为空" );
							return -1;
						}
						// The copy folder may be a drive path or a share path such as
						// \\server\share\dir.
						if( !Regex.IsMatch(bteCopyTo.Text, @"^([A-Za-z]:\\|\\\\[\w-\.]+\\)[^"":*?<>|\r\n\t]*$")){
							errorProvider.SetError( bteCopyTo, "路径格式错误" );
							return -1;
						}
						// 先清乾净
						if( bdDetail.TgSet.arrDir.Count != 1 ){
							// When this page is passed again after Back, arrDir still holds the
							// earlier copy folder, so everything after the primary folder is
							// removed before the new one is added; otherwise entries would pile
							// up.
							bdDetail.TgSet.arrDir.RemoveRange( 1, bdDetail.TgSet.arrDir.Count-1 );
						}
						bdDetail.TgSet.arrDir.Add( bteCopyTo.Text );
					}
					else{
						if( bdDetail.TgSet.arrDir.Count != 1 ){
							bdDetail.TgSet.arrDir.RemoveRange( 1, bdDetail.TgSet.arrDir.Count-1 );
						}
					}
					break;
				default:
					break;
			}
			return 0;
		}
		/// <summary>
		/// Finish is enabled only on the last page; elsewhere Next is enabled and Finish turned
		/// off, for stepping back from the last page. On the last page Next is not touched, so it
		/// stays disabled as btnNext_Click left it.
		/// </summary>
		private void EnableButtons( int iStep ){
			btnBack.Enabled = (iStep==0)?false:true;
			if( iStep == this.tabControlSteps.TabCount-1 ){
				btnFinish.Enabled = true;
			}
			else{
				btnNext.Enabled = true;
				btnFinish.Enabled = false;	// 从最后一页返回时
			}
		}
		// 设置所有 TreeListNode 为 T/F, 范围：treeViewDB.Nodes[0](全部)下所有子节点
		private void SetAllNodes( bool T )
		{
			// Sets both groups and their databases, then recomputes the All node.
			TreeListNode all = treeViewDB.Nodes[0];
			foreach(TreeListNode node in all.Nodes)
			{
				SetChildren(node, T);
			}
			ParentNoticed(all);
		}

		// 改变备份类型或选择cbDB.Text出现后使符合要求的重新处于选中状态
		private void BackupTypeChange()
		{
			// Order matters: hidden nodes are shown so every database is checked, selections the
			// new type forbids are dropped, the filter is reapplied, grey marks are cleared and
			// set again for the new type, and counts are rebuilt groups first.
			ShowDBSHided();
			DisableCannotBackupDB();
			// 如果选中了只显示能进行备份的数据库
			if(cbFilter.Checked)
			{
				HideDBS();
			}
			EnabledCannotBackupNode();
			DisabledCannotBackupNode();
			UpdateNodeDesc(treeViewDB.Nodes[0].Nodes[0]);
			UpdateNodeDesc(treeViewDB.Nodes[0].Nodes[1]);
			UpdateNodeDesc(treeViewDB.Nodes[0]);
		}

		// 隐藏不能进行备份的数据库
		private void HideDBS()
		{
			// Hides each database CanChoose rejects; UpdateNodeDesc ignores hidden nodes, so the
			// totals shrink.
			TreeListNode all = treeViewDB.Nodes[0];
			// 用户还是系统，所有的将被考察
			for(int i = 0; i < 2; i ++)
			{
				TreeListNode parent = all.Nodes[i];
				// 应该从后向前考察，因为会被隐藏
				for(int j = parent.Nodes.Count - 1; j >= 0; j --)
				{
					TreeListNode node = parent.Nodes[j];
					if(!CanChoose(node))
					{
						node.Visible = false;
					}
				}
				ParentNoticed(parent);
			}
			ParentNoticed(all);
		}

		// 显示被 HideDBS() 隐藏的数据库
		private void ShowDBSHided()
		{
			TreeListNode all = treeViewDB.Nodes[0];
			// 用户还是系统，所有的将被考察
			for(int i = 0; i < 2; i ++)
			{
				TreeListNode parent = all.Nodes[i];
				for(int j = parent.Nodes.Count - 1; j >= 0; j --)
				{
					TreeListNode node = parent.Nodes[j];
					node.Visible = true;
				}
				ParentNoticed(parent);
			}
			ParentNoticed(all);
		}

		// 根据备份类型判断指定 node 能否备份（返回 true），考虑节点类型为 数据库级别
		private bool CanChoose(TreeListNode node){
			// Non-database levels always pass. A database passes only if it still has a row in
			// TableDBInfo (found by its name as primary key), its state image is DB_ONLINE and the
			// type allows it: differential needs LastFullBackup, file-group needs RecoveryModel
			// other than 1, and log needs both.
			if(node.Level != 2)
				return true;

			// 从数据库结构信息表中获得由 node[0](databaseName)域决定的行（datarow）
			DataRow drow = si.TableDBInfo.Rows.Find(node[0]);
			// 当数据库已经从服务器上删除时
			if(drow == null)
				return false;
			// 只有在线的数据库才能备份
			if( node.StateImageIndex != (int)FormBackup.TreeImageIndex.DB_ONLINE){
				return false;
			}
			if( rdBtnDiff.Checked && drow.IsNull( "LastFullBackup" ) ){
				return false;
			}
			if( rdBtnFileGroup.Checked && (int)drow["RecoveryModel"] == 1 ){
				return false;
			}
			if( rdBtnLog.Checked ){
				if( (int)drow["RecoveryModel"] == 1 || drow.IsNull( "LastFullBackup" )){
					return false;
				
				}
			}
			return true;
		}

		// 设置子树的选中状态
		private void SetChildren(TreeListNode node, bool bTrue)
		{
			// When selecting, m counts children CanChoose rejects; they keep their mark and decide
			// the parent's state. Example: four databases with one rejected give PART_INCLUDE, all
			// four rejected give UnChoose. When clearing, m stays 0, so a node with children goes
			// to UnChoose and one without children to INCLUDE.
			int m = 0;//被考察的数据库若不能备份的话一定不会成为部分选中状态，在将所有TreeListNode
			// 设置为选中状态的处理上，在处理那些能够备份的数据库的前提下，还考察哪些
			// 不能备份，从而造成父节点处于部分选中状态，在这个函数中可以避免这种情况
			// 而不必降低函数本身的处理功能
			for(int i = 0; i < node.Nodes.Count; i ++)
			{
				if(bTrue && !CanChoose(node.Nodes[i]))
				{
					m ++;
				}
				else if(bTrue)
				{
					node.Nodes[i].ImageIndex = node.Nodes[i].SelectImageIndex = (int)TreeImageIndex.INCLUDE;
				}
				else
				{
					UnChoose(node.Nodes[i]);
				}
			}
			if(bTrue && m == 0 || !bTrue && node.Nodes.Count == m)//一个也没搜到，所有的的都选中（没 m）
			{
				node.ImageIndex = node.SelectImageIndex = (int)TreeImageIndex.INCLUDE;
			}
			else if(bTrue && node.Nodes.Count == m || !bTrue && m == 0)//都搜到了都没选中
			{
				UnChoose(node);
			}
			else
			{
				node.ImageIndex = node.SelectImageIndex = (int)TreeImageIndex.PART_INCLUDE;
			}
		}

		// 由子节点的状态决定父节点的状态
		private void ParentNoticed(TreeListNode p)
		{
			// Recomputes p from its children and recurses up to the root. Any PART_INCLUDE child
			// makes p partial; otherwise all INCLUDE gives INCLUDE, none gives UnChoose, and a mix
			// gives partial. DISABLE children count as not included, and a node without children
			// becomes INCLUDE because 0 equals 0.
			if(p == null)
			{
				return;
			}
			int m = 0;
			bool bPart = false;
			for(int i = 0; i < p.Nodes.Count; i ++)
			{
				if(p.Nodes[i].ImageIndex == (int)TreeImageIndex.PART_INCLUDE)
				{
					p.ImageIndex = p.SelectImageIndex = (int)TreeImageIndex.PART_INCLUDE;
					bPart = true;//一旦有部分选中的，父节点肯定部分选中
					break;
				}
				else if(p.Nodes[i].ImageIndex == (int)TreeImageIndex.INCLUDE)
				{
					m ++;
				}
			}
			//没有一个部分选中的
			if(!bPart)
			{
				if(m == p.Nodes.Count)//都选中
				{
					p.ImageIndex = p.SelectImageIndex = (int)TreeImageIndex.INCLUDE;
				}
				else if(m == 0)//都不选中
				{
					UnChoose(p);
				}
				else
				{
					p.ImageIndex = p.SelectImageIndex = (int)TreeImageIndex.PART_INCLUDE;
				}
			}
			if(p.ParentNode != null)
				ParentNoticed(p.ParentNode);
		}

		// 更新节点的描述
		private void UpdateNodeDesc(TreeListNode p)
		{
			// Writes 'selected/total' into column 1. The All node (level 0) sums its children's
			// text, so '2/5' and '1/3' give '3/8'; other nodes count visible children, with
			// selected meaning INCLUDE in include mode and EMPTY in exclude mode.
			if(p.Nodes == null)
			{
				return;
			}
			int	iAll = 0;
			int	iSel = 0;
			if(p.Level == 0)
			{
				string[] strTemp;
				foreach(TreeListNode node in p.Nodes)
				{
					// 避免出现空项数出现异常
					if( node[1] != null && (string)node[1] != "" ){
						strTemp = ((string)(node[1])).Split(new char[]{'/'},2);
						iAll += Convert.ToInt32(strTemp[1]);
						iSel += Convert.ToInt32(strTemp[0]);
					}
				}
			}
			else
			{
				//计数
				foreach(TreeListNode node in p.Nodes)
				{
					if(node.Visible)
					{
						if(((cbDB.SelectedIndex == 0) && node.ImageIndex == (int)TreeImageIndex.INCLUDE) || 
							((cbDB.SelectedIndex == 1) && node.ImageIndex == (int)TreeImageIndex.EMPTY))
						{
							iSel ++;
						}
						iAll ++;
					}
				}
			}
			p[1] = iSel + "/" + iAll;
		}

		// 设置树的不能备份节点图标（灰色对勾）
		private void DisabledCannotBackupNode()
		{
			// Marks every rejected database DISABLE whatever its mark was, so a rejected INCLUDE
			// is overwritten; parents are not recomputed here.
			TreeListNode all = treeViewDB.Nodes[0];
			for(int i = 0; i < 2; i ++)
			{
				TreeListNode parent = all.Nodes[i];
				foreach(TreeListNode node in parent.Nodes)
				{
					if(!CanChoose(node))
					{
						node.SelectImageIndex = node.ImageIndex = (int)TreeImageIndex.DISABLE;
					}
				}
			}
		}

		// 去除树的不能备份节点图标（灰色对勾）
		private void EnabledCannotBackupNode()
		{
			// Turns every DISABLE database back to EMPTY so the next DisabledCannotBackupNode pass
			// marks only what the current type rejects.
			TreeListNode all = treeViewDB.Nodes[0];
			for(int i = 0; i < 2; i ++)
			{
				TreeListNode parent = all.Nodes[i];
				foreach(TreeListNode node in parent.Nodes)
				{
					if(node.ImageIndex == (int)TreeImageIndex.DISABLE)
					{
						node.SelectImageIndex = node.ImageIndex = (int)TreeImageIndex.EMPTY;
					}
				}
			}
		}

		// 判断一个节点是否未被选中
		private bool IsNotChoosed(TreeListNode node)
		{
			// DISABLE counts as unselected; treeViewDB_MouseUp checks CanChoose first, so a grey
			// database is never toggled on.
			return (node.ImageIndex == (int)TreeImageIndex.EMPTY || node.ImageIndex == (int)TreeImageIndex.DISABLE);
		}

		// 判断一个节点是否被选中：选中时为1，不选中时为0或3
		private bool IsChoosed(TreeListNode node)
		{
			return node.ImageIndex == (int)TreeImageIndex.INCLUDE;
		}

		// 取消选择一个节点，不能备份的数据库节点显示为灰色对勾
		private void UnChoose(TreeListNode n)
		{
			// Rejected databases get the grey DISABLE mark instead of EMPTY, so clearing keeps
			// them visibly unavailable; group and All nodes always go to EMPTY.
			if(n.Level == 2 && !CanChoose(n))
			{
				n.SelectImageIndex = n.ImageIndex = (int)TreeImageIndex.DISABLE;
			}
			else
			{
				n.SelectImageIndex = n.ImageIndex = (int)TreeImageIndex.EMPTY;
			}
		}
	}
}
