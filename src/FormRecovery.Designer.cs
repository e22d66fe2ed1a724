namespace SQLSrvGUI
{
	partial class FormRecovery
	{
		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.panelTop = new System.Windows.Forms.Panel();
			this.lblDesc2 = new System.Windows.Forms.Label();
			this.lblDesc = new System.Windows.Forms.Label();
			this.btnBack = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.btnFinish = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.tabControl = new System.Windows.Forms.TabControl();
			this.p1 = new System.Windows.Forms.TabPage();
			this.label1 = new System.Windows.Forms.Label();
			this.lblLine = new System.Windows.Forms.Label();
			this.cbChooseFrom = new System.Windows.Forms.ComboBox();
			this.panelBrowseType = new System.Windows.Forms.Panel();
			this.tabControlBrowseType = new System.Windows.Forms.TabControl();
			this.pp1 = new System.Windows.Forms.TabPage();
			this.label2 = new System.Windows.Forms.Label();
			this.cbSqlServ = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.cbDatabase = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.gridControlBKHistory = new DevExpress.XtraGrid.GridControl();
			this.gridViewHistory = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.gridColumnRestore = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumnTime = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumnType = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.pp2 = new System.Windows.Forms.TabPage();
			this.label5 = new System.Windows.Forms.Label();
			this.cbSqlServ2 = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.panelFileList2 = new System.Windows.Forms.Panel();
			this.gridControlFileList2 = new DevExpress.XtraGrid.GridControl();
			this.gridViewFileList2 = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumn4 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumn5 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumn6 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumn7 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumn8 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumn9 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnRemAll = new System.Windows.Forms.Button();
			this.panelDecrypt2 = new System.Windows.Forms.Panel();
			this.label15 = new System.Windows.Forms.Label();
			this.textBoxDecrypt2 = new System.Windows.Forms.TextBox();
			this.btnDecrypt2 = new System.Windows.Forms.Button();
			this.panelError = new System.Windows.Forms.Panel();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.label8 = new System.Windows.Forms.Label();
			this.panelWarning2 = new System.Windows.Forms.Panel();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.label18 = new System.Windows.Forms.Label();
			this.dataSetFileList = new System.Data.DataSet();
			this.dataTableFileList2 = new System.Data.DataTable();
			this.dataColumn1 = new System.Data.DataColumn();
			this.dataColumn2 = new System.Data.DataColumn();
			this.dataColumn3 = new System.Data.DataColumn();
			this.dataColumn4 = new System.Data.DataColumn();
			this.dataColumn5 = new System.Data.DataColumn();
			this.dataColumn6 = new System.Data.DataColumn();
			this.dataColumn7 = new System.Data.DataColumn();
			this.dataColumn8 = new System.Data.DataColumn();
			this.dataColumn9 = new System.Data.DataColumn();
			this.dataColumn10 = new System.Data.DataColumn();
			this.dataColumn11 = new System.Data.DataColumn();
			this.p2 = new System.Windows.Forms.TabPage();
			this.label7 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.labelInstanceName = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.labelDbName = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.labelrestorePoint = new System.Windows.Forms.Label();
			this.label16 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.panelFileList = new System.Windows.Forms.Panel();
			this.gridControlFileList = new DevExpress.XtraGrid.GridControl();
			this.gridViewFileList = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.gridColumnRestore2 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumnEncrypt = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumnTime2 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumnType2 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumnFileName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumnID = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumnFirstLSN = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumnLastLSN = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumnCkptLSN = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridColumnbkLSN = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryItemCheckEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.panelWarning = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label13 = new System.Windows.Forms.Label();
			this.panelDecrypt = new System.Windows.Forms.Panel();
			this.label19 = new System.Windows.Forms.Label();
			this.textBoxDecrypt = new System.Windows.Forms.TextBox();
			this.btnDecrypt = new System.Windows.Forms.Button();
			this.p3 = new System.Windows.Forms.TabPage();
			this.label21 = new System.Windows.Forms.Label();
			this.treeListFileGroup = new DevExpress.XtraTreeList.TreeList();
			this.treeListColumn3 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.treeListColumn4 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.p4 = new System.Windows.Forms.TabPage();
			this.label23 = new System.Windows.Forms.Label();
			this.label25 = new System.Windows.Forms.Label();
			this.label28 = new System.Windows.Forms.Label();
			this.labelInstanceName2 = new System.Windows.Forms.Label();
			this.rdBtnOverWrite = new System.Windows.Forms.RadioButton();
			this.label26 = new System.Windows.Forms.Label();
			this.cbDBToOW = new System.Windows.Forms.ComboBox();
			this.rdBtnNewDB = new System.Windows.Forms.RadioButton();
			this.label27 = new System.Windows.Forms.Label();
			this.textBoxNewDB = new System.Windows.Forms.TextBox();
			this.label30 = new System.Windows.Forms.Label();
			this.label31 = new System.Windows.Forms.Label();
			this.treeListFile = new DevExpress.XtraTreeList.TreeList();
			this.treeListColumnFileName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.treeListColumnRestoreAs = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.repositoryItemButtonEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
			this.p5 = new System.Windows.Forms.TabPage();
			this.label32 = new System.Windows.Forms.Label();
			this.label33 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.rdBtnBkupLog = new System.Windows.Forms.RadioButton();
			this.btnBackup = new System.Windows.Forms.Button();
			this.label24 = new System.Windows.Forms.Label();
			this.rdBtnDiscardLog = new System.Windows.Forms.RadioButton();
			this.label34 = new System.Windows.Forms.Label();
			this.p6 = new System.Windows.Forms.TabPage();
			this.label35 = new System.Windows.Forms.Label();
			this.label37 = new System.Windows.Forms.Label();
			this.rbWithRecv = new System.Windows.Forms.RadioButton();
			this.rbWithNoRecv = new System.Windows.Forms.RadioButton();
			this.rbStandby = new System.Windows.Forms.RadioButton();
			this.label36 = new System.Windows.Forms.Label();
			this.bteUndoFile = new DevExpress.XtraEditors.ButtonEdit();
			this.label38 = new System.Windows.Forms.Label();
			this.label42 = new System.Windows.Forms.Label();
			this.checkBoxLog = new System.Windows.Forms.CheckBox();
			this.label39 = new System.Windows.Forms.Label();
			this.comboBoxLog = new System.Windows.Forms.ComboBox();
			this.panelTime = new System.Windows.Forms.Panel();
			this.label43 = new System.Windows.Forms.Label();
			this.lblFrom = new System.Windows.Forms.Label();
			this.label46 = new System.Windows.Forms.Label();
			this.lblTo = new System.Windows.Forms.Label();
			this.btnDec = new System.Windows.Forms.Button();
			this.trackBar = new System.Windows.Forms.TrackBar();
			this.btnInc = new System.Windows.Forms.Button();
			this.timePickerLog = new System.Windows.Forms.DateTimePicker();
			this.label22 = new System.Windows.Forms.Label();
			this.chkEmail = new System.Windows.Forms.CheckBox();
			this.label45 = new System.Windows.Forms.Label();
			this.txtEmailAddr = new System.Windows.Forms.TextBox();
			this.chkSendOnlyFail = new System.Windows.Forms.CheckBox();
			this.p7 = new System.Windows.Forms.TabPage();
			this.tabControlSummary = new System.Windows.Forms.TabControl();
			this.pageSummary = new System.Windows.Forms.TabPage();
			this.treeListSummary = new DevExpress.XtraTreeList.TreeList();
			this.treeListColumn5 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.treeListColumn6 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.pageScript = new System.Windows.Forms.TabPage();
			this.label29 = new System.Windows.Forms.Label();
			this.comboBoxScriptType = new System.Windows.Forms.ComboBox();
			this.textBoxScript = new System.Windows.Forms.TextBox();
			this.tabSumm = new System.Windows.Forms.TabPage();
			this.richTxtSummary = new System.Windows.Forms.RichTextBox();
			this.tabScript = new System.Windows.Forms.TabPage();
			this.cbScriptType = new System.Windows.Forms.ComboBox();
			this.panelTop.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.p1.SuspendLayout();
			this.panelBrowseType.SuspendLayout();
			this.tabControlBrowseType.SuspendLayout();
			this.pp1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControlBKHistory)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewHistory)).BeginInit();
			this.pp2.SuspendLayout();
			this.panelFileList2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControlFileList2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewFileList2)).BeginInit();
			this.panelDecrypt2.SuspendLayout();
			this.panelError.SuspendLayout();
			this.panelWarning2.SuspendLayout();
			this.p2.SuspendLayout();
			this.panelFileList.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControlFileList)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewFileList)).BeginInit();
			this.panelWarning.SuspendLayout();
			this.panelDecrypt.SuspendLayout();
			this.p3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.treeListFileGroup)).BeginInit();
			this.p4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.treeListFile)).BeginInit();
			this.p5.SuspendLayout();
			this.p6.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.bteUndoFile.Properties)).BeginInit();
			this.panelTime.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBar)).BeginInit();
			this.p7.SuspendLayout();
			this.tabControlSummary.SuspendLayout();
			this.pageSummary.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.treeListSummary)).BeginInit();
			this.pageScript.SuspendLayout();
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
			this.lblDesc2.Location = new System.Drawing.Point(132, 10);
			this.lblDesc2.Name = "lblDesc2";
			this.lblDesc2.Size = new System.Drawing.Size(490, 20);
			this.lblDesc2.TabIndex = 1;
			this.lblDesc2.Text = "选择要还原的备份集";
			// 
			// lblDesc
			// 
			this.lblDesc.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.lblDesc.Location = new System.Drawing.Point(10, 10);
			this.lblDesc.Name = "lblDesc";
			this.lblDesc.Size = new System.Drawing.Size(120, 20);
			this.lblDesc.TabIndex = 0;
			this.lblDesc.Text = "还原第一步:";
			// 
			// btnBack
			// 
			this.btnBack.Enabled = false;
			this.btnBack.Location = new System.Drawing.Point(272, 512);
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new System.Drawing.Size(75, 23);
			this.btnBack.TabIndex = 2;
			this.btnBack.Text = "<上一步(&B)";
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// btnNext
			// 
			this.btnNext.Location = new System.Drawing.Point(352, 512);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(75, 23);
			this.btnNext.TabIndex = 3;
			this.btnNext.Text = "下一步>(&N)";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// btnFinish
			// 
			this.btnFinish.Enabled = false;
			this.btnFinish.Location = new System.Drawing.Point(432, 512);
			this.btnFinish.Name = "btnFinish";
			this.btnFinish.Size = new System.Drawing.Size(75, 23);
			this.btnFinish.TabIndex = 4;
			this.btnFinish.Text = "完成(&F)";
			this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(512, 512);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "取消(&C)";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			FolderDialog.AddIcon(this.imageList, System.Drawing.Color.LightGray, "IconEmpty");
			FolderDialog.AddIcon(this.imageList, System.Drawing.Color.LimeGreen, "IconInclude");
			FolderDialog.AddIcon(this.imageList, System.Drawing.Color.Gold, "IconPartialInclude");
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.p1);
			this.tabControl.Controls.Add(this.p2);
			this.tabControl.Controls.Add(this.p3);
			this.tabControl.Controls.Add(this.p4);
			this.tabControl.Controls.Add(this.p5);
			this.tabControl.Controls.Add(this.p6);
			this.tabControl.Controls.Add(this.p7);
			this.tabControl.Location = new System.Drawing.Point(-2, 16);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(644, 480);
			this.tabControl.TabIndex = 1;
			this.tabControl.TabStop = false;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// p1
			// 
			this.p1.Controls.Add(this.label1);
			this.p1.Controls.Add(this.lblLine);
			this.p1.Controls.Add(this.cbChooseFrom);
			this.p1.Controls.Add(this.panelBrowseType);
			this.p1.Location = new System.Drawing.Point(4, 21);
			this.p1.Name = "p1";
			this.p1.Size = new System.Drawing.Size(636, 455);
			this.p1.TabIndex = 0;
			this.p1.Text = "p1";
			// 
			// label1
			// 
			this.label1.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "还原来源";
			// 
			// lblLine
			// 
			this.lblLine.BackColor = System.Drawing.SystemColors.ControlText;
			this.lblLine.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblLine.Location = new System.Drawing.Point(96, 24);
			this.lblLine.Name = "lblLine";
			this.lblLine.Size = new System.Drawing.Size(512, 1);
			this.lblLine.TabIndex = 1;
			this.lblLine.Text = "label2";
			// 
			// cbChooseFrom
			// 
			this.cbChooseFrom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbChooseFrom.Items.AddRange(new object[] {
															  "从备份历史中选择备份集",
															  "从备份文件(设备)中选择备份集"});
			this.cbChooseFrom.Location = new System.Drawing.Point(32, 40);
			this.cbChooseFrom.Name = "cbChooseFrom";
			this.cbChooseFrom.Size = new System.Drawing.Size(272, 20);
			this.cbChooseFrom.TabIndex = 2;
			this.cbChooseFrom.SelectedIndexChanged += new System.EventHandler(this.cbChooseFrom_SelectedIndexChanged);
			// 
			// panelBrowseType
			// 
			this.panelBrowseType.Controls.Add(this.tabControlBrowseType);
			this.panelBrowseType.Location = new System.Drawing.Point(16, 68);
			this.panelBrowseType.Name = "panelBrowseType";
			this.panelBrowseType.Size = new System.Drawing.Size(604, 380);
			this.panelBrowseType.TabIndex = 3;
			// 
			// tabControlBrowseType
			// 
			this.tabControlBrowseType.Controls.Add(this.pp1);
			this.tabControlBrowseType.Controls.Add(this.pp2);
			this.tabControlBrowseType.Location = new System.Drawing.Point(-4, -24);
			this.tabControlBrowseType.Name = "tabControlBrowseType";
			this.tabControlBrowseType.SelectedIndex = 0;
			this.tabControlBrowseType.Size = new System.Drawing.Size(612, 408);
			this.tabControlBrowseType.TabIndex = 0;
			this.tabControlBrowseType.TabStop = false;
			// 
			// pp1
			// 
			this.pp1.Controls.Add(this.label2);
			this.pp1.Controls.Add(this.cbSqlServ);
			this.pp1.Controls.Add(this.label3);
			this.pp1.Controls.Add(this.cbDatabase);
			this.pp1.Controls.Add(this.label4);
			this.pp1.Controls.Add(this.gridControlBKHistory);
			this.pp1.Location = new System.Drawing.Point(4, 21);
			this.pp1.Name = "pp1";
			this.pp1.Size = new System.Drawing.Size(604, 383);
			this.pp1.TabIndex = 0;
			this.pp1.Text = "备份历史";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 20);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(104, 16);
			this.label2.TabIndex = 0;
			this.label2.Text = "SQL Server(&S)：";
			// 
			// cbSqlServ
			// 
			this.cbSqlServ.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSqlServ.Location = new System.Drawing.Point(128, 16);
			this.cbSqlServ.Name = "cbSqlServ";
			this.cbSqlServ.Size = new System.Drawing.Size(272, 20);
			this.cbSqlServ.TabIndex = 1;
			this.cbSqlServ.SelectedIndexChanged += new System.EventHandler(this.cbSqlServ_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 48);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(104, 16);
			this.label3.TabIndex = 2;
			this.label3.Text = "数据库(&D)：";
			// 
			// cbDatabase
			// 
			this.cbDatabase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDatabase.Location = new System.Drawing.Point(128, 44);
			this.cbDatabase.Name = "cbDatabase";
			this.cbDatabase.Size = new System.Drawing.Size(272, 20);
			this.cbDatabase.TabIndex = 3;
			this.cbDatabase.SelectedIndexChanged += new System.EventHandler(this.cbDatabase_SelectedIndexChanged);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 80);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(272, 16);
			this.label4.TabIndex = 4;
			this.label4.Text = "备份历史(&H)：请单击要还原到的备份";
			// 
			// gridControlBKHistory
			// 
			this.gridControlBKHistory.Location = new System.Drawing.Point(16, 100);
			this.gridControlBKHistory.MainView = this.gridViewHistory;
			this.gridControlBKHistory.Name = "gridControlBKHistory";
			this.gridControlBKHistory.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
																														this.repositoryItemCheckEdit1});
			this.gridControlBKHistory.Size = new System.Drawing.Size(572, 268);
			this.gridControlBKHistory.TabIndex = 5;
			this.gridControlBKHistory.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
																												this.gridViewHistory});
			// 
			// gridViewHistory
			// 
			this.gridViewHistory.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
																								   this.gridColumnRestore,
																								   this.gridColumnTime,
																								   this.gridColumnType});
			this.gridViewHistory.GridControl = this.gridControlBKHistory;
			this.gridViewHistory.Click += new System.EventHandler(this.gridViewHistory_Click);
			// 
			// gridColumnRestore
			// 
			this.gridColumnRestore.Caption = "还原";
			this.gridColumnRestore.ColumnEdit = this.repositoryItemCheckEdit1;
			this.gridColumnRestore.FieldName = "restore";
			this.gridColumnRestore.OptionsColumn.AllowEdit = false;
			this.gridColumnRestore.Visible = true;
			this.gridColumnRestore.VisibleIndex = 0;
			this.gridColumnRestore.Width = 48;
			// 
			// gridColumnTime
			// 
			this.gridColumnTime.Caption = "备份时间";
			this.gridColumnTime.FieldName = "backup_start";
			this.gridColumnTime.OptionsColumn.AllowEdit = false;
			this.gridColumnTime.Visible = true;
			this.gridColumnTime.VisibleIndex = 1;
			this.gridColumnTime.Width = 200;
			// 
			// gridColumnType
			// 
			this.gridColumnType.Caption = "类型";
			this.gridColumnType.FieldName = "type";
			this.gridColumnType.OptionsColumn.AllowEdit = false;
			this.gridColumnType.Visible = true;
			this.gridColumnType.VisibleIndex = 2;
			this.gridColumnType.Width = 160;
			// 
			// pp2
			// 
			this.pp2.Controls.Add(this.label5);
			this.pp2.Controls.Add(this.cbSqlServ2);
			this.pp2.Controls.Add(this.label6);
			this.pp2.Controls.Add(this.panelFileList2);
			this.pp2.Controls.Add(this.btnAdd);
			this.pp2.Controls.Add(this.btnRemove);
			this.pp2.Controls.Add(this.btnRemAll);
			this.pp2.Controls.Add(this.panelDecrypt2);
			this.pp2.Controls.Add(this.panelError);
			this.pp2.Controls.Add(this.panelWarning2);
			this.pp2.Location = new System.Drawing.Point(4, 21);
			this.pp2.Name = "pp2";
			this.pp2.Size = new System.Drawing.Size(604, 383);
			this.pp2.TabIndex = 1;
			this.pp2.Text = "备份文件";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(16, 20);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(104, 16);
			this.label5.TabIndex = 0;
			this.label5.Text = "SQL Server(&S)：";
			// 
			// cbSqlServ2
			// 
			this.cbSqlServ2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSqlServ2.Location = new System.Drawing.Point(128, 16);
			this.cbSqlServ2.Name = "cbSqlServ2";
			this.cbSqlServ2.Size = new System.Drawing.Size(272, 20);
			this.cbSqlServ2.TabIndex = 1;
			this.cbSqlServ2.SelectedIndexChanged += new System.EventHandler(this.cbSqlServ2_SelectedIndexChanged);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(16, 48);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(272, 16);
			this.label6.TabIndex = 2;
			this.label6.Text = "备份文件(&F)：服务器上要还原的备份文件";
			// 
			// panelFileList2
			// 
			this.panelFileList2.Controls.Add(this.gridControlFileList2);
			this.panelFileList2.Location = new System.Drawing.Point(16, 68);
			this.panelFileList2.Name = "panelFileList2";
			this.panelFileList2.Size = new System.Drawing.Size(480, 200);
			this.panelFileList2.TabIndex = 3;
			// 
			// gridControlFileList2
			// 
			this.gridControlFileList2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridControlFileList2.Location = new System.Drawing.Point(0, 0);
			this.gridControlFileList2.MainView = this.gridViewFileList2;
			this.gridControlFileList2.DataSource = this.dataTableFileList2;
			this.gridControlFileList2.Name = "gridControlFileList2";
			this.gridControlFileList2.Size = new System.Drawing.Size(480, 200);
			this.gridControlFileList2.TabIndex = 0;
			this.gridControlFileList2.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
																												this.gridViewFileList2});
			// 
			// gridViewFileList2
			// 
			this.gridViewFileList2.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
																									 this.gridColumn2,
																									 this.gridColumn3,
																									 this.gridColumn4,
																									 this.gridColumn5,
																									 this.gridColumn6,
																									 this.gridColumn7,
																									 this.gridColumn8,
																									 this.gridColumn9});
			this.gridViewFileList2.GridControl = this.gridControlFileList2;
			this.gridViewFileList2.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.gridViewFileList_CustomDrawCell);
			this.gridViewFileList2.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridViewFileList2_FocusedRowChanged);
			this.gridViewFileList2.DataManagerReset += new System.EventHandler(this.gridViewFileList2_DataManagerReset);
			// 
			// gridColumn2
			// 
			this.gridColumn2.Caption = "加密";
			this.gridColumn2.ColumnEdit = this.repositoryItemCheckEdit2;
			this.gridColumn2.FieldName = "encrypted";
			this.gridColumn2.OptionsColumn.AllowEdit = false;
			this.gridColumn2.Visible = true;
			this.gridColumn2.VisibleIndex = 0;
			this.gridColumn2.Width = 40;
			// 
			// gridColumn3
			// 
			this.gridColumn3.Caption = "备份时间";
			this.gridColumn3.FieldName = "backup_start";
			this.gridColumn3.OptionsColumn.AllowEdit = false;
			this.gridColumn3.Visible = true;
			this.gridColumn3.VisibleIndex = 1;
			this.gridColumn3.Width = 136;
			// 
			// gridColumn4
			// 
			this.gridColumn4.Caption = "类型";
			this.gridColumn4.FieldName = "type";
			this.gridColumn4.OptionsColumn.AllowEdit = false;
			this.gridColumn4.Visible = true;
			this.gridColumn4.VisibleIndex = 2;
			this.gridColumn4.Width = 76;
			// 
			// gridColumn5
			// 
			this.gridColumn5.Caption = "数据库";
			this.gridColumn5.FieldName = "database_name";
			this.gridColumn5.OptionsColumn.AllowEdit = false;
			this.gridColumn5.Visible = true;
			this.gridColumn5.VisibleIndex = 3;
			this.gridColumn5.Width = 72;
			// 
			// gridColumn6
			// 
			this.gridColumn6.Caption = "文件名";
			this.gridColumn6.FieldName = "filename";
			this.gridColumn6.OptionsColumn.AllowEdit = false;
			this.gridColumn6.Visible = true;
			this.gridColumn6.VisibleIndex = 4;
			this.gridColumn6.Width = 152;
			// 
			// gridColumn7
			// 
			this.gridColumn7.Caption = "起始LSN";
			this.gridColumn7.FieldName = "first_lsn";
			this.gridColumn7.OptionsColumn.AllowEdit = false;
			this.gridColumn7.Visible = false;
			this.gridColumn7.Width = 120;
			// 
			// gridColumn8
			// 
			this.gridColumn8.Caption = "结束LSN";
			this.gridColumn8.FieldName = "last_lsn";
			this.gridColumn8.OptionsColumn.AllowEdit = false;
			this.gridColumn8.Visible = false;
			this.gridColumn8.Width = 120;
			// 
			// gridColumn9
			// 
			this.gridColumn9.Caption = "检查点LSN";
			this.gridColumn9.FieldName = "checkpoint_lsn";
			this.gridColumn9.OptionsColumn.AllowEdit = false;
			this.gridColumn9.Visible = false;
			this.gridColumn9.Width = 120;
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(508, 68);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(80, 23);
			this.btnAdd.TabIndex = 4;
			this.btnAdd.Text = "添加(&A)...";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Enabled = false;
			this.btnRemove.Location = new System.Drawing.Point(508, 98);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(80, 23);
			this.btnRemove.TabIndex = 5;
			this.btnRemove.Text = "移除(&R)";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnRemAll
			// 
			this.btnRemAll.Enabled = false;
			this.btnRemAll.Location = new System.Drawing.Point(508, 128);
			this.btnRemAll.Name = "btnRemAll";
			this.btnRemAll.Size = new System.Drawing.Size(80, 23);
			this.btnRemAll.TabIndex = 6;
			this.btnRemAll.Text = "全部移除(&L)";
			this.btnRemAll.Click += new System.EventHandler(this.btnRemAll_Click);
			// 
			// panelDecrypt2
			// 
			this.panelDecrypt2.Controls.Add(this.label15);
			this.panelDecrypt2.Controls.Add(this.textBoxDecrypt2);
			this.panelDecrypt2.Controls.Add(this.btnDecrypt2);
			this.panelDecrypt2.Enabled = false;
			this.panelDecrypt2.Location = new System.Drawing.Point(16, 276);
			this.panelDecrypt2.Name = "panelDecrypt2";
			this.panelDecrypt2.Size = new System.Drawing.Size(480, 28);
			this.panelDecrypt2.TabIndex = 7;
			// 
			// label15
			// 
			this.label15.Location = new System.Drawing.Point(0, 6);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(72, 16);
			this.label15.TabIndex = 0;
			this.label15.Text = "密码(&P)：";
			// 
			// textBoxDecrypt2
			// 
			this.textBoxDecrypt2.Location = new System.Drawing.Point(76, 2);
			this.textBoxDecrypt2.Name = "textBoxDecrypt2";
			this.textBoxDecrypt2.PasswordChar = '*';
			this.textBoxDecrypt2.Size = new System.Drawing.Size(200, 21);
			this.textBoxDecrypt2.TabIndex = 1;
			this.toolTip.SetToolTip(this.textBoxDecrypt2, "输入选中的加密备份文件的密码");
			this.textBoxDecrypt2.TextChanged += new System.EventHandler(this.textBoxDecrypt2_TextChanged);
			this.textBoxDecrypt2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxDecrypt2_KeyPress);
			// 
			// btnDecrypt2
			// 
			this.btnDecrypt2.Enabled = false;
			this.btnDecrypt2.Location = new System.Drawing.Point(284, 1);
			this.btnDecrypt2.Name = "btnDecrypt2";
			this.btnDecrypt2.Size = new System.Drawing.Size(75, 23);
			this.btnDecrypt2.TabIndex = 2;
			this.btnDecrypt2.Text = "解密(&E)";
			this.btnDecrypt2.Click += new System.EventHandler(this.btnDecrypt2_Click);
			// 
			// panelError
			// 
			this.panelError.Controls.Add(this.pictureBox2);
			this.panelError.Controls.Add(this.label8);
			this.panelError.Location = new System.Drawing.Point(16, 312);
			this.panelError.Name = "panelError";
			this.panelError.Size = new System.Drawing.Size(572, 40);
			this.panelError.TabIndex = 8;
			this.panelError.Visible = false;
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = System.Drawing.SystemIcons.Error.ToBitmap();
			this.pictureBox2.Location = new System.Drawing.Point(0, 4);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(32, 32);
			this.pictureBox2.TabIndex = 0;
			this.pictureBox2.TabStop = false;
			// 
			// label8
			// 
			this.label8.ForeColor = System.Drawing.Color.Red;
			this.label8.Location = new System.Drawing.Point(40, 4);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(532, 32);
			this.label8.TabIndex = 1;
			this.label8.Text = "备份文件之间不一致！";
			// 
			// panelWarning2
			// 
			this.panelWarning2.Controls.Add(this.pictureBox3);
			this.panelWarning2.Controls.Add(this.label18);
			this.panelWarning2.Location = new System.Drawing.Point(16, 312);
			this.panelWarning2.Name = "panelWarning2";
			this.panelWarning2.Size = new System.Drawing.Size(572, 40);
			this.panelWarning2.TabIndex = 9;
			this.panelWarning2.Visible = false;
			// 
			// pictureBox3
			// 
			this.pictureBox3.Image = System.Drawing.SystemIcons.Warning.ToBitmap();
			this.pictureBox3.Location = new System.Drawing.Point(0, 4);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new System.Drawing.Size(32, 32);
			this.pictureBox3.TabIndex = 0;
			this.pictureBox3.TabStop = false;
			// 
			// label18
			// 
			this.label18.Location = new System.Drawing.Point(40, 4);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(532, 32);
			this.label18.TabIndex = 1;
			this.label18.Text = "备份文件可能不连续！";
			// 
			// dataSetFileList
			// 
			this.dataSetFileList.DataSetName = "DataSetFileList";
			this.dataSetFileList.Tables.AddRange(new System.Data.DataTable[] {
																				 this.dataTableFileList2});
			// 
			// dataTableFileList2
			// 
			this.dataTableFileList2.Columns.AddRange(new System.Data.DataColumn[] {
																					  this.dataColumn1,
																					  this.dataColumn2,
																					  this.dataColumn3,
																					  this.dataColumn4,
																					  this.dataColumn5,
																					  this.dataColumn6,
																					  this.dataColumn7,
																					  this.dataColumn8,
																					  this.dataColumn9,
																					  this.dataColumn10,
																					  this.dataColumn11});
			this.dataTableFileList2.TableName = "FileList";
			// 
			// dataColumn1
			// 
			this.dataColumn1.ColumnName = "encrypted";
			this.dataColumn1.DataType = typeof(bool);
			this.dataColumn1.DefaultValue = false;
			// 
			// dataColumn2
			// 
			this.dataColumn2.ColumnName = "backup_start";
			this.dataColumn2.DataType = typeof(System.DateTime);
			// 
			// dataColumn3
			// 
			this.dataColumn3.ColumnName = "type";
			this.dataColumn3.DataType = typeof(string);
			// 
			// dataColumn4
			// 
			this.dataColumn4.ColumnName = "filename";
			this.dataColumn4.DataType = typeof(string);
			// 
			// dataColumn5
			// 
			this.dataColumn5.ColumnName = "first_lsn";
			this.dataColumn5.DataType = typeof(string);
			// 
			// dataColumn6
			// 
			this.dataColumn6.ColumnName = "last_lsn";
			this.dataColumn6.DataType = typeof(string);
			// 
			// dataColumn7
			// 
			this.dataColumn7.ColumnName = "checkpoint_lsn";
			this.dataColumn7.DataType = typeof(string);
			// 
			// dataColumn8
			// 
			this.dataColumn8.ColumnName = "database_backup_lsn";
			this.dataColumn8.DataType = typeof(string);
			// 
			// dataColumn9
			// 
			this.dataColumn9.ColumnName = "database_name";
			this.dataColumn9.DataType = typeof(string);
			// 
			// dataColumn10
			// 
			this.dataColumn10.ColumnName = "restore";
			this.dataColumn10.DataType = typeof(bool);
			this.dataColumn10.DefaultValue = true;
			// 
			// dataColumn11
			// 
			this.dataColumn11.ColumnName = "passwd";
			this.dataColumn11.DataType = typeof(string);
			// 
			// p2
			// 
			this.p2.Controls.Add(this.label7);
			this.p2.Controls.Add(this.label9);
			this.p2.Controls.Add(this.label10);
			this.p2.Controls.Add(this.labelInstanceName);
			this.p2.Controls.Add(this.label11);
			this.p2.Controls.Add(this.labelDbName);
			this.p2.Controls.Add(this.label12);
			this.p2.Controls.Add(this.labelrestorePoint);
			this.p2.Controls.Add(this.label16);
			this.p2.Controls.Add(this.label17);
			this.p2.Controls.Add(this.panelFileList);
			this.p2.Controls.Add(this.panelWarning);
			this.p2.Controls.Add(this.panelDecrypt);
			this.p2.Location = new System.Drawing.Point(4, 21);
			this.p2.Name = "p2";
			this.p2.Size = new System.Drawing.Size(636, 455);
			this.p2.TabIndex = 1;
			this.p2.Text = "p2";
			// 
			// label7
			// 
			this.label7.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label7.Location = new System.Drawing.Point(16, 16);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(72, 23);
			this.label7.TabIndex = 0;
			this.label7.Text = "备份集";
			// 
			// label9
			// 
			this.label9.BackColor = System.Drawing.SystemColors.ControlText;
			this.label9.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label9.Location = new System.Drawing.Point(96, 24);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(512, 1);
			this.label9.TabIndex = 1;
			this.label9.Text = "label2";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(32, 44);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(96, 16);
			this.label10.TabIndex = 2;
			this.label10.Text = "SQL Server：";
			// 
			// labelInstanceName
			// 
			this.labelInstanceName.Location = new System.Drawing.Point(128, 44);
			this.labelInstanceName.Name = "labelInstanceName";
			this.labelInstanceName.Size = new System.Drawing.Size(480, 16);
			this.labelInstanceName.TabIndex = 3;
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(32, 64);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(96, 16);
			this.label11.TabIndex = 4;
			this.label11.Text = "数据库：";
			// 
			// labelDbName
			// 
			this.labelDbName.Location = new System.Drawing.Point(128, 64);
			this.labelDbName.Name = "labelDbName";
			this.labelDbName.Size = new System.Drawing.Size(480, 16);
			this.labelDbName.TabIndex = 5;
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(32, 84);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(96, 16);
			this.label12.TabIndex = 6;
			this.label12.Text = "还原点：";
			// 
			// labelrestorePoint
			// 
			this.labelrestorePoint.Location = new System.Drawing.Point(128, 84);
			this.labelrestorePoint.Name = "labelrestorePoint";
			this.labelrestorePoint.Size = new System.Drawing.Size(480, 16);
			this.labelrestorePoint.TabIndex = 7;
			// 
			// label16
			// 
			this.label16.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label16.Location = new System.Drawing.Point(16, 112);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(96, 23);
			this.label16.TabIndex = 8;
			this.label16.Text = "需要的备份文件";
			// 
			// label17
			// 
			this.label17.BackColor = System.Drawing.SystemColors.ControlText;
			this.label17.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label17.Location = new System.Drawing.Point(112, 120);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(496, 1);
			this.label17.TabIndex = 9;
			this.label17.Text = "label2";
			// 
			// panelFileList
			// 
			this.panelFileList.Controls.Add(this.gridControlFileList);
			this.panelFileList.Location = new System.Drawing.Point(32, 136);
			this.panelFileList.Name = "panelFileList";
			this.panelFileList.Size = new System.Drawing.Size(576, 216);
			this.panelFileList.TabIndex = 10;
			// 
			// gridControlFileList
			// 
			this.gridControlFileList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridControlFileList.Location = new System.Drawing.Point(0, 0);
			this.gridControlFileList.MainView = this.gridViewFileList;
			this.gridControlFileList.Name = "gridControlFileList";
			this.gridControlFileList.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
																													   this.repositoryItemCheckEdit2});
			this.gridControlFileList.Size = new System.Drawing.Size(576, 216);
			this.gridControlFileList.TabIndex = 0;
			this.gridControlFileList.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
																											   this.gridViewFileList});
			this.gridControlFileList.DataSourceChanged += new System.EventHandler(this.gridControlFileList_DataSourceChanged);
			// 
			// gridViewFileList
			// 
			this.gridViewFileList.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
																									this.gridColumnRestore2,
																									this.gridColumnEncrypt,
																									this.gridColumnTime2,
																									this.gridColumnType2,
																									this.gridColumnFileName,
																									this.gridColumnID,
																									this.gridColumnFirstLSN,
																									this.gridColumnLastLSN,
																									this.gridColumnCkptLSN,
																									this.gridColumnbkLSN});
			this.gridViewFileList.GridControl = this.gridControlFileList;
			this.gridViewFileList.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridViewFileList_CellValueChanged);
			this.gridViewFileList.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.gridViewFileList_CustomDrawCell);
			this.gridViewFileList.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridViewFileList_FocusedRowChanged);
			this.gridViewFileList.DataManagerReset += new System.EventHandler(this.gridViewFileList_DataManagerReset);
			// 
			// gridColumnRestore2
			// 
			this.gridColumnRestore2.Caption = "还原";
			this.gridColumnRestore2.ColumnEdit = this.repositoryItemCheckEdit2;
			this.gridColumnRestore2.FieldName = "restore";
			this.gridColumnRestore2.OptionsColumn.AllowEdit = true;
			this.gridColumnRestore2.Visible = true;
			this.gridColumnRestore2.VisibleIndex = 0;
			this.gridColumnRestore2.Width = 40;
			// 
			// gridColumnEncrypt
			// 
			this.gridColumnEncrypt.Caption = "加密";
			this.gridColumnEncrypt.ColumnEdit = this.repositoryItemCheckEdit2;
			this.gridColumnEncrypt.FieldName = "encrypted";
			this.gridColumnEncrypt.OptionsColumn.AllowEdit = false;
			this.gridColumnEncrypt.Visible = true;
			this.gridColumnEncrypt.VisibleIndex = 1;
			this.gridColumnEncrypt.Width = 40;
			// 
			// gridColumnTime2
			// 
			this.gridColumnTime2.Caption = "备份时间";
			this.gridColumnTime2.FieldName = "backup_start";
			this.gridColumnTime2.OptionsColumn.AllowEdit = false;
			this.gridColumnTime2.Visible = true;
			this.gridColumnTime2.VisibleIndex = 2;
			this.gridColumnTime2.Width = 130;
			// 
			// gridColumnType2
			// 
			this.gridColumnType2.Caption = "类型";
			this.gridColumnType2.FieldName = "type";
			this.gridColumnType2.OptionsColumn.AllowEdit = false;
			this.gridColumnType2.Visible = true;
			this.gridColumnType2.VisibleIndex = 3;
			this.gridColumnType2.Width = 90;
			// 
			// gridColumnFileName
			// 
			this.gridColumnFileName.Caption = "文件名";
			this.gridColumnFileName.FieldName = "filename";
			this.gridColumnFileName.OptionsColumn.AllowEdit = false;
			this.gridColumnFileName.Visible = true;
			this.gridColumnFileName.VisibleIndex = 4;
			this.gridColumnFileName.Width = 272;
			// 
			// gridColumnID
			// 
			this.gridColumnID.Caption = "ID";
			this.gridColumnID.FieldName = "backup_id";
			this.gridColumnID.OptionsColumn.AllowEdit = false;
			this.gridColumnID.Visible = false;
			this.gridColumnID.Width = 40;
			// 
			// gridColumnFirstLSN
			// 
			this.gridColumnFirstLSN.Caption = "起始LSN";
			this.gridColumnFirstLSN.FieldName = "first_lsn";
			this.gridColumnFirstLSN.OptionsColumn.AllowEdit = false;
			this.gridColumnFirstLSN.Visible = false;
			this.gridColumnFirstLSN.Width = 120;
			// 
			// gridColumnLastLSN
			// 
			this.gridColumnLastLSN.Caption = "结束LSN";
			this.gridColumnLastLSN.FieldName = "last_lsn";
			this.gridColumnLastLSN.OptionsColumn.AllowEdit = false;
			this.gridColumnLastLSN.Visible = false;
			this.gridColumnLastLSN.Width = 120;
			// 
			// gridColumnCkptLSN
			// 
			this.gridColumnCkptLSN.Caption = "检查点LSN";
			this.gridColumnCkptLSN.FieldName = "checkpoint_lsn";
			this.gridColumnCkptLSN.OptionsColumn.AllowEdit = false;
			this.gridColumnCkptLSN.Visible = false;
			this.gridColumnCkptLSN.Width = 120;
			// 
			// gridColumnbkLSN
			// 
			this.gridColumnbkLSN.Caption = "数据库备份LSN";
			this.gridColumnbkLSN.FieldName = "database_backup_lsn";
			this.gridColumnbkLSN.OptionsColumn.AllowEdit = false;
			this.gridColumnbkLSN.Visible = false;
			this.gridColumnbkLSN.Width = 120;
			// 
			// panelWarning
			// 
			this.panelWarning.Controls.Add(this.pictureBox1);
			this.panelWarning.Controls.Add(this.label13);
			this.panelWarning.Location = new System.Drawing.Point(32, 358);
			this.panelWarning.Name = "panelWarning";
			this.panelWarning.Size = new System.Drawing.Size(576, 40);
			this.panelWarning.TabIndex = 11;
			this.panelWarning.Visible = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = System.Drawing.SystemIcons.Warning.ToBitmap();
			this.pictureBox1.Location = new System.Drawing.Point(0, 4);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(40, 4);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(536, 32);
			this.label13.TabIndex = 1;
			this.label13.Text = "如果所需的文件未被还原，可能导致本次还原失败！";
			// 
			// panelDecrypt
			// 
			this.panelDecrypt.Controls.Add(this.label19);
			this.panelDecrypt.Controls.Add(this.textBoxDecrypt);
			this.panelDecrypt.Controls.Add(this.btnDecrypt);
			this.panelDecrypt.Enabled = false;
			this.panelDecrypt.Location = new System.Drawing.Point(32, 408);
			this.panelDecrypt.Name = "panelDecrypt";
			this.panelDecrypt.Size = new System.Drawing.Size(576, 28);
			this.panelDecrypt.TabIndex = 12;
			// 
			// label19
			// 
			this.label19.Location = new System.Drawing.Point(0, 6);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(72, 16);
			this.label19.TabIndex = 0;
			this.label19.Text = "密码(&P)：";
			// 
			// textBoxDecrypt
			// 
			this.textBoxDecrypt.Location = new System.Drawing.Point(76, 2);
			this.textBoxDecrypt.Name = "textBoxDecrypt";
			this.textBoxDecrypt.PasswordChar = '*';
			this.textBoxDecrypt.Size = new System.Drawing.Size(200, 21);
			this.textBoxDecrypt.TabIndex = 1;
			this.toolTip.SetToolTip(this.textBoxDecrypt, "输入选中的加密备份文件的密码");
			this.textBoxDecrypt.TextChanged += new System.EventHandler(this.textBoxDecrypt_TextChanged);
			this.textBoxDecrypt.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxDecrypt_KeyPress);
			// 
			// btnDecrypt
			// 
			this.btnDecrypt.Enabled = false;
			this.btnDecrypt.Location = new System.Drawing.Point(284, 1);
			this.btnDecrypt.Name = "btnDecrypt";
			this.btnDecrypt.Size = new System.Drawing.Size(75, 23);
			this.btnDecrypt.TabIndex = 2;
			this.btnDecrypt.Text = "解密(&E)";
			this.btnDecrypt.Click += new System.EventHandler(this.btnDecrypt_Click);
			// 
			// p3
			// 
			this.p3.Controls.Add(this.label21);
			this.p3.Controls.Add(this.treeListFileGroup);
			this.p3.Location = new System.Drawing.Point(4, 21);
			this.p3.Name = "p3";
			this.p3.Size = new System.Drawing.Size(636, 455);
			this.p3.TabIndex = 2;
			this.p3.Text = "p3";
			// 
			// label21
			// 
			this.label21.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label21.Location = new System.Drawing.Point(16, 16);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(592, 23);
			this.label21.TabIndex = 0;
			this.label21.Text = "文件组和文件（单击名称选择要还原的文件组或文件）";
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
			this.treeListFileGroup.TabIndex = 1;
			this.treeListFileGroup.CustomDrawNodeCell += new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(this.treeListFileGroup_CustomDrawNodeCell);
			this.treeListFileGroup.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeListFileGroup_MouseUp);
			// 
			// treeListColumn3
			// 
			this.treeListColumn3.Caption = "名称";
			this.treeListColumn3.FieldName = "名称";
			this.treeListColumn3.MinWidth = 43;
			this.treeListColumn3.Name = "treeListColumn3";
			this.treeListColumn3.OptionsColumn.AllowFocus = false;
			this.treeListColumn3.OptionsColumn.ReadOnly = true;
			this.treeListColumn3.Visible = true;
			this.treeListColumn3.VisibleIndex = 0;
			this.treeListColumn3.Width = 176;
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
			this.treeListColumn4.Width = 380;
			// 
			// p4
			// 
			this.p4.Controls.Add(this.label23);
			this.p4.Controls.Add(this.label25);
			this.p4.Controls.Add(this.label28);
			this.p4.Controls.Add(this.labelInstanceName2);
			this.p4.Controls.Add(this.rdBtnOverWrite);
			this.p4.Controls.Add(this.label26);
			this.p4.Controls.Add(this.cbDBToOW);
			this.p4.Controls.Add(this.rdBtnNewDB);
			this.p4.Controls.Add(this.label27);
			this.p4.Controls.Add(this.textBoxNewDB);
			this.p4.Controls.Add(this.label30);
			this.p4.Controls.Add(this.label31);
			this.p4.Controls.Add(this.treeListFile);
			this.p4.Location = new System.Drawing.Point(4, 21);
			this.p4.Name = "p4";
			this.p4.Size = new System.Drawing.Size(636, 455);
			this.p4.TabIndex = 3;
			this.p4.Text = "p4";
			// 
			// label23
			// 
			this.label23.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label23.Location = new System.Drawing.Point(16, 16);
			this.label23.Name = "label23";
			this.label23.Size = new System.Drawing.Size(80, 23);
			this.label23.TabIndex = 0;
			this.label23.Text = "目标数据库";
			// 
			// label25
			// 
			this.label25.BackColor = System.Drawing.SystemColors.ControlText;
			this.label25.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label25.Location = new System.Drawing.Point(104, 24);
			this.label25.Name = "label25";
			this.label25.Size = new System.Drawing.Size(504, 1);
			this.label25.TabIndex = 1;
			this.label25.Text = "label2";
			// 
			// label28
			// 
			this.label28.Location = new System.Drawing.Point(32, 44);
			this.label28.Name = "label28";
			this.label28.Size = new System.Drawing.Size(96, 16);
			this.label28.TabIndex = 2;
			this.label28.Text = "SQL Server：";
			// 
			// labelInstanceName2
			// 
			this.labelInstanceName2.Location = new System.Drawing.Point(136, 44);
			this.labelInstanceName2.Name = "labelInstanceName2";
			this.labelInstanceName2.Size = new System.Drawing.Size(472, 16);
			this.labelInstanceName2.TabIndex = 3;
			// 
			// rdBtnOverWrite
			// 
			this.rdBtnOverWrite.Checked = true;
			this.rdBtnOverWrite.Location = new System.Drawing.Point(32, 64);
			this.rdBtnOverWrite.Name = "rdBtnOverWrite";
			this.rdBtnOverWrite.Size = new System.Drawing.Size(240, 24);
			this.rdBtnOverWrite.TabIndex = 4;
			this.rdBtnOverWrite.TabStop = true;
			this.rdBtnOverWrite.Text = "覆盖已存在的数据库(&O)";
			this.rdBtnOverWrite.CheckedChanged += new System.EventHandler(this.rdBtnOverWrite_CheckedChanged);
			// 
			// label26
			// 
			this.label26.Location = new System.Drawing.Point(56, 96);
			this.label26.Name = "label26";
			this.label26.Size = new System.Drawing.Size(80, 16);
			this.label26.TabIndex = 5;
			this.label26.Text = "数据库(&D)：";
			// 
			// cbDBToOW
			// 
			this.cbDBToOW.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDBToOW.Location = new System.Drawing.Point(136, 92);
			this.cbDBToOW.Name = "cbDBToOW";
			this.cbDBToOW.Size = new System.Drawing.Size(272, 20);
			this.cbDBToOW.TabIndex = 6;
			this.cbDBToOW.SelectedIndexChanged += new System.EventHandler(this.cbDBToOW_SelectedIndexChanged);
			// 
			// rdBtnNewDB
			// 
			this.rdBtnNewDB.Location = new System.Drawing.Point(32, 120);
			this.rdBtnNewDB.Name = "rdBtnNewDB";
			this.rdBtnNewDB.Size = new System.Drawing.Size(240, 24);
			this.rdBtnNewDB.TabIndex = 7;
			this.rdBtnNewDB.Text = "还原为新的数据库(&N)";
			this.rdBtnNewDB.CheckedChanged += new System.EventHandler(this.rdBtnNewDB_CheckedChanged);
			// 
			// label27
			// 
			this.label27.Enabled = false;
			this.label27.Location = new System.Drawing.Point(56, 152);
			this.label27.Name = "label27";
			this.label27.Size = new System.Drawing.Size(80, 16);
			this.label27.TabIndex = 8;
			this.label27.Text = "名称(&A)：";
			// 
			// textBoxNewDB
			// 
			this.textBoxNewDB.Enabled = false;
			this.textBoxNewDB.Location = new System.Drawing.Point(136, 148);
			this.textBoxNewDB.Name = "textBoxNewDB";
			this.textBoxNewDB.Size = new System.Drawing.Size(272, 21);
			this.textBoxNewDB.TabIndex = 9;
			this.textBoxNewDB.TextChanged += new System.EventHandler(this.textBoxNewDB_TextChanged);
			// 
			// label30
			// 
			this.label30.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label30.Location = new System.Drawing.Point(16, 184);
			this.label30.Name = "label30";
			this.label30.Size = new System.Drawing.Size(72, 23);
			this.label30.TabIndex = 10;
			this.label30.Text = "数据文件";
			// 
			// label31
			// 
			this.label31.BackColor = System.Drawing.SystemColors.ControlText;
			this.label31.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label31.Location = new System.Drawing.Point(96, 192);
			this.label31.Name = "label31";
			this.label31.Size = new System.Drawing.Size(512, 1);
			this.label31.TabIndex = 11;
			this.label31.Text = "label2";
			// 
			// treeListFile
			// 
			this.treeListFile.Appearance.FocusedRow.BackColor = System.Drawing.SystemColors.Window;
			this.treeListFile.Appearance.FocusedRow.ForeColor = System.Drawing.SystemColors.WindowText;
			this.treeListFile.Appearance.FocusedRow.Options.UseBackColor = true;
			this.treeListFile.Appearance.FocusedRow.Options.UseForeColor = true;
			this.treeListFile.Appearance.HideSelectionRow.BackColor = System.Drawing.SystemColors.Window;
			this.treeListFile.Appearance.HideSelectionRow.ForeColor = System.Drawing.SystemColors.WindowText;
			this.treeListFile.Appearance.HideSelectionRow.Options.UseBackColor = true;
			this.treeListFile.Appearance.HideSelectionRow.Options.UseForeColor = true;
			this.treeListFile.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
			this.treeListFile.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
																										this.treeListColumnFileName,
																										this.treeListColumnRestoreAs});
			this.treeListFile.Location = new System.Drawing.Point(32, 208);
			this.treeListFile.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
			this.treeListFile.LookAndFeel.UseDefaultLookAndFeel = false;
			this.treeListFile.Name = "treeListFile";
			this.treeListFile.OptionsBehavior.Editable = false;
			this.treeListFile.OptionsView.ShowFocusedFrame = false;
			this.treeListFile.OptionsView.ShowHorzLines = false;
			this.treeListFile.OptionsView.ShowIndicator = false;
			this.treeListFile.OptionsView.ShowVertLines = false;
			this.treeListFile.Size = new System.Drawing.Size(576, 232);
			this.treeListFile.TabIndex = 12;
			this.treeListFile.CustomDrawNodeCell += new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(this.treeListFile_CustomDrawNodeCell);
			// 
			// treeListColumnFileName
			// 
			this.treeListColumnFileName.Caption = "文件名";
			this.treeListColumnFileName.FieldName = "文件名";
			this.treeListColumnFileName.MinWidth = 43;
			this.treeListColumnFileName.Name = "treeListColumnFileName";
			this.treeListColumnFileName.OptionsColumn.AllowFocus = false;
			this.treeListColumnFileName.OptionsColumn.ReadOnly = true;
			this.treeListColumnFileName.Visible = true;
			this.treeListColumnFileName.VisibleIndex = 0;
			this.treeListColumnFileName.Width = 176;
			// 
			// treeListColumnRestoreAs
			// 
			this.treeListColumnRestoreAs.Caption = "还原为";
			this.treeListColumnRestoreAs.FieldName = "还原为";
			this.treeListColumnRestoreAs.Name = "treeListColumnRestoreAs";
			this.treeListColumnRestoreAs.OptionsColumn.AllowFocus = false;
			this.treeListColumnRestoreAs.OptionsColumn.ReadOnly = true;
			this.treeListColumnRestoreAs.Visible = true;
			this.treeListColumnRestoreAs.VisibleIndex = 1;
			this.treeListColumnRestoreAs.Width = 380;
			// 
			// p5
			// 
			this.p5.Controls.Add(this.label32);
			this.p5.Controls.Add(this.label33);
			this.p5.Controls.Add(this.label14);
			this.p5.Controls.Add(this.rdBtnBkupLog);
			this.p5.Controls.Add(this.btnBackup);
			this.p5.Controls.Add(this.label24);
			this.p5.Controls.Add(this.rdBtnDiscardLog);
			this.p5.Controls.Add(this.label34);
			this.p5.Location = new System.Drawing.Point(4, 21);
			this.p5.Name = "p5";
			this.p5.Size = new System.Drawing.Size(636, 455);
			this.p5.TabIndex = 4;
			this.p5.Text = "p5";
			// 
			// label32
			// 
			this.label32.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label32.Location = new System.Drawing.Point(16, 16);
			this.label32.Name = "label32";
			this.label32.Size = new System.Drawing.Size(96, 23);
			this.label32.TabIndex = 0;
			this.label32.Text = "事务日志末端";
			// 
			// label33
			// 
			this.label33.BackColor = System.Drawing.SystemColors.ControlText;
			this.label33.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label33.Location = new System.Drawing.Point(112, 24);
			this.label33.Name = "label33";
			this.label33.Size = new System.Drawing.Size(496, 1);
			this.label33.TabIndex = 1;
			this.label33.Text = "label2";
			// 
			// label14
			// 
			this.label14.Location = new System.Drawing.Point(32, 44);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(576, 40);
			this.label14.TabIndex = 2;
			this.label14.Text = "数据库正在使用“完全还原模型”或“大量记录日志模型”，并且事务日志末端未进行备份。";
			// 
			// rdBtnBkupLog
			// 
			this.rdBtnBkupLog.Checked = true;
			this.rdBtnBkupLog.Location = new System.Drawing.Point(32, 92);
			this.rdBtnBkupLog.Name = "rdBtnBkupLog";
			this.rdBtnBkupLog.Size = new System.Drawing.Size(576, 24);
			this.rdBtnBkupLog.TabIndex = 3;
			this.rdBtnBkupLog.TabStop = true;
			this.rdBtnBkupLog.Text = "先备份事务日志的末端，使数据库处于可还原的状态(&B)";
			this.rdBtnBkupLog.CheckedChanged += new System.EventHandler(this.rdBtnBkupLog_CheckedChanged);
			// 
			// btnBackup
			// 
			this.btnBackup.Location = new System.Drawing.Point(56, 120);
			this.btnBackup.Name = "btnBackup";
			this.btnBackup.Size = new System.Drawing.Size(88, 23);
			this.btnBackup.TabIndex = 4;
			this.btnBackup.Text = "备份(&U)...";
			this.btnBackup.Click += new System.EventHandler(this.btnBackup_Click);
			// 
			// label24
			// 
			this.label24.ForeColor = System.Drawing.Color.Green;
			this.label24.Location = new System.Drawing.Point(152, 124);
			this.label24.Name = "label24";
			this.label24.Size = new System.Drawing.Size(456, 16);
			this.label24.TabIndex = 5;
			this.label24.Text = "事务日志末端已备份，数据库已处于可还原的状态。";
			this.label24.Visible = false;
			// 
			// rdBtnDiscardLog
			// 
			this.rdBtnDiscardLog.Location = new System.Drawing.Point(32, 156);
			this.rdBtnDiscardLog.Name = "rdBtnDiscardLog";
			this.rdBtnDiscardLog.Size = new System.Drawing.Size(576, 24);
			this.rdBtnDiscardLog.TabIndex = 6;
			this.rdBtnDiscardLog.Text = "不备份事务日志的末端，强制覆盖数据库(&I)";
			// 
			// label34
			// 
			this.label34.Location = new System.Drawing.Point(56, 184);
			this.label34.Name = "label34";
			this.label34.Size = new System.Drawing.Size(552, 32);
			this.label34.TabIndex = 7;
			this.label34.Text = "警告：事务日志末端中尚未备份的数据将会丢失。";
			// 
			// p6
			// 
			this.p6.Controls.Add(this.label35);
			this.p6.Controls.Add(this.label37);
			this.p6.Controls.Add(this.rbWithRecv);
			this.p6.Controls.Add(this.rbWithNoRecv);
			this.p6.Controls.Add(this.rbStandby);
			this.p6.Controls.Add(this.label36);
			this.p6.Controls.Add(this.bteUndoFile);
			this.p6.Controls.Add(this.label38);
			this.p6.Controls.Add(this.label42);
			this.p6.Controls.Add(this.checkBoxLog);
			this.p6.Controls.Add(this.label39);
			this.p6.Controls.Add(this.comboBoxLog);
			this.p6.Controls.Add(this.panelTime);
			this.p6.Controls.Add(this.label22);
			this.p6.Controls.Add(this.chkEmail);
			this.p6.Controls.Add(this.label45);
			this.p6.Controls.Add(this.txtEmailAddr);
			this.p6.Controls.Add(this.chkSendOnlyFail);
			this.p6.Location = new System.Drawing.Point(4, 21);
			this.p6.Name = "p6";
			this.p6.Size = new System.Drawing.Size(636, 455);
			this.p6.TabIndex = 5;
			this.p6.Text = "p6";
			// 
			// label35
			// 
			this.label35.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label35.Location = new System.Drawing.Point(16, 16);
			this.label35.Name = "label35";
			this.label35.Size = new System.Drawing.Size(72, 23);
			this.label35.TabIndex = 0;
			this.label35.Text = "恢复状态";
			// 
			// label37
			// 
			this.label37.BackColor = System.Drawing.SystemColors.ControlText;
			this.label37.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label37.Location = new System.Drawing.Point(96, 24);
			this.label37.Name = "label37";
			this.label37.Size = new System.Drawing.Size(512, 1);
			this.label37.TabIndex = 1;
			this.label37.Text = "label2";
			// 
			// rbWithRecv
			// 
			this.rbWithRecv.Checked = true;
			this.rbWithRecv.Location = new System.Drawing.Point(32, 40);
			this.rbWithRecv.Name = "rbWithRecv";
			this.rbWithRecv.Size = new System.Drawing.Size(576, 24);
			this.rbWithRecv.TabIndex = 2;
			this.rbWithRecv.TabStop = true;
			this.rbWithRecv.Text = "数据库继续运行，但无法还原其它事务日志(&L)";
			// 
			// rbWithNoRecv
			// 
			this.rbWithNoRecv.Location = new System.Drawing.Point(32, 64);
			this.rbWithNoRecv.Name = "rbWithNoRecv";
			this.rbWithNoRecv.Size = new System.Drawing.Size(576, 24);
			this.rbWithNoRecv.TabIndex = 3;
			this.rbWithNoRecv.Text = "数据库不再运行，但可以还原其它事务日志(&N)";
			// 
			// rbStandby
			// 
			this.rbStandby.Location = new System.Drawing.Point(32, 88);
			this.rbStandby.Name = "rbStandby";
			this.rbStandby.Size = new System.Drawing.Size(576, 24);
			this.rbStandby.TabIndex = 4;
			this.rbStandby.Text = "数据库只读，并且可以还原其它事务日志(&S)";
			this.rbStandby.CheckedChanged += new System.EventHandler(this.rbStandby_CheckedChanged);
			// 
			// label36
			// 
			this.label36.Enabled = false;
			this.label36.Location = new System.Drawing.Point(56, 120);
			this.label36.Name = "label36";
			this.label36.Size = new System.Drawing.Size(96, 16);
			this.label36.TabIndex = 5;
			this.label36.Text = "撤消文件(&U)：";
			// 
			// bteUndoFile
			// 
			this.bteUndoFile.EditValue = "";
			this.bteUndoFile.Enabled = false;
			this.bteUndoFile.Location = new System.Drawing.Point(152, 116);
			this.bteUndoFile.Name = "bteUndoFile";
			this.bteUndoFile.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
			this.bteUndoFile.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																												new DevExpress.XtraEditors.Controls.EditorButton()});
			this.bteUndoFile.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
			this.bteUndoFile.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
			this.bteUndoFile.Size = new System.Drawing.Size(456, 23);
			this.bteUndoFile.TabIndex = 6;
			this.bteUndoFile.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.bteUndoFile_ButtonClick);
			// 
			// label38
			// 
			this.label38.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label38.Location = new System.Drawing.Point(16, 148);
			this.label38.Name = "label38";
			this.label38.Size = new System.Drawing.Size(72, 23);
			this.label38.TabIndex = 7;
			this.label38.Text = "时间点";
			// 
			// label42
			// 
			this.label42.BackColor = System.Drawing.SystemColors.ControlText;
			this.label42.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label42.Location = new System.Drawing.Point(96, 156);
			this.label42.Name = "label42";
			this.label42.Size = new System.Drawing.Size(512, 1);
			this.label42.TabIndex = 8;
			this.label42.Text = "label2";
			// 
			// checkBoxLog
			// 
			this.checkBoxLog.Location = new System.Drawing.Point(32, 172);
			this.checkBoxLog.Name = "checkBoxLog";
			this.checkBoxLog.Size = new System.Drawing.Size(240, 24);
			this.checkBoxLog.TabIndex = 9;
			this.checkBoxLog.Text = "还原到指定的时间点(&T)";
			this.checkBoxLog.CheckedChanged += new System.EventHandler(this.checkBoxLog_CheckedChanged);
			// 
			// label39
			// 
			this.label39.Enabled = false;
			this.label39.Location = new System.Drawing.Point(56, 204);
			this.label39.Name = "label39";
			this.label39.Size = new System.Drawing.Size(96, 16);
			this.label39.TabIndex = 10;
			this.label39.Text = "事务日志(&G)：";
			// 
			// comboBoxLog
			// 
			this.comboBoxLog.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxLog.Enabled = false;
			this.comboBoxLog.Location = new System.Drawing.Point(152, 200);
			this.comboBoxLog.Name = "comboBoxLog";
			this.comboBoxLog.Size = new System.Drawing.Size(200, 20);
			this.comboBoxLog.TabIndex = 11;
			this.toolTip.SetToolTip(this.comboBoxLog, "选择截止时间所在的事务日志备份的结束时间");
			this.comboBoxLog.SelectedIndexChanged += new System.EventHandler(this.comboBoxLog_SelectedIndexChanged);
			this.comboBoxLog.EnabledChanged += new System.EventHandler(this.comboBoxLog_EnabledChanged);
			// 
			// panelTime
			// 
			this.panelTime.Controls.Add(this.label43);
			this.panelTime.Controls.Add(this.lblFrom);
			this.panelTime.Controls.Add(this.label46);
			this.panelTime.Controls.Add(this.lblTo);
			this.panelTime.Controls.Add(this.btnDec);
			this.panelTime.Controls.Add(this.trackBar);
			this.panelTime.Controls.Add(this.btnInc);
			this.panelTime.Controls.Add(this.timePickerLog);
			this.panelTime.Enabled = false;
			this.panelTime.Location = new System.Drawing.Point(56, 228);
			this.panelTime.Name = "panelTime";
			this.panelTime.Size = new System.Drawing.Size(552, 100);
			this.panelTime.TabIndex = 12;
			// 
			// label43
			// 
			this.label43.Location = new System.Drawing.Point(0, 4);
			this.label43.Name = "label43";
			this.label43.Size = new System.Drawing.Size(28, 16);
			this.label43.TabIndex = 0;
			this.label43.Text = "从：";
			// 
			// lblFrom
			// 
			this.lblFrom.Location = new System.Drawing.Point(28, 4);
			this.lblFrom.Name = "lblFrom";
			this.lblFrom.Size = new System.Drawing.Size(160, 16);
			this.lblFrom.TabIndex = 1;
			// 
			// label46
			// 
			this.label46.Location = new System.Drawing.Point(364, 4);
			this.label46.Name = "label46";
			this.label46.Size = new System.Drawing.Size(28, 16);
			this.label46.TabIndex = 2;
			this.label46.Text = "到：";
			// 
			// lblTo
			// 
			this.lblTo.Location = new System.Drawing.Point(392, 4);
			this.lblTo.Name = "lblTo";
			this.lblTo.Size = new System.Drawing.Size(160, 16);
			this.lblTo.TabIndex = 3;
			// 
			// btnDec
			// 
			this.btnDec.Location = new System.Drawing.Point(0, 32);
			this.btnDec.Name = "btnDec";
			this.btnDec.Size = new System.Drawing.Size(24, 23);
			this.btnDec.TabIndex = 4;
			this.btnDec.Text = "<";
			this.toolTip.SetToolTip(this.btnDec, "提前一秒");
			this.btnDec.Click += new System.EventHandler(this.btnDec_Click);
			// 
			// trackBar
			// 
			this.trackBar.LargeChange = 60;
			this.trackBar.Location = new System.Drawing.Point(28, 24);
			this.trackBar.Maximum = 100;
			this.trackBar.Name = "trackBar";
			this.trackBar.Size = new System.Drawing.Size(496, 42);
			this.trackBar.TabIndex = 5;
			this.trackBar.TickStyle = System.Windows.Forms.TickStyle.None;
			this.trackBar.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
			// 
			// btnInc
			// 
			this.btnInc.Location = new System.Drawing.Point(528, 32);
			this.btnInc.Name = "btnInc";
			this.btnInc.Size = new System.Drawing.Size(24, 23);
			this.btnInc.TabIndex = 6;
			this.btnInc.Text = ">";
			this.toolTip.SetToolTip(this.btnInc, "推后一秒");
			this.btnInc.Click += new System.EventHandler(this.btnInc_Click);
			// 
			// timePickerLog
			// 
			this.timePickerLog.CustomFormat = "yyyy-MM-dd HH:mm:ss";
			this.timePickerLog.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.timePickerLog.Location = new System.Drawing.Point(184, 72);
			this.timePickerLog.Name = "timePickerLog";
			this.timePickerLog.ShowUpDown = true;
			this.timePickerLog.Size = new System.Drawing.Size(184, 21);
			this.timePickerLog.TabIndex = 7;
			this.toolTip.SetToolTip(this.timePickerLog, "还原到的时间点");
			// 
			// label22
			// 
			this.label22.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label22.Location = new System.Drawing.Point(16, 336);
			this.label22.Name = "label22";
			this.label22.Size = new System.Drawing.Size(72, 23);
			this.label22.TabIndex = 13;
			this.label22.Text = "完成后";
			// 
			// chkEmail
			// 
			this.chkEmail.Location = new System.Drawing.Point(32, 356);
			this.chkEmail.Name = "chkEmail";
			this.chkEmail.Size = new System.Drawing.Size(160, 24);
			this.chkEmail.TabIndex = 14;
			this.chkEmail.Text = "发送Email通知(&A)";
			this.chkEmail.CheckedChanged += new System.EventHandler(this.chkEmail_CheckedChanged);
			// 
			// label45
			// 
			this.label45.Enabled = false;
			this.label45.Location = new System.Drawing.Point(56, 388);
			this.label45.Name = "label45";
			this.label45.Size = new System.Drawing.Size(96, 16);
			this.label45.TabIndex = 15;
			this.label45.Text = "发送到(&O)：";
			// 
			// txtEmailAddr
			// 
			this.txtEmailAddr.Enabled = false;
			this.txtEmailAddr.Location = new System.Drawing.Point(152, 384);
			this.txtEmailAddr.Name = "txtEmailAddr";
			this.txtEmailAddr.Size = new System.Drawing.Size(272, 21);
			this.txtEmailAddr.TabIndex = 16;
			// 
			// chkSendOnlyFail
			// 
			this.chkSendOnlyFail.Enabled = false;
			this.chkSendOnlyFail.Location = new System.Drawing.Point(152, 410);
			this.chkSendOnlyFail.Name = "chkSendOnlyFail";
			this.chkSendOnlyFail.Size = new System.Drawing.Size(200, 24);
			this.chkSendOnlyFail.TabIndex = 17;
			this.chkSendOnlyFail.Text = "只在失败后发送(&F)";
			// 
			// p7
			// 
			this.p7.Controls.Add(this.tabControlSummary);
			this.p7.Location = new System.Drawing.Point(4, 21);
			this.p7.Name = "p7";
			this.p7.Size = new System.Drawing.Size(636, 455);
			this.p7.TabIndex = 6;
			this.p7.Text = "p7";
			// 
			// tabControlSummary
			// 
			this.tabControlSummary.Controls.Add(this.pageSummary);
			this.tabControlSummary.Controls.Add(this.pageScript);
			this.tabControlSummary.Location = new System.Drawing.Point(16, 16);
			this.tabControlSummary.Name = "tabControlSummary";
			this.tabControlSummary.SelectedIndex = 0;
			this.tabControlSummary.Size = new System.Drawing.Size(600, 424);
			this.tabControlSummary.TabIndex = 0;
			// 
			// pageSummary
			// 
			this.pageSummary.Controls.Add(this.treeListSummary);
			this.pageSummary.Location = new System.Drawing.Point(4, 21);
			this.pageSummary.Name = "pageSummary";
			this.pageSummary.Size = new System.Drawing.Size(592, 399);
			this.pageSummary.TabIndex = 0;
			this.pageSummary.Text = "总结";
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
			this.treeListSummary.Appearance.HideSelectionRow.Options.UseForeColor = true;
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
			this.treeListSummary.Size = new System.Drawing.Size(592, 399);
			this.treeListSummary.TabIndex = 0;
			this.treeListSummary.CustomDrawNodeCell += new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(this.treeListSummary_CustomDrawNodeCell);
			// 
			// treeListColumn5
			// 
			this.treeListColumn5.Caption = "项目";
			this.treeListColumn5.FieldName = "项目";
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
			this.treeListColumn6.Caption = "值";
			this.treeListColumn6.FieldName = "值";
			this.treeListColumn6.Name = "treeListColumn6";
			this.treeListColumn6.OptionsColumn.AllowFocus = false;
			this.treeListColumn6.OptionsColumn.ReadOnly = true;
			this.treeListColumn6.Visible = true;
			this.treeListColumn6.VisibleIndex = 1;
			this.treeListColumn6.Width = 372;
			// 
			// pageScript
			// 
			this.pageScript.Controls.Add(this.textBoxScript);
			this.pageScript.Controls.Add(this.comboBoxScriptType);
			this.pageScript.Controls.Add(this.label29);
			this.pageScript.Location = new System.Drawing.Point(4, 21);
			this.pageScript.Name = "pageScript";
			this.pageScript.Size = new System.Drawing.Size(592, 399);
			this.pageScript.TabIndex = 1;
			this.pageScript.Text = "脚本";
			// 
			// label29
			// 
			this.label29.AutoSize = true;
			this.label29.Location = new System.Drawing.Point(16, 16);
			this.label29.Name = "label29";
			this.label29.Size = new System.Drawing.Size(83, 12);
			this.label29.TabIndex = 0;
			this.label29.Text = "脚本类型(&T)：";
			// 
			// comboBoxScriptType
			// 
			this.comboBoxScriptType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxScriptType.Items.AddRange(new object[] {
																	"存储过程",
																	"命令行"});
			this.comboBoxScriptType.Location = new System.Drawing.Point(104, 11);
			this.comboBoxScriptType.Name = "comboBoxScriptType";
			this.comboBoxScriptType.Size = new System.Drawing.Size(100, 20);
			this.comboBoxScriptType.TabIndex = 1;
			this.comboBoxScriptType.SelectedIndex = 0;
			this.comboBoxScriptType.SelectedIndexChanged += new System.EventHandler(this.comboBoxScriptType_SelectedIndexChanged);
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
			this.textBoxScript.Size = new System.Drawing.Size(592, 360);
			this.textBoxScript.TabIndex = 2;
			// 
			// tabSumm
			// 
			this.tabSumm.Controls.Add(this.richTxtSummary);
			this.tabSumm.Location = new System.Drawing.Point(4, 21);
			this.tabSumm.Name = "tabSumm";
			this.tabSumm.Size = new System.Drawing.Size(592, 399);
			this.tabSumm.TabIndex = 0;
			this.tabSumm.Text = "总结";
			// 
			// richTxtSummary
			// 
			this.richTxtSummary.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richTxtSummary.Location = new System.Drawing.Point(0, 0);
			this.richTxtSummary.Name = "richTxtSummary";
			this.richTxtSummary.ReadOnly = true;
			this.richTxtSummary.Size = new System.Drawing.Size(592, 399);
			this.richTxtSummary.TabIndex = 0;
			this.richTxtSummary.Text = "";
			// 
			// tabScript
			// 
			this.tabScript.Controls.Add(this.cbScriptType);
			this.tabScript.Location = new System.Drawing.Point(4, 21);
			this.tabScript.Name = "tabScript";
			this.tabScript.Size = new System.Drawing.Size(592, 399);
			this.tabScript.TabIndex = 1;
			this.tabScript.Text = "脚本";
			// 
			// cbScriptType
			// 
			this.cbScriptType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbScriptType.Items.AddRange(new object[] {
															  "存储过程",
															  "命令行"});
			this.cbScriptType.Location = new System.Drawing.Point(104, 11);
			this.cbScriptType.Name = "cbScriptType";
			this.cbScriptType.Size = new System.Drawing.Size(100, 20);
			this.cbScriptType.TabIndex = 0;
			// 
			// FormRecovery
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(634, 555);
			this.Controls.Add(this.panelTop);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnFinish);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.tabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormRecovery";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "还原";
			this.panelTop.ResumeLayout(false);
			this.tabControl.ResumeLayout(false);
			this.p1.ResumeLayout(false);
			this.panelBrowseType.ResumeLayout(false);
			this.tabControlBrowseType.ResumeLayout(false);
			this.pp1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridControlBKHistory)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewHistory)).EndInit();
			this.pp2.ResumeLayout(false);
			this.panelFileList2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridControlFileList2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewFileList2)).EndInit();
			this.panelDecrypt2.ResumeLayout(false);
			this.panelDecrypt2.PerformLayout();
			this.panelError.ResumeLayout(false);
			this.panelWarning2.ResumeLayout(false);
			this.p2.ResumeLayout(false);
			this.panelFileList.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridControlFileList)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewFileList)).EndInit();
			this.panelWarning.ResumeLayout(false);
			this.panelDecrypt.ResumeLayout(false);
			this.panelDecrypt.PerformLayout();
			this.p3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.treeListFileGroup)).EndInit();
			this.p4.ResumeLayout(false);
			this.p4.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.treeListFile)).EndInit();
			this.p5.ResumeLayout(false);
			this.p6.ResumeLayout(false);
			this.p6.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.bteUndoFile.Properties)).EndInit();
			this.panelTime.ResumeLayout(false);
			this.panelTime.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBar)).EndInit();
			this.p7.ResumeLayout(false);
			this.tabControlSummary.ResumeLayout(false);
			this.pageSummary.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.treeListSummary)).EndInit();
			this.pageScript.ResumeLayout(false);
			this.pageScript.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
