/*
 * Turns backup history and backup files into a restore list for the form, then checks that list.
 * Sets for one database come from backup history through vtdata; GetRestore expands a chosen set
 * into the chain it depends on and trims logs that are not needed. AddFileToFileList reads the
 * headers of loose files into dataTableFileList2, and CheckFileListConsistency and
 * CheckLSNConsistency check that list for one database, type counts, time order and LSN
 * continuity. UpdateLogTimes and the cached ViewBackupList, TableFileList and RowHeader all read
 * the ticked rows of the grid picked by cbChooseFrom, earliest first, and the properties keep
 * their cache until set to null. After a backup job ends, BackupEndCallback hands over to
 * CheckDestDBStatus on the UI thread to see whether the target database can now be restored.
 */
namespace SQLSrvGUI {
    using System;
    using System.Collections;
    using DevExpress.XtraTreeList.Nodes;
    using DevExpress.XtraTreeList;
    using System.Windows.Forms;
    using System.Data.SqlClient;
    using System.Data;
    using System.Threading;
    using System.Security.Principal;
    using System.Security.AccessControl;
    using System.Data.OleDb;
    using System.Runtime.Remoting.Messaging;
    using System.Resources;


    public partial class  FormRecovery : Form
    {
        /// <summary>
        /// Signature matching CheckDestDBStatus, so that method can pass itself to Control.Invoke
        /// and run again on the UI thread when it is called from the backup-job callback.
        /// </summary>
        private delegate void CheckDestDBStatusDelegate();

