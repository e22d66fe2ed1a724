/*
 * A Windows Forms dialog that builds one backup schedule entry and appends it to the parent form's
 * list when OK is pressed. The top combo box picks one of four schedule kinds and switches the
 * outer tab control to the matching page. For recurring runs, the inner tab control picks the
 * daily, weekly or monthly page. Every value-changed handler rebuilds one of three description
 * labels: lblRecurr3 holds the date range, lblRecurr1 the repeat pattern and lblRecurr2 the time
 * of day. btnOK_Click later joins these labels into the entry's description and maps the control
 * values to numeric frequency fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SQLSrvGUI
{
	/// <summary>
	/// The dialog is modal-style with no maximize or minimize and no taskbar entry. It is centered
	/// on its parent and closes itself after OK or Cancel.
	/// </summary>
	public class FormSch : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label31;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.ComboBox cbScheduleType;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.TabPage pRecurring;
		private System.Windows.Forms.TabPage pSQLStart;
		private System.Windows.Forms.TabPage pCPUIdle;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TabPage pSinglOccur;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label30;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label37;
		private System.Windows.Forms.Label label36;



		private System.Windows.Forms.ComboBox cbIntervInDayUnit;
		private System.Windows.Forms.NumericUpDown UpDownIntervalInDay;
		private System.Windows.Forms.Label label32;
		private System.Windows.Forms.Label label33;
		/// <summary>
		/// tabContrlInterval is switched only from code, by DescRecurrInterval. Its tab strip is
		/// covered by panel2 to panel5, so the user picks the page through cbRecType.
		/// </summary>
		private System.Windows.Forms.TabControl tabContrlInterval;
		private System.Windows.Forms.TabPage pDaily;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.NumericUpDown UpDownDay;
		private System.Windows.Forms.TabPage pWeekly;
		private System.Windows.Forms.CheckBox chkSun;
		private System.Windows.Forms.CheckBox chkSat;
		private System.Windows.Forms.CheckBox chkFri;
		private System.Windows.Forms.CheckBox chkThur;
		private System.Windows.Forms.CheckBox chkWed;
		private System.Windows.Forms.CheckBox chkTues;
		private System.Windows.Forms.CheckBox chkMon;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.Label label24;
		private System.Windows.Forms.NumericUpDown UpDownWeek;
		private System.Windows.Forms.TabPage pMonthly;
		private System.Windows.Forms.ComboBox cbWeekDays;
		private System.Windows.Forms.Label label29;
		private System.Windows.Forms.NumericUpDown UpDownMonth2;

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label27;
		private System.Windows.Forms.NumericUpDown UpDownDayOfMonthInterv;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.NumericUpDown UpDownMonth1;


		private System.Windows.Forms.ComboBox cbRecType;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label label19;


		private System.Windows.Forms.Label label38;
		private System.Windows.Forms.Label label39;
		private System.Windows.Forms.Label label40;
		private System.Windows.Forms.Label label41;
		private System.Windows.Forms.Label label42;
		private System.Windows.Forms.DateTimePicker dateTimePickerStartDate;
		private System.Windows.Forms.DateTimePicker dateTimePickerEndDate;
		private System.Windows.Forms.RadioButton radioWeekDayOfMonth;
		/// <summary>
		/// errorProvider marks the control that caused btnOK_Click to return early without saving.
		/// </summary>
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.Windows.Forms.RadioButton radioDayOfMonth;
		private System.Windows.Forms.RadioButton radioOnceADay;
		private System.Windows.Forms.RadioButton radioTimesADay;





		private System.Windows.Forms.ComboBox cbWhichWeek;
		private System.Windows.Forms.Label lblDateOnce;

		private System.Windows.Forms.Label lblTimeOnce;
		private System.Windows.Forms.Label lblRecurr1;
		private System.Windows.Forms.Label lblRecurr2;
		private System.Windows.Forms.Label lblRecurr3;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox checkBoxNoEndDay;
		private System.Windows.Forms.DateTimePicker dateTimePickerRunAt;
		private System.Windows.Forms.DateTimePicker dateTimePickerStart;
		private System.Windows.Forms.DateTimePicker dateTimePickerEnd;
		private System.Windows.Forms.DateTimePicker dateTimePickerOnceDate;
		private System.Windows.Forms.DateTimePicker dateTimePickerOnceTime;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// frmBak is the form that opened this dialog; btnOK_Click adds the finished schedule to
		/// its bdDetail.SchSet.
		/// </summary>
		private FormBackup frmBak;
		public FormSch(FormBackup parent)
		{
			InitializeComponent();
			// Mono stacks panel2-5 under tabContrlInterval; raised, they hide its tab strip and show cbRecType as designed.
			this.Load += delegate { panel2.BringToFront(); panel3.BringToFront(); panel4.BringToFront(); panel5.BringToFront(); };
			frmBak = parent;
			// Each SelectedIndex assignment here raises that combo's changed handler. Index 0
			// moves tabControl off the designer's page 1 to the recurring page, and cbRecType 0
			// runs DescRecurrInterval for the daily pattern.
			this.cbScheduleType.SelectedIndex = 0;
			this.cbRecType.SelectedIndex = 0;
			this.cbWhichWeek.SelectedIndex = 0;
			this.cbWeekDays.SelectedIndex = 0;
			this.cbIntervInDayUnit.SelectedIndex = 0;

			// The chained assignment sets OnceTime first and StartDate last, and each setter
			// raises its ValueChanged handler. The StartDate handler copies the value into
			// EndDate.MinDate, so the end date can never be set earlier than the start date.
			this.dateTimePickerStartDate.Value 
				= this.dateTimePickerEndDate.Value 
				= this.dateTimePickerOnceDate.Value
				= this.dateTimePickerOnceTime.Value = System.DateTime.Now.AddMinutes(10);

			// MinDate is set after Value; the value it follows, ten minutes from now, is already
			// past this floor.
			this.dateTimePickerStartDate.MinDate 
				= this.dateTimePickerOnceDate.MinDate = new DateTime(2000,1,1);
			
			// These calls fill every description label once, so the text is correct even where no
			// change event has fired yet.
			DescSingle();

			// This is the same daily text that UpDownDay_ValueChanged produces, for example "每1天"
			// for the default value of 1.
			this.lblRecurr1.Text = "每" + this.UpDownDay.Value + "天";
			DescRecurrTime();
			DescRecurrPeriod();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cbScheduleType = new System.Windows.Forms.ComboBox();
			this.label31 = new System.Windows.Forms.Label();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.pRecurring = new System.Windows.Forms.TabPage();
			this.dateTimePickerEnd = new System.Windows.Forms.DateTimePicker();
			this.dateTimePickerStart = new System.Windows.Forms.DateTimePicker();
			this.dateTimePickerRunAt = new System.Windows.Forms.DateTimePicker();
			this.checkBoxNoEndDay = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.panel5 = new System.Windows.Forms.Panel();
			this.panel4 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.cbRecType = new System.Windows.Forms.ComboBox();
			this.label20 = new System.Windows.Forms.Label();
			this.lblRecurr3 = new System.Windows.Forms.Label();
			this.lblRecurr2 = new System.Windows.Forms.Label();
			this.label42 = new System.Windows.Forms.Label();
			this.label41 = new System.Windows.Forms.Label();
			this.label40 = new System.Windows.Forms.Label();
			this.dateTimePickerEndDate = new System.Windows.Forms.DateTimePicker();
			this.dateTimePickerStartDate = new System.Windows.Forms.DateTimePicker();
			this.label38 = new System.Windows.Forms.Label();
			this.label39 = new System.Windows.Forms.Label();
			this.label37 = new System.Windows.Forms.Label();
			this.label36 = new System.Windows.Forms.Label();
			this.cbIntervInDayUnit = new System.Windows.Forms.ComboBox();
			this.UpDownIntervalInDay = new System.Windows.Forms.NumericUpDown();
			this.label32 = new System.Windows.Forms.Label();
			this.label33 = new System.Windows.Forms.Label();
			this.tabContrlInterval = new System.Windows.Forms.TabControl();
			this.pDaily = new System.Windows.Forms.TabPage();
			this.label22 = new System.Windows.Forms.Label();
			this.label21 = new System.Windows.Forms.Label();
			this.UpDownDay = new System.Windows.Forms.NumericUpDown();
			this.pWeekly = new System.Windows.Forms.TabPage();
			this.chkSun = new System.Windows.Forms.CheckBox();
			this.chkSat = new System.Windows.Forms.CheckBox();
			this.chkFri = new System.Windows.Forms.CheckBox();
			this.chkThur = new System.Windows.Forms.CheckBox();
			this.chkWed = new System.Windows.Forms.CheckBox();
			this.chkTues = new System.Windows.Forms.CheckBox();
			this.chkMon = new System.Windows.Forms.CheckBox();
			this.label23 = new System.Windows.Forms.Label();
			this.label24 = new System.Windows.Forms.Label();
			this.UpDownWeek = new System.Windows.Forms.NumericUpDown();
			this.pMonthly = new System.Windows.Forms.TabPage();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioDayOfMonth = new System.Windows.Forms.RadioButton();
			this.radioWeekDayOfMonth = new System.Windows.Forms.RadioButton();
			this.cbWhichWeek = new System.Windows.Forms.ComboBox();
			this.cbWeekDays = new System.Windows.Forms.ComboBox();
			this.label29 = new System.Windows.Forms.Label();
			this.UpDownMonth2 = new System.Windows.Forms.NumericUpDown();
			this.label27 = new System.Windows.Forms.Label();
			this.UpDownDayOfMonthInterv = new System.Windows.Forms.NumericUpDown();
			this.label25 = new System.Windows.Forms.Label();
			this.UpDownMonth1 = new System.Windows.Forms.NumericUpDown();
			this.label18 = new System.Windows.Forms.Label();
			this.label19 = new System.Windows.Forms.Label();
			this.lblRecurr1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.radioTimesADay = new System.Windows.Forms.RadioButton();
			this.radioOnceADay = new System.Windows.Forms.RadioButton();
			this.pSinglOccur = new System.Windows.Forms.TabPage();
			this.dateTimePickerOnceTime = new System.Windows.Forms.DateTimePicker();
			this.label15 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.dateTimePickerOnceDate = new System.Windows.Forms.DateTimePicker();
			this.label13 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.label30 = new System.Windows.Forms.Label();
			this.lblTimeOnce = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.lblDateOnce = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.pSQLStart = new System.Windows.Forms.TabPage();
			this.label7 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.pCPUIdle = new System.Windows.Forms.TabPage();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.errorProvider = new System.Windows.Forms.ErrorProvider();
			this.panel1 = new System.Windows.Forms.Panel();
			this.tabControl.SuspendLayout();
			this.pRecurring.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.UpDownIntervalInDay)).BeginInit();
			this.tabContrlInterval.SuspendLayout();
			this.pDaily.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.UpDownDay)).BeginInit();
			this.pWeekly.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.UpDownWeek)).BeginInit();
			this.pMonthly.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.UpDownMonth2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.UpDownDayOfMonthInterv)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.UpDownMonth1)).BeginInit();
			this.pSinglOccur.SuspendLayout();
			this.pSQLStart.SuspendLayout();
			this.pCPUIdle.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// cbScheduleType
			// 
			this.cbScheduleType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbScheduleType.Items.AddRange(new object[] {
																"周期运行",
																"单次运行",
																"SQL Server Agent 启动后运行",
																"CPU空闲时候运行"});
			this.cbScheduleType.Location = new System.Drawing.Point(104, 16);
			this.cbScheduleType.Name = "cbScheduleType";
			this.cbScheduleType.Size = new System.Drawing.Size(224, 20);
			this.cbScheduleType.TabIndex = 51;
			this.cbScheduleType.SelectedIndexChanged += new System.EventHandler(this.cbScheduleTypeChanged);
			// 
			// label31
			// 
			this.label31.AutoSize = true;
			this.label31.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.label31.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label31.Location = new System.Drawing.Point(16, 20);
			this.label31.Name = "label31";
			this.label31.Size = new System.Drawing.Size(85, 17);
			this.label31.TabIndex = 50;
			this.label31.Text = "调度类型(&T)：";
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.pRecurring);
			this.tabControl.Controls.Add(this.pSinglOccur);
			this.tabControl.Controls.Add(this.pSQLStart);
			this.tabControl.Controls.Add(this.pCPUIdle);
			this.tabControl.Location = new System.Drawing.Point(-8, 24);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 1;
			this.tabControl.Size = new System.Drawing.Size(560, 488);
			this.tabControl.TabIndex = 52;
			// 
			// pRecurring
			// 
			this.pRecurring.Controls.Add(this.dateTimePickerEnd);
			this.pRecurring.Controls.Add(this.dateTimePickerStart);
			this.pRecurring.Controls.Add(this.dateTimePickerRunAt);
			this.pRecurring.Controls.Add(this.checkBoxNoEndDay);
			this.pRecurring.Controls.Add(this.label1);
			this.pRecurring.Controls.Add(this.panel5);
			this.pRecurring.Controls.Add(this.panel4);
			this.pRecurring.Controls.Add(this.panel3);
			this.pRecurring.Controls.Add(this.panel2);
			this.pRecurring.Controls.Add(this.lblRecurr3);
			this.pRecurring.Controls.Add(this.lblRecurr2);
			this.pRecurring.Controls.Add(this.label42);
			this.pRecurring.Controls.Add(this.label41);
			this.pRecurring.Controls.Add(this.label40);
			this.pRecurring.Controls.Add(this.dateTimePickerEndDate);
			this.pRecurring.Controls.Add(this.dateTimePickerStartDate);
			this.pRecurring.Controls.Add(this.label38);
			this.pRecurring.Controls.Add(this.label39);
			this.pRecurring.Controls.Add(this.label37);
			this.pRecurring.Controls.Add(this.label36);
			this.pRecurring.Controls.Add(this.cbIntervInDayUnit);
			this.pRecurring.Controls.Add(this.UpDownIntervalInDay);
			this.pRecurring.Controls.Add(this.label32);
			this.pRecurring.Controls.Add(this.label33);
			this.pRecurring.Controls.Add(this.tabContrlInterval);
			this.pRecurring.Controls.Add(this.label18);
			this.pRecurring.Controls.Add(this.label19);
			this.pRecurring.Controls.Add(this.lblRecurr1);
			this.pRecurring.Controls.Add(this.label2);
			this.pRecurring.Controls.Add(this.radioTimesADay);
			this.pRecurring.Controls.Add(this.radioOnceADay);
			this.pRecurring.Location = new System.Drawing.Point(4, 21);
			this.pRecurring.Name = "pRecurring";
			this.pRecurring.Size = new System.Drawing.Size(552, 463);
			this.pRecurring.TabIndex = 1;
			this.pRecurring.Text = "pRecurring";
			// 
			// dateTimePickerEnd
			// 
			this.dateTimePickerEnd.Enabled = false;
			this.dateTimePickerEnd.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.dateTimePickerEnd.Location = new System.Drawing.Point(336, 320);
			this.dateTimePickerEnd.Name = "dateTimePickerEnd";
			this.dateTimePickerEnd.ShowUpDown = true;
			this.dateTimePickerEnd.Size = new System.Drawing.Size(80, 21);
			this.dateTimePickerEnd.TabIndex = 142;
			this.dateTimePickerEnd.Value = new System.DateTime(2007, 10, 25, 23, 59, 59, 0);
			this.dateTimePickerEnd.ValueChanged += new System.EventHandler(this.dateTimePickerEnd_ValueChanged);
			// 
			// dateTimePickerStart
			// 
			this.dateTimePickerStart.Enabled = false;
			this.dateTimePickerStart.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.dateTimePickerStart.Location = new System.Drawing.Point(336, 296);
			this.dateTimePickerStart.Name = "dateTimePickerStart";
			this.dateTimePickerStart.ShowUpDown = true;
			this.dateTimePickerStart.Size = new System.Drawing.Size(80, 21);
			this.dateTimePickerStart.TabIndex = 141;
			this.dateTimePickerStart.Value = new System.DateTime(2007, 10, 25, 0, 0, 0, 0);
			this.dateTimePickerStart.ValueChanged += new System.EventHandler(this.dateTimePickerStart_ValueChanged);
			// 
			// dateTimePickerRunAt
			// 
			this.dateTimePickerRunAt.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.dateTimePickerRunAt.Location = new System.Drawing.Point(128, 264);
			this.dateTimePickerRunAt.Name = "dateTimePickerRunAt";
			this.dateTimePickerRunAt.ShowUpDown = true;
			this.dateTimePickerRunAt.Size = new System.Drawing.Size(80, 21);
			this.dateTimePickerRunAt.TabIndex = 140;
			this.dateTimePickerRunAt.Value = new System.DateTime(2007, 10, 25, 0, 0, 0, 0);
			this.dateTimePickerRunAt.ValueChanged += new System.EventHandler(this.dateTimePickerRunAt_ValueChanged);
			// 
			// checkBoxNoEndDay
			// 
			this.checkBoxNoEndDay.Checked = true;
			this.checkBoxNoEndDay.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxNoEndDay.Location = new System.Drawing.Point(256, 424);
			this.checkBoxNoEndDay.Name = "checkBoxNoEndDay";
			this.checkBoxNoEndDay.TabIndex = 139;
			this.checkBoxNoEndDay.Text = "无结束日期";
			this.checkBoxNoEndDay.CheckedChanged += new System.EventHandler(this.checkBoxNoEndDay_CheckedChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(56, 428);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(66, 17);
			this.label1.TabIndex = 138;
			this.label1.Text = "结束日期：";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// panel5
			// 
			this.panel5.Location = new System.Drawing.Point(456, 144);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(40, 72);
			this.panel5.TabIndex = 137;
			// 
			// panel4
			// 
			this.panel4.Location = new System.Drawing.Point(16, 144);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(32, 72);
			this.panel4.TabIndex = 136;
			// 
			// panel3
			// 
			this.panel3.Location = new System.Drawing.Point(16, 216);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(480, 16);
			this.panel3.TabIndex = 135;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.cbRecType);
			this.panel2.Controls.Add(this.label20);
			this.panel2.Location = new System.Drawing.Point(16, 104);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(480, 40);
			this.panel2.TabIndex = 134;
			// 
			// cbRecType
			// 
			this.cbRecType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbRecType.Items.AddRange(new object[] {
														   "每天",
														   "每周",
														   "每月"});
			this.cbRecType.Location = new System.Drawing.Point(112, 8);
			this.cbRecType.Name = "cbRecType";
			this.cbRecType.Size = new System.Drawing.Size(224, 20);
			this.cbRecType.TabIndex = 110;
			this.cbRecType.SelectedIndexChanged += new System.EventHandler(this.PeriodTypeChanged);
			// 
			// label20
			// 
			this.label20.AutoSize = true;
			this.label20.Location = new System.Drawing.Point(56, 12);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(54, 17);
			this.label20.TabIndex = 109;
			this.label20.Text = "发生于：";
			this.label20.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblRecurr3
			// 
			this.lblRecurr3.AutoSize = true;
			this.lblRecurr3.Location = new System.Drawing.Point(72, 16);
			this.lblRecurr3.Name = "lblRecurr3";
			this.lblRecurr3.Size = new System.Drawing.Size(35, 17);
			this.lblRecurr3.TabIndex = 133;
			this.lblRecurr3.Text = "desc3";
			// 
			// lblRecurr2
			// 
			this.lblRecurr2.AutoSize = true;
			this.lblRecurr2.Location = new System.Drawing.Point(72, 52);
			this.lblRecurr2.Name = "lblRecurr2";
			this.lblRecurr2.Size = new System.Drawing.Size(35, 17);
			this.lblRecurr2.TabIndex = 132;
			this.lblRecurr2.Text = "desc2";
			// 
			// label42
			// 
			this.label42.AutoSize = true;
			this.label42.Location = new System.Drawing.Point(280, 424);
			this.label42.Name = "label42";
			this.label42.Size = new System.Drawing.Size(0, 17);
			this.label42.TabIndex = 130;
			this.label42.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// label41
			// 
			this.label41.AutoSize = true;
			this.label41.Location = new System.Drawing.Point(280, 392);
			this.label41.Name = "label41";
			this.label41.Size = new System.Drawing.Size(0, 17);
			this.label41.TabIndex = 128;
			this.label41.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// label40
			// 
			this.label40.AutoSize = true;
			this.label40.Location = new System.Drawing.Point(56, 396);
			this.label40.Name = "label40";
			this.label40.Size = new System.Drawing.Size(66, 17);
			this.label40.TabIndex = 127;
			this.label40.Text = "开始日期：";
			this.label40.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// dateTimePickerEndDate
			// 
			this.dateTimePickerEndDate.Enabled = false;
			this.dateTimePickerEndDate.Location = new System.Drawing.Point(128, 424);
			this.dateTimePickerEndDate.Name = "dateTimePickerEndDate";
			this.dateTimePickerEndDate.Size = new System.Drawing.Size(112, 21);
			this.dateTimePickerEndDate.TabIndex = 126;
			this.dateTimePickerEndDate.Value = new System.DateTime(2007, 8, 9, 14, 57, 15, 109);
			this.dateTimePickerEndDate.ValueChanged += new System.EventHandler(this.dateTimePickerEndDate_ValueChanged);
			// 
			// dateTimePickerStartDate
			// 
			this.dateTimePickerStartDate.Location = new System.Drawing.Point(128, 392);
			this.dateTimePickerStartDate.Name = "dateTimePickerStartDate";
			this.dateTimePickerStartDate.Size = new System.Drawing.Size(112, 21);
			this.dateTimePickerStartDate.TabIndex = 125;
			this.dateTimePickerStartDate.Value = new System.DateTime(2007, 8, 9, 14, 57, 15, 109);
			this.dateTimePickerStartDate.ValueChanged += new System.EventHandler(this.dateTimePickerStartDate_ValueChanged);
			// 
			// label38
			// 
			this.label38.BackColor = System.Drawing.SystemColors.ControlText;
			this.label38.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label38.Location = new System.Drawing.Point(88, 368);
			this.label38.Name = "label38";
			this.label38.Size = new System.Drawing.Size(440, 1);
			this.label38.TabIndex = 124;
			// 
			// label39
			// 
			this.label39.AutoSize = true;
			this.label39.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label39.Location = new System.Drawing.Point(24, 360);
			this.label39.Name = "label39";
			this.label39.Size = new System.Drawing.Size(54, 17);
			this.label39.TabIndex = 123;
			this.label39.Text = "持续时间";
			// 
			// label37
			// 
			this.label37.AutoSize = true;
			this.label37.Location = new System.Drawing.Point(272, 324);
			this.label37.Name = "label37";
			this.label37.Size = new System.Drawing.Size(66, 17);
			this.label37.TabIndex = 120;
			this.label37.Text = "结束时间：";
			this.label37.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// label36
			// 
			this.label36.AutoSize = true;
			this.label36.Location = new System.Drawing.Point(272, 300);
			this.label36.Name = "label36";
			this.label36.Size = new System.Drawing.Size(66, 17);
			this.label36.TabIndex = 119;
			this.label36.Text = "开始时间：";
			this.label36.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// cbIntervInDayUnit
			// 
			this.cbIntervInDayUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbIntervInDayUnit.Enabled = false;
			this.cbIntervInDayUnit.Items.AddRange(new object[] {
																   "小时",
																   "分钟"});
			this.cbIntervInDayUnit.Location = new System.Drawing.Point(176, 296);
			this.cbIntervInDayUnit.Name = "cbIntervInDayUnit";
			this.cbIntervInDayUnit.Size = new System.Drawing.Size(64, 20);
			this.cbIntervInDayUnit.TabIndex = 118;
			this.cbIntervInDayUnit.SelectedIndexChanged += new System.EventHandler(this.cbIntervInDayUnit_SelectedIndexChanged);
			// 
			// UpDownIntervalInDay
			// 
			this.UpDownIntervalInDay.Enabled = false;
			this.UpDownIntervalInDay.Location = new System.Drawing.Point(128, 296);
			this.UpDownIntervalInDay.Maximum = new System.Decimal(new int[] {
																				24,
																				0,
																				0,
																				0});
			this.UpDownIntervalInDay.Minimum = new System.Decimal(new int[] {
																				1,
																				0,
																				0,
																				0});
			this.UpDownIntervalInDay.Name = "UpDownIntervalInDay";
			this.UpDownIntervalInDay.Size = new System.Drawing.Size(48, 21);
			this.UpDownIntervalInDay.TabIndex = 117;
			this.UpDownIntervalInDay.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.UpDownIntervalInDay.Value = new System.Decimal(new int[] {
																			  1,
																			  0,
																			  0,
																			  0});
			this.UpDownIntervalInDay.ValueChanged += new System.EventHandler(this.UpDownIntervalInDay_ValueChanged);
			// 
			// label32
			// 
			this.label32.BackColor = System.Drawing.SystemColors.ControlText;
			this.label32.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label32.Location = new System.Drawing.Point(96, 248);
			this.label32.Name = "label32";
			this.label32.Size = new System.Drawing.Size(432, 1);
			this.label32.TabIndex = 113;
			// 
			// label33
			// 
			this.label33.AutoSize = true;
			this.label33.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label33.Location = new System.Drawing.Point(24, 240);
			this.label33.Name = "label33";
			this.label33.Size = new System.Drawing.Size(54, 17);
			this.label33.TabIndex = 112;
			this.label33.Text = "每天频率";
			// 
			// tabContrlInterval
			// 
			this.tabContrlInterval.Controls.Add(this.pDaily);
			this.tabContrlInterval.Controls.Add(this.pWeekly);
			this.tabContrlInterval.Controls.Add(this.pMonthly);
			this.tabContrlInterval.Location = new System.Drawing.Point(28, 104);
			this.tabContrlInterval.Name = "tabContrlInterval";
			this.tabContrlInterval.SelectedIndex = 0;
			this.tabContrlInterval.Size = new System.Drawing.Size(440, 120);
			this.tabContrlInterval.TabIndex = 111;
			// 
			// pDaily
			// 
			this.pDaily.Controls.Add(this.label22);
			this.pDaily.Controls.Add(this.label21);
			this.pDaily.Controls.Add(this.UpDownDay);
			this.pDaily.Location = new System.Drawing.Point(4, 21);
			this.pDaily.Name = "pDaily";
			this.pDaily.Size = new System.Drawing.Size(432, 95);
			this.pDaily.TabIndex = 0;
			this.pDaily.Text = "pDaily";
			// 
			// label22
			// 
			this.label22.AutoSize = true;
			this.label22.Location = new System.Drawing.Point(152, 28);
			this.label22.Name = "label22";
			this.label22.Size = new System.Drawing.Size(66, 17);
			this.label22.TabIndex = 78;
			this.label22.Text = "天运行一次";
			this.label22.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// label21
			// 
			this.label21.AutoSize = true;
			this.label21.Location = new System.Drawing.Point(72, 28);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(17, 17);
			this.label21.TabIndex = 77;
			this.label21.Text = "每";
			this.label21.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// UpDownDay
			// 
			this.UpDownDay.Location = new System.Drawing.Point(96, 24);
			this.UpDownDay.Minimum = new System.Decimal(new int[] {
																	  1,
																	  0,
																	  0,
																	  0});
			this.UpDownDay.Name = "UpDownDay";
			this.UpDownDay.Size = new System.Drawing.Size(48, 21);
			this.UpDownDay.TabIndex = 76;
			this.UpDownDay.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.UpDownDay.Value = new System.Decimal(new int[] {
																	1,
																	0,
																	0,
																	0});
			this.UpDownDay.ValueChanged += new System.EventHandler(this.UpDownDay_ValueChanged);
			// 
			// pWeekly
			// 
			this.pWeekly.Controls.Add(this.chkSun);
			this.pWeekly.Controls.Add(this.chkSat);
			this.pWeekly.Controls.Add(this.chkFri);
			this.pWeekly.Controls.Add(this.chkThur);
			this.pWeekly.Controls.Add(this.chkWed);
			this.pWeekly.Controls.Add(this.chkTues);
			this.pWeekly.Controls.Add(this.chkMon);
			this.pWeekly.Controls.Add(this.label23);
			this.pWeekly.Controls.Add(this.label24);
			this.pWeekly.Controls.Add(this.UpDownWeek);
			this.pWeekly.Location = new System.Drawing.Point(4, 21);
			this.pWeekly.Name = "pWeekly";
			this.pWeekly.Size = new System.Drawing.Size(432, 95);
			this.pWeekly.TabIndex = 1;
			this.pWeekly.Text = "pWeekly";
			this.pWeekly.Visible = false;
			// 
			// chkSun
			// 
			this.chkSun.Location = new System.Drawing.Point(160, 72);
			this.chkSun.Name = "chkSun";
			this.chkSun.Size = new System.Drawing.Size(72, 24);
			this.chkSun.TabIndex = 88;
			this.chkSun.Text = "星期日";
			this.chkSun.CheckedChanged += new System.EventHandler(this.chkFri_CheckedChanged);
			// 
			// chkSat
			// 
			this.chkSat.Location = new System.Drawing.Point(96, 72);
			this.chkSat.Name = "chkSat";
			this.chkSat.Size = new System.Drawing.Size(72, 24);
			this.chkSat.TabIndex = 87;
			this.chkSat.Text = "星期六";
			this.chkSat.CheckedChanged += new System.EventHandler(this.chkFri_CheckedChanged);
			// 
			// chkFri
			// 
			this.chkFri.Checked = true;
			this.chkFri.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkFri.Location = new System.Drawing.Point(352, 48);
			this.chkFri.Name = "chkFri";
			this.chkFri.Size = new System.Drawing.Size(72, 24);
			this.chkFri.TabIndex = 86;
			this.chkFri.Text = "星期五";
			this.chkFri.CheckedChanged += new System.EventHandler(this.chkFri_CheckedChanged);
			// 
			// chkThur
			// 
			this.chkThur.Checked = true;
			this.chkThur.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkThur.Location = new System.Drawing.Point(288, 48);
			this.chkThur.Name = "chkThur";
			this.chkThur.Size = new System.Drawing.Size(72, 24);
			this.chkThur.TabIndex = 85;
			this.chkThur.Text = "星期四";
			this.chkThur.CheckedChanged += new System.EventHandler(this.chkFri_CheckedChanged);
			// 
			// chkWed
			// 
			this.chkWed.Checked = true;
			this.chkWed.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkWed.Location = new System.Drawing.Point(224, 48);
			this.chkWed.Name = "chkWed";
			this.chkWed.Size = new System.Drawing.Size(72, 24);
			this.chkWed.TabIndex = 84;
			this.chkWed.Text = "星期三";
			this.chkWed.CheckedChanged += new System.EventHandler(this.chkFri_CheckedChanged);
			// 
			// chkTues
			// 
			this.chkTues.Checked = true;
			this.chkTues.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkTues.Location = new System.Drawing.Point(160, 48);
			this.chkTues.Name = "chkTues";
			this.chkTues.Size = new System.Drawing.Size(72, 24);
			this.chkTues.TabIndex = 83;
			this.chkTues.Text = "星期二";
			this.chkTues.CheckedChanged += new System.EventHandler(this.chkFri_CheckedChanged);
			// 
			// chkMon
			// 
			this.chkMon.Checked = true;
			this.chkMon.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkMon.Location = new System.Drawing.Point(96, 48);
			this.chkMon.Name = "chkMon";
			this.chkMon.Size = new System.Drawing.Size(72, 24);
			this.chkMon.TabIndex = 82;
			this.chkMon.Text = "星期一";
			this.chkMon.CheckedChanged += new System.EventHandler(this.chkFri_CheckedChanged);
			// 
			// label23
			// 
			this.label23.AutoSize = true;
			this.label23.Location = new System.Drawing.Point(152, 28);
			this.label23.Name = "label23";
			this.label23.Size = new System.Drawing.Size(29, 17);
			this.label23.TabIndex = 81;
			this.label23.Text = "周的";
			this.label23.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// label24
			// 
			this.label24.AutoSize = true;
			this.label24.Location = new System.Drawing.Point(72, 28);
			this.label24.Name = "label24";
			this.label24.Size = new System.Drawing.Size(17, 17);
			this.label24.TabIndex = 80;
			this.label24.Text = "每";
			this.label24.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// UpDownWeek
			// 
			this.UpDownWeek.Location = new System.Drawing.Point(96, 24);
			this.UpDownWeek.Maximum = new System.Decimal(new int[] {
																	   1440,
																	   0,
																	   0,
																	   0});
			this.UpDownWeek.Minimum = new System.Decimal(new int[] {
																	   1,
																	   0,
																	   0,
																	   0});
			this.UpDownWeek.Name = "UpDownWeek";
			this.UpDownWeek.Size = new System.Drawing.Size(48, 21);
			this.UpDownWeek.TabIndex = 79;
			this.UpDownWeek.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.UpDownWeek.Value = new System.Decimal(new int[] {
																	 1,
																	 0,
																	 0,
																	 0});
			this.UpDownWeek.ValueChanged += new System.EventHandler(this.UpDownWeek_ValueChanged);
			// 
			// pMonthly
			// 
			this.pMonthly.Controls.Add(this.groupBox1);
			this.pMonthly.Location = new System.Drawing.Point(4, 21);
			this.pMonthly.Name = "pMonthly";
			this.pMonthly.Size = new System.Drawing.Size(432, 95);
			this.pMonthly.TabIndex = 2;
			this.pMonthly.Text = "pMonthly";
			this.pMonthly.Visible = false;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.radioDayOfMonth);
			this.groupBox1.Controls.Add(this.radioWeekDayOfMonth);
			this.groupBox1.Controls.Add(this.cbWhichWeek);
			this.groupBox1.Controls.Add(this.cbWeekDays);
			this.groupBox1.Controls.Add(this.label29);
			this.groupBox1.Controls.Add(this.UpDownMonth2);
			this.groupBox1.Controls.Add(this.label27);
			this.groupBox1.Controls.Add(this.UpDownDayOfMonthInterv);
			this.groupBox1.Controls.Add(this.label25);
			this.groupBox1.Controls.Add(this.UpDownMonth1);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(432, 95);
			this.groupBox1.TabIndex = 89;
			this.groupBox1.TabStop = false;
			// 
			// radioDayOfMonth
			// 
			this.radioDayOfMonth.Checked = true;
			this.radioDayOfMonth.Location = new System.Drawing.Point(56, 24);
			this.radioDayOfMonth.Name = "radioDayOfMonth";
			this.radioDayOfMonth.Size = new System.Drawing.Size(32, 24);
			this.radioDayOfMonth.TabIndex = 132;
			this.radioDayOfMonth.TabStop = true;
			this.radioDayOfMonth.Text = "每";
			this.radioDayOfMonth.CheckedChanged += new System.EventHandler(this.radioDayOfMonth_CheckedChanged);
			// 
			// radioWeekDayOfMonth
			// 
			this.radioWeekDayOfMonth.Location = new System.Drawing.Point(56, 56);
			this.radioWeekDayOfMonth.Name = "radioWeekDayOfMonth";
			this.radioWeekDayOfMonth.Size = new System.Drawing.Size(32, 24);
			this.radioWeekDayOfMonth.TabIndex = 133;
			this.radioWeekDayOfMonth.Text = "每";
			// 
			// cbWhichWeek
			// 
			this.cbWhichWeek.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbWhichWeek.Enabled = false;
			this.cbWhichWeek.Items.AddRange(new object[] {
															 "第一个",
															 "第二个",
															 "第三个",
															 "第四个",
															 "最后一个"});
			this.cbWhichWeek.Location = new System.Drawing.Point(192, 56);
			this.cbWhichWeek.Name = "cbWhichWeek";
			this.cbWhichWeek.Size = new System.Drawing.Size(81, 20);
			this.cbWhichWeek.TabIndex = 95;
			this.cbWhichWeek.SelectedIndexChanged += new System.EventHandler(this.cbWeekDays_SelectedIndexChanged);
			// 
			// cbWeekDays
			// 
			this.cbWeekDays.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbWeekDays.Enabled = false;
			this.cbWeekDays.Items.AddRange(new object[] {
															"星期日",
															"星期一",
															"星期二",
															"星期三",
															"星期四",
															"星期五",
															"星期六"});
			this.cbWeekDays.Location = new System.Drawing.Point(272, 56);
			this.cbWeekDays.Name = "cbWeekDays";
			this.cbWeekDays.Size = new System.Drawing.Size(64, 20);
			this.cbWeekDays.TabIndex = 94;
			this.cbWeekDays.SelectedIndexChanged += new System.EventHandler(this.cbWeekDays_SelectedIndexChanged);
			// 
			// label29
			// 
			this.label29.AutoSize = true;
			this.label29.Location = new System.Drawing.Point(144, 60);
			this.label29.Name = "label29";
			this.label29.Size = new System.Drawing.Size(42, 17);
			this.label29.TabIndex = 92;
			this.label29.Text = "个月的";
			this.label29.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// UpDownMonth2
			// 
			this.UpDownMonth2.Enabled = false;
			this.UpDownMonth2.Location = new System.Drawing.Point(96, 56);
			this.UpDownMonth2.Maximum = new System.Decimal(new int[] {
																		 99,
																		 0,
																		 0,
																		 0});
			this.UpDownMonth2.Minimum = new System.Decimal(new int[] {
																		 1,
																		 0,
																		 0,
																		 0});
			this.UpDownMonth2.Name = "UpDownMonth2";
			this.UpDownMonth2.Size = new System.Drawing.Size(48, 21);
			this.UpDownMonth2.TabIndex = 91;
			this.UpDownMonth2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.UpDownMonth2.Value = new System.Decimal(new int[] {
																	   1,
																	   0,
																	   0,
																	   0});
			this.UpDownMonth2.ValueChanged += new System.EventHandler(this.UpDownDayOfMonthInterv_ValueChanged);
			// 
			// label27
			// 
			this.label27.AutoSize = true;
			this.label27.Location = new System.Drawing.Point(248, 28);
			this.label27.Name = "label27";
			this.label27.Size = new System.Drawing.Size(17, 17);
			this.label27.TabIndex = 86;
			this.label27.Text = "号";
			this.label27.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// UpDownDayOfMonthInterv
			// 
			this.UpDownDayOfMonthInterv.Location = new System.Drawing.Point(192, 24);
			this.UpDownDayOfMonthInterv.Maximum = new System.Decimal(new int[] {
																				   31,
																				   0,
																				   0,
																				   0});
			this.UpDownDayOfMonthInterv.Minimum = new System.Decimal(new int[] {
																				   1,
																				   0,
																				   0,
																				   0});
			this.UpDownDayOfMonthInterv.Name = "UpDownDayOfMonthInterv";
			this.UpDownDayOfMonthInterv.Size = new System.Drawing.Size(48, 21);
			this.UpDownDayOfMonthInterv.TabIndex = 85;
			this.UpDownDayOfMonthInterv.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.UpDownDayOfMonthInterv.Value = new System.Decimal(new int[] {
																				 1,
																				 0,
																				 0,
																				 0});
			this.UpDownDayOfMonthInterv.ValueChanged += new System.EventHandler(this.UpDownDayOfMonthInterv_ValueChanged);
			// 
			// label25
			// 
			this.label25.AutoSize = true;
			this.label25.Location = new System.Drawing.Point(144, 28);
			this.label25.Name = "label25";
			this.label25.Size = new System.Drawing.Size(42, 17);
			this.label25.TabIndex = 84;
			this.label25.Text = "个月的";
			this.label25.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// UpDownMonth1
			// 
			this.UpDownMonth1.Location = new System.Drawing.Point(96, 24);
			this.UpDownMonth1.Maximum = new System.Decimal(new int[] {
																		 99,
																		 0,
																		 0,
																		 0});
			this.UpDownMonth1.Minimum = new System.Decimal(new int[] {
																		 1,
																		 0,
																		 0,
																		 0});
			this.UpDownMonth1.Name = "UpDownMonth1";
			this.UpDownMonth1.Size = new System.Drawing.Size(48, 21);
			this.UpDownMonth1.TabIndex = 82;
			this.UpDownMonth1.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.UpDownMonth1.Value = new System.Decimal(new int[] {
																	   1,
																	   0,
																	   0,
																	   0});
			this.UpDownMonth1.ValueChanged += new System.EventHandler(this.UpDownDayOfMonthInterv_ValueChanged);
			// 
			// label18
			// 
			this.label18.BackColor = System.Drawing.SystemColors.ControlText;
			this.label18.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label18.Location = new System.Drawing.Point(88, 88);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(440, 1);
			this.label18.TabIndex = 108;
			// 
			// label19
			// 
			this.label19.AutoSize = true;
			this.label19.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label19.Location = new System.Drawing.Point(24, 80);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(54, 17);
			this.label19.TabIndex = 107;
			this.label19.Text = "发生频率";
			// 
			// lblRecurr1
			// 
			this.lblRecurr1.AutoSize = true;
			this.lblRecurr1.Location = new System.Drawing.Point(72, 34);
			this.lblRecurr1.Name = "lblRecurr1";
			this.lblRecurr1.Size = new System.Drawing.Size(35, 17);
			this.lblRecurr1.TabIndex = 4;
			this.lblRecurr1.Text = "desc1";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.label2.Location = new System.Drawing.Point(24, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(29, 17);
			this.label2.TabIndex = 1;
			this.label2.Text = "描述";
			this.label2.Click += new System.EventHandler(this.label2_Click);
			// 
			// radioTimesADay
			// 
			this.radioTimesADay.Location = new System.Drawing.Point(64, 296);
			this.radioTimesADay.Name = "radioTimesADay";
			this.radioTimesADay.Size = new System.Drawing.Size(40, 24);
			this.radioTimesADay.TabIndex = 1;
			this.radioTimesADay.Text = "每";
			this.radioTimesADay.Click += new System.EventHandler(this.radioTimesADay_Click);
			// 
			// radioOnceADay
			// 
			this.radioOnceADay.Checked = true;
			this.radioOnceADay.Location = new System.Drawing.Point(64, 264);
			this.radioOnceADay.Name = "radioOnceADay";
			this.radioOnceADay.Size = new System.Drawing.Size(64, 24);
			this.radioOnceADay.TabIndex = 0;
			this.radioOnceADay.TabStop = true;
			this.radioOnceADay.Text = "运行于";
			this.radioOnceADay.Click += new System.EventHandler(this.radioOnceADay_Click);
			this.radioOnceADay.CheckedChanged += new System.EventHandler(this.radioOnceADay_CheckedChanged);
			// 
			// pSinglOccur
			// 
			this.pSinglOccur.Controls.Add(this.dateTimePickerOnceTime);
			this.pSinglOccur.Controls.Add(this.label15);
			this.pSinglOccur.Controls.Add(this.label14);
			this.pSinglOccur.Controls.Add(this.dateTimePickerOnceDate);
			this.pSinglOccur.Controls.Add(this.label13);
			this.pSinglOccur.Controls.Add(this.label12);
			this.pSinglOccur.Controls.Add(this.label17);
			this.pSinglOccur.Controls.Add(this.label30);
			this.pSinglOccur.Controls.Add(this.lblTimeOnce);
			this.pSinglOccur.Controls.Add(this.label10);
			this.pSinglOccur.Controls.Add(this.lblDateOnce);
			this.pSinglOccur.Controls.Add(this.label8);
			this.pSinglOccur.Controls.Add(this.label3);
			this.pSinglOccur.Location = new System.Drawing.Point(4, 21);
			this.pSinglOccur.Name = "pSinglOccur";
			this.pSinglOccur.Size = new System.Drawing.Size(552, 463);
			this.pSinglOccur.TabIndex = 2;
			this.pSinglOccur.Text = "pSinglOccur";
			this.pSinglOccur.Click += new System.EventHandler(this.pSinglOccur_Click);
			// 
			// dateTimePickerOnceTime
			// 
			this.dateTimePickerOnceTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.dateTimePickerOnceTime.Location = new System.Drawing.Point(272, 112);
			this.dateTimePickerOnceTime.Name = "dateTimePickerOnceTime";
			this.dateTimePickerOnceTime.ShowUpDown = true;
			this.dateTimePickerOnceTime.Size = new System.Drawing.Size(80, 21);
			this.dateTimePickerOnceTime.TabIndex = 142;
			this.dateTimePickerOnceTime.Value = new System.DateTime(2007, 10, 25, 0, 0, 0, 0);
			this.dateTimePickerOnceTime.ValueChanged += new System.EventHandler(this.dateTimePickerOnceTime_ValueChanged);
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new System.Drawing.Point(240, 40);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(79, 17);
			this.label15.TabIndex = 94;
			this.label15.Text = "进行一次备份";
			// 
			// label14
			// 
			this.label14.Location = new System.Drawing.Point(24, 40);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(16, 23);
			this.label14.TabIndex = 93;
			this.label14.Text = "在";
			// 
			// dateTimePickerOnceDate
			// 
			this.dateTimePickerOnceDate.Location = new System.Drawing.Point(128, 112);
			this.dateTimePickerOnceDate.Name = "dateTimePickerOnceDate";
			this.dateTimePickerOnceDate.Size = new System.Drawing.Size(112, 21);
			this.dateTimePickerOnceDate.TabIndex = 91;
			this.dateTimePickerOnceDate.Value = new System.DateTime(2007, 8, 9, 14, 57, 15, 109);
			this.dateTimePickerOnceDate.ValueChanged += new System.EventHandler(this.dateTimePickerOnceDate_ValueChanged);
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(248, 116);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(16, 23);
			this.label13.TabIndex = 90;
			this.label13.Text = "的";
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(104, 116);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(16, 23);
			this.label12.TabIndex = 89;
			this.label12.Text = "在";
			// 
			// label17
			// 
			this.label17.BackColor = System.Drawing.SystemColors.ControlText;
			this.label17.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label17.Location = new System.Drawing.Point(72, 88);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(300, 1);
			this.label17.TabIndex = 88;
			// 
			// label30
			// 
			this.label30.AutoSize = true;
			this.label30.ForeColor = System.Drawing.SystemColors.Highlight;
			this.label30.Location = new System.Drawing.Point(24, 80);
			this.label30.Name = "label30";
			this.label30.Size = new System.Drawing.Size(42, 17);
			this.label30.TabIndex = 87;
			this.label30.Text = "发生于";
			// 
			// lblTimeOnce
			// 
			this.lblTimeOnce.Location = new System.Drawing.Point(160, 40);
			this.lblTimeOnce.Name = "lblTimeOnce";
			this.lblTimeOnce.Size = new System.Drawing.Size(72, 16);
			this.lblTimeOnce.TabIndex = 6;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(136, 40);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(16, 23);
			this.label10.TabIndex = 5;
			this.label10.Text = "的";
			// 
			// lblDateOnce
			// 
			this.lblDateOnce.Location = new System.Drawing.Point(48, 40);
			this.lblDateOnce.Name = "lblDateOnce";
			this.lblDateOnce.Size = new System.Drawing.Size(80, 16);
			this.lblDateOnce.TabIndex = 4;
			this.lblDateOnce.Click += new System.EventHandler(this.label9_Click);
			// 
			// label8
			// 
			this.label8.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.label8.Location = new System.Drawing.Point(24, 16);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(56, 23);
			this.label8.TabIndex = 3;
			this.label8.Text = "描述";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.label3.Location = new System.Drawing.Point(24, 16);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(0, 17);
			this.label3.TabIndex = 1;
			// 
			// pSQLStart
			// 
			this.pSQLStart.Controls.Add(this.label7);
			this.pSQLStart.Controls.Add(this.label4);
			this.pSQLStart.Location = new System.Drawing.Point(4, 21);
			this.pSQLStart.Name = "pSQLStart";
			this.pSQLStart.Size = new System.Drawing.Size(552, 463);
			this.pSQLStart.TabIndex = 3;
			this.pSQLStart.Text = "pSQLStart";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(24, 40);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(168, 23);
			this.label7.TabIndex = 3;
			this.label7.Text = "SQL Servr Agent 启动后进行";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.label4.Location = new System.Drawing.Point(24, 16);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(29, 17);
			this.label4.TabIndex = 1;
			this.label4.Text = "描述";
			// 
			// pCPUIdle
			// 
			this.pCPUIdle.Controls.Add(this.label6);
			this.pCPUIdle.Controls.Add(this.label5);
			this.pCPUIdle.Location = new System.Drawing.Point(4, 21);
			this.pCPUIdle.Name = "pCPUIdle";
			this.pCPUIdle.Size = new System.Drawing.Size(552, 463);
			this.pCPUIdle.TabIndex = 4;
			this.pCPUIdle.Text = "pCPUIdle";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(24, 40);
			this.label6.Name = "label6";
			this.label6.TabIndex = 2;
			this.label6.Text = "CPU空闲时候进行";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.label5.Location = new System.Drawing.Point(24, 16);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(29, 17);
			this.label5.TabIndex = 1;
			this.label5.Text = "描述";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(336, 520);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 53;
			this.btnOK.Text = "确定";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(424, 520);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 54;
			this.btnCancel.Text = "取消";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.label31);
			this.panel1.Controls.Add(this.cbScheduleType);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(546, 48);
			this.panel1.TabIndex = 55;
			// 
			// FormSch
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(546, 555);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.tabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormSch";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "周期调度";
			this.tabControl.ResumeLayout(false);
			this.pRecurring.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.UpDownIntervalInDay)).EndInit();
			this.tabContrlInterval.ResumeLayout(false);
			this.pDaily.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.UpDownDay)).EndInit();
			this.pWeekly.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.UpDownWeek)).EndInit();
			this.pMonthly.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.UpDownMonth2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.UpDownDayOfMonthInterv)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.UpDownMonth1)).EndInit();
			this.pSinglOccur.ResumeLayout(false);
			this.pSQLStart.ResumeLayout(false);
			this.pCPUIdle.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private void label2_Click(object sender, System.EventArgs e)
		{
		
		}

		private void pSinglOccur_Click(object sender, System.EventArgs e)
		{
		
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// The end fields default to the latest representable second, and the start fields to
			// 2000-01-01. Any field that a branch below does not overwrite keeps these defaults;
			// the agent-start and CPU-idle kinds overwrite none of them.
			BakDetail.ScheduleSet sched = new BakDetail.ScheduleSet();	
			sched.active_start_time = sched.active_start_date = new DateTime(2000,1,1);
			sched.active_end_time = sched.active_end_date = new DateTime(9999,12,31,23,59,59);
			
			int iWeekSet;
			string strWeekDay;
			// Each branch compares the combo's display text with the same literals used in the
			// designer's item list. Renaming an item without changing the matching literal here
			// makes that kind fall through every branch.
			if(this.cbScheduleType.Text == "单次运行")
			{
				sched.freq_type = 1;
				sched.freq_interval = 0;
				sched.active_start_date = this.dateTimePickerOnceDate.Value;
				sched.active_start_time = this.dateTimePickerOnceTime.Value;
				sched.strDesc = "在 " + this.lblDateOnce.Text + " 的 "+ this.lblTimeOnce.Text + " 进行一次备份";
			}
			else if(this.cbScheduleType.Text == "周期运行")
			{
				// The three checks are independent ifs, not else-ifs; only one can match because
				// cbRecType is a drop-down list with distinct items.
				if(this.cbRecType.Text == "每天")
				{
					sched.freq_type = 4;
					sched.freq_interval = System.Convert.ToInt32(this.UpDownDay.Value);
				}
				if(this.cbRecType.Text == "每周")
				{
					sched.freq_type = 8;
					// The checked days become a bit mask, with Sunday as 1 and each following day
					// doubling up to Saturday as 64. The designer's default of Monday through
					// Friday gives 2+4+8+16+32 = 62.
					iWeekSet = 0;
					if(this.chkSun.Checked == true) iWeekSet += 1;
					if(this.chkMon.Checked == true) iWeekSet += 2;
					if(this.chkTues.Checked == true) iWeekSet += 4;
					if(this.chkWed.Checked == true) iWeekSet += 8;
					if(this.chkThur.Checked == true) iWeekSet += 16;
					if(this.chkFri.Checked == true) iWeekSet += 32;
					if(this.chkSat.Checked == true) iWeekSet += 64;
					// With no day checked the mask is 0. The error is shown on chkSun and the
					// dialog stays open without saving anything.
					if(iWeekSet == 0)
					{
						errorProvider.SetError(this.chkSun,"没有选择周几");
						return;
					}
					sched.freq_interval = iWeekSet;
					sched.freq_recurrence_factor = System.Convert.ToInt32(this.UpDownWeek.Value);

				}
				if(this.cbRecType.Text == "每月")
				{
					if(this.radioDayOfMonth.Checked == true)
					{
						sched.freq_type = 16;
						sched.freq_interval = System.Convert.ToInt32(this.UpDownDayOfMonthInterv.Value);
						sched.freq_recurrence_factor = System.Convert.ToInt32(this.UpDownMonth1.Value);
					}
					else
					{
						// Relative-monthly mode stores the weekday as 1 to 7 starting from Sunday,
						// and the week position as a power of two.
						sched.freq_type = 32;
						strWeekDay = this.cbWeekDays.Text;
						// The default case is reached only if cbWeekDays has no selection, since
						// every list item has a case.
						switch(strWeekDay)
						{
							case "星期日": sched.freq_interval = 1; break;
							case "星期一": sched.freq_interval = 2; break;
							case "星期二": sched.freq_interval = 3; break;
							case "星期三": sched.freq_interval = 4; break;
							case "星期四": sched.freq_interval = 5; break;
							case "星期五": sched.freq_interval = 6; break;
							case "星期六": sched.freq_interval = 7; break;
							default : 
								errorProvider.SetError(this.cbWeekDays,"没有选择周几");
								return;
						}
						// The week positions map first to fifth as 1, 2, 4, 8 and 16, so picking
						// "第三个" stores 4.
						switch(this.cbWhichWeek.Text)
						{
							case "第一个" : sched.freq_relative_interval = 1;break;
							case "第二个" : sched.freq_relative_interval = 2; break;
							case "第三个" : sched.freq_relative_interval = 4; break;
							case "第四个" : sched.freq_relative_interval = 8; break;
							case "最后一个" : sched.freq_relative_interval = 16; break;
							default :
								errorProvider.SetError(this.cbWhichWeek,"没有选择第几周");
								return;
						}
						sched.freq_recurrence_factor = System.Convert.ToInt32(this.UpDownMonth2.Value);
					}
				}
				// Once-a-day uses only the run-at time. Otherwise the sub-day unit, the interval
				// and the start and end times of the daily window are taken from the controls.
				if(this.radioOnceADay.Checked)
				{
					sched.freq_subday_interval = 1;
					sched.active_start_time = this.dateTimePickerRunAt.Value;
				}
				else
				{
					// Any unit text other than the hours item, including an empty selection, is
					// stored as minutes with the value 4.
					if(this.cbIntervInDayUnit.Text == "小时")
						sched.freq_subday_type = 8;
					else 
						sched.freq_subday_type = 4;
					sched.freq_subday_interval = System.Convert.ToInt32(this.UpDownIntervalInDay.Value);
					sched.active_start_time = this.dateTimePickerStart.Value;
					sched.active_end_time = this.dateTimePickerEnd.Value;
				}
				sched.active_start_date = this.dateTimePickerStartDate.Value;
				// When "no end date" is ticked, active_end_date keeps its far-future default and
				// only the flag marks the entry as open-ended.
				if(this.checkBoxNoEndDay.Checked)
					sched.bHasEndDate = false;
				else
				{
					sched.active_end_date = this.dateTimePickerEndDate.Value;
					sched.bHasEndDate = true;
				}
				// The description is date range, then pattern, then time of day, in that order.
				// For example: "从2024年1月1日开始" + "每1天" + "在0:00:00运行".
				sched.strDesc = this.lblRecurr3.Text + this.lblRecurr1.Text + this.lblRecurr2.Text;	
			}
			else if(this.cbScheduleType.Text == "SQL Server Agent 启动后运行")
			{
				sched.freq_type = 64;
				sched.strDesc = "SQL Server Agent 启动后运行";
			}
			else if(this.cbScheduleType.Text == "CPU空闲时候运行")
			{
				sched.freq_type = 128;
				sched.strDesc = "CPU空闲时候运行";
			}
			// The entry is added to the parent's list only on this path; every early return above
			// leaves the list unchanged and the dialog open.
			frmBak.bdDetail.SchSet.Add(sched);
			Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void PeriodTypeChanged(object sender, System.EventArgs e)
		{
			DescRecurrInterval();
		}

		private void cbScheduleTypeChanged(object sender, System.EventArgs e)
		{
			// The item order in cbScheduleType must match the page order in tabControl, because
			// the index is copied across directly.
			tabControl.SelectedIndex = this.cbScheduleType.SelectedIndex;
		}

		private void radioDayOfMonth_CheckedChanged(object sender, System.EventArgs e)
		{
			// radioDayOfMonth and radioWeekDayOfMonth share one group box, so this single handler
			// also runs when the other button is picked. It enables one set of inputs and disables
			// the other.
			this.UpDownMonth1.Enabled = this.UpDownDayOfMonthInterv.Enabled = this.radioDayOfMonth.Checked;
			this.UpDownMonth2.Enabled = this.cbWhichWeek.Enabled= this.cbWeekDays.Enabled= !this.radioDayOfMonth.Checked;
			this.lblRecurr1.Text = DescMonthDays();
		}

		private void radioOnceADay_CheckedChanged(object sender, System.EventArgs e)
		{
			// Only one of the two input groups is enabled at a time: the run-at time, or the
			// interval, unit and time window.
			this.UpDownIntervalInDay.Enabled= this.cbIntervInDayUnit.Enabled= this.dateTimePickerStart.Enabled= this.dateTimePickerEnd.Enabled = !radioOnceADay.Checked;
			this.dateTimePickerRunAt.Enabled = radioOnceADay.Checked;
			DescRecurrTime();
		}

		private void label9_Click(object sender, System.EventArgs e)
		{
		
		}
		
		private void dateTimePickerOnceDate_ValueChanged(object sender, System.EventArgs e)
		{
			DescSingle();
		}

		
		private void dateTimePickerOnceTime_ValueChanged(object sender, System.EventArgs e)
		{
			DescSingle();
		}

		private void UpDownDay_ValueChanged(object sender, System.EventArgs e)
		{
			this.lblRecurr1.Text = "每" + UpDownDay.Value +"天";
		}

		/// <summary>
		/// This handler is wired to all seven weekday check boxes; any toggle rebuilds the whole
		/// weekly text.
		/// </summary>
		private void chkFri_CheckedChanged(object sender, System.EventArgs e)
		{
			this.lblRecurr1.Text = DescWeekDays();
		}

		private void UpDownDayOfMonthInterv_ValueChanged(object sender, System.EventArgs e)
		{
			this.lblRecurr1.Text = DescMonthDays();
		}

		private void dateTimePickerRunAt_ValueChanged(object sender, System.EventArgs e)
		{
			DescRecurrTime();
		}

		private void UpDownIntervalInDay_ValueChanged(object sender, System.EventArgs e)
		{
			DescRecurrTime();
		}

		private void cbIntervInDayUnit_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			DescRecurrTime();
			// Index 0 is hours, capped at 24; minutes are capped at 60. Lowering Maximum below the
			// current value pulls the value down to the new cap.
			if(this.cbIntervInDayUnit.SelectedIndex == 0)
			{
				UpDownIntervalInDay.Maximum = 24;
			}
			else
			{
				UpDownIntervalInDay.Maximum = 60;
			}
		}

		private void dateTimePickerEndDate_ValueChanged(object sender, System.EventArgs e)
		{
			DescRecurrPeriod();
		}

		private void UpDownWeek_ValueChanged(object sender, System.EventArgs e)
		{
			this.lblRecurr1.Text = DescWeekDays();
		}

		/// <summary>
		/// The two radio buttons sit directly on the page with other controls. These Click handlers
		/// clear the opposite button explicitly.
		/// </summary>
		private void radioOnceADay_Click(object sender, System.EventArgs e)
		{
			this.radioTimesADay.Checked = false;
		}

		private void radioTimesADay_Click(object sender, System.EventArgs e)
		{
			this.radioOnceADay.Checked = false;
		}

		private void checkBoxNoEndDay_CheckedChanged(object sender, System.EventArgs e)
		{
			this.dateTimePickerEndDate.Enabled = !this.checkBoxNoEndDay.Checked;
			DescRecurrPeriod();
		}

		private void dateTimePickerStart_ValueChanged(object sender, System.EventArgs e)
		{
			DescRecurrTime();
			// The window's end time cannot be set earlier than its start time. Both pickers keep
			// their date part, so the comparison uses the full date and time.
			this.dateTimePickerEnd.MinDate = this.dateTimePickerStart.Value;
		}

		private void dateTimePickerEnd_ValueChanged(object sender, System.EventArgs e)
		{
			DescRecurrTime();
		}

		private void cbWeekDays_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.lblRecurr1.Text = DescMonthDays();
		}

		private void dateTimePickerStartDate_ValueChanged(object sender, System.EventArgs e)
		{
			DescRecurrPeriod();
			// This keeps the end date from falling before the start date. It is applied after the
			// description is rebuilt from the new start date.
			this.dateTimePickerEndDate.MinDate = this.dateTimePickerStartDate.Value;
		}

		/// <summary>
		/// The list starts with "每N周的" and then names the checked days in Sunday-to-Saturday order,
		/// separated by commas. With N = 2 and Sunday and Wednesday checked, it returns
		/// "每2周的星期日,星期三". With nothing checked it returns only the prefix.
		/// </summary>
		private string DescWeekDays()
		{
			string strDesc = "每" + UpDownWeek.Value +"周的";
			bool first = true;
			if(chkSun.Checked == true)
			{
				strDesc += first? "星期日" : ",星期日";
				first = false;
			}
			if(chkMon.Checked == true)
			{
				strDesc += first ? "星期一" : ",星期一";
				first = false;
			}
			if(chkTues.Checked == true)
			{
				strDesc += first? "星期二" : ",星期二";
				first =false;
			}
			if(chkWed.Checked == true)
			{
				strDesc += first? "星期三" : ",星期三";
				first = false;
			}
			if(chkThur.Checked == true)
			{
				strDesc += first?"星期四" : ",星期四";
				first = false;
			}
			if(chkFri.Checked == true)
			{
				strDesc += first?"星期五" : ",星期五";
				first = false;
			}
			if(chkSat.Checked == true)
			{
				strDesc += first?"星期六" : ",星期六";
				first = false;
			}
			return strDesc;
		}

		/// <summary>
		/// The time uses the current culture's long-time pattern. The date uses a fixed
		/// year-month-day pattern, which btnOK_Click also embeds in the single-run description.
		/// </summary>
		private void DescSingle()
		{
			this.lblTimeOnce.Text = this.dateTimePickerOnceTime.Value.ToString("T");
			this.lblDateOnce.Text = this.dateTimePickerOnceDate.Value.ToString("yyyy年M月d日");
		}

		/// <summary>
		/// The text follows the mode shown by radioDayOfMonth. For example "每1个月的15号" in day mode,
		/// or "每1个月的第一个星期日" in relative mode, where the combo texts are joined as shown.
		/// </summary>
		private string DescMonthDays()
		{
			string strRet = "";
			if(this.radioDayOfMonth.Checked)
			{
				strRet = "每" + this.UpDownMonth1.Value + "个月的" + this.UpDownDayOfMonthInterv.Value + "号";
			}
			else
			{
				strRet = "每" + this.UpDownMonth2.Value + "个月的" + this.cbWhichWeek.Text + this.cbWeekDays.Text;
			}
			return strRet;
		}

		/// <summary>
		/// cbRecType's index must line up with the daily, weekly and monthly pages of
		/// tabContrlInterval, which are selected here by fixed indexes 0 to 2.
		/// </summary>
		private void DescRecurrInterval()
		{
			if(this.cbRecType.Text == "每天")
			{
				tabContrlInterval.SelectedIndex = 0;
				this.lblRecurr1.Text = "每" + UpDownDay.Value +"天";
			}
			if(this.cbRecType.Text == "每周")
			{
				tabContrlInterval.SelectedIndex = 1;
				this.lblRecurr1.Text = DescWeekDays();
			}
			if(this.cbRecType.Text == "每月")
			{
				tabContrlInterval.SelectedIndex = 2;
				this.lblRecurr1.Text = DescMonthDays();
			}
		}

		/// <summary>
		/// Once-a-day gives a single run time. Otherwise it gives the window and step, for example
		/// from 0:00:00 to 23:59:59 every 1 hour, with the unit text taken from cbIntervInDayUnit.
		/// </summary>
		private void DescRecurrTime()
		{
			if(radioOnceADay.Checked)
			{
				lblRecurr2.Text = "在"+this.dateTimePickerRunAt.Value.ToString("T") +"运行";
			}
			else
			{
				lblRecurr2.Text = "从"+this.dateTimePickerStart.Value.ToString("T")+"到"+this.dateTimePickerEnd.Value.ToString("T")
					+ "的每" + this.UpDownIntervalInDay.Value + this.cbIntervInDayUnit.Text + "运行";
			}
		}

		/// <summary>
		/// The end date is appended only when the no-end-date box is cleared, matching the
		/// bHasEndDate choice in btnOK_Click.
		/// </summary>
		private void DescRecurrPeriod()
		{
			if(this.checkBoxNoEndDay.Checked)
			{
				lblRecurr3.Text = "从"+this.dateTimePickerStartDate.Value.ToString("yyyy年M月d日")+"开始";
			}
			else
			{
				lblRecurr3.Text = "从"+this.dateTimePickerStartDate.Value.ToString("yyyy年M月d日")+"到"+this.dateTimePickerEndDate.Value.ToString("yyyy年M月d日");
			}
		}


	}
}
