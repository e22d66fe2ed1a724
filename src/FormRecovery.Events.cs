/*
 * Event handlers for a multi-page restore wizard. Next and Back pick the target page of tabControl
 * from the restore source and from the "type" of the first backup-file row, and they can skip
 * pages. Control handlers keep the shared fields si, datc, dbName and destDBName up to date, and
 * those fields feed later pages. Password checks run a vtbackup RESTORE FILELISTONLY command
 * through datc. The Finish button hands the prepared command list to the main form. Custom-draw
 * handlers shorten long paths by cutting out their middle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlTypes;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Win32;
using DevExpress.XtraGrid;
using DevExpress.XtraTreeList.Nodes;

namespace SQLSrvGUI
{
	/// <summary>
	/// 数据库还原向导对话框
	/// </summary>
	public partial class FormRecovery : Form
	{
		/// <summary>
		/// “下一步”按钮事件响应程序
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnNext_Click(object sender, EventArgs e)
		{
			// 处理本页结果
			if(FinishStep(tabControl.SelectedIndex) != 0)
				return;

			// 确定下一步页面
			if(tabControl.SelectedIndex == 3 && (rdBtnNewDB.Checked || !DBShouldReplace(destDBName)))	// 选择目标数据库
				tabControl.SelectedIndex += 2;	// 跳过下一页
			else if(tabControl.SelectedIndex == 0 && cbChooseFrom.SelectedIndex == 1)	// 选择备份集，从设备、文件还原
			{
				// Restore from device or file uses the list built on page 0
				// (gridControlFileList2), so page 1 is never shown on this path. A first row of
				// type "文件(组)" goes to page 2, the data-file page; any other type goes to page 3.
				// For example, from page 0 with a full-backup first row, 0 + 3 = 3. With an empty
				// list the handler returns and the wizard stays on the page.
				DataRowCollection drc = ((DataTable)gridControlFileList2.DataSource).Rows;
				if(drc.Count == 0)
					return;
				// Only the first row's type is checked, so the code treats every row in the list
				// as having the same kind of backup.
				if(drc[0]["type"] as string == "文件(组)")
					tabControl.SelectedIndex += 2;	// 转到选择数据文件页面
				else
					tabControl.SelectedIndex += 3;	// 转到选择目标数据库页面
			}
			else if(tabControl.SelectedIndex == 1)	// 检视备份文件
			{
				// Restore from history: page 1 lists the files the chosen backup set needs. A
				// file-group backup goes on to page 2, and any other type goes straight to page 3.
				DataRowCollection drc = ((DataTable)gridControlFileList.DataSource).Rows;
				if(drc.Count == 0)
					return;
				if(drc[0]["type"] as string == "文件(组)")	// 还原文件组需要选择文件
					++tabControl.SelectedIndex;	// 转到选择数据文件组页面
				else
					tabControl.SelectedIndex += 2;	// 跳过下一页，转到选择目标数据库页面
			}
			else
				++tabControl.SelectedIndex;

			// 更新界面
			btnBack.Enabled = btnNext.Enabled = btnFinish.Enabled = false;
			// Every button stays disabled while PrepareStep fills the new page. The finally block
			// restores the cursor even if PrepareStep throws.
			Cursor = Cursors.WaitCursor;
			try
			{
				PrepareStep(tabControl.SelectedIndex);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
			// EnableButtons decides from the page index which buttons apply, so it must run after
			// the index has settled.
			EnableButtons(tabControl.SelectedIndex);
		}

		/// <summary>
		/// “上一步”按钮事件响应程序
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnBack_Click(object sender, EventArgs e)
		{
			// Back mirrors the skips in btnNext_Click. Page 4 is only reached when an existing
			// database is overwritten and DBShouldReplace(destDBName) holds. Otherwise Back from
			// page 5 returns to page 3. Back does not call FinishStep or PrepareStep.
			if(tabControl.SelectedIndex == 5 && (rdBtnNewDB.Checked || !DBShouldReplace(destDBName)))	// 设置还原选项
				tabControl.SelectedIndex -= 2;	// 跳过上一页
			else if(tabControl.SelectedIndex == 3)	// 选择目标数据库
			{
				// Page 3 can be reached from page 0, 1 or 2. The same list and the same first-row
				// type that btnNext_Click used are checked again here, so Back returns to the page
				// that was actually shown.
				if(cbChooseFrom.SelectedIndex == 1)	// 从设备、文件还原
				{
					// On the device/file path an empty list or a non-file-group backup means page
					// 0 was the previous page.
					DataRowCollection drc = ((DataTable)gridControlFileList2.DataSource).Rows;
					if(drc.Count == 0)
						tabControl.SelectedIndex = 0;
					else if(drc[0]["type"] as string == "文件(组)")
						--tabControl.SelectedIndex;	// 转到选择文件组页面
					else 
						tabControl.SelectedIndex = 0;	// 转到选择备份集页面
				}
				else	// 从还原历史还原
				{
					// On the history path a non-file-group backup skipped page 2, so Back moves
					// two pages to page 1.
					DataRowCollection drc = ((DataTable)gridControlFileList.DataSource).Rows;
					if(drc.Count == 0)
						tabControl.SelectedIndex = 0;
					else if(drc[0]["type"] as string == "文件(组)")
						--tabControl.SelectedIndex;	// 转到检视备份文件页面
					else 
						tabControl.SelectedIndex -= 2;	// 跳过上一页，转到选择备份集页面
				}
			}
			else if(tabControl.SelectedIndex == 2 && cbChooseFrom.SelectedIndex == 1)	// 从设备、文件还原的选择文件组页面
				tabControl.SelectedIndex -= 2;	// 跳过上一页，转到选择备份集页面
			else
				--tabControl.SelectedIndex;

			// 更新界面
			EnableButtons(tabControl.SelectedIndex);
		}

		/// <summary>
		/// 页面切换时的操作
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Sets the heading for each page index 0 to 6. The index meanings used by the
			// navigation code above follow this table: 3 is the target database, 4 is the log
			// backup and 5 is the restore options.
			switch(tabControl.SelectedIndex)
			{
				case 0:
					lblDesc.Text = "还原第一步:";
					lblDesc2.Text = "选择要还原的备份集";
					break;
				case 1:
					lblDesc.Text = "还原第一步(续):";
					lblDesc2.Text = "检查需要的备份文件";
					break;
				case 2:
					lblDesc.Text = "还原第一步(续):";
					lblDesc2.Text = "选择要还原的数据文件";
					break;
				case 3:
					lblDesc.Text = "还原第二步:"; 
					lblDesc2.Text = "选择目标数据库";
					break;
				case 4:
					lblDesc.Text = "还原第二步(续):"; 
					lblDesc2.Text = "备份或忽略日志";
					break;
				case 5:
					lblDesc.Text = "还原第三步:"; 
					lblDesc2.Text = "目标数据库的还原选项";
					break;
				case 6:
					lblDesc.Text = "还原第四步:";
					lblDesc2.Text = "回顾还原选项";
					break;
			}
		}

		/// <summary>
		/// “取消”按钮的事件响应程序
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			// Closes the form without setting DialogResult, so nothing is restored.
			Close();
		}

		/// <summary>
		/// “备份日志”按钮的事件响应程序
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnBackup_Click(object sender, EventArgs e)
		{
			try
			{
				// Opens the backup wizard for destDBName on the same instance, so the tail of the
				// log can be backed up before that database is overwritten. BackupEndCallback is
				// passed so the wizard can report back when the backup ends.
				FormBackupWNR f = new FormBackupWNR(frmMain, instanceName, destDBName, 
					new AsyncCallback(BackupEndCallback));	// 启动备份向导窗口
				DialogResult dr = f.ShowDialog(this);
				// ShowDialog does not dispose a modal form, so the wizard is disposed here once
				// its result has been read.
				f.Dispose();

				// 若备份成功，激活后备份窗口
				if(dr == DialogResult.OK)
				{
					// After a successful backup the main form's latest activity window is brought
					// forward, if one exists.
					FormActivity l_fa = frmMain.LastActivityForm;
					if(l_fa != null)
						l_fa.Activate();
				}	
			}
			catch(Exception err)
			{
				MessageBox.Show(this, "备份向导出错：" + err.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// 初始化页面1：显示要还原的备份集，获得前一页面选中的服务窗口，将其数据窗口置入datc中；
		/// 获得从中选择数据库备份集的数据库列表
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cbSqlServ_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Runs only when a server name is shown; an empty selection changes nothing.
			if(cbSqlServ.Text == "")
				return;

			// A server is matched by its display text in the main tree. If no node matches, si
			// stays null and the null check below reports the server as deleted.
			si = null;
			foreach (TreeListNode tln in frmMain.TreeListDB.Nodes)
			{
				if ((string) tln.GetValue(0) == cbSqlServ.Text)
				{
					si = tln.Tag as ServerInfo;
					break;
				}
			}
			if(si == null)
			{
				errorProvider.SetError(cbSqlServ, "该数据库服务器已被删除");
				return;
			}
			// datc becomes the data connection of the chosen server. Later queries, the file
			// dialogs and the final restore all use this connection.
			datc = si.Datc;
			// The database combo is rebuilt from the server's DatabaseName rows. This replaces the
			// list left by any server chosen before.
			cbDatabase.Items.Clear();
			foreach (DataRow dr in si.TableDBInfo.Rows)
				cbDatabase.Items.Add(dr["DatabaseName"]);
		}

		/// <summary>
		/// 初始化页面2：显示要还原的备份集，获得前一页面选中的服务窗口，将其数据窗口置入datc中；
		/// 获得从设备、文件还原备份集的数据库列表
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cbSqlServ2_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Same lookup as cbSqlServ_SelectedIndexChanged for the device/file source. No
			// database list is needed here, because the databases come from the backup files that
			// are added.
			if(cbSqlServ2.Text == "")
				return;

			si = null;
			foreach (TreeListNode tln in frmMain.TreeListDB.Nodes)
			{
				if ((string) tln.GetValue(0) == cbSqlServ2.Text)
				{
					si = tln.Tag as ServerInfo;
					break;
				}
			}
			if(si == null)
			{
				errorProvider.SetError(cbSqlServ2, "该数据库服务器已被删除");
				return;
			}
			// Only si and datc change here. btnAdd_Click and bteUndoFile_ButtonClick read
			// si.MachineName and datc.
			datc = si.Datc;
		}

		/// <summary>
		/// 从cbDatabase组合框中选定备份数据库的名称，
		/// 调用函数GetBackupSet()来显示备份集的信息
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cbDatabase_SelectedIndexChanged(object sender, EventArgs e)
		{
			// dbName is stored before the query, so it keeps the new choice even if reading the
			// history fails. textBoxNewDB_TextChanged uses dbName as its fallback.
			dbName = cbDatabase.Text;
			try
			{
				// The history grid is replaced with the backup sets of the chosen database. On
				// failure the old grid content stays and an error box is shown.
				gridControlBKHistory.DataSource = GetBackupSet(dbName);
			}
			catch(Exception exc)
			{
				MessageBox.Show(this, "获取备份历史失败: " + exc.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// 初始化页面4：选择目标数据库的名称
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void textBoxNewDB_TextChanged(object sender, EventArgs e)
		{
			// An empty name falls back to dbName, so a new database defaults to the name of the
			// database that was backed up.
			destDBName = textBoxNewDB.Text;
			if(destDBName == "")
				destDBName = dbName;
			// UpdateTreeListFile is called after destDBName has been set, so the data-file list
			// reflects the current target name.
			UpdateTreeListFile();
		}

		/// <summary>
		/// 初始化页面5：选择覆盖已存在的数据库
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void rdBtnOverWrite_CheckedChanged(object sender, EventArgs e)
		{
			// Enabling the overwrite choice replays the selection handler of cbDBToOW, so
			// destDBName switches to the existing database shown there.
			label26.Enabled = cbDBToOW.Enabled = rdBtnOverWrite.Checked;
			if(rdBtnOverWrite.Checked)
				cbDBToOW_SelectedIndexChanged(cbDBToOW, new EventArgs());
		}

		/// <summary>
		/// 初始化页面5：选择创建新数据库
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void rdBtnNewDB_CheckedChanged(object sender, EventArgs e)
		{
			label27.Enabled = textBoxNewDB.Enabled = rdBtnNewDB.Checked;
			// Likewise, choosing a new database replays the text handler, so destDBName takes the
			// typed name or the dbName fallback.
			if(rdBtnNewDB.Checked)
				textBoxNewDB_TextChanged(cbDBToOW, new EventArgs());
		}

		/// <summary>
		/// 初始化页面5：备份日志
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void rdBtnBkupLog_CheckedChanged(object sender, EventArgs e)
		{
			// The backup-log button is usable only while the "back up the log" option is chosen.
			btnBackup.Enabled = rdBtnBkupLog.Checked;
		}

		/// <summary>
		/// 初始化页面5：撤消文件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void rbStandby_CheckedChanged(object sender, EventArgs e)
		{
			// The undo-file picker only applies to the standby option.
			label36.Enabled = bteUndoFile.Enabled = rbStandby.Checked;
		}

		/// <summary>
		/// 初始化页面5：忽略事务日志
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void checkBoxLog_CheckedChanged(object sender, EventArgs e)
		{
			// Disabling the log box also raises comboBoxLog_EnabledChanged, which disables the
			// point-in-time panel.
			label39.Enabled = comboBoxLog.Enabled = checkBoxLog.Checked;
		}

		/// <summary>
		/// 初始化页面5：发送成功/失败报告
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void chkEmail_CheckedChanged(object sender, EventArgs e)
		{
			// The address box and the "only on failure" option depend on the e-mail report being
			// switched on.
			label45.Enabled = txtEmailAddr.Enabled = chkSendOnlyFail.Enabled = chkEmail.Checked;
			// Turning the report off clears any address error, so a stale error marker does not
			// remain.
			if(!chkEmail.Checked)
				errorProvider.SetError(txtEmailAddr, "");
		}
		
		/// <summary>
		/// 页面1：检视备份文件中的指定一行值发生变化时的事件响应函数
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void gridViewFileList_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
		{
			// The warning panel on page 1 is worked out again from all rows, not only the edited
			// cell.
			bool l_bAllRestore = true;
			foreach(DataRow dr in ((DataView)gridViewFileList.DataSource).Table.Rows)
				if(!(bool)dr["restore"])
					l_bAllRestore = false;

			// 检查备份文件选择情况是否正确
			bool l_bShowWarning = false;
			// A missing file takes priority over an LSN check. CheckLSNConsistency runs only when
			// every file is marked for restore.
			if(!l_bAllRestore)
			{
				l_bShowWarning = true;
				label13.Text = "如果所需的文件未被还原，可能导致本次还原失败！";
			}
			else
			{
				// CheckLSNConsistency returns null when the chain is consistent, and otherwise
				// returns the warning text to show.
				string l_sCheck = CheckLSNConsistency(((DataView)gridViewFileList.DataSource).Table);
				if(l_sCheck != null)
				{
					l_bShowWarning = true;
					label13.Text = l_sCheck;
				}
			}
			panelWarning.Visible = l_bShowWarning;
		}

		/// <summary>
		/// 页面1：点击检视备份文件中的某一行时的事件响应函数
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void gridViewHistory_Click(object sender, EventArgs e)
		{
			// Nothing happens without data or a focused row.
			if(gridViewHistory.DataSource == null || gridViewHistory.FocusedRowHandle == GridControl.InvalidRowHandle)
				return;
			int l_iFocusedRow = gridViewHistory.FocusedRowHandle;
			// Keeps exactly one row marked: the focused row gets restore = true and every other
			// row gets false. This turns the grid into a single choice of backup set.
			foreach(DataRow dr in ((DataView)gridViewHistory.DataSource).Table.Rows)
				if(dr == gridViewHistory.GetDataRow(l_iFocusedRow))
					dr["restore"] = true;
				else
					dr["restore"] = false;
		}
		
		/// <summary>
		/// 页面5：覆盖已存在的数据库：从下拉菜单中选择一个后的事件响应程序
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cbDBToOW_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Overwrite target: destDBName is the chosen existing database, and the data-file list
			// is rebuilt for it.
			destDBName = cbDBToOW.Text;
			UpdateTreeListFile();
		}

		/// <summary>
		/// 页面5：从下拉菜单中选择事务日志后的事件响应程序
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxLog_SelectedIndexChanged(object sender, EventArgs e)
		{
			panelTime.Enabled = true;
			// Entry i of arLogTimes is the start of log choice i and entry i + 1 is its end, so
			// arLogTimes holds one more entry than the combo has items.
			lblFrom.Text = ((DateTime)arLogTimes[comboBoxLog.SelectedIndex]).ToString("yyyy-MM-dd HH:mm:ss");
			lblTo.Text = ((DateTime)arLogTimes[comboBoxLog.SelectedIndex + 1]).ToString("yyyy-MM-dd HH:mm:ss");
			timePickerLog.MaxDate = DateTimePicker.MaximumDateTime;	// 先放开上限，否则新的下限可能高于旧的上限
			// MaxDate was widened on the line above, so this new lower bound can never be later
			// than the old upper bound. DateTimePicker rejects a MinDate later than MaxDate.
			timePickerLog.MinDate = (DateTime)arLogTimes[comboBoxLog.SelectedIndex];
			timePickerLog.MaxDate = (DateTime)arLogTimes[comboBoxLog.SelectedIndex + 1];
			trackBar.Minimum = 0;
			// The slider counts whole seconds from MinDate. A one-hour log interval gives Maximum
			// = 3600.
			trackBar.Maximum = (int)((timePickerLog.MaxDate - timePickerLog.MinDate).Ticks / TimeSpan.TicksPerSecond);
			// Starting at Maximum selects the end of the interval, which means the whole log is
			// applied.
			trackBar.Value = trackBar.Maximum;
		}

		/// <summary>
		/// 页面5：从下拉菜单中选择事务日志但又不可用时发生
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxLog_EnabledChanged(object sender, EventArgs e)
		{
			// Point-in-time settings only apply when log handling is on and a log has been picked.
			panelTime.Enabled = comboBoxLog.Enabled && (comboBoxLog.Text != "");
		}

		/// <summary>
		/// 日志时间控制滑块
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void trackBar_ValueChanged(object sender, EventArgs e)
		{
			// Maps the slider back to a time. A value of 90 gives MinDate plus 1 minute 30
			// seconds.
			timePickerLog.Value = timePickerLog.MinDate.AddTicks((long)trackBar.Value * TimeSpan.TicksPerSecond);
			// Each step button is disabled at its end of the range. This keeps btnDec_Click and
			// btnInc_Click inside Minimum..Maximum.
			btnDec.Enabled = trackBar.Value != trackBar.Minimum;
			btnInc.Enabled = trackBar.Value != trackBar.Maximum;
		}

		/// <summary>
		/// 减少一秒
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnDec_Click(object sender, EventArgs e)
		{
			// Changing Value raises trackBar_ValueChanged, which moves the time picker and the
			// button states.
			--trackBar.Value;
		}

		/// <summary>
		/// 增加一秒
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnInc_Click(object sender, EventArgs e)
		{
			++trackBar.Value;
		}

		/// <summary>
		/// 页面2和页面3：选中指定一行（或没有选中）时发生的事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void gridViewFileList_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
		{
			// Page 1 decrypt panel: there is nothing to decrypt without a focused row.
			int l_iFocusedRow = gridViewFileList.FocusedRowHandle;
			if(l_iFocusedRow == GridControl.InvalidRowHandle)
			{
				panelDecrypt.Enabled = false;
				return;
			}
			// The panel opens only for an encrypted row whose password has not yet been verified.
			// btnDecrypt_Click sets passwd, which closes the panel for that row.
			panelDecrypt.Enabled = (bool)gridViewFileList.GetDataRow(l_iFocusedRow)["encrypted"] && 
				gridViewFileList.GetDataRow(l_iFocusedRow).IsNull("passwd");
			textBoxDecrypt.Text = "";
		}
		
		/// <summary>
		/// 页面8：按钮“完成”的事件响应程序，启动还原数据库的过程
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnFinish_Click(object sender, EventArgs e)
		{
			// 因为过程调用需要分行执行，因此修改存储过程调用语句
			string [] l_sCmd = new string[cmdProc.Length];
			// Only the copies get the exec prefix. cmdProc stays unchanged, so the script view on
			// the last page is not affected.
			for(int i=0; i < cmdProc.Length; ++i)
				l_sCmd[i] = cmdProc[i].Replace("master..vtbackup", "exec master..vtbackup");

			// The wizard is closed before the restore starts. RestoreDatabase then runs with the
			// connection and commands captured here, not with the form.
			DialogResult = DialogResult.OK;
			Close();
			frmMain.RestoreDatabase(datc, l_sCmd, cmdDesc);
		}

		/// <summary>
		/// 选择还原来源（还原历史、设备、文件）
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cbChooseFrom_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Index 0 is the restore history and index 1 is device or file. btnNext_Click and
			// btnBack_Click test index 1 for the device/file path.
			tabControlBrowseType.SelectedIndex = cbChooseFrom.SelectedIndex;
		}

		/// <summary>
		/// 页面2：添加文件按钮
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnAdd_Click(object sender, EventArgs e)
		{
			// Stays null unless the dialog returns OK. Every failure before that point returns
			// early.
			string[] l_sFiles = null;
			try
			{
				FileDialog f = new FileDialog(datc);
				f.HostName = si.MachineName;
				f.Filter = "威腾备份文件|*.vbf|所有文件|*.*";

				// 取得实例上次备份位置
				try
				{
					// First reads a backup directory from the instance registry under a product
					// Options key. If that value is null, it falls back to SQLPath + \Backup,
					// taken from the instance Setup key or from the default MSSQLServer Setup key.
					// {0} is filled with the instance name, with its quotes doubled.
					string sql = 
						@"declare @backupdir nvarchar(4000),
@sqldir nvarchar(4000)
exec master..xp_instance_regread
 N'HKEY_LOCAL_MACHINE',
 N'Software\Zalsazo\SQL Backup\Options\{0}',
 N'BackupDir',
 @backupdir output

if (@backupdir is null)
begin
exec master..xp_instance_regread
 N'HKEY_LOCAL_MACHINE',
 N'Software\Microsoft\Microsoft SQL Server\{0}\Setup',
 N'SQLPath',
 @sqldir output
if (@sqldir is null)
  exec master..xp_instance_regread
   N'HKEY_LOCAL_MACHINE',
   N'Software\Microsoft\MSSQLServer\Setup',
   N'SQLPath',
   @sqldir output
set @backupdir = @sqldir + N'\Backup'
end

select @backupdir [backupdir]";

					// datc is shared with other code, so the reader holds a lock on it while it is
					// open.
					lock(datc)
					{
						using(SqlDataReader reader = datc.ExecReader(string.Format(sql, EscapeSqlText(datc.InstanceName))))
						{
							// A null result leaves the dialog at its default folder.
							if (reader.Read() && !reader.IsDBNull(0))
								f.InitialDirectory = reader.GetString(0);
							reader.Close();
						}
					}
				}
				catch
				{ }

				// Any error while finding the directory is swallowed, so the dialog still opens.
				if(f.ShowDialog() != DialogResult.OK)
					return;
				l_sFiles = f.FileNames;
			}
			catch(Exception exc) 
			{
				MessageBox.Show("文件浏览窗口出错: " + exc.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// Each file is added on its own. A bad file shows an error box and the remaining files
			// are still added.
			foreach(string l_sName in l_sFiles)
			{
				try
				{
					AddFileToFileList(l_sName);
				}
				catch(Exception exc)
				{
					MessageBox.Show(this, "添加文件 " + l_sName + " 失败: " + exc.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			// After adding, the list is checked as a whole and the decrypt panel is recomputed for
			// the focused row.
			CheckFileListConsistency();
			gridViewFileList2_FocusedRowChanged(gridViewFileList2, 
				new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs(gridViewFileList2.FocusedRowHandle, gridViewFileList2.FocusedRowHandle));
		}

		/// <summary>
		/// 页面2：移除文件选项按钮
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnRemove_Click(object sender, EventArgs e)
		{
			// Remove acts only on the focused row.
			int l_iFocusedRow = gridViewFileList2.FocusedRowHandle;
			if(l_iFocusedRow == GridControl.InvalidRowHandle)
				return;

			// 从文件列表中去掉选中的项目
			gridViewFileList2.DeleteRow(l_iFocusedRow);
			// Commits the deletion, so the table keeps only the remaining files.
			dataTableFileList2.AcceptChanges();

			// 若空，界面按钮失效
			if(gridViewFileList2.RowCount == 0)
			{
				// Emptying the list disables removal, hides both status panels and closes the
				// decrypt panel by passing an invalid handle.
				btnRemove.Enabled = btnRemAll.Enabled = false;
				panelWarning2.Visible = panelError.Visible = false;
				gridViewFileList2_FocusedRowChanged(gridViewFileList2, 
					new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs(gridViewFileList2.FocusedRowHandle, GridControl.InvalidRowHandle));
				return;
			}

			CheckFileListConsistency();
			gridViewFileList2_FocusedRowChanged(gridViewFileList2, 
				new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs(gridViewFileList2.FocusedRowHandle, gridViewFileList2.FocusedRowHandle));
		}

		/// <summary>
		/// 页面2：移除所有文件选项按钮
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnRemAll_Click(object sender, EventArgs e)
		{
			// 清空文件列表
			((DataView)gridViewFileList2.DataSource).Table.Rows.Clear();

			// 界面按钮失效
			btnRemove.Enabled = btnRemAll.Enabled = false;
			panelWarning2.Visible = panelError.Visible = false;
			panelDecrypt2.Enabled = false;
		}

		/// <summary>
		/// 页面5：点击打开文件浏览窗口，选择撤消文件名
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void bteUndoFile_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			try
			{
				// Browses the file system of the server host over datc, not the local machine.
				FileDialog f = new FileDialog(datc);
				f.HostName = si.MachineName;
				f.MultiSelect = false;
				// The undo file may not exist yet, so a new name is accepted.
				f.CheckFileExists = false;
				if(bteUndoFile.Text.LastIndexOf('\\') != -1)
					f.InitialDirectory = bteUndoFile.Text.Substring(0, bteUndoFile.Text.LastIndexOf('\\'));
				if(DialogResult.OK == f.ShowDialog())
					bteUndoFile.Text = f.FileNames[0];
			}
			catch(Exception exc)
			{
				MessageBox.Show("文件浏览窗口出错: " + exc.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
		}

		/// <summary>
		/// 页面2和页面3：选中指定一行（或没有选中）时发生的事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void gridViewFileList2_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
		{
			int l_iFocusedRow = gridViewFileList2.FocusedRowHandle;
			if(l_iFocusedRow == GridControl.InvalidRowHandle)
			{
				panelDecrypt2.Enabled = false;
				return;
			}
			panelDecrypt2.Enabled = (bool)gridViewFileList2.GetDataRow(l_iFocusedRow)["encrypted"] && 
				gridViewFileList2.GetDataRow(l_iFocusedRow).IsNull("passwd");
			textBoxDecrypt2.Text = "";
		}
		
		/// <summary>
		/// 页面2：解密指定文件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnDecrypt2_Click(object sender, EventArgs e)
		{
			// Verifies the password of the focused file in the device/file list.
			int l_iFocusedRow = gridViewFileList2.FocusedRowHandle;
			if(l_iFocusedRow == GridControl.InvalidRowHandle)
				return;
			// An empty password returns at once, although textBoxDecrypt2_TextChanged already
			// disables the button in that case.
			if(textBoxDecrypt2.Text == "")
				return;

			// The whole vtbackup argument is a single-quoted SQL literal, so the encrypted
			// password and the file name have their quotes doubled. The inner ''vtvdi'' is already
			// written doubled. The FILELISTONLY read is the actual password test.
			string sCmd = string.Format(
@"exec master..vtbackup '
-S ""RESTORE FILELISTONLY FROM VIRTUAL_DEVICE=''vtvdi''""
-P ""{0}""
-L ""{1}""'", EscapeSqlText(new Encrypt().EncryptString(textBoxDecrypt2.Text)), EscapeSqlText((string)gridViewFileList2.GetDataRow(l_iFocusedRow)["filename"]));

			// 检查备份文件密码正确性
			try
			{
				// A wrong password or an unreadable file shows up as an exception. The row is then
				// left unchanged and the panel stays open.
				datc.ExecNoQuery(sCmd);
			}
			catch(Exception e2)
			{
				MessageBox.Show(this, "验证密码出错：" + e2.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// 将解密后的密码记录下来
			gridViewFileList2.GetDataRow(l_iFocusedRow)["passwd"] = textBoxDecrypt2.Text;

			// The row now has passwd set, so gridViewFileList2_FocusedRowChanged keeps the panel
			// closed for it.
			panelDecrypt2.Enabled = false;
		}

		/// <summary>
		/// 页面4：备份集解密按钮的响应程序
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnDecrypt_Click(object sender, EventArgs e)
		{
			// Same check as btnDecrypt2_Click, for the focused row of the page 1 list.
			int l_iFocusedRow = gridViewFileList.FocusedRowHandle;
			if(l_iFocusedRow == GridControl.InvalidRowHandle)
				return;
			if(textBoxDecrypt.Text == "")
				return;

			// Same quoting rules as in btnDecrypt2_Click: the password is encrypted first, then
			// every quote is doubled.
			string sCmd = string.Format(
@"exec master..vtbackup '
-S ""RESTORE FILELISTONLY FROM VIRTUAL_DEVICE=''vtvdi''""
-P ""{0}""
-L ""{1}""'", EscapeSqlText(new Encrypt().EncryptString(textBoxDecrypt.Text)), EscapeSqlText((string)gridViewFileList.GetDataRow(l_iFocusedRow)["filename"]));

			// 检查备份集密码正确性
			try
			{
				// Only success reaches the lines that store the password.
				datc.ExecNoQuery(sCmd);
			}
			catch(Exception e2)
			{
				MessageBox.Show(this, "验证密码出错：" + e2.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// 将解密后的密码记录下来
			gridViewFileList.GetDataRow(l_iFocusedRow)["passwd"] = textBoxDecrypt.Text;

			panelDecrypt.Enabled = false;
		}

		/// <summary>
		/// 页面8：切换查看语句的形式
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxScriptType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Index 0 shows the procedure-call form cmdProc; any other index shows the
			// command-line form cmdLine.
			textBoxScript.Lines = comboBoxScriptType.SelectedIndex == 0 ? cmdProc : cmdLine;
		}

		/// <summary>
		/// 页面4：输入解密密码的窗口输入回车时，点击解密按钮
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void textBoxDecrypt_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter triggers the decrypt button. PerformClick does nothing while the button is
			// disabled, which happens when the box is empty.
			if(e.KeyChar == '\r')
				btnDecrypt.PerformClick();
		}

		/// <summary>
		/// 页面2：输入解密密码的窗口输入回车时，点击解密按钮
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void textBoxDecrypt2_KeyPress(object sender, KeyPressEventArgs e)
		{
			if(e.KeyChar == '\r')
				btnDecrypt2.PerformClick();
		}

		/// <summary>
		/// 页面4：当gridViewFileList中dataset数据发生变化时执行
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void gridViewFileList_DataManagerReset(object sender, EventArgs e)
		{
			// After a reload the focused row can differ, so the decrypt panel is worked out again.
			gridViewFileList_FocusedRowChanged(gridViewFileList, 
				new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs(gridViewFileList.FocusedRowHandle, gridViewFileList.FocusedRowHandle));
		}

		/// <summary>
		/// 页面2：当gridViewFileList中dataset数据发生变化时执行
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void gridViewFileList2_DataManagerReset(object sender, EventArgs e)
		{
			gridViewFileList2_FocusedRowChanged(gridViewFileList2, 
				new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs(gridViewFileList2.FocusedRowHandle, gridViewFileList2.FocusedRowHandle));
		}

		/// <summary>
		/// 页面2：密码输入框输入文本发生变化时执行
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void textBoxDecrypt2_TextChanged(object sender, EventArgs e)
		{
			// Enables the button only when the text is non-empty.
			btnDecrypt2.Enabled = textBoxDecrypt2.Text != "";
		}

		/// <summary>
		/// 页面4：密码输入框输入文本发生变化时执行
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void textBoxDecrypt_TextChanged(object sender, EventArgs e)
		{
			btnDecrypt.Enabled = textBoxDecrypt.Text != "";
		}

		/// <summary>
		/// 将gridViewFileList的自己绘制函数设为gridView_CustomDrawCell
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void gridViewFileList_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
		{
			// Only the file name column is shortened; every other column draws as usual.
			if(e.Column.Caption != "文件名")
				return;
			gridView_CustomDrawCell(sender, e);
		}

		/// <summary>
		/// 自己绘制gridView中的内容，除文字格式外与gridView缺省设定相同，实现始终从右边截取文本
		/// </summary>
		/// <param name="sender">事件引发者</param>
		/// <param name="e">DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs CustomDrawCell事件参数</param>
		private void gridView_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
		{
			// Handled stays false, so the grid still draws the cell itself, using the DisplayText
			// changed below.
			e.Handled = false;

			#region 文本实现
			GridControl l_gc = ((DevExpress.XtraGrid.Views.Grid.GridView)sender).GridControl;
			string l_sDisplayText = e.DisplayText, l_sTryShortText;
			int l_iCellWidth = e.Bounds.Width;
			SizeF l_sz = e.Graphics.MeasureString(l_sDisplayText, l_gc.Font);

			if(l_sz.Width <= l_iCellWidth)
				return;

			// 依次缩短，直到长度合适为止
			int l_iOriginLength = l_sDisplayText.Length;
			int l_iTryLength;
			e.Graphics.MeasureString(l_sDisplayText, l_gc.Font, l_iCellWidth);
			// The first guess scales the length by the ratio of cell width to text width. For
			// example, 80 characters measuring 400 px in a 200 px cell give 40, which is 20
			// leading characters, "..." and 20 trailing characters.
			l_iTryLength = (int)((float)l_iOriginLength * (float)l_iCellWidth / l_sz.Width);
			l_sTryShortText = "";
			// Each pass drops one character from each end until the measured text fits. Because
			// l_sz still holds the full width, the loop runs at least once whenever the guess is 2
			// or more. An odd guess such as 41 keeps 20 characters on each side.
			for(; l_iTryLength >= 2 && l_sz.Width > l_iCellWidth; l_iTryLength -= 2)
			{
				l_sTryShortText = l_sDisplayText.Substring(0, l_iTryLength/2) + "..." + l_sDisplayText.Substring(l_iOriginLength-l_iTryLength/2);
				l_sz = e.Graphics.MeasureString(l_sTryShortText, l_gc.Font);
			}
			// If no guess of 2 or more fits, or the first guess is already below 2, only "..." is
			// shown.
			if(l_iTryLength < 2)
				l_sTryShortText = "...";
			e.DisplayText = l_sTryShortText;
			#endregion
		}
		
		/// <summary>
		/// 将treeListFileGroup的自己绘制函数设为treeList_CustomDrawNodeCell
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void treeListFileGroup_CustomDrawNodeCell(object sender, DevExpress.XtraTreeList.CustomDrawNodeCellEventArgs e)
		{
			// Only the path column is shortened.
			if(e.Column.Caption != "路径")
				return;
			treeList_CustomDrawNodeCell(sender, e);
		}

		/// <summary>
		/// 将treeListFile的自己绘制函数设为treeList_CustomDrawNodeCell
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void treeListFile_CustomDrawNodeCell(object sender, DevExpress.XtraTreeList.CustomDrawNodeCellEventArgs e)
		{
			if(e.Column.Caption != "还原为")
				return;
			treeList_CustomDrawNodeCell(sender, e);
		}

		/// <summary>
		/// 将treeListSummary的自己绘制函数设为treeList_CustomDrawNodeCell
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void treeListSummary_CustomDrawNodeCell(object sender, DevExpress.XtraTreeList.CustomDrawNodeCellEventArgs e)
		{
			if(e.Column.Caption != "值")
				return;
			treeList_CustomDrawNodeCell(sender, e);
		}

		/// <summary>
		/// 自己绘制treeList中的内容，除文字格式外与treeList缺省设定相同，实现始终从右边截取文本
		/// </summary>
		/// <param name="sender">事件引发者</param>
		/// <param name="e">DevExpress.XtraTreeList.CustomDrawNodeCellEventArgs CustomDrawNodeCell事件参数</param>
		private void treeList_CustomDrawNodeCell(object sender, DevExpress.XtraTreeList.CustomDrawNodeCellEventArgs e)
		{
			// Same middle-cut shortening as gridView_CustomDrawCell, applied to CellText of a tree
			// list node.
			e.Handled = false;

			#region 文本实现
			DevExpress.XtraTreeList.TreeList l_tl = sender as DevExpress.XtraTreeList.TreeList;
			string l_sDisplayText = e.CellText, l_sTryShortText;
			int l_iCellWidth = e.Bounds.Width;
			SizeF l_sz = e.Graphics.MeasureString(l_sDisplayText, l_tl.Font);

			if(l_sz.Width <= l_iCellWidth)
				return;

			// 依次缩短，直到长度合适为止
			int l_iOriginLength = l_sDisplayText.Length;
			int l_iTryLength;
			e.Graphics.MeasureString(l_sDisplayText, l_tl.Font, l_iCellWidth);
			// Same proportional first guess; 60 characters measuring 300 px in a 150 px cell give
			// 30, which is 15 characters kept on each side.
			l_iTryLength = (int)((float)l_iOriginLength * (float)l_iCellWidth / l_sz.Width);
			l_sTryShortText = "";
			for(; l_iTryLength >= 2 && l_sz.Width > l_iCellWidth; l_iTryLength -= 2)
			{
				l_sTryShortText = l_sDisplayText.Substring(0, l_iTryLength/2) + "..." + l_sDisplayText.Substring(l_iOriginLength-l_iTryLength/2);
				l_sz = e.Graphics.MeasureString(l_sTryShortText, l_tl.Font);
			}
			if(l_iTryLength < 2)
				l_sTryShortText = "...";
			e.CellText = l_sTryShortText;
			#endregion
		}

		/// <summary>
		/// 截取备份树的鼠标响应事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void treeListFileGroup_MouseUp(object sender, MouseEventArgs e)
		{
			// Ignores clicks on an empty tree.
			if(treeListFileGroup.Nodes.Count == 0)
				return;
			// Only a click on a cell or on a node image toggles the node. Clicks on buttons,
			// indents or empty space are ignored.
			DevExpress.XtraTreeList.TreeListHitInfo hi = treeListFileGroup.CalcHitInfo(new Point(e.X, e.Y));

			// 点击文件夹或文件时操作
			if(hi.HitInfoType != DevExpress.XtraTreeList.HitInfoType.Cell &&
				hi.HitInfoType != DevExpress.XtraTreeList.HitInfoType.StateImage &&
				hi.HitInfoType != DevExpress.XtraTreeList.HitInfoType.SelectImage)
				return;
			// ImageIndex is the check state: 0 unchecked, 1 checked, 2 partly checked. Any state
			// other than 1 becomes 1, so a partly checked folder becomes fully checked. The direct
			// children copy the new state; grandchildren are not touched.
			DevExpress.XtraTreeList.Nodes.TreeListNode tln = treeListFileGroup.FocusedNode;

			// 切换鼠标点击项的选择状态
			if(tln.ImageIndex != 1)
				tln.ImageIndex = tln.SelectImageIndex = 1;
			else
				tln.ImageIndex = tln.SelectImageIndex = 0;
			
			// 操作文件夹时自动设定其子节点
			foreach(DevExpress.XtraTreeList.Nodes.TreeListNode child in tln.Nodes)
				child.ImageIndex = child.SelectImageIndex = tln.ImageIndex;

			// 操作文件时自动设定其父节点
			if(tln.ParentNode != null)
			{
				// 查看兄弟节点是否选择标志一致
				bool bSameAsBrother = true;
				// The parent gets the shared state of its children if they all agree; otherwise it
				// gets 2. Only the immediate parent is updated.
				foreach(DevExpress.XtraTreeList.Nodes.TreeListNode brother in tln.ParentNode.Nodes)
				{
					// The clicked node already has its new state and is skipped.
					if(brother == tln)
						continue;
					if(brother.ImageIndex != tln.ImageIndex)
					{
						bSameAsBrother = false;
						break;
					}
				}

				// 若不一致，则父节点前置有“√”
				if(!bSameAsBrother)
					tln.ParentNode.ImageIndex = tln.ParentNode.SelectImageIndex = 2;

				// 若一致，则根据情况前置“√”
				else
					tln.ParentNode.ImageIndex = tln.ParentNode.SelectImageIndex = tln.ImageIndex;
			}
		}

		/// <summary>
		/// 更改gridControlFileList时执行
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void gridControlFileList_DataSourceChanged(object sender, EventArgs e)
		{
			// A new data source can change the focused row, so the decrypt panel is worked out
			// again.
			gridViewFileList_FocusedRowChanged(gridViewFileList, new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs(gridViewFileList.FocusedRowHandle, gridViewFileList.FocusedRowHandle));
		}

		/// <summary>
		/// 将文本中的单引号加倍，以便放入SQL字符串常量中
		/// </summary>
		/// <param name="text">原文本</param>
		/// <returns>转义后的文本</returns>
		private static string EscapeSqlText(string text)
		{
			// Doubles single quotes for use inside an N'...' or '...' literal, so a'b becomes
			// a''b. A null input returns null.
			return text == null ? null : text.Replace("'", "''");
		}
	}
}