        /// <summary>
        /// Lists the backup history rows for one database name, compared case-insensitively and
        /// limited to rows with I_code = 0. Each backup_type letter maps to the same display
        /// strings that GetRestore switches on. Each single quote in the name becomes four because
        /// the name sits in a literal of the inner query, which is itself inside the quoted
        /// argument to vtdata, so it is doubled once per level. A null name is treated as empty.
        /// </summary>
        private DataTable GetBackupSet(string dbname)
        {
            //读取备份集列表
            string strSQL = @"
exec master..vtdata '
select
    I_backup_id,
    case backup_type
        when ''D'' then ''数据库-完全''
        when ''I'' then ''数据库-差异''
        when ''F'' then ''文件(组)''
        when ''L'' then ''事务日志''
        else ''未知''
    end type,
    D_backup_start
from backuphistory
where I_code = 0
    and UPPER(dbname) = UPPER(''" + (dbname ?? string.Empty).Replace("'", "''''") + @"'')
'";

            DataTable dt = datc.Execute(strSQL);

            // The restore column is added empty, so every row starts as DBNull rather than false;
            // filters such as "restore = true" skip those rows until the user ticks them.
            dt.Columns.Add("restore", System.Type.GetType("System.Boolean"));

            return dt;
        }

        /// <summary>
        /// 还原备份集
        /// </summary>
        /// <param name="backupID">被还原备份集的ID</param>
        /// <param name="backupType">备份集的类型</param>
        /// <returns></returns>
        private DataTable GetRestore(string backupID, string backupType)
        {
            //只选择一个备份集（由用户手动选择备份集时使用）
            string restoreF = @"
exec master..vtdata '
select
  I_backup_id,
  B_encryption B_encrypted,
  case backup_type
    when ''D'' then ''数据库-完全''
    when ''I'' then ''数据库-差异''
    when ''F'' then ''文件(组)''
    when ''L'' then ''事务日志''
  end type,
  D_backup_start,
  filename,
  first_lsn,
  last_lsn,
  checkpoint_lsn,
  database_backup_lsn
from backuphistory
where I_backup_id = {0}
'";

            //选择一个完全或文件组备份（从还原日志时使用）
            //或选择被选择的差异备份及从此开始的事务日志（从还原差异备份时使用）
            string restoreFromLogF = @"
exec master..vtdata '
select
  bh1.I_backup_id I_backup_id,
  bh1.B_encryption B_encrypted,
  case bh1.backup_type
    when ''D'' then ''数据库-完全''
    when ''I'' then ''数据库-差异''
    when ''F'' then ''文件(组)''
    when ''L'' then ''事务日志''
  end type,
  bh1.D_backup_start D_backup_start,
  bh1.filename filename,
  bh1.first_lsn first_lsn,
  bh1.last_lsn last_lsn,
  bh1.checkpoint_lsn checkpoint_lsn,
  bh1.database_backup_lsn database_backup_lsn
from backuphistory bh1, backuphistory bh2
where UPPER(bh1.dbname) = UPPER(bh2.dbname)
  and bh2.I_backup_id = {0}
  and (bh1.I_backup_id = {0}
       or bh1.checkpoint_lsn = bh2.database_backup_lsn
      )
'";

            //选择一个完全、差异或文件组备份（从还原日志时使用）
            string restoreFromLogT = @"
exec master..vtdata '
select
  bh1.I_backup_id I_backup_id,
  bh1.B_encryption B_encrypted,
  case bh1.backup_type
    when ''D'' then ''数据库-完全''
    when ''I'' then ''数据库-差异''
    when ''F'' then ''文件(组)''
    when ''L'' then ''事务日志''
  end type,
  bh1.D_backup_start D_backup_start,
  bh1.filename filename,
  bh1.first_lsn first_lsn,
  bh1.last_lsn last_lsn,
  bh1.checkpoint_lsn checkpoint_lsn,
  bh1.database_backup_lsn database_backup_lsn
from backuphistory bh1, backuphistory bh2
where UPPER(bh1.dbname) = UPPER(bh2.dbname)
  and bh2.I_backup_id = {0}
  and (bh1.I_backup_id = {0}
       or bh1.backup_type = ''D'' and bh1.checkpoint_lsn = bh2.database_backup_lsn
      )
union
select
  I_backup_id,
  B_encryption B_encrypted,
  case backup_type
    when ''D'' then ''数据库-完全''
    when ''I'' then ''数据库-差异''
    when ''F'' then ''文件(组)''
    when ''L'' then ''事务日志''
  end type,
  D_backup_start,
  filename,
  first_lsn,
  last_lsn,
  checkpoint_lsn,
  database_backup_lsn
from backuphistory
where I_backup_id = (
    select bh1.I_backup_id
    from backuphistory bh1, backuphistory bh2
    where UPPER(bh1.dbname) = UPPER(bh2.dbname)
      and bh2.I_backup_id = {0}
      and bh1.backup_type = ''I'' and bh1.database_backup_lsn = bh2.database_backup_lsn
      and bh1.checkpoint_lsn <= bh2.last_lsn
    order by bh1.checkpoint_lsn desc limit 1
  )
union
select
  bh1.I_backup_id I_backup_id,
  bh1.B_encryption B_encrypted,
  case bh1.backup_type
    when ''D'' then ''数据库-完全''
    when ''I'' then ''数据库-差异''
    when ''F'' then ''文件(组)''
    when ''L'' then ''事务日志''
  end type,
  bh1.D_backup_start D_backup_start,
  bh1.filename filename,
  bh1.first_lsn first_lsn,
  bh1.last_lsn last_lsn,
  bh1.checkpoint_lsn checkpoint_lsn,
  bh1.database_backup_lsn database_backup_lsn
from backuphistory bh1, backuphistory bh2
where UPPER(bh1.dbname) = UPPER(bh2.dbname)
  and bh2.I_backup_id = {0}
  and bh1.backup_type = ''L''
  and bh1.database_backup_lsn = bh2.database_backup_lsn
  and bh1.last_lsn >= (
    select max(bh1.checkpoint_lsn)
    from backuphistory bh1, backuphistory bh2
    where UPPER(bh1.dbname) = UPPER(bh2.dbname)
      and bh2.I_backup_id = {0}
      and (bh1.backup_type = ''I'' and bh1.database_backup_lsn = bh2.database_backup_lsn
        and bh1.checkpoint_lsn <= bh2.last_lsn
        or bh1.backup_type = ''D'' and bh1.checkpoint_lsn = bh2.database_backup_lsn)
    )
  and bh1.last_lsn < bh2.last_lsn
'";

            // Picks the history query by the display type of the chosen set. A full or file(group)
            // set is restored alone. A differential also brings in the backup whose checkpoint_lsn
            // equals its database_backup_lsn. A log brings in its full base, the newest
            // differential on that base whose checkpoint_lsn does not pass the log's last_lsn, and
            // the earlier logs from that base point up to the chosen one. Any other type leaves
            // sql null, and the method returns null.
            string sql = null;
            System.Data.DataTable restore = null;

            switch (backupType)
            {
                case "数据库-完全":
                case "文件(组)":
                    sql = restoreF;
                    break;
                case "数据库-差异":
                    sql = restoreFromLogF;
                    break;
                case "事务日志":
                    sql = restoreFromLogT;
                    break;
            }

            if (sql != null)
            {
                restore = new DataTable();
                // The same backup ID fills every {0} placeholder, which appears several times in
                // the log query.
                datc.Execute(string.Format(sql, backupID), restore);

                // Every returned row is ticked for restore, and passwd starts empty; TableFileList
                // and RowHeader later pass a password with -P only when this column is not null.
                restore.Columns.Add("restore", System.Type.GetType("System.Boolean"));
                restore.Columns.Add("passwd", System.Type.GetType("System.String"));

                foreach (DataRow dr in restore.Rows)
                {
                    dr["restore"] = true;
                }
            }

            // Only a log chain needs trimming; the other types return the query result as it is.
            if (backupType != "事务日志")
            {
                return restore;
            }

            //做一些检查
            //至少要有两行返回
            if (restore.Rows.Count < 2)
            {
                return restore;
            }

            // With the view sorted newest first, index 0 is the chosen log and the last index is
            // the oldest row. That oldest row must be the full backup; if it is not, the chain is
            // returned untrimmed.
            DataView dv = new DataView(restore);
            dv.Sort = "backup_start DESC";
            //vtdata并不保证返回结果的顺序，故需排序
            if ((string)dv[dv.Count - 1]["type"] != "数据库-完全")
            {
                return restore;
            }

            // lastLSN marks how far the restored base already reaches: the differential's last_lsn
            // when the second-oldest row is a differential, otherwise the full backup's. LSNs are
            // left-padded to 25 digits so that string comparison orders them like numbers; for
            // example, "99" and "100" become ...0099 < ...0100.
            string lastLSN = null;
            if ((string)dv[dv.Count - 2]["type"] == "数据库-差异")
            {
                //倒数第二个备份是差异备份
                lastLSN = ((string)dv[dv.Count - 2]["last_lsn"]).PadLeft(25, '0');
            }
            else
            {
                //完全备份是最后一个日志
                lastLSN = ((string)dv[dv.Count - 1]["last_lsn"]).PadLeft(25, '0');
            }

            //备份记录中最早的备份一定从第一个日志对应的firstLSN开始
            string firstLSN = ((string)dv[0]["first_lsn"]).PadLeft(25, '0');

            //排除重叠日志之前的记录
            ArrayList markedArray = new ArrayList();
            // The walk goes from the newest log backwards. firstLSN is the start of the oldest log
            // kept so far. metLastLSN turns true once a kept log starts at or before lastLSN,
            // meaning the base plus the kept logs already cover the whole range.
            bool metLastLSN = false;    //lastLSN已被包含
            if (firstLSN.CompareTo(lastLSN) <= 0)
            {
                //表示基础备份和日志备份没有空隙（基础备份的后续日志已被包含）
                metLastLSN = true;
            }
            // Worked example: the full backup's last_lsn is 100, and the logs have first_lsn 150
            // (the chosen one), 90 and 50. firstLSN starts at 150 (> 100), so the 90 log is kept
            // and sets firstLSN to 90 ≤ 100. metLastLSN then turns true and the 50 log is marked;
            // the loop stops at the first row that is not a log.
            for (int i = 1; i < dv.Count; i++)
            {
                if ((string)dv[i]["type"] != "事务日志")
                {
                    break;
                }

                string LSN = ((string)dv[i]["first_lsn"]).PadLeft(25, '0');

                // A log is dropped if the base is already reached, or if it starts after the
                // oldest log kept so far, since a later log then already covers its start.
                if (metLastLSN || LSN.CompareTo(firstLSN) > 0)
                {
                    //如果基础备份后续日志已包含以后的日志备份
                    //或当前日志备份LSN大于已包含的日志备份，则排除之
                    markedArray.Add(dv[i].Row);
                }
                else
                {
                    //表示包含此日志备份
                    firstLSN = LSN;
                    if (firstLSN.CompareTo(lastLSN) <= 0)
                    {
                        //表示日志备份已延伸到基础备份有日志的部分
                        metLastLSN = true;
                    }
                }
            }

            // Rows are gathered first and removed after the loop, because removing rows from
            // restore while iterating the view over it would shift the view's indexes.
            foreach (DataRow dr in markedArray)
            {
                restore.Rows.Remove(dr);
            }
            markedArray.Clear();

            return restore;
        }

        /// <summary>
        /// Fills both server combo boxes with the root nodes of TreeListDB whose status is not
        /// STOPPED, NOTINSTALLED or EXPIRED. It preselects the server that owns the focused node: a
        /// level-0 node is used itself, and a deeper node is replaced by its parent.
        /// </summary>
        private void GetDefaultSrvList()
        {
            int index = 0;
            TreeListNode tn;
            if (frmMain.TreeListDB.FocusedNode == null)
            {
                tn = null;
            }
            else if (frmMain.TreeListDB.FocusedNode.Level == 0)
            {
                tn = frmMain.TreeListDB.FocusedNode;
            }
            else
            {
                tn = frmMain.TreeListDB.FocusedNode.ParentNode;
            }

            cbSqlServ.Items.Clear();
            cbSqlServ2.Items.Clear();
            foreach (TreeListNode tln in frmMain.TreeListDB.Nodes)
            {
                ServerInfo.InstanceStatus status = ((ServerInfo)tln.Tag).Status;
                //未启动的服务器不能管理
                if ((status != ServerInfo.InstanceStatus.STOPPED) && (status != ServerInfo.InstanceStatus.NOTINSTALLED) && (status != ServerInfo.InstanceStatus.EXPIRED))
                {
                    cbSqlServ.Items.Add(tln.GetValue(0));
                    cbSqlServ2.Items.Add(tln.GetValue(0));
                    if (tln.Equals(tn))
                    {
                        cbSqlServ.SelectedIndex = index;
                        cbSqlServ2.SelectedIndex = index;
                    }
                    // index counts only the servers added, so it always equals the position the
                    // item took in both combos even when stopped servers are skipped. When no node
                    // is focused, tn is null and no item is preselected.
                    index++;
                }
            }
        }

        /// <summary>
        /// Returns true only when dbName is found in TableDBInfo and none of the checks below
        /// match; a missing row counts as false. Rows.Find searches by the table's primary key.
        /// </summary>
        private bool DBShouldReplace(string dbName)
        {
            DataRow drDBInfo;
            drDBInfo = si.TableDBInfo.Rows.Find(dbName);
            if (drDBInfo == null)
            {
                return false;
            }

            if ((int)drDBInfo["RecoveryModel"] == 1)
            {
                return false;
            }

            //数据库是备用数据库或处于恢复状态
            if ((int)drDBInfo["IsInStandby"] == 1 || (int)drDBInfo["IsRestoring"] == 1)
            {
                return false;
            }

            return true;
        }

        //刷新日志列表，返回至少要还原一个日志
        private bool UpdateLogTimes()
        {
            // Rebuilds arLogTimes from the ticked rows of the grid that cbChooseFrom selects, in
            // ascending backup_start order. A differential replaces the last time already
            // collected instead of adding one, so a full at t1, a differential at t2 and a log at
            // t3 give [t2, t3]. A differential with nothing before it is added normally.
            arLogTimes.Clear();

            bool restoreLog = false;

            //将要还原的列表项添加到时间数组
            DataTable dtFileList =
                cbChooseFrom.SelectedIndex == 0
                    ? (DataTable)gridControlFileList.DataSource
                    : (DataTable)gridControlFileList2.DataSource;
            DataView dv =
                new DataView(dtFileList, "restore = true", "backup_start", DataViewRowState.CurrentRows);

            foreach (DataRowView drv in dv)
            {
                DataRow dr = drv.Row;
                if ((string)dr["type"] == "事务日志")
                {
                    restoreLog = true;
                }

                if ((string)dr["type"] == "数据库-差异" && arLogTimes.Count > 0)
                {
                    arLogTimes[arLogTimes.Count - 1] = dr["backup_start"];
                }
                else
                {
                    arLogTimes.Add(dr["backup_start"]);
                }
            }

            // The result is true if at least one ticked row is a transaction log; arLogTimes is
            // filled either way.
            return restoreLog;
        }

        /// <summary>
        /// Reads the header of one backup file through vtGetHeader, with single quotes in the path
        /// doubled for the quoted argument. It appends a row to dataTableFileList2 from the first
        /// header row only; an empty header result adds nothing and leaves the remove buttons as
        /// they were.
        /// </summary>
        private void AddFileToFileList(string file)
        {
            string strSQL = string.Format("exec master..vtGetHeader '-L \"{0}\"'", file == null ? null : file.Replace("'", "''"));

            DataTable headerTable = datc.Execute(strSQL);
            if (headerTable.Rows.Count < 1)
            {
                return;
            }
            DataRow dr = headerTable.Rows[0];

            DataRow newRow = dataTableFileList2.NewRow();
            newRow["encrypted"] = dr["Encrypted"];
            newRow["backup_start"] = dr["backup_start_date"];
            // Type letters map to the same display strings used by GetBackupSet and GetRestore,
            // which the consistency checks compare against. Any other letter shows as unknown, and
            // none of the type counters count it.
            switch ((string)dr["type"])
            {
                case "D":
                    newRow["type"] = "数据库-完全";
                    break;
                case "L":
                    newRow["type"] = "事务日志";
                    break;
                case "F":
                    newRow["type"] = "文件(组)";
                    break;
                case "I":
                    newRow["type"] = "数据库-差异";
                    break;
                default:
                    newRow["type"] = "未知";
                    break;
            }
            newRow["filename"] = file;
            newRow["first_lsn"] = dr["first_lsn"];
            newRow["last_lsn"] = dr["last_lsn"];
            newRow["checkpoint_lsn"] = dr["checkpoint_lsn"];
            newRow["database_backup_lsn"] = dr["database_backup_lsn"];
            newRow["database_name"] = dr["database_name"];

            dataTableFileList2.Rows.Add(newRow);
            // Once a row exists, both remove buttons become usable.
            btnRemove.Enabled = btnRemAll.Enabled = true;
        }

        //检查要还原的备份文件之间的一致性
        private void CheckFileListConsistency()
        {
            // dbName is reset and then taken from the first row, so after a clean pass it holds
            // the database the list belongs to; on a name mismatch it keeps the first name. Each
            // failing check writes label8, shows panelError and returns at once. Only the first
            // problem is therefore reported, and the LSN warning is not computed.
            dbName = null;

            int cntFull = 0;
            int cntDiff = 0;
            int cntFile = 0;
            DataRow drFull = null;
            DataRow drDiff = null;
            DataRow drLog = null;   //最早的事务备份

            panelWarning2.Visible = false;
            foreach (DataRow dr in dataTableFileList2.Rows)
            {
                if ((string)dr["type"] == "数据库-完全")
                {
                    drFull = dr;
                    cntFull++;
                }
                else if ((string)dr["type"] == "数据库-差异")
                {
                    drDiff = dr;
                    cntDiff++;
                }
                else if ((string)dr["type"] == "事务日志")
                {
                    // Only the earliest log by backup_start is kept, since the time checks below
                    // only compare the full and the differential against the first log.
                    if (drLog == null || (DateTime)drLog["backup_start"] > (DateTime)dr["backup_start"])
                    {
                        drLog = dr;
                    }
                }
                else if ((string)dr["type"] == "文件(组)")
                {
                    cntFile++;
                }

                if (dbName == null)
                {
                    dbName = (string)dr["database_name"];
                }
                else if (((string)dr["database_name"]).ToUpper() != dbName.ToUpper())
                {
                    label8.Text = string.Format("一次只能还原一个数据库，而列表中存在数据库 {0} 和 {1} 的备份文件！", dbName, (string)dr["database_name"]);
                    panelError.Visible = true;
                    return;
                }
            }
            if (cntFull > 1)
            {
                label8.Text = "一次只能还原一个数据库完全备份，而列表中存在多个完全备份！";
                panelError.Visible = true;
                return;
            }
            if (cntDiff > 1)
            {
                label8.Text = "一次只能还原一个数据库差异备份，而列表中存在多个差异备份！";
                panelError.Visible = true;
                return;
            }
            if (cntFile > 1)
            {
                label8.Text = "一次只能还原一个文件或文件组备份，而列表中存在多个文件或文件组备份！";
                panelError.Visible = true;
                return;
            }

            // A file(group) backup must be the only row in the list.
            if (cntFile > 0 && dataTableFileList2.Rows.Count > 1)
            {
                label8.Text = "文件或文件组备份不能和其它类型备份同时还原！";
                panelError.Visible = true;
                return;
            }

            // The order checks use backup_start; equal times also fail because of >=.
            if (drFull != null && drDiff != null && (DateTime)drFull["backup_start"] >= (DateTime)drDiff["backup_start"])
            {
                label8.Text = "完全备份必须早于差异备份！";
                panelError.Visible = true;
                return;
            }
            if (drFull != null && drLog != null && (DateTime)drFull["backup_start"] >= (DateTime)drLog["backup_start"])
            {
                label8.Text = "完全备份必须早于日志备份！";
                panelError.Visible = true;
                return;
            }
            if (drDiff != null && drLog != null && (DateTime)drDiff["backup_start"] >= (DateTime)drLog["backup_start"])
            {
                label8.Text = "差异备份必须早于日志备份！";
                panelError.Visible = true;
                return;
            }
            // panelError is hidden only after every check passes; an empty list passes all of
            // them.
            panelError.Visible = false;

            // 检查LSN的连续性
            string strWarning = CheckLSNConsistency(dataTableFileList2);
            // The warning panel was hidden at the top, so it only shows when this pass finds a gap
            // or an overlap.
            if (strWarning != null)
            {
                label18.Text = strWarning;
                panelWarning2.Visible = true;
            }
        }

        //检查TF的连续性，返回相应的报警信息
        private string CheckLSNConsistency(DataTable dtFileList)
        {
            // Checks a list of a full backup, an optional differential and logs, ordered by
            // backup_start, for LSN gaps and overlaps. It returns one warning text, or null when
            // none is found. An empty list or one that starts with a file(group) backup is not
            // checked; a list whose earliest entry is not a full backup gets the missing-full
            // warning.
            DataView dv = new DataView(dtFileList);
            dv.Sort = "backup_start";

            //在此的检查只对数据库备份进行
            if (dv.Count == 0 || dv[0]["type"] as string == "文件(组)")
            {
                return null;
            }

            string strResult = null;

            if ((string)dv[0]["type"] != "数据库-完全")
            {
                strResult = "缺少完全备份！";
                return strResult;
            }

            //只有完全备份一个备份集
            if (dv.Count == 1)
            {
                return null;
            }

            // baseLSN is how far the base restore reaches: the full backup's last_lsn, or the
            // differential's when one directly follows the full. Logs are checked from
            // startLogIndex on; a full alone, or a full plus a differential, needs no check.
            string baseLSN = ((string)dv[0]["last_lsn"]).PadLeft(25, '0');
            int startLogIndex = 1;
            if ((string)dv[1]["type"] == "数据库-差异")
            {
                //只有完全备份和差异备份两个备份集
                if (dv.Count == 2)
                {
                    return null;
                }

                startLogIndex++;
                
                //最后一个备份也应该检查
                //中间的备份都能至少部分连续
                //最后一个备份不能和差异备份(baseLSN)重叠（应该在还原中不出现）
                baseLSN = ((string)dv[1]["last_lsn"]).PadLeft(25, '0');
            }

            //FirstLSN[i]应该比LastLSN[i-1]大1，故检查FirstLSN[i]是否不大于LastLSN[i-1]即可
            //为保证第一个检查从最后一个日志开始，初始化来一个fistLSN

            string firstLSN = ((string)dv[dv.Count - 1]["first_lsn"]).PadLeft(25, '0');

            // Walks backwards from the second-newest backup; firstLSN holds the first_lsn of the
            // oldest backup still counted in the chain, starting with the newest. Example: full
            // last_lsn 100, log A 100–200, log B 200–300. firstLSN starts at 200; A's last_lsn of
            // 200 is not below it and A's first_lsn of 100 is not above it, so firstLSN becomes
            // 100. That is not above 100, so the result is null.
            for (int i = dv.Count - 2; i >= startLogIndex; i--)
            {
                //先和下一个备份的LSN进行检查
                string LSN = ((string)dv[i]["last_lsn"]).PadLeft(25, '0');
                string filename = (string)dv[i]["filename"];
                // Messages show only the file name after the last backslash; a path with no
                // backslash stays whole, since LastIndexOf returns -1.
                filename = filename.Remove(0, filename.LastIndexOf('\\') + 1);

                //和下一个备份不能连续的情况比较少见，但可能因BUG而发生
                if (LSN.CompareTo(firstLSN) < 0)
                {
                    // A backup that ends before the next counted one starts leaves a gap; a later
                    // step of the walk can overwrite this warning.
                    strResult = "事务日志备份 " + filename + " 与后续备份不连续，可能缺少备份文件！";
                }

                string firstLSN1 = ((string)dv[i]["first_lsn"]).PadLeft(25, '0');
                // A backup that starts after the next counted one is fully covered by it and is
                // skipped without moving firstLSN; this overlap warning is set only if no warning
                // exists yet.
                if (firstLSN1.CompareTo(firstLSN) > 0)
                {
                    if (strResult == null)
                    {
                        strResult = "事务日志备份 " + filename + " 与后续备份重叠，不需要进行恢复！";
                    }
                }
                else
                {
                    // When the counted chain already starts at or before baseLSN, this older log
                    // is not needed at all, so the walk stops with an overlap-with-base warning.
                    if (firstLSN.CompareTo(baseLSN) <= 0)
                    {
                        //此时后面的备份都应该被排除
                        strResult = "事务日志备份 " + filename + " 与基础备份重叠，不需要进行恢复！";
                        break;
                    }

                    firstLSN = firstLSN1;
                }
            }

            // After the walk, a chain that still starts above baseLSN leaves a gap after the base,
            // and this warning replaces any earlier one. In the example above with log A missing,
            // firstLSN stays at 200 > 100, and the full-backup gap warning is returned.
            if (firstLSN.CompareTo(baseLSN) > 0)
            {
                strResult = (startLogIndex == 1 ? "完全备份" : "差异备份") + "与日志备份不连续，可能缺少备份文件！";
            }

            return strResult;
        }

        /// <summary>
        /// Completion callback for the backup job started asynchronously. It recovers the
        /// StartJobDelegate from the AsyncResult to call EndInvoke, which yields the job's success
        /// flag and rethrows any exception the job raised. Only a successful job leads on to the
        /// target database check.
        /// </summary>
        private void BackupEndCallback(IAsyncResult ar)
        {
            FormMain.StartJobDelegate async = (FormMain.StartJobDelegate)((AsyncResult)ar).AsyncDelegate;
            bool bSuccess = async.EndInvoke(ar);

            if (bSuccess)
            {
                CheckDestDBStatus();
            }
        }

        //检查目标数据库状态，如果可还原，则提醒用户；
        //否则不进行检查
        private void CheckDestDBStatus()
        {
            // The callback may arrive off the UI thread, so the method runs itself again through
            // Invoke, which blocks until the UI thread has finished it, and then returns so the
            // body does not run twice.
            if (this.InvokeRequired)
            {
                this.Invoke(
                    new CheckDestDBStatusDelegate(CheckDestDBStatus)
                    );
                return;
            }

            bool bDBRestoreable = false;
            SqlDataReader sdr = null;
            // datc is locked for the whole query, so the reader is opened and closed while the
            // lock is held; the finally block releases the lock even when the query fails.
            Monitor.Enter(datc);
            try
            {
                // Single quotes in destDBName are doubled because the name is placed inside a
                // string literal three times.
                sdr = datc.ExecReader(
                    string.Format(
@"select 
  databasepropertyex('{0}', 'Recovery') Model,
  databaseproperty('{0}', 'IsInStandby') InStandby, 
  databasepropertyex('{0}', 'Status') Status
", destDBName == null ? null : destDBName.Replace("'", "''"))
                    );
                // The database counts as restorable under simple recovery, in standby, or with
                // RESTORING status. Any failure, such as a NULL from these functions for an
                // unknown database making GetString throw, is swallowed and leaves bDBRestoreable
                // false, so the warning box appears.
                sdr.Read();
                string strModel = sdr.GetString(0);
                int bInStandby = sdr.GetInt32(1);
                string strStatus = sdr.GetString(2);
                sdr.Close();
                //简单恢复模式、备用数据库或状态为RESTORING时可还原
                if (strModel == "SIMPLE" || bInStandby == 1 || strStatus == "RESTORING")
                {
                    bDBRestoreable = true;
                }
            }
            catch
            {
                //不响应错误
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
                Monitor.Exit(datc);
            }

            //已可还原
            if (bDBRestoreable)
            {
                // When the database is restorable, the backup button is disabled and label24 is
                // shown instead of the warning.
                btnBackup.Enabled = false;
                label24.Visible = true;
            }
            else
            {
                MessageBox.Show(this, "数据仍处于不可还原的状态。如果备份失败，请重新尝试备份操作！", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Lazily builds and caches a live view of the ticked rows in the grid chosen by
        /// cbChooseFrom, ascending by backup_start, so row 0 is the earliest selected backup. The
        /// cache stays bound to that table until the setter receives null; the next read then
        /// rebuilds it from the current choice.
        /// </summary>
        private DataView ViewBackupList
        {
            get
            {
                if (viewBackupList == null)
                {
                    DataTable dtFileList =
                        cbChooseFrom.SelectedIndex == 0
                            ? (DataTable)gridControlFileList.DataSource
                            : (DataTable)gridControlFileList2.DataSource;
                    viewBackupList = new DataView(dtFileList, "restore = true", "backup_start", DataViewRowState.CurrentRows);
                }
                return viewBackupList;
            }
            set
            {
                viewBackupList = value;
            }
        }

        /// <summary>
        /// Caches the RESTORE FILELISTONLY result for the earliest selected backup, read through
        /// vtbackup from the virtual device. With no selected rows it returns null without caching.
        /// </summary>
        private DataTable TableFileList
        {
            get
            {
                if (tableFileList == null)
                {
                    if (ViewBackupList.Count == 0)
                    {
                        return null;
                    }
                    string bakFile = (string)ViewBackupList[0]["filename"];
                    // A password is passed only when the row's passwd is not DBNull, and it is
                    // sent through Encrypt.EncryptString rather than as entered.
                    string bakPwd = ViewBackupList[0].Row.IsNull("passwd") ? null : (string)ViewBackupList[0]["passwd"];
                    try
                    {
                        Encrypt enc = new Encrypt();
                        // Two levels of quoting apply: single quotes in the path are doubled for
                        // the outer literal, and the doubled quotes around the device name become
                        // single quotes inside it.
                        string strSQL =
                            bakPwd == null
                                ?
    string.Format(
@"exec master..vtbackup '
-S ""RESTORE FILELISTONLY FROM VIRTUAL_DEVICE=''vtvdi''""
-L ""{0}""
'",
    bakFile.Replace("'", "''"))
                                :
    string.Format(
@"exec master..vtbackup '
-S ""RESTORE FILELISTONLY FROM VIRTUAL_DEVICE=''vtvdi''""
-L ""{0}""
-P ""{1}""
'",
    bakFile.Replace("'", "''"), enc.EncryptString(bakPwd));

                        tableFileList = datc.Execute(strSQL);
                    }
                    catch (Exception ex)
                    {
                        // On failure the error is shown and null is returned without caching, so
                        // the next read tries again.
                        MessageBox.Show(this, "无法获备份的文件列表：" + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return null;
                    }
                }
                return tableFileList;
            }
            set
            {
                // Replacing the cached table disposes the old one, unless the same instance is
                // assigned again; assigning null clears the cache and forces a reload.
                if (tableFileList != null && tableFileList != value)
                {
                    tableFileList.Dispose();
                }
                tableFileList = value;
            }
        }

        /// <summary>
        /// Same lazy pattern as TableFileList but with RESTORE HEADERONLY, keeping only the first
        /// header row. An empty result makes Rows[0] throw, which lands in the catch and returns
        /// null.
        /// </summary>
        private DataRow RowHeader
        {
            get
            {
                if (rowHeader == null)
                {
                    if (ViewBackupList.Count == 0)
                    {
                        return null;
                    }
                    string bakFile = (string)ViewBackupList[0]["filename"];
                    string bakPwd = ViewBackupList[0].Row.IsNull("passwd") ? null : (string)ViewBackupList[0]["passwd"];
                    try
                    {
                        Encrypt enc = new Encrypt();
                        string strSQL =
                            bakPwd == null
                                ?
    string.Format(
@"exec vtbackup '
-S ""RESTORE HEADERONLY FROM VIRTUAL_DEVICE = ''vtvdi''""
-L ""{0}""
'",
    bakFile.Replace("'", "''"))
                                :
    string.Format(
@"exec vtbackup '
-S ""RESTORE HEADERONLY FROM VIRTUAL_DEVICE = ''vtvdi''""
-L ""{0}""
-P ""{1}""
'",
    bakFile.Replace("'", "''"), enc.EncryptString(bakPwd));

                        rowHeader = datc.Execute(strSQL).Rows[0];
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, "无法获备份的文件列表：" + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return null;
                    }
                }
                return rowHeader;
            }
            // Unlike TableFileList, this setter disposes nothing; setting null makes the next read
            // query again.
            set
            {
                rowHeader = value;
            }
        }
    }
}
