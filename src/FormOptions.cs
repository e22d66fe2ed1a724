/*
 * Options dialog for editing the backup settings of one SQL Server instance at a time. The
 * instances come from the caller's tree, and the settings are stored on the server itself: backup
 * folder, file-name pattern, log folder, retention of logs and backup history, and the SMTP
 * account used for notices. Choosing an instance fills the two tab pages from a query built from a
 * hidden resource format string. Any edit marks the form dirty and locks the instance choice.
 * Apply validates the fields, converts day counts to hours and writes everything back through a
 * second format string. OK runs Apply first when edits are pending.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Data;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Net.Mail;

namespace SQLSrvGUI
{
	/// <summary>
	/// FormOptions 的摘要说明。
	/// </summary>
	public class FormOptions : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		/// <summary>
		/// Items here line up one-to-one with the servers list, so index i in this combo always
		/// refers to servers[i].
		/// </summary>
		private System.Windows.Forms.ComboBox comboBoxServer;
		private System.Windows.Forms.TextBox textBoxBackupDir;
		private System.Windows.Forms.TextBox textBoxNameFormat;
		private System.Windows.Forms.TextBox textBoxLogDir;
		private System.Windows.Forms.Button buttonReset;
		private System.Windows.Forms.CheckBox checkBoxDelLog;
		private System.Windows.Forms.ComboBox comboBoxDelLog;
		private System.Windows.Forms.CheckBox checkBoxDelBackup;
		private System.Windows.Forms.ComboBox comboBoxDelBackup;
		private Button buttonOK;
		private Button buttonCancel;
		private Button buttonApply;
		private System.Windows.Forms.Button buttonBackupDir;
		private System.Windows.Forms.Button buttonLogDir;
		private NumericUpDown numericUpDownDelLog;
		private NumericUpDown numericUpDownDelBackup;
		/// <summary>
		/// Hidden box whose resource text is the read query's format string; {0} receives the
		/// instance name.
		/// </summary>
		private TextBox textBoxRegRead;
		/// <summary>
		/// Hidden box whose resource text is the write query's format string, filled by Apply with
		/// sixteen arguments in a fixed order.
		/// </summary>
		private TextBox textBoxRegWrite;
		private ErrorProvider errorProvider;
		private TabControl tabControl1;
		private TabPage tabPageFileManagement;
		private TabPage tabPageEmailSetting;
		private Label label13;
		private Label label14;
		private Label label15;
		private NumericUpDown numericUpDownPort;
		private TextBox textBoxPasswd;
		private TextBox textBoxUser;
		private TextBox textBoxFrom;
		private TextBox textBoxSmtp;
		private Label label19;
		private Label label18;
		private Label label17;
		private Label label16;
		private Button buttonSendTest;
		private CheckBox checkBoxTLS;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// False while controls are being filled in code, so the shared change handler does not
		/// mark those programmatic values as user edits.
		/// </summary>
		private bool init;
		/// <summary>
		/// ServerInfo objects for the usable instances only, in the same order as comboBoxServer
		/// items.
		/// </summary>
		private ArrayList servers = new ArrayList();

		public FormOptions(TreeList treeListDB)
		{
			InitializeComponent();

			// Both retention units start at index 0, days. This fires the change handler, but init
			// is still false, so nothing becomes dirty.
			comboBoxDelLog.SelectedIndex = 0;
			comboBoxDelBackup.SelectedIndex = 0;

			// With no focused node the combo stays empty, no instance is loaded and the tabs stay
			// disabled.
			if(treeListDB.FocusedNode == null) return;

			// Counts only the nodes actually added, so it matches the combo index even when
			// skipped nodes come before the match.
			int selectedIndex = 0;
			TreeListNode theNode = treeListDB.FocusedNode;
			foreach(TreeListNode node in treeListDB.Nodes)
			{
				ServerInfo.InstanceStatus status = ((ServerInfo)node.Tag).Status;
				// Instances in these three states are left out, so they can never be configured
				// here.
				if(status == ServerInfo.InstanceStatus.UNAUTHORIZED ||
					status == ServerInfo.InstanceStatus.NOTINSTALLED ||
					status == ServerInfo.InstanceStatus.EXPIRED)
					continue;

				comboBoxServer.Items.Add(node.GetValue(0));
				servers.Add(node.Tag);

				// A focused child node selects its parent instance. Setting SelectedIndex raises
				// comboBoxServer_SelectedIndexChanged, which loads that instance's settings.
				if(node == theNode || node == theNode.ParentNode)
				{
					comboBoxServer.SelectedIndex = selectedIndex;
				}
				++selectedIndex;
			}
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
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
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormOptions));
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxServer = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.textBoxBackupDir = new System.Windows.Forms.TextBox();
			this.textBoxNameFormat = new System.Windows.Forms.TextBox();
			this.textBoxLogDir = new System.Windows.Forms.TextBox();
			this.buttonReset = new System.Windows.Forms.Button();
			this.checkBoxDelLog = new System.Windows.Forms.CheckBox();
			this.comboBoxDelLog = new System.Windows.Forms.ComboBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.checkBoxDelBackup = new System.Windows.Forms.CheckBox();
			this.label12 = new System.Windows.Forms.Label();
			this.comboBoxDelBackup = new System.Windows.Forms.ComboBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonApply = new System.Windows.Forms.Button();
			this.buttonBackupDir = new System.Windows.Forms.Button();
			this.buttonLogDir = new System.Windows.Forms.Button();
			this.numericUpDownDelLog = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownDelBackup = new System.Windows.Forms.NumericUpDown();
			this.textBoxRegRead = new System.Windows.Forms.TextBox();
			this.textBoxRegWrite = new System.Windows.Forms.TextBox();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPageFileManagement = new System.Windows.Forms.TabPage();
			this.label13 = new System.Windows.Forms.Label();
			this.tabPageEmailSetting = new System.Windows.Forms.TabPage();
			this.label19 = new System.Windows.Forms.Label();
			this.label18 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.label16 = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			this.numericUpDownPort = new System.Windows.Forms.NumericUpDown();
			this.textBoxPasswd = new System.Windows.Forms.TextBox();
			this.textBoxUser = new System.Windows.Forms.TextBox();
			this.textBoxFrom = new System.Windows.Forms.TextBox();
			this.textBoxSmtp = new System.Windows.Forms.TextBox();
			this.label14 = new System.Windows.Forms.Label();
			this.buttonSendTest = new System.Windows.Forms.Button();
			this.checkBoxTLS = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelLog)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelBackup)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.tabControl1.SuspendLayout();
			this.tabPageFileManagement.SuspendLayout();
			this.tabPageEmailSetting.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 14);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "&SQL Server：";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// comboBoxServer
			// 
			this.comboBoxServer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxServer.Location = new System.Drawing.Point(88, 16);
			this.comboBoxServer.Name = "comboBoxServer";
			this.comboBoxServer.Size = new System.Drawing.Size(312, 20);
			this.comboBoxServer.TabIndex = 1;
			this.comboBoxServer.SelectedIndexChanged += new System.EventHandler(this.comboBoxServer_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.label2.Location = new System.Drawing.Point(6, 3);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 23);
			this.label2.TabIndex = 2;
			this.label2.Text = "备份文件位置";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label3.Location = new System.Drawing.Point(86, 11);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(472, 1);
			this.label3.TabIndex = 3;
			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label4.Location = new System.Drawing.Point(106, 115);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(452, 1);
			this.label4.TabIndex = 5;
			// 
			// label5
			// 
			this.label5.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.label5.Location = new System.Drawing.Point(6, 107);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(128, 23);
			this.label5.TabIndex = 4;
			this.label5.Text = "SQL备份日志文件";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label6
			// 
			this.label6.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label6.Location = new System.Drawing.Point(126, 227);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(432, 1);
			this.label6.TabIndex = 7;
			// 
			// label7
			// 
			this.label7.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.label7.Location = new System.Drawing.Point(6, 219);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(128, 23);
			this.label7.TabIndex = 6;
			this.label7.Text = "SQL Server 备份历史";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxBackupDir
			// 
			this.textBoxBackupDir.Location = new System.Drawing.Point(118, 35);
			this.textBoxBackupDir.Name = "textBoxBackupDir";
			this.textBoxBackupDir.Size = new System.Drawing.Size(408, 21);
			this.textBoxBackupDir.TabIndex = 8;
			this.textBoxBackupDir.TextChanged += new System.EventHandler(this.textBoxBackupDir_TextChanged);
			// 
			// textBoxNameFormat
			// 
			this.textBoxNameFormat.Location = new System.Drawing.Point(118, 67);
			this.textBoxNameFormat.Name = "textBoxNameFormat";
			this.textBoxNameFormat.Size = new System.Drawing.Size(376, 21);
			this.textBoxNameFormat.TabIndex = 9;
			this.textBoxNameFormat.Text = "<TYPE>_<INSTANCE>_<DATABASE>_<DATETIME>.vbf";
			this.textBoxNameFormat.TextChanged += new System.EventHandler(this.textBoxBackupDir_TextChanged);
			// 
			// textBoxLogDir
			// 
			this.textBoxLogDir.Location = new System.Drawing.Point(118, 139);
			this.textBoxLogDir.Name = "textBoxLogDir";
			this.textBoxLogDir.Size = new System.Drawing.Size(408, 21);
			this.textBoxLogDir.TabIndex = 10;
			this.textBoxLogDir.TextChanged += new System.EventHandler(this.textBoxBackupDir_TextChanged);
			// 
			// buttonReset
			// 
			this.buttonReset.Location = new System.Drawing.Point(494, 67);
			this.buttonReset.Name = "buttonReset";
			this.buttonReset.Size = new System.Drawing.Size(56, 23);
			this.buttonReset.TabIndex = 11;
			this.buttonReset.Text = "重设(&R)";
			this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
			// 
			// checkBoxDelLog
			// 
			this.checkBoxDelLog.Location = new System.Drawing.Point(118, 163);
			this.checkBoxDelLog.Name = "checkBoxDelLog";
			this.checkBoxDelLog.Size = new System.Drawing.Size(192, 24);
			this.checkBoxDelLog.TabIndex = 12;
			this.checkBoxDelLog.Text = "删除该目录中的日志文件(&R)";
			this.checkBoxDelLog.CheckedChanged += new System.EventHandler(this.checkBoxDelLog_CheckedChanged);
			// 
			// comboBoxDelLog
			// 
			this.comboBoxDelLog.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDelLog.Items.AddRange(new object[] {
            "天",
            "小时"});
			this.comboBoxDelLog.Location = new System.Drawing.Point(230, 187);
			this.comboBoxDelLog.Name = "comboBoxDelLog";
			this.comboBoxDelLog.Size = new System.Drawing.Size(56, 20);
			this.comboBoxDelLog.TabIndex = 14;
			this.comboBoxDelLog.SelectedIndexChanged += new System.EventHandler(this.textBoxBackupDir_TextChanged);
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(134, 187);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(56, 23);
			this.label8.TabIndex = 15;
			this.label8.Text = "超过(&V)";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(30, 35);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(88, 23);
			this.label9.TabIndex = 16;
			this.label9.Text = "备份目录(&D)：";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(14, 67);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(104, 23);
			this.label10.TabIndex = 17;
			this.label10.Text = "文件名格式(&F)：";
			this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(30, 139);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(88, 23);
			this.label11.TabIndex = 18;
			this.label11.Text = "日志目录(&L)：";
			this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// checkBoxDelBackup
			// 
			this.checkBoxDelBackup.Location = new System.Drawing.Point(46, 251);
			this.checkBoxDelBackup.Name = "checkBoxDelBackup";
			this.checkBoxDelBackup.Size = new System.Drawing.Size(136, 24);
			this.checkBoxDelBackup.TabIndex = 19;
			this.checkBoxDelBackup.Text = "删除过期的备份(&B)";
			this.checkBoxDelBackup.CheckedChanged += new System.EventHandler(this.checkBoxDelBackup_CheckedChanged);
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(62, 275);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(48, 23);
			this.label12.TabIndex = 22;
			this.label12.Text = "超过(&V)";
			this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboBoxDelBackup
			// 
			this.comboBoxDelBackup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDelBackup.Items.AddRange(new object[] {
            "天",
            "小时"});
			this.comboBoxDelBackup.Location = new System.Drawing.Point(158, 275);
			this.comboBoxDelBackup.Name = "comboBoxDelBackup";
			this.comboBoxDelBackup.Size = new System.Drawing.Size(56, 20);
			this.comboBoxDelBackup.TabIndex = 21;
			this.comboBoxDelBackup.SelectedIndexChanged += new System.EventHandler(this.textBoxBackupDir_TextChanged);
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Enabled = false;
			this.buttonOK.Location = new System.Drawing.Point(332, 400);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 23;
			this.buttonOK.Text = "确定(&O)";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(420, 400);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 24;
			this.buttonCancel.Text = "取消(&C)";
			// 
			// buttonApply
			// 
			this.buttonApply.Enabled = false;
			this.buttonApply.Location = new System.Drawing.Point(508, 400);
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.Size = new System.Drawing.Size(75, 23);
			this.buttonApply.TabIndex = 25;
			this.buttonApply.Text = "应用(&A)";
			this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
			// 
			// buttonBackupDir
			// 
			this.buttonBackupDir.Location = new System.Drawing.Point(529, 35);
			this.buttonBackupDir.Name = "buttonBackupDir";
			this.buttonBackupDir.Size = new System.Drawing.Size(21, 21);
			this.buttonBackupDir.TabIndex = 27;
			this.buttonBackupDir.Text = "…";
			this.buttonBackupDir.Click += new System.EventHandler(this.buttonBackupDir_Click);
			// 
			// buttonLogDir
			// 
			this.buttonLogDir.Location = new System.Drawing.Point(529, 139);
			this.buttonLogDir.Name = "buttonLogDir";
			this.buttonLogDir.Size = new System.Drawing.Size(21, 21);
			this.buttonLogDir.TabIndex = 28;
			this.buttonLogDir.Text = "…";
			this.buttonLogDir.Click += new System.EventHandler(this.buttonLogDir_Click);
			// 
			// numericUpDownDelLog
			// 
			this.numericUpDownDelLog.Location = new System.Drawing.Point(182, 187);
			this.numericUpDownDelLog.Name = "numericUpDownDelLog";
			this.numericUpDownDelLog.Size = new System.Drawing.Size(48, 21);
			this.numericUpDownDelLog.TabIndex = 29;
			this.numericUpDownDelLog.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDownDelLog.Value = new decimal(new int[] {
            90,
            0,
            0,
            0});
			this.numericUpDownDelLog.ValueChanged += new System.EventHandler(this.textBoxBackupDir_TextChanged);
			// 
			// numericUpDownDelBackup
			// 
			this.numericUpDownDelBackup.Location = new System.Drawing.Point(110, 275);
			this.numericUpDownDelBackup.Name = "numericUpDownDelBackup";
			this.numericUpDownDelBackup.Size = new System.Drawing.Size(48, 21);
			this.numericUpDownDelBackup.TabIndex = 30;
			this.numericUpDownDelBackup.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDownDelBackup.Value = new decimal(new int[] {
            90,
            0,
            0,
            0});
			this.numericUpDownDelBackup.ValueChanged += new System.EventHandler(this.textBoxBackupDir_TextChanged);
			// 
			// textBoxRegRead
			// 
			this.textBoxRegRead.Location = new System.Drawing.Point(408, 16);
			this.textBoxRegRead.Name = "textBoxRegRead";
			this.textBoxRegRead.Size = new System.Drawing.Size(24, 21);
			this.textBoxRegRead.TabIndex = 31;
			this.textBoxRegRead.Text = resources.GetString("textBoxRegRead.Text");
			this.textBoxRegRead.Visible = false;
			// 
			// textBoxRegWrite
			// 
			this.textBoxRegWrite.Location = new System.Drawing.Point(440, 16);
			this.textBoxRegWrite.Name = "textBoxRegWrite";
			this.textBoxRegWrite.Size = new System.Drawing.Size(24, 21);
			this.textBoxRegWrite.TabIndex = 32;
			this.textBoxRegWrite.Text = resources.GetString("textBoxRegWrite.Text");
			this.textBoxRegWrite.Visible = false;
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPageFileManagement);
			this.tabControl1.Controls.Add(this.tabPageEmailSetting);
			this.tabControl1.Enabled = false;
			this.tabControl1.Location = new System.Drawing.Point(10, 42);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(578, 352);
			this.tabControl1.TabIndex = 33;
			// 
			// tabPageFileManagement
			// 
			this.tabPageFileManagement.Controls.Add(this.label13);
			this.tabPageFileManagement.Controls.Add(this.label2);
			this.tabPageFileManagement.Controls.Add(this.label3);
			this.tabPageFileManagement.Controls.Add(this.label5);
			this.tabPageFileManagement.Controls.Add(this.textBoxLogDir);
			this.tabPageFileManagement.Controls.Add(this.label4);
			this.tabPageFileManagement.Controls.Add(this.textBoxNameFormat);
			this.tabPageFileManagement.Controls.Add(this.label7);
			this.tabPageFileManagement.Controls.Add(this.textBoxBackupDir);
			this.tabPageFileManagement.Controls.Add(this.label6);
			this.tabPageFileManagement.Controls.Add(this.numericUpDownDelBackup);
			this.tabPageFileManagement.Controls.Add(this.buttonReset);
			this.tabPageFileManagement.Controls.Add(this.numericUpDownDelLog);
			this.tabPageFileManagement.Controls.Add(this.checkBoxDelLog);
			this.tabPageFileManagement.Controls.Add(this.buttonLogDir);
			this.tabPageFileManagement.Controls.Add(this.comboBoxDelLog);
			this.tabPageFileManagement.Controls.Add(this.buttonBackupDir);
			this.tabPageFileManagement.Controls.Add(this.label8);
			this.tabPageFileManagement.Controls.Add(this.label9);
			this.tabPageFileManagement.Controls.Add(this.label10);
			this.tabPageFileManagement.Controls.Add(this.label11);
			this.tabPageFileManagement.Controls.Add(this.checkBoxDelBackup);
			this.tabPageFileManagement.Controls.Add(this.label12);
			this.tabPageFileManagement.Controls.Add(this.comboBoxDelBackup);
			this.tabPageFileManagement.Location = new System.Drawing.Point(4, 21);
			this.tabPageFileManagement.Name = "tabPageFileManagement";
			this.tabPageFileManagement.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageFileManagement.Size = new System.Drawing.Size(570, 327);
			this.tabPageFileManagement.TabIndex = 0;
			this.tabPageFileManagement.Text = "文件管理";
			this.tabPageFileManagement.UseVisualStyleBackColor = true;
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(62, 303);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(365, 12);
			this.label13.TabIndex = 31;
			this.label13.Text = "注意：该选项将删除msdb数据库及内部缓存中过期的历史备份信息。";
			// 
			// tabPageEmailSetting
			// 
			this.tabPageEmailSetting.Controls.Add(this.checkBoxTLS);
			this.tabPageEmailSetting.Controls.Add(this.buttonSendTest);
			this.tabPageEmailSetting.Controls.Add(this.label19);
			this.tabPageEmailSetting.Controls.Add(this.label18);
			this.tabPageEmailSetting.Controls.Add(this.label17);
			this.tabPageEmailSetting.Controls.Add(this.label16);
			this.tabPageEmailSetting.Controls.Add(this.label15);
			this.tabPageEmailSetting.Controls.Add(this.numericUpDownPort);
			this.tabPageEmailSetting.Controls.Add(this.textBoxPasswd);
			this.tabPageEmailSetting.Controls.Add(this.textBoxUser);
			this.tabPageEmailSetting.Controls.Add(this.textBoxFrom);
			this.tabPageEmailSetting.Controls.Add(this.textBoxSmtp);
			this.tabPageEmailSetting.Controls.Add(this.label14);
			this.tabPageEmailSetting.Location = new System.Drawing.Point(4, 21);
			this.tabPageEmailSetting.Name = "tabPageEmailSetting";
			this.tabPageEmailSetting.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageEmailSetting.Size = new System.Drawing.Size(570, 327);
			this.tabPageEmailSetting.TabIndex = 1;
			this.tabPageEmailSetting.Text = "邮件设置";
			this.tabPageEmailSetting.UseVisualStyleBackColor = true;
			// 
			// label19
			// 
			this.label19.AutoSize = true;
			this.label19.Location = new System.Drawing.Point(56, 150);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(59, 12);
			this.label19.TabIndex = 9;
			this.label19.Text = "密码(&W)：";
			// 
			// label18
			// 
			this.label18.AutoSize = true;
			this.label18.Location = new System.Drawing.Point(44, 123);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(71, 12);
			this.label18.TabIndex = 7;
			this.label18.Text = "用户名(&U)：";
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new System.Drawing.Point(32, 96);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(83, 12);
			this.label17.TabIndex = 5;
			this.label17.Text = "邮箱地址(&F)：";
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.Location = new System.Drawing.Point(56, 68);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(59, 12);
			this.label16.TabIndex = 3;
			this.label16.Text = "端口(&P)：";
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new System.Drawing.Point(38, 42);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(77, 12);
			this.label15.TabIndex = 0;
			this.label15.Text = "&SMTP服务器：";
			// 
			// numericUpDownPort
			// 
			this.numericUpDownPort.Location = new System.Drawing.Point(118, 66);
			this.numericUpDownPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numericUpDownPort.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownPort.Name = "numericUpDownPort";
			this.numericUpDownPort.Size = new System.Drawing.Size(70, 21);
			this.numericUpDownPort.TabIndex = 4;
			this.numericUpDownPort.Value = new decimal(new int[] {
            25,
            0,
            0,
            0});
			this.numericUpDownPort.ValueChanged += new System.EventHandler(this.textBoxBackupDir_TextChanged);
			// 
			// textBoxPasswd
			// 
			this.textBoxPasswd.Location = new System.Drawing.Point(118, 147);
			this.textBoxPasswd.Name = "textBoxPasswd";
			this.textBoxPasswd.PasswordChar = '*';
			this.textBoxPasswd.Size = new System.Drawing.Size(226, 21);
			this.textBoxPasswd.TabIndex = 10;
			this.textBoxPasswd.TextChanged += new System.EventHandler(this.textBoxBackupDir_TextChanged);
			// 
			// textBoxUser
			// 
			this.textBoxUser.Location = new System.Drawing.Point(118, 120);
			this.textBoxUser.Name = "textBoxUser";
			this.textBoxUser.Size = new System.Drawing.Size(226, 21);
			this.textBoxUser.TabIndex = 8;
			this.textBoxUser.Enter += new System.EventHandler(this.textBoxUser_Enter);
			this.textBoxUser.TextChanged += new System.EventHandler(this.textBoxBackupDir_TextChanged);
			// 
			// textBoxFrom
			// 
			this.textBoxFrom.Location = new System.Drawing.Point(118, 93);
			this.textBoxFrom.Name = "textBoxFrom";
			this.textBoxFrom.Size = new System.Drawing.Size(226, 21);
			this.textBoxFrom.TabIndex = 6;
			this.textBoxFrom.TextChanged += new System.EventHandler(this.textBoxBackupDir_TextChanged);
			// 
			// textBoxSmtp
			// 
			this.textBoxSmtp.Location = new System.Drawing.Point(118, 39);
			this.textBoxSmtp.Name = "textBoxSmtp";
			this.textBoxSmtp.Size = new System.Drawing.Size(226, 21);
			this.textBoxSmtp.TabIndex = 1;
			this.textBoxSmtp.TextChanged += new System.EventHandler(this.textBoxBackupDir_TextChanged);
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(24, 16);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(209, 12);
			this.label14.TabIndex = 12;
			this.label14.Text = "请指定用于发送通知信件的帐号信息：";
			// 
			// buttonSendTest
			// 
			this.buttonSendTest.Location = new System.Drawing.Point(232, 174);
			this.buttonSendTest.Name = "buttonSendTest";
			this.buttonSendTest.Size = new System.Drawing.Size(112, 23);
			this.buttonSendTest.TabIndex = 11;
			this.buttonSendTest.Text = "发送测试邮件(&T)";
			this.buttonSendTest.UseVisualStyleBackColor = true;
			this.buttonSendTest.Click += new System.EventHandler(this.buttonSendTest_Click);
			// 
			// checkBoxTLS
			// 
			this.checkBoxTLS.AutoSize = true;
			this.checkBoxTLS.Location = new System.Drawing.Point(357, 41);
			this.checkBoxTLS.Name = "checkBoxTLS";
			this.checkBoxTLS.Size = new System.Drawing.Size(54, 16);
			this.checkBoxTLS.TabIndex = 2;
			this.checkBoxTLS.Text = "SMTPS";
			this.checkBoxTLS.UseVisualStyleBackColor = true;
			this.checkBoxTLS.CheckedChanged += new System.EventHandler(this.checkBoxTLS_CheckedChanged);
			// 
			// FormOptions
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(600, 435);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.textBoxRegWrite);
			this.Controls.Add(this.textBoxRegRead);
			this.Controls.Add(this.buttonApply);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.comboBoxServer);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormOptions";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "选项";
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelLog)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelBackup)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.tabControl1.ResumeLayout(false);
			this.tabPageFileManagement.ResumeLayout(false);
			this.tabPageFileManagement.PerformLayout();
			this.tabPageEmailSetting.ResumeLayout(false);
			this.tabPageEmailSetting.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Enables the age and unit inputs only while log deletion is on, then reports the toggle
		/// as an edit.
		/// </summary>
		private void checkBoxDelLog_CheckedChanged(object sender, System.EventArgs e)
		{
			label8.Enabled = checkBoxDelLog.Checked;
			numericUpDownDelLog.Enabled = checkBoxDelLog.Checked;
			comboBoxDelLog.Enabled = checkBoxDelLog.Checked;
			textBoxBackupDir_TextChanged(sender, e);
			return;
		}

		private void checkBoxDelBackup_CheckedChanged(object sender, System.EventArgs e)
		{
			// The msdb note (label13) is greyed out together with the retention inputs it
			// explains.
			label13.Enabled = label12.Enabled = checkBoxDelBackup.Checked;
			numericUpDownDelBackup.Enabled = checkBoxDelBackup.Checked;
			comboBoxDelBackup.Enabled = checkBoxDelBackup.Checked;
			textBoxBackupDir_TextChanged(sender, e);
		}

		private void buttonBackupDir_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The folder browser is opened against the selected instance's data access object
				// and machine name. Any failure, including one raised by the dialog, is shown
				// rather than thrown.
				FolderDialog dlg = new FolderDialog(((ServerInfo)servers[comboBoxServer.SelectedIndex]).Datc);
				dlg.HostName = ((ServerInfo)servers[comboBoxServer.SelectedIndex]).MachineName;
				dlg.SelectedPath = textBoxBackupDir.Text;
				if(dlg.ShowDialog(this) == DialogResult.OK)
				{
					textBoxBackupDir.Text = dlg.SelectedPath;
				}
			}
			catch(Exception exc)
			{
				MessageBox.Show("目录浏览窗口出错: "+exc.Message, "错误",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void buttonLogDir_Click(object sender, System.EventArgs e)
		{
			try
			{
				FolderDialog dlg = new FolderDialog(((ServerInfo)servers[comboBoxServer.SelectedIndex]).Datc);
				dlg.HostName = ((ServerInfo)servers[comboBoxServer.SelectedIndex]).MachineName;
				dlg.SelectedPath = textBoxLogDir.Text;
				if(dlg.ShowDialog(this) == DialogResult.OK)
				{
					textBoxLogDir.Text = dlg.SelectedPath;
				}
			}
			catch(Exception exc)
			{
				MessageBox.Show("目录浏览窗口出错: "+exc.Message, "错误",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Restores the same default pattern that the designer puts in textBoxNameFormat.
		/// </summary>
		private void buttonReset_Click(object sender, System.EventArgs e)
		{
			textBoxNameFormat.Text = "<TYPE>_<INSTANCE>_<DATABASE>_<DATETIME>.vbf";
		}

		private void comboBoxServer_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The tabs stay disabled unless the whole load below succeeds, so a failed read leaves
			// nothing editable.
			tabControl1.Enabled = false;

			ServerInfo svrInfo = (ServerInfo)servers[comboBoxServer.SelectedIndex];
			DataAccessTierClass dac = svrInfo.Datc;

			try
			{
				// An unreachable server has no Datc: that fails here and is reported below.
				string instance = dac.InstanceName;
				// Asks the server's shell for ALLUSERSPROFILE. The result is only the fallback log
				// folder for when the stored value is NULL.
				DataTable dataTable = dac.ExecWithCmdshell(
					"exec master..xp_cmdshell 'set ALLUSERSPROFILE'"
					);
				string defaultLogDir = null;
				if(dataTable.Rows.Count > 0 && !dataTable.Rows[0].IsNull(0))
					defaultLogDir = (string)dataTable.Rows[0][0];
				if(defaultLogDir != null)
				{
					// The first row comes back as "ALLUSERSPROFILE=path", so the prefix is cut off
					// and a fixed subfolder plus the instance name is appended.
					defaultLogDir = defaultLogDir.Remove(0, "ALLUSERSPROFILE=".Length);
					defaultLogDir = defaultLogDir+@"\Application Data\Zalsazo\SQL Backup\Log\"+instance;
				}

				// Holds the shared data-access object for the whole read, so other code that locks
				// the same object cannot use it at the same time.
				lock(dac)
				{
					using(SqlDataReader dataReader = dac.ExecReader(
						string.Format(textBoxRegRead.Text, instance)
						))
					{
						// No row means no settings could be read. The method returns before init
						// is set back to true, and the tabs stay disabled.
						if(dataReader.Read() == false)
						{
							dataReader.Close();
							MessageBox.Show(this, "读取配置信息失败", "错误",
								MessageBoxButtons.OK, MessageBoxIcon.Error);
							return;
						}
						// Switched off before any control is assigned, so every change event fired
						// below is ignored.
						init = false;
						textBoxBackupDir.Text = dataReader.IsDBNull(0)?"":dataReader.GetString(0);
						textBoxNameFormat.Text = dataReader.IsDBNull(1)?"":dataReader.GetString(1);
						textBoxLogDir.Text = dataReader.IsDBNull(2)?defaultLogDir:dataReader.GetString(2);
						checkBoxDelLog.Checked = dataReader.IsDBNull(3)?false:dataReader.GetInt32(3)!=0;
						// The unit is set before the amount because the conversion below depends
						// on it. Ages are stored in hours: with unit 0 (days), a stored 2160 shows
						// as 90, and an integer division shows a stored 30 as 1. NULL gives 90.
						comboBoxDelLog.SelectedIndex = dataReader.IsDBNull(5)?0:dataReader.GetInt32(5);
						numericUpDownDelLog.Value = dataReader.IsDBNull(4)?90:(comboBoxDelLog.SelectedIndex==0?dataReader.GetInt32(4)/24:dataReader.GetInt32(4));
						checkBoxDelBackup.Checked = dataReader.IsDBNull(6)?false:dataReader.GetInt32(6)!=0;
						comboBoxDelBackup.SelectedIndex = dataReader.IsDBNull(8)?0:dataReader.GetInt32(8);
						numericUpDownDelBackup.Value = dataReader.IsDBNull(7)?90:(comboBoxDelBackup.SelectedIndex==0?dataReader.GetInt32(7)/24:dataReader.GetInt32(7));
						textBoxSmtp.Text = dataReader.IsDBNull(9)?"":dataReader.GetString(9);
						numericUpDownPort.Value = dataReader.IsDBNull(10)?25:dataReader.GetInt32(10);
						textBoxFrom.Text = dataReader.IsDBNull(11)?"":dataReader.GetString(11);
						textBoxUser.Text = dataReader.IsDBNull(12)?"":dataReader.GetString(12);
						// The stored password is encrypted; Apply encrypts it again with the same
						// Encrypt class.
						textBoxPasswd.Text = dataReader.IsDBNull(13)?"":(new Encrypt()).DecryptString(dataReader.GetString(13));
						// The TLS flag is stored as text, and any value other than "on", in any
						// case, reads as unchecked.
						checkBoxTLS.Checked = dataReader.IsDBNull(14) ? false : dataReader.GetString(14).ToLower() == "on";
						dataReader.Close();
					}
				}
				// From here on, changes made by the user make the form dirty.
				init = true;

				tabControl1.Enabled = true;
			}
			catch(Exception exc)
			{
				MessageBox.Show(this, "读取配置信息失败: "+exc.Message, "错误",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Validates the fields in a fixed order and stops at the first failure. It marks the bad
		/// field and switches to the tab that holds it. Nothing is written unless every check
		/// passes.
		/// </summary>
		private void buttonApply_Click(object sender, System.EventArgs e)
		{
			ServerInfo svrInfo = (ServerInfo)servers[comboBoxServer.SelectedIndex];
			DataAccessTierClass dac = svrInfo.Datc;
			string instance = dac.InstanceName;

			// 数据验证
			errorProvider.Clear();
			// The SMTP server and the sender address must be given together or left empty
			// together.
			if(textBoxSmtp.Text != "" && textBoxFrom.Text == "")
			{
				tabControl1.SelectedIndex = 1;
				errorProvider.SetError(textBoxFrom, "不能为空");
				return;
			}
			if(textBoxSmtp.Text == "" && textBoxFrom.Text != "")
			{
				tabControl1.SelectedIndex = 1;
				errorProvider.SetError(textBoxSmtp, "不能为空");
				return;
			}
			// Requires a drive-letter path such as "D:\Backup". UNC paths and relative paths fail.
			if(!Regex.IsMatch(textBoxBackupDir.Text, @"^[A-Za-z]:\\[^"":*?<>|\r\n\t]*$"))
			{
				tabControl1.SelectedIndex = 0;
				errorProvider.SetError(textBoxBackupDir, "路径格式错误");
				return;
			}
			// Angle brackets are allowed here so that placeholders such as <TYPE> pass. Quotes,
			// colons, wildcards, pipes and control characters fail.
			if(!Regex.IsMatch(textBoxNameFormat.Text, @"^[^"":*?|\r\n\t]*$"))
			{
				tabControl1.SelectedIndex = 0;
				errorProvider.SetError(textBoxNameFormat, "文件名格式错误");
				return;
			}
			if(!Regex.IsMatch(textBoxLogDir.Text, @"^[A-Za-z]:\\[^"":*?<>|\r\n\t]*$"))
			{
				tabControl1.SelectedIndex = 0;
				errorProvider.SetError(textBoxLogDir, "路径格式错误");
				return;
			}
			// Accepts four dotted groups of 1–3 digits, or a host name whose last label has 2–4
			// letters. An empty value is allowed and skips the check.
			if(textBoxSmtp.Text != "" && !Regex.IsMatch(textBoxSmtp.Text, @"^((([0-9]{1,3}\.){3}[0-9]{1,3})|(([\w-]+\.)+[a-zA-Z]{2,4}))$"))
			{
				tabControl1.SelectedIndex = 1;
				errorProvider.SetError(textBoxSmtp, "网络地址格式错误");
				return;
			}
			if(textBoxFrom.Text != "" && !Regex.IsMatch(textBoxFrom.Text, @"^\w+([-+.]\w+)*@((([0-9]{1,3}\.){3}[0-9]{1,3})|(([\w-]+\.)+[a-zA-Z]{2,4}))$"))
			{
				tabControl1.SelectedIndex = 1;
				errorProvider.SetError(textBoxFrom, "邮件地址格式错误");
				return;
			}
			if(textBoxUser.Text != "" && !Regex.IsMatch(textBoxUser.Text, @"^\w+([-+.]\w+)*$"))
			{
				tabControl1.SelectedIndex = 1;
				errorProvider.SetError(textBoxUser, "用户名格式错误");
				return;
			}

			string formatString = textBoxRegWrite.Text;
			// Argument order must match the resource format string. Text values have single quotes
			// doubled for the SQL literal, ages with unit 0 are multiplied by 24 (90 days gives
			// 2160), and the password is written encrypted.
			string query = string.Format(formatString,
				instance,
				textBoxBackupDir.Text.Replace("'", "''"),
				textBoxNameFormat.Text.Replace("'", "''"),
				textBoxLogDir.Text.Replace("'", "''"),
				checkBoxDelLog.Checked?1:0,
				comboBoxDelLog.SelectedIndex==0?numericUpDownDelLog.Value*24:numericUpDownDelLog.Value,
				comboBoxDelLog.SelectedIndex,
				checkBoxDelBackup.Checked?1:0,
				comboBoxDelBackup.SelectedIndex==0?numericUpDownDelBackup.Value*24:numericUpDownDelBackup.Value,
				comboBoxDelBackup.SelectedIndex,
				textBoxSmtp.Text.Replace("'", "''"),
				numericUpDownPort.Value,
				textBoxFrom.Text.Replace("'", "''"),
				textBoxUser.Text.Replace("'", "''"),
				(new Encrypt()).EncryptString(textBoxPasswd.Text),
				checkBoxTLS.Checked? "on" : "off"
				);
			try
			{
				dac.ExecNoQueryWithCmdshell(query);
			}
			catch(Exception exc)
			{
				MessageBox.Show(this, "保存配置信息失败: "+exc.Message, "错误",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// Only after a successful write is the form clean again and the instance choice
			// unlocked. On failure the edits stay pending.
			buttonApply.Enabled = false;
			comboBoxServer.Enabled = true;
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Pending edits go through the same validation and save as Apply before the dialog
			// closes. Apply still enabled means they failed, so the dialog stays open with them.
			if(buttonApply.Enabled)
				buttonApply.PerformClick();
			if(buttonApply.Enabled)
			{
				// Because buttonOK carries DialogResult.OK, clearing it here keeps the dialog open
				// after a failed save.
				this.DialogResult = DialogResult.None;
				return;
			}
			this.Close();
		}

		/// <summary>
		/// Shared handler for every editable control. Once init is true, it enables Apply and OK
		/// and locks the instance choice so that unsaved edits are not replaced by another
		/// instance's load.
		/// </summary>
		private void textBoxBackupDir_TextChanged(object sender, System.EventArgs e)
		{
			if(init == false) return;
			buttonApply.Enabled = true;
			buttonOK.Enabled = true;
			comboBoxServer.Enabled = false;
		}

		private void textBoxUser_Enter(object sender, EventArgs e)
		{
			// Only an empty user name is prefilled. It becomes the text before the first "@" of
			// the sender address, or the whole address if there is none.
			if(textBoxUser.Text != "") return;
			if(textBoxFrom.Text.Contains("@"))
				textBoxUser.Text = textBoxFrom.Text.Remove(textBoxFrom.Text.IndexOf('@'));
			else
				textBoxUser.Text = textBoxFrom.Text;
		}

		private void checkBoxTLS_CheckedChanged(object sender, EventArgs e)
		{
			textBoxBackupDir_TextChanged(sender, e);
			// The port is switched only between the two defaults, 25 and 465. A custom port such
			// as 587 is left as it is.
			if (checkBoxTLS.Checked && numericUpDownPort.Value == 25) // 默认设置
				numericUpDownPort.Value = 465;
			else if (! checkBoxTLS.Checked && numericUpDownPort.Value == 465) //默认设置
				numericUpDownPort.Value = 25;
		}

		private void buttonSendTest_Click(object sender, EventArgs e)
		{
			// The test is refused while edits are unsaved, because the test dialog gets only the
			// instance's data access object and not the values on this form.
			if (buttonApply.Enabled)
			{
				errorProvider.Clear();
				errorProvider.SetError(buttonApply, "请先点击应用再发送测试邮件");
				return;
			}

			if (textBoxSmtp.Text == "")
			{
				errorProvider.SetError(textBoxSmtp, "不能为空");
				return;
			}
			if (textBoxFrom.Text == "")
			{
				errorProvider.SetError(textBoxFrom, "不能为空");
				return;
			}

			// 显示Dialog
			ServerInfo svrInfo = (ServerInfo)servers[comboBoxServer.SelectedIndex];
			// Opens the test dialog modally for the selected instance.
			new FormSendMailTest(svrInfo.Datc).ShowDialog();
		}
	}

}
