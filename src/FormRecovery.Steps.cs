/*
 * Fills and checks the pages of the FormRecovery restore form, one page at a time, by page index.
 * PrepareStep loads a page's controls from earlier choices. FinishStep checks its input and
 * returns 0 to accept or -1 to reject. EnableButtons sets Back, Next and Finish. The selected
 * backups in ViewBackupList and the file table TableFileList carry state across pages.
 * InitTreeListFile and GetFileGroupList turn that table into trees, and UpdateTreeListFile renames
 * files for a new target database. The last page turns all choices into a summary tree and one
 * master..vtbackup call per backup, each wrapping a RESTORE statement, escaped by the two Quote
 * helpers.
 */
namespace SQLSrvGUI
{
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Menu;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraTreeList;
    using DevExpress.XtraTreeList.Menu;
    using DevExpress.XtraTreeList.Nodes;
    using Microsoft.Win32;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    public partial class FormRecovery : Form
    {
        /// <summary>
        /// Loads the controls of page iStep from state gathered on earlier pages. An index outside
        /// 0 to 6 changes nothing, and the method always returns 0.
        /// </summary>
        private int PrepareStep(int iStep)
        {
            switch (iStep)
            {
                case 0:
                    this.GetDefaultSrvList();
                    break;

                case 1:
                {
                    // Reads the focused history row three times. backup_start must hold a DateTime
                    // and type a string, or the casts throw. GetRestore gets the backup_id text
                    // and the type, and its result becomes the file grid's source.
                    int focusedRowHandle = this.gridViewHistory.FocusedRowHandle;
                    DateTime time = (DateTime) this.gridViewHistory.GetDataRow(focusedRowHandle)["backup_start"];
                    string backupId = this.gridViewHistory.GetDataRow(focusedRowHandle)["backup_id"].ToString();
                    string type = (string) this.gridViewHistory.GetDataRow(focusedRowHandle)["type"];
                    this.labelInstanceName.Text = this.instanceName;
                    this.labelDbName.Text = this.dbName;
                    this.labelrestorePoint.Text = time.ToString();
                    this.gridControlFileList.DataSource = this.GetRestore(backupId, type);
                    this.panelWarning.Visible = false;
                    break;
                }
                case 2:
                    // Lists the file groups of the single selected file-group backup.
                    this.GetFileGroupList();
                    break;

                case 3:
                    this.labelInstanceName2.Text = this.instanceName;
                    // With no selected backups the page keeps its previous state. The first
                    // backup's type sets the options: "数据库-完全" allows a new database; "文件(组)"
                    // forces overwrite but keeps the file tree; any other type forces overwrite
                    // and also disables the file tree.
                    if (this.ViewBackupList.Count != 0)
                    {
                        string backupType = this.ViewBackupList[0]["type"] as string;
                        if (backupType == "数据库-完全")
                        {
                            this.rdBtnNewDB.Enabled = true;
                            this.treeListFile.Enabled = true;
                        }
                        else if (backupType == "文件(组)")
                        {
                            // PerformClick raises the radio button's Click, so its handlers run as
                            // if the user had chosen overwrite.
                            this.rdBtnOverWrite.PerformClick();
                            this.rdBtnNewDB.Enabled = false;
                            this.treeListFile.Enabled = true;
                        }
                        else
                        {
                            this.rdBtnOverWrite.PerformClick();
                            this.rdBtnNewDB.Enabled = false;
                            this.treeListFile.Enabled = false;
                        }
                        // For "数据库-完全" and "文件(组)" every row of si.TableDBInfo is offered, and the
                        // short-circuit skips the int casts. For other types only rows with
                        // IsInStandby or IsRestoring equal to 1 are offered, and those casts throw
                        // on a null value.
                        this.cbDBToOW.Items.Clear();
                        foreach (DataRow dbRow in this.si.TableDBInfo.Rows)
                        {
                            if (backupType == "数据库-完全" || backupType == "文件(组)" || (int) dbRow["IsInStandby"] == 1 || (int) dbRow["IsRestoring"] == 1)
                            {
                                this.cbDBToOW.Items.Add(dbRow["DatabaseName"]);
                            }
                        }
                        // The file tree is rebuilt from TableFileList first, and an empty target
                        // box then falls back to the source database name.
                        this.InitTreeListFile();
                        if (this.cbDBToOW.Text == "")
                        {
                            this.cbDBToOW.Text = this.dbName;
                        }
                    }
                    break;

                case 4:
                    // Puts destDBName into the warning, enables the backup button and hides
                    // label24. FinishStep case 4 then rejects the page while the log backup option
                    // is checked and label24 is still hidden.
                    this.label14.Text = string.Format("数据库{0}正在使用“完全还原模型”或“大量记录日志模型”，并且事务日志末端未进行备份。", this.destDBName);
                    this.btnBackup.Enabled = true;
                    this.label24.Visible = false;
                    break;

                case 5:
                {
                    // The undo file box can be edited only while the standby option is checked.
                    this.bteUndoFile.Enabled = this.rbStandby.Checked;
                    if (this.ViewBackupList.Count != 0)
                    {
                        // The default undo file goes in the folder of the first selected backup.
                        // Example: "D:\bak\Sales.bak" with destDBName "Sales2" gives
                        // "D:\bak\Undo_Sales2.dat". A name with no backslash is kept whole, so
                        // "Sales.bak" gives "Sales.bak\Undo_Sales2.dat".
                        string filename = this.ViewBackupList[0]["filename"] as string;
                        if ((filename != "") && (filename.LastIndexOf('\\') != -1))
                        {
                            filename = filename.Remove(filename.LastIndexOf('\\'));
                        }
                        this.bteUndoFile.Text = filename + @"\Undo_" + this.destDBName + ".dat";
                        // UpdateLogTimes decides whether a point in time can be chosen. When it
                        // cannot, the box is also unchecked, so the script and summary add no
                        // STOPAT.
                        this.checkBoxLog.Enabled = this.UpdateLogTimes();
                        if (!this.checkBoxLog.Enabled)
                        {
                            this.checkBoxLog.Checked = false;
                        }
                        else
                        {
                            this.comboBoxLog.Items.Clear();
                            // The loop starts at index 1, so arLogTimes[0] is never offered. Every
                            // entry must be a DateTime for the cast.
                            for (int i = 1; i < this.arLogTimes.Count; i++)
                            {
                                this.comboBoxLog.Items.Add(((DateTime) this.arLogTimes[i]).ToString("yyyy-MM-dd HH:mm:ss"));
                            }
                        }
                    }
                    break;
                }
                case 6:
                    // Resets the script view and rebuilds the commands and summary from scratch,
                    // so each visit shows the current choices.
                    this.comboBoxScriptType.SelectedIndex = 0;
                    this.textBoxScript.Text = "";
                    if (this.ViewBackupList.Count != 0)
                    {
                        // commands and descriptions grow together, one entry per backup in
                        // ViewBackupList order. Each entry has the form master..vtbackup '-S
                        // "RESTORE DATABASE [db] FROM VIRTUAL_DEVICE = ''vtvdi'' WITH NORECOVERY"
                        // -L "file"'. Quotes inside the outer single-quoted argument are doubled,
                        // hence ''vtvdi''.
                        ArrayList commands = new ArrayList();
                        ArrayList descriptions = new ArrayList();
                        foreach (DataRowView view in this.ViewBackupList)
                        {
                            DataRow row = view.Row;
                            string command = @"master..vtbackup '-S ""RESTORE ";
                            string description = "";
                            // Types are matched by exact string. "事务日志" gives RESTORE LOG, and the
                            // three other known types give RESTORE DATABASE. A row of any other
                            // type keeps just "RESTORE " and gets an empty description.
                            if (((string) row["type"]) == "事务日志")
                            {
                                command = command + "LOG [";
                                description = "还原事务日志备份";
                            }
                            else if (((string) row["type"]) == "数据库-完全")
                            {
                                command = command + "DATABASE [";
                                description = "还原数据库完全备份";
                            }
                            else if (((string) row["type"]) == "数据库-差异")
                            {
                                command = command + "DATABASE [";
                                description = "还原数据库差异备份";
                            }
                            else if (((string) row["type"]) == "文件(组)")
                            {
                                command = command + "DATABASE [";
                                description = "还原文件(组)备份";
                            }
                            descriptions.Add(description);
                            // The target name goes inside brackets that sit inside the outer
                            // literal, so both escapes in QuoteScriptIdentifier apply.
                            command = command + QuoteScriptIdentifier(this.destDBName);
                            if (((string) row["type"]) != "文件(组)")
                            {
                                command = command + "] FROM VIRTUAL_DEVICE = ''vtvdi'' WITH ";
                            }
                            else
                            {
                                // For a file-group backup the image index marks what is chosen. A
                                // group with image 1 is restored whole as FILEGROUP. A group with
                                // image 2 adds each of its file nodes that has image 1 as FILE.
                                // Other nodes are skipped, and names come from column 0.
                                string files = "";
                                foreach (TreeListNode groupNode in this.treeListFileGroup.Nodes)
                                {
                                    if (groupNode.ImageIndex == 1)
                                    {
                                        files = files + "FILEGROUP = ''" + QuoteScriptLiteral(Convert.ToString(groupNode[0])) + "'', ";
                                    }
                                    else if (groupNode.ImageIndex == 2)
                                    {
                                        foreach (TreeListNode fileNode in groupNode.Nodes)
                                        {
                                            if (fileNode.ImageIndex == 1)
                                            {
                                                files = files + "FILE = ''" + QuoteScriptLiteral(Convert.ToString(fileNode[0])) + "'', ";
                                            }
                                        }
                                    }
                                }
                                // Every item ends in ", ", so the last separator is cut. If
                                // nothing is chosen, files stays empty and the statement names no
                                // file or group.
                                if (files.Length > 2)
                                {
                                    files = files.Remove(files.Length - 2);
                                }
                                command = command + "] " + files + " FROM VIRTUAL_DEVICE = ''vtvdi'' WITH ";
                            }
                            // MOVE clauses are added only for a full backup restored under another
                            // name. There is one per file node under every child of the root, the
                            // log node included.
                            if ((((string) row["type"]) == "数据库-完全") && (this.dbName != this.destDBName))
                            {
                                for (int i = 0; i < this.treeListFile.Nodes[0].Nodes.Count; i++)
                                {
                                    foreach (TreeListNode fileNode in this.treeListFile.Nodes[0].Nodes[i].Nodes)
                                    {
                                        // Each MOVE target is the root node's folder and the
                                        // group's folder joined with the file's name column.
                                        // InitTreeListFile leaves the folder on the root when every
                                        // group shares one, else on each group. A file of a group
                                        // spread over several folders keeps its full path.
                                        command = command + "MOVE ''" + QuoteScriptLiteral(Convert.ToString(fileNode[0])) + "'' TO ''" + QuoteScriptLiteral((Convert.ToString(fileNode[1]).IndexOf('\\') != -1 ? "" : Convert.ToString(this.treeListFile.Nodes[0][1]) + Convert.ToString(fileNode.ParentNode[1]) + @"\") + Convert.ToString(fileNode[1])) + "'', ";
                                    }
                                }
                            }
                            // REPLACE is added when overwriting a database whose name differs from
                            // the source, or whenever the discard-log option is checked.
                            if ((this.rdBtnOverWrite.Checked && (this.dbName != this.destDBName)) || this.rdBtnDiscardLog.Checked)
                            {
                                command = command + "REPLACE, ";
                            }
                            // commands holds one entry per row already processed, so this is true
                            // for every backup except the last. Earlier backups are restored WITH
                            // NORECOVERY so later ones can still be applied. Only the last one
                            // takes the chosen recovery state and the optional STOPAT.
                            if (commands.Count != (this.ViewBackupList.Count - 1))
                            {
                                command = command + "NORECOVERY";
                            }
                            else
                            {
                                // If neither the recovery nor the no-recovery option is checked,
                                // the last backup gets STANDBY with the undo file path, quoted for
                                // both levels.
                                if (this.rbWithRecv.Checked)
                                {
                                    command = command + "RECOVERY";
                                }
                                else if (this.rbWithNoRecv.Checked)
                                {
                                    command = command + "NORECOVERY";
                                }
                                else
                                {
                                    command = command + "STANDBY = ''" + QuoteScriptLiteral(this.bteUndoFile.Text) + "''";
                                }
                                if (this.checkBoxLog.Checked)
                                {
                                    // STOPAT takes timePickerLog's text as shown, escaped like
                                    // every other RESTORE literal.
                                    command = command + ", STOPAT = ''" + QuoteScriptLiteral(this.timePickerLog.Text) + "''";
                                }
                            }
                            // The double quote closes the -S argument, so the switches that follow
                            // are outside the RESTORE text.
                            command = command + "\"";
                            // A row with a password gets -P with the value passed through
                            // Encrypt.EncryptString. A null passwd adds no switch.
                            if (!row.IsNull("passwd"))
                            {
                                command = command + " -P \"" + new Encrypt().EncryptString((string) row["passwd"]) + "\"";
                            }
                            // The backup path sits only inside the outer single-quoted literal, so
                            // its quotes are doubled once, not four times like the RESTORE values.
                            command = command + " -L \"" + ((string) row["filename"]).Replace("'", "''") + "\"";
                            // Lower-case -m goes with the send-only-on-failure box and upper-case
                            // -M with plain mail. The summary below labels them the same way.
                            if (this.chkEmail.Checked)
                            {
                                if (this.chkSendOnlyFail.Checked)
                                {
                                    command = command + " -m \"" + this.txtEmailAddr.Text + "\"";
                                }
                                else
                                {
                                    command = command + " -M \"" + this.txtEmailAddr.Text + "\"";
                                }
                            }
                            // The single quote closes the argument to master..vtbackup, and CRLF
                            // ends the script line.
                            command = command + "'\r\n";
                            commands.Add(command);
                        }
                        // cmdLine drops the first 8 characters, which are exactly "master..",
                        // leaving the bare vtbackup form. Example: "master..vtbackup '-S ..."
                        // becomes "vtbackup '-S ...". cmdDesc keeps each description at the same
                        // index as its command.
                        this.cmdProc = (string[]) commands.ToArray(Type.GetType("System.String"));
                        this.cmdDesc = (string[]) descriptions.ToArray(Type.GetType("System.String"));
                        this.cmdLine = new string[this.cmdProc.Length];
                        for (int i = 0; i < this.cmdProc.Length; i++)
                        {
                            this.cmdLine[i] = this.cmdProc[i].Remove(0, 8);
                        }
                        // The script type combo chooses which of the two forms the text box shows.
                        if (this.comboBoxScriptType.SelectedIndex == 0)
                        {
                            this.textBoxScript.Lines = this.cmdProc;
                        }
                        else
                        {
                            this.textBoxScript.Lines = this.cmdLine;
                        }
                        // The summary tree is rebuilt inside BeginUnboundLoad and EndUnboundLoad.
                        // It has four top-level sections: target, backups, settings and what
                        // happens after completion.
                        this.treeListSummary.BeginUnboundLoad();
                        this.treeListSummary.Nodes.Clear();
                        TreeListNode parentNode = this.treeListSummary.AppendNode(new object[] { "目标数据库：" }, -1);
                        this.treeListSummary.AppendNode(new object[] { "SQL Server", this.si.ServerName }, parentNode);
                        this.treeListSummary.AppendNode(new object[] { "数据库", this.destDBName }, parentNode);
                        // Data file paths are built like the MOVE targets: a column holding a
                        // backslash is already a full path; otherwise it is root folder plus group
                        // folder plus name. Only the first line carries the label, and later lines
                        // leave it blank.
                        bool firstLine = true;
                        for (int i = 0; this.treeListFile.Nodes.Count != 0 && i < this.treeListFile.Nodes[0].Nodes.Count; i++)
                        {
                            if (this.treeListFile.Nodes.Count == 0)
                            {
                                break;
                            }
                            foreach (TreeListNode fileNode in this.treeListFile.Nodes[0].Nodes[i].Nodes)
                            {
                                if (firstLine)
                                {
                                    this.treeListSummary.AppendNode(new object[] { "数据文件", (Convert.ToString(fileNode[1]).IndexOf('\\') != -1 ? "" : this.treeListFile.Nodes[0][1] + (fileNode.ParentNode[1] + @"\")) + fileNode[1] }, parentNode);
                                    firstLine = false;
                                }
                                else
                                {
                                    this.treeListSummary.AppendNode(new object[] { "", (Convert.ToString(fileNode[1]).IndexOf('\\') != -1 ? "" : this.treeListFile.Nodes[0][1] + (fileNode.ParentNode[1] + @"\")) + fileNode[1] }, parentNode);
                                }
                            }
                        }
                        parentNode = this.treeListSummary.AppendNode(new object[] { "要还原的备份：" }, -1);
                        // At cbChooseFrom index 0 the backups are shown as coming from the
                        // connected server. Otherwise they come from RowHeader's ServerName,
                        // trimmed.
                        string sqlServer = (this.cbChooseFrom.SelectedIndex == 0) ? this.si.ServerName : ((string) this.RowHeader["ServerName"]).Trim();
                        this.treeListSummary.AppendNode(new object[] { "SQL Server", sqlServer }, parentNode);
                        this.treeListSummary.AppendNode(new object[] { "数据库", this.dbName }, parentNode);
                        firstLine = true;
                        // types collects each distinct backup type in first-seen order, and they
                        // are joined with ", ". Example: full, log, log gives "数据库-完全, 事务日志".
                        ArrayList types = new ArrayList();
                        foreach (DataRowView view in this.ViewBackupList)
                        {
                            DataRow row = view.Row;
                            string type = (string) row["type"];
                            if (!types.Contains(type))
                            {
                                types.Add(type);
                            }
                            if (firstLine)
                            {
                                this.treeListSummary.AppendNode(new object[] { "文件名", row["filename"] }, parentNode);
                                firstLine = false;
                            }
                            else
                            {
                                this.treeListSummary.AppendNode(new object[] { "", row["filename"] }, parentNode);
                            }
                        }
                        string typeText = "";
                        bool first = true;
                        foreach (string type in types)
                        {
                            if (first)
                            {
                                first = false;
                                typeText = typeText + type;
                                continue;
                            }
                            typeText = typeText + ", " + type;
                        }
                        this.treeListSummary.AppendNode(new object[] { "类型", typeText }, parentNode);
                        parentNode = this.treeListSummary.AppendNode(new object[] { "设置：" }, -1);
                        // Follows the script: the time point is listed only when checkBoxLog is
                        // checked, and the end state follows the same three radio buttons used for
                        // the last command.
                        if (this.checkBoxLog.Checked)
                        {
                            this.treeListSummary.AppendNode(new object[] { "还原到指定时间点", this.timePickerLog.Text }, parentNode);
                        }
                        if (this.rbWithRecv.Checked)
                        {
                            this.treeListSummary.AppendNode(new object[] { "恢复结束状态", "继续运行，不可恢复" }, parentNode);
                        }
                        else if (this.rbWithNoRecv.Checked)
                        {
                            this.treeListSummary.AppendNode(new object[] { "恢复结束状态", "不再运行，可恢复" }, parentNode);
                        }
                        else
                        {
                            this.treeListSummary.AppendNode(new object[] { "恢复结束状态", "只读，可恢复" }, parentNode);
                        }
                        parentNode = this.treeListSummary.AppendNode(new object[] { "完成后：" }, -1);
                        this.treeListSummary.AppendNode(new object[] { "发送邮件通知", (!this.chkEmail.Checked) ? "否" : (this.chkSendOnlyFail.Checked ? "仅失败时" : "总是") }, parentNode);
                        this.treeListSummary.ExpandAll();
                        this.treeListSummary.EndUnboundLoad();
                    }
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Checks the input of page iStep and returns 0 to accept or -1 to reject. The reason is
        /// attached to the control through errorProvider, which is cleared first. Pages 0 and 1
        /// return at the first problem, while pages 3 to 5 flag every problem before returning.
        /// </summary>
        private int FinishStep(int iStep)
        {
            // Finishing page 0 or 1 sets the selected backups and the file table to null, so
            // nothing chosen on an earlier pass carries over.
            if (iStep < 2)
            {
                this.ViewBackupList = null;
                this.TableFileList = null;
            }
            int result = 0;
            this.errorProvider.Clear();
            switch (iStep)
            {
                case 0:
                    // Tab 0 needs a server, a database and a history grid in which at least one
                    // row is marked for restore. The other tab needs a server and a backup file
                    // grid with no error shown, where every encrypted row has a password.
                    if (this.tabControlBrowseType.SelectedIndex == 0)
                    {
                        // instanceName takes the combo text before it is checked, so it changes
                        // even when the page is rejected.
                        this.instanceName = this.cbSqlServ.Text;
                        if (this.cbSqlServ.Text == "")
                        {
                            this.errorProvider.SetError(this.cbSqlServ, "请选择 SQL Server");
                            return -1;
                        }
                        if (this.cbDatabase.Text == "")
                        {
                            this.errorProvider.SetError(this.cbDatabase, "请选择数据库");
                            return -1;
                        }
                        if (this.gridControlBKHistory.DataSource == null)
                        {
                            this.errorProvider.SetError(this.gridControlBKHistory, "无可选备份");
                            return -1;
                        }
                        // result starts at -1, and any row whose restore is true sets it to 0. A
                        // null restore counts as not chosen. Example: rows with false, null and
                        // true pass the check.
                        result = -1;
                        foreach (DataRow row in ((DataTable) this.gridControlBKHistory.DataSource).Rows)
                        {
                            if (!row.IsNull("restore") && ((bool) row["restore"]))
                            {
                                result = 0;
                            }
                        }
                        if (result != 0)
                        {
                            this.errorProvider.SetError(this.gridControlBKHistory, "请选择备份文件");
                            return -1;
                        }
                    }
                    else
                    {
                        ((DataTable) this.gridControlFileList2.DataSource).AcceptChanges();
                        this.instanceName = this.cbSqlServ2.Text;
                        if (this.cbSqlServ2.Text == "")
                        {
                            this.errorProvider.SetError(this.cbSqlServ2, "请选择 SQL Server");
                            return -1;
                        }
                        // The page is rejected while the error panel is visible or while btnRemove
                        // is disabled.
                        if (this.panelError.Visible || !this.btnRemove.Enabled)
                        {
                            this.errorProvider.SetError(this.panelFileList2, "请选择正确的备份文件");
                            return -1;
                        }
                        foreach (DataRow row in ((DataTable) this.gridControlFileList2.DataSource).Rows)
                        {
                            // Every row's encrypted value must be a non-null bool for the cast.
                            // Any encrypted row without a passwd rejects the page.
                            if (((bool) row["encrypted"]) && row.IsNull("passwd"))
                            {
                                this.errorProvider.SetError(this.panelFileList2, "有加密文件未输入密码");
                                return -1;
                            }
                        }
                    }
                    break;

                case 1:
                {
                    ((DataTable) this.gridControlFileList.DataSource).AcceptChanges();
                    // -2 marks that no row was chosen. Unlike the second tab of page 0, the
                    // password is checked only on chosen rows.
                    result = -2;
                    foreach (DataRow row in ((DataTable) this.gridControlFileList.DataSource).Rows)
                    {
                        if (!row.IsNull("restore") && ((bool) row["restore"]))
                        {
                            result = 0;
                            if (((bool) row["encrypted"]) && row.IsNull("passwd"))
                            {
                                this.errorProvider.SetError(this.panelFileList, "有加密文件未输入密码");
                                return -1;
                            }
                        }
                    }
                    if (result == -2)
                    {
                        this.errorProvider.SetError(this.panelFileList, "请选择备份文件");
                        return -1;
                    }
                    break;
                }
                case 3:
                {
                    // Both checks run, so an empty overwrite target and an empty new name can both
                    // be flagged. A new name is looked up in si.TableDBInfo with quotes doubled
                    // for the filter. Example: O'Hara gives DatabaseName = 'O''Hara'.
                    if (this.rdBtnOverWrite.Checked && (this.cbDBToOW.Text == ""))
                    {
                        this.errorProvider.SetError(this.cbDBToOW, "请选择数据库");
                        result = -1;
                    }
                    if (this.rdBtnNewDB.Checked && (this.textBoxNewDB.Text == ""))
                    {
                        this.errorProvider.SetError(this.textBoxNewDB, "请输入数据库名称");
                        result = -1;
                    }
                    else if (this.rdBtnNewDB.Checked)
                    {
                        string filter = "DatabaseName = '" + this.textBoxNewDB.Text.Replace("'", "''") + "'";
                        DataView view = new DataView(this.si.TableDBInfo) {
                            RowFilter = filter
                        };
                        if (view.Count > 0)
                        {
                            this.errorProvider.SetError(this.textBoxNewDB, "该数据库已存在");
                            result = -1;
                        }
                    }
                    // The log backup option is checked whatever the result, so page 4 opens with
                    // it selected.
                    this.rdBtnBkupLog.Checked = true;
                    break;
                }
                case 4:
                    if (this.rdBtnBkupLog.Checked && !this.label24.Visible)
                    {
                        this.errorProvider.SetError(this.btnBackup, "数据库仍处于不可还原状态，请使用备份操作");
                        result = -1;
                    }
                    break;

                case 5:
                    // The undo file is checked only in standby mode. It must be non-empty and be a
                    // drive path such as "D:\bak\Undo.dat", with no double quote, colon, asterisk,
                    // question mark, angle bracket, pipe, CR, LF or tab after the first backslash.
                    // A UNC path fails.
                    if (this.rbStandby.Checked)
                    {
                        if (this.bteUndoFile.Text == "")
                        {
                            this.errorProvider.SetError(this.bteUndoFile, "文件名不能为空");
                            result = -1;
                        }
                        else if (!Regex.IsMatch(this.bteUndoFile.Text, @"^[A-Za-z]:\\[^"":*?<>|\r\n\t]*$"))
                        {
                            this.errorProvider.SetError(this.bteUndoFile, "路径格式错误");
                            result = -1;
                        }
                    }
                    // A mail address must be non-empty and match the pattern. That means word
                    // characters in segments joined by -, + or ., then an @, then either four
                    // dotted groups of one to three digits or dot-separated labels ending in two
                    // to four letters.
                    if (this.chkEmail.Checked)
                    {
                        if (this.txtEmailAddr.Text == "")
                        {
                            this.errorProvider.SetError(this.txtEmailAddr, "邮件地址不能为空");
                            result = -1;
                        }
                        else if (!Regex.IsMatch(this.txtEmailAddr.Text, @"^\w+([-+.]\w+)*@((([0-9]{1,3}\.){3}[0-9]{1,3})|(([\w-]+\.)+[a-zA-Z]{2,4}))$"))
                        {
                            this.errorProvider.SetError(this.txtEmailAddr, "邮件地址格式错误");
                            result = -1;
                        }
                    }
                    break;

                // The last page has nothing to check and always accepts.
                case 6:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Escapes a value that goes in a ''...'' literal inside the outer vtbackup argument. A
        /// quote is doubled for the RESTORE literal and doubled again for the outer literal, so one
        /// quote becomes four. Example: O'Hara becomes O''''Hara. Null becomes empty.
        /// </summary>
        private static string QuoteScriptLiteral(string value)
        {
            return (value ?? "").Replace("'", "''''");
        }

        /// <summary>
        /// Escapes a name that goes in [...] inside the outer literal. ] is doubled for the
        /// bracketed identifier, and ' is doubled once, for the outer literal only. Example: a]b'c
        /// becomes a]]b''c. Null becomes empty.
        /// </summary>
        private static string QuoteScriptIdentifier(string value)
        {
            return (value ?? "").Replace("]", "]]").Replace("'", "''");
        }

        /// <summary>
        /// Next is never disabled here, so on the last page it keeps whatever state it had.
        /// </summary>
        private void EnableButtons(int iStep)
        {
            // Back is disabled only on the first page. The last page enables Finish; every other
            // page enables Next and disables Finish, which Back may leave on.
            this.btnBack.Enabled = iStep != 0;
            if (iStep == (this.tabControl.TabCount - 1))
            {
                this.btnFinish.Enabled = true;
            }
            else
            {
                this.btnNext.Enabled = true;
                this.btnFinish.Enabled = false;
            }
        }

        /// <summary>
        /// Rebuilds treeListFileGroup with file group nodes and their data files below them. It
        /// needs exactly one selected backup of type "文件(组)"; otherwise it shows an error box and
        /// leaves the tree empty. A null TableFileList also leaves it empty.
        /// </summary>
        private void GetFileGroupList()
        {
            this.treeListFileGroup.ClearNodes();
            if (this.ViewBackupList.Count != 1 || (this.ViewBackupList[0]["type"] as string) != "文件(组)")
            {
                MessageBox.Show(this, "必须且只能选择一个文件或文件组备份", "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else if (this.TableFileList != null)
            {
                DataView view = new DataView(this.TableFileList);
                // When si.Version starts with "8.", the IsPresent condition is dropped and every
                // data row of Type 'D' is taken.
                if (!this.si.Version.StartsWith("8."))
                {
                    view.RowFilter = "IsPresent = 1 and Type = 'D'";
                }
                else
                {
                    view.RowFilter = "Type = 'D'";
                }
                this.treeListFileGroup.BeginUnboundLoad();
                foreach (DataRowView file in view)
                {
                    if (((string) file["Type"]).Trim() == "D")
                    {
                        // Groups are matched by trimmed FileGroupName against column 0, so files
                        // of one group end up under one node in first-seen order. Every node
                        // starts with image and selected-image index 1, which PrepareStep case 6
                        // reads as the whole group or file being chosen.
                        bool found = false;
                        foreach (TreeListNode groupNode in this.treeListFileGroup.Nodes)
                        {
                            if (((string) groupNode.GetValue(0)) == ((string) file["FileGroupName"]).Trim())
                            {
                                found = true;
                                this.treeListFileGroup.AppendNode(new object[] { ((string) file["LogicalName"]).Trim(), ((string) file["PhysicalName"]).Trim() }, groupNode.Id, 1, 1, -1);
                                break;
                            }
                        }
                        if (!found)
                        {
                            this.treeListFileGroup.AppendNode(new object[] { ((string) file["LogicalName"]).Trim(), ((string) file["PhysicalName"]).Trim() }, this.treeListFileGroup.AppendNode(new object[] { ((string) file["FileGroupName"]).Trim(), "" }, -1, 1, 1, -1).Id, 1, 1, -1);
                        }
                    }
                }
                this.treeListFileGroup.ExpandAll();
                this.treeListFileGroup.EndUnboundLoad();
            }
        }

        /// <summary>
        /// Rebuilds treeListFile as one root with a child per file group plus a "(事务日志)" child for
        /// log files. Each file holds its logical name in column 1 and physical path in column 2.
        /// Shared folders are then moved up the tree, and each file's path column after that step
        /// is saved in its Tag.
        /// </summary>
        private void InitTreeListFile()
        {
            this.treeListFile.ClearNodes();
            if (this.TableFileList != null)
            {
                bool sameRootFolder;
                string rootFolder;
                DataView view = new DataView(this.TableFileList);
                if (!this.si.Version.StartsWith("8."))
                {
                    view.RowFilter = "IsPresent = 1 and Type = 'D'";
                }
                else
                {
                    view.RowFilter = "Type = 'D'";
                }
                // Every group node, the log node included, is a child of this root, so loops over
                // the root's children also reach log files.
                TreeListNode parentNode = this.treeListFile.AppendNode(new object[] { "文件组", "" }, -1);
                foreach (DataRowView file in view)
                {
                    bool found = false;
                    foreach (TreeListNode groupNode in parentNode.Nodes)
                    {
                        if (((string) groupNode.GetValue(0)) == ((string) file["FileGroupName"]).Trim())
                        {
                            found = true;
                            this.treeListFile.AppendNode(new object[] { ((string) file["LogicalName"]).Trim(), ((string) file["PhysicalName"]).Trim() }, groupNode);
                            break;
                        }
                    }
                    if (!found)
                    {
                        this.treeListFile.AppendNode(new object[] { ((string) file["LogicalName"]).Trim(), ((string) file["PhysicalName"]).Trim() }, this.treeListFile.AppendNode(new object[] { ((string) file["FileGroupName"]).Trim(), "" }, parentNode));
                    }
                }
                if (!this.si.Version.StartsWith("8."))
                {
                    view.RowFilter = "IsPresent = 1 and Type = 'L'";
                }
                else
                {
                    view.RowFilter = "Type = 'L'";
                }
                TreeListNode logNode = this.treeListFile.AppendNode(new object[] { "(事务日志)", "" }, parentNode);
                foreach (DataRowView file in view)
                {
                    this.treeListFile.AppendNode(new object[] { ((string) file["LogicalName"]).Trim(), ((string) file["PhysicalName"]).Trim() }, logNode);
                }
                // A group whose files all share a folder, compared ignoring case, gets that folder
                // in column 1, and its files keep only the part after the last backslash. Example:
                // D:\data\a.mdf and D:\DATA\b.ndf become a.mdf and b.ndf under a group holding
                // D:\data.
                try
                {
                    sameRootFolder = true;
                    rootFolder = null;
                    foreach (TreeListNode groupNode in parentNode.Nodes)
                    {
                        bool sameGroupFolder = true;
                        string groupFolder = null;
                        foreach (TreeListNode fileNode in groupNode.Nodes)
                        {
                            string path = (string) fileNode.GetValue(1);
                            // A path with no backslash makes LastIndexOf return -1, and Substring
                            // then throws. The empty catch ends compaction at that point and
                            // leaves the groups already handled as they are.
                            string folder = path.Substring(0, path.LastIndexOf('\\'));
                            if (groupFolder == null)
                            {
                                groupFolder = folder;
                            }
                            else if (groupFolder.ToLower() != folder.ToLower())
                            {
                                sameGroupFolder = false;
                                break;
                            }
                        }
                        if (sameGroupFolder)
                        {
                            foreach (TreeListNode fileNode in groupNode.Nodes)
                            {
                                fileNode.SetValue(1, ((string) fileNode.GetValue(1)).Remove(0, ((string) fileNode.GetValue(1)).LastIndexOf('\\') + 1));
                            }
                            groupNode.SetValue(1, groupFolder);
                        }
                        // rootFolder is compared with each group's first folder. A group with no
                        // files leaves groupFolder null, and comparing it once rootFolder is set
                        // throws into the same catch.
                        if (rootFolder == null)
                        {
                            rootFolder = groupFolder;
                        }
                        else if (rootFolder.ToLower() != groupFolder.ToLower())
                        {
                            sameRootFolder = false;
                        }
                    }
                    // When every group matches, the group columns are cleared and only the root
                    // holds the folder. Either way, root folder plus group folder gives the full
                    // folder.
                    if (sameRootFolder)
                    {
                        foreach (TreeListNode groupNode in parentNode.Nodes)
                        {
                            groupNode.SetValue(1, "");
                        }
                        parentNode.SetValue(1, rootFolder);
                    }
                }
                catch
                {
                }
                // Tag keeps each file's path column as it is after compaction. UpdateTreeListFile
                // restores from it before renaming, so repeated renames do not build on each
                // other.
                foreach (TreeListNode groupNode in parentNode.Nodes)
                {
                    foreach (TreeListNode fileNode in groupNode.Nodes)
                    {
                        fileNode.Tag = fileNode[1];
                    }
                }
                this.treeListFile.ExpandAll();
                this.treeListFile.EndUnboundLoad();
            }
        }

        /// <summary>
        /// Resets each file's path column from its Tag. If destDBName equals dbName, the column
        /// stays editable. Otherwise it is made read-only and every file, log files included, is
        /// renamed for the new database.
        /// </summary>
        private void UpdateTreeListFile()
        {
            if (this.treeListFile.Nodes.Count != 0)
            {
                foreach (TreeListNode groupNode in this.treeListFile.Nodes[0].Nodes)
                {
                    foreach (TreeListNode fileNode in groupNode.Nodes)
                    {
                        fileNode.SetValue(1, fileNode.Tag);
                    }
                }
                if (this.dbName == this.destDBName)
                {
                    this.treeListColumnFileName.OptionsColumn.ReadOnly = false;
                }
                else
                {
                    this.treeListColumnFileName.OptionsColumn.ReadOnly = true;
                    // fileNumber counts generated names across all groups and starts at 1. The
                    // format "_#" turns it into _1, _2 and so on.
                    int fileNumber = 1;
                    foreach (TreeListNode groupNode in this.treeListFile.Nodes[0].Nodes)
                    {
                        foreach (TreeListNode fileNode in groupNode.Nodes)
                        {
                            string name = (string) fileNode.GetValue(1);
                            // Only the part after the last backslash is renamed; the folder
                            // prefix is kept as is.
                            int index = name.LastIndexOf('\\');
                            if (index != -1)
                            {
                                string fileName = name.Substring(index + 1);
                                // A name that contains dbName and does not match dbName followed
                                // by an underscore and digits has every dbName replaced. Any other
                                // name becomes destDBName plus the next number, keeping the part
                                // from the last dot. Example with Sales to Sales2: Sales_Data.mdf,
                                // Sales_1.ndf and data give Sales2_Data.mdf, Sales2_1.ndf and
                                // Sales2_2.
                                if ((fileName.IndexOf(this.dbName) != -1) && !Regex.IsMatch(fileName, this.dbName + @"_[\d]+(\..*)?"))
                                {
                                    fileName = fileName.Replace(this.dbName, this.destDBName);
                                }
                                else if (fileName.IndexOf('.') != -1)
                                {
                                    fileName = this.destDBName + fileNumber++.ToString("_#") + fileName.Substring(fileName.LastIndexOf('.'));
                                }
                                else
                                {
                                    fileName = this.destDBName + fileNumber++.ToString("_#");
                                }
                                name = name.Substring(0, index + 1) + fileName;
                            }
                            else if ((name.IndexOf(this.dbName) != -1) && !Regex.IsMatch(name, this.dbName + @"_[\d]+(\..*)?"))
                            {
                                name = name.Replace(this.dbName, this.destDBName);
                            }
                            else if (name.IndexOf('.') != -1)
                            {
                                name = this.destDBName + fileNumber++.ToString("_#") + name.Substring(name.LastIndexOf('.'));
                            }
                            else
                            {
                                name = this.destDBName + fileNumber++.ToString("_#");
                            }
                            fileNode.SetValue(1, name);
                        }
                    }
                }
            }
        }
    }
}
