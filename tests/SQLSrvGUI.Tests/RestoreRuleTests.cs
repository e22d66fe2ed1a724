/*
 * Exercises FormRecovery's private restore logic against the class's StubServer: the chain
 * GetRestore builds from the backup history, the warnings of CheckLSNConsistency, the errors and
 * warnings of CheckFileListConsistency, and the renaming done by UpdateTreeListFile. It also
 * covers the checks on the server and target pages and the script on the last page. MakeBackups
 * runs a fixed series of Sales, Inventory and Archive backups once, so the history's order, and
 * with it every expected chain, follows that list. Private members are reached through Ui.Get and
 * Ui.Call, and Set writes private fields by reflection.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Xunit;

namespace SQLSrvGUI.Tests
{
	/// <summary>The rules the restore jobs rest on: the chain from the history, the checks of a chain and of a file list, the renaming of files and the restore script.</summary>
	public class RestoreRuleTests : IClassFixture<StubServer>
	{
		/// <summary>
		/// Static, so the backups run only once even though each test starts a new main window on
		/// the class's shared server.
		/// </summary>
		private static bool made;

		/// <summary>Backups the cases below read, made once for this class's server.</summary>
		private static void MakeBackups(FormMain main)
		{
			if (made)
				return;
			// Each job is a target, extra options and a file name. The order fixes the Sales
			// history as full1, diff1, log1, full2, log2, diff2, log3, log4. The doubled quotes
			// inside the FILEGROUP targets sit inside a quoted string.
			string[][] jobs =
			{
				new[] { "DATABASE [Sales]", "", "s_full1" }, new[] { "DATABASE [Sales]", "DIFFERENTIAL, ", "s_diff1" },
				new[] { "LOG [Sales]", "", "s_log1" }, new[] { "DATABASE [Sales]", "", "s_full2" },
				new[] { "LOG [Sales]", "", "s_log2" }, new[] { "DATABASE [Sales]", "DIFFERENTIAL, ", "s_diff2" },
				new[] { "LOG [Sales]", "", "s_log3" }, new[] { "LOG [Sales]", "", "s_log4" },
				new[] { "DATABASE [Inventory]", "", "i_full" }, new[] { "DATABASE [Archive]", "", "a_full" },
				new[] { "DATABASE [Archive] FILEGROUP = ''PRIMARY'', FILEGROUP = ''SECONDARY''", "", "a_fg1" },
				new[] { "DATABASE [Archive] FILEGROUP = ''SECONDARY''", "", "a_fg2" },
			};
			foreach (string[] job in jobs)
				RestoreTests.Backup(main, job[0], job[1], @"D:\R\" + job[2] + ".vbf");
			// The only backup with a password, used by the decryption case of RestoreScript.
			RestoreTests.Backup(main, "DATABASE [Inventory]", "", @"D:\R\i_enc.vbf", "secret");
			made = true;
		}

		private static FormRecovery Open(FormMain main)
		{
			FormRecovery fr = new FormRecovery(main);
			fr.Show();
			return fr;
		}

		private static void Set(object o, string field, object value)
		{
			// Only FormRecovery's own private instance fields are found; a wrong name makes
			// GetField return null and the SetValue call throw.
			typeof(FormRecovery).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
		}

		private static string Files(DataTable t)
		{
			// Orders rows by start time and strips the five-character prefix and the extension, so
			// D:\R\s_full2.vbf becomes s_full2 in a comma-separated chain.
			return string.Join(",", t.Rows.Cast<DataRow>().OrderBy(r => (DateTime)r["backup_start"]).Select(r => ((string)r["filename"]).Substring(5).Replace(".vbf", "")));
		}

		/// <summary>GetRestore: the chain a history row needs (a log's chain starts at the latest differential, earlier logs left out).</summary>
		[Theory]
		[InlineData("Sales", "s_full2", "s_full2")]
		[InlineData("Sales", "s_diff2", "s_full2,s_diff2")]
		[InlineData("Sales", "s_log1", "s_full1,s_diff1,s_log1")]
		[InlineData("Sales", "s_log4", "s_full2,s_diff2,s_log3,s_log4")]
		public void RestoreChainFromHistory(string db, string file, string chain)
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain(db);
				MakeBackups(main);
				FormRecovery fr = Open(main);
				DataTable history = (DataTable)Ui.Get<GridControl>(fr, "gridControlBKHistory").DataSource;
				// The file name is matched in the raw backuphistory table, and the backup type is
				// taken from the grid row with the same backup_id.
				DataTable all = Ui.Get<DataAccessTierClass>(fr, "datc").Execute("exec master..vtdata 'select I_backup_id, filename from backuphistory'");
				DataRow row = all.Rows.Cast<DataRow>().Single(r => r["filename"] as string == @"D:\R\" + file + ".vbf");
				string type = (string)history.Rows.Cast<DataRow>().Single(r => (int)r["backup_id"] == (int)row["backup_id"])["type"];
				// GetRestore takes the id as a string. For s_log4 the chain starts at s_full2,
				// goes through the latest differential s_diff2 and leaves out s_log2, which lies
				// before it.
				DataTable t = (DataTable)Ui.Call(fr, "GetRestore", row["backup_id"].ToString(), type);
				Assert.Equal(chain, Files(t));
				// Every file of the returned chain must be marked to be restored.
				Assert.True(t.Rows.Cast<DataRow>().All(r => (bool)r["restore"]));
			});
		}

		/// <summary>CheckLSNConsistency: rows "type:first-last" in backup order; the warning it gives.</summary>
		[Theory]
		[InlineData("L:1-3", "缺少完全备份！")]
		[InlineData("D:1-2;I:3-4", null)]
		[InlineData("D:1-2;L:1-5;L:5-8", null)]
		[InlineData("D:5-6;L:8-10", "完全备份与日志备份不连续，可能缺少备份文件！")]
		[InlineData("D:1-2;I:5-6;L:8-10", "差异备份与日志备份不连续，可能缺少备份文件！")]
		[InlineData("D:1-2;L:1-5;L:7-9", "事务日志备份 f1.vbf 与后续备份不连续，可能缺少备份文件！")]
		[InlineData("D:1-2;L:1-6;L:4-6;L:3-8", "事务日志备份 f2.vbf 与后续备份重叠，不需要进行恢复！")]
		[InlineData("D:1-4;L:1-5;L:3-8", "事务日志备份 f1.vbf 与基础备份重叠，不需要进行恢复！")]
		public void LsnChainWarnings(string rows, string warning)
		{
			// The table is built from the case text: "D:1-2;L:1-5" becomes a full backup with LSNs
			// 1 to 2 and then a log from 1 to 5, one minute apart, in files f0.vbf, f1.vbf and so
			// on.
			DataTable t = new DataTable();
			t.Columns.Add("type", typeof(string));
			t.Columns.Add("backup_start", typeof(DateTime));
			t.Columns.Add("first_lsn", typeof(string));
			t.Columns.Add("last_lsn", typeof(string));
			t.Columns.Add("filename", typeof(string));
			string[] parts = rows.Split(';');
			for (int i = 0; i < parts.Length; i++)
			{
				string[] lsn = parts[i].Substring(2).Split('-');
				string type = parts[i][0] == 'D' ? "数据库-完全" : parts[i][0] == 'I' ? "数据库-差异" : "事务日志";
				// The row index gives both the minute and the file name, so the f1.vbf in a
				// warning names the second row.
				t.Rows.Add(type, new DateTime(2020, 1, 1).AddMinutes(i), lsn[0], lsn[1], @"D:\B\f" + i + ".vbf");
			}
			// The form is created without running its constructor, so the check runs on the table
			// alone, with no window or server.
			FormRecovery fr = (FormRecovery)FormatterServices.GetUninitializedObject(typeof(FormRecovery));
			// In "D:1-2;L:1-5;L:7-9" log f1 ends at LSN 5 and the next log starts at 7, so f1 is
			// reported as not continuous with what follows.
			Assert.Equal(warning, (string)Ui.Call(fr, "CheckLSNConsistency", t));
		}

		/// <summary>CheckFileListConsistency over the files added on page 1 (device/file): its error, else its LSN warning.</summary>
		[Theory]
		[InlineData("s_full1,i_full", "一次只能还原一个数据库，而列表中存在数据库 Sales 和 Inventory 的备份文件！")]
		[InlineData("s_full1,s_full2", "一次只能还原一个数据库完全备份，而列表中存在多个完全备份！")]
		[InlineData("s_diff1,s_diff2", "一次只能还原一个数据库差异备份，而列表中存在多个差异备份！")]
		[InlineData("a_fg1,a_fg2", "一次只能还原一个文件或文件组备份，而列表中存在多个文件或文件组备份！")]
		[InlineData("a_full,a_fg2", "文件或文件组备份不能和其它类型备份同时还原！")]
		[InlineData("s_full2,s_diff1", "完全备份必须早于差异备份！")]
		[InlineData("s_full2,s_log1", "完全备份必须早于日志备份！")]
		[InlineData("s_diff2,s_log2", "差异备份必须早于日志备份！")]
		[InlineData("s_full1,s_log3", "warning:完全备份与日志备份不连续，可能缺少备份文件！")]
		[InlineData("s_full2,s_diff2,s_log3,s_log4", null)]
		public void FileListChecks(string files, string message)
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Sales");
				MakeBackups(main);
				FormRecovery fr = Open(main);
				// Index 1 switches the source to adding backup files by name (device/file) instead
				// of picking from the history.
				Ui.Get<ComboBox>(fr, "cbChooseFrom").SelectedIndex = 1;
				foreach (string f in files.Split(','))
					Ui.Call(fr, "AddFileToFileList", @"D:\R\" + f + ".vbf");
				Ui.Call(fr, "CheckFileListConsistency");
				// An error shows in label8 on panelError and a warning in label18 on
				// panelWarning2, which gets a "warning:" prefix to tell the two apart; null means
				// neither panel is visible.
				string shown = Ui.Get<Panel>(fr, "panelError").Visible ? Ui.Get<Label>(fr, "label8").Text
					: Ui.Get<Panel>(fr, "panelWarning2").Visible ? "warning:" + Ui.Get<Label>(fr, "label18").Text : null;
				Assert.Equal(message, shown);
				// Next reaches page 3 when the list passes or only warns, and stays on page 0
				// after an error.
				Assert.Equal(message == null || message.StartsWith("warning:") ? 3 : 0, RestoreTests.Next(fr));
				if (RestoreTests.Page(fr) == 3)
					Ui.Click(fr, "btnBack");
				Assert.Equal(0, RestoreTests.Page(fr));
				// Removing all files empties the list and hides the error, and an empty list keeps
				// Next on page 0.
				Ui.Click(fr, "btnRemAll");
				Assert.Equal(0, Ui.Get<DataTable>(fr, "dataTableFileList2").Rows.Count);
				Assert.False(Ui.Get<Panel>(fr, "panelError").Visible);
				Assert.Equal(0, RestoreTests.Next(fr));
			});
		}

		/// <summary>UpdateTreeListFile: the file names a restore under another name gives (one counter for all files).</summary>
		[Theory]
		[InlineData("Sales", "Sales.mdf|Sales_log.ldf", "Copy.mdf|Copy_log.ldf")]
		[InlineData("Sales", "Sales_1.mdf|data.ndf|raw", "Copy_1.mdf|Copy_2.ndf|Copy_3")]
		[InlineData("Sales", @"D:\Sales\Sales.mdf|D:\SQLData\Sub\data.ndf", @"D:\Sales\Copy.mdf|D:\SQLData\Sub\Copy_1.ndf")]
		[InlineData("Copy", "Sales.mdf|raw", "Sales.mdf|raw")]
		public void FileNamesForNewDatabase(string dest, string names, string renamed)
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Sales");
				FormRecovery fr = Open(main);
				TreeList tl = Ui.Get<TreeList>(fr, "treeListFile");
				// Builds a file-group node with a PRIMARY child, under which there is one file
				// node per name, holding the name in column 1 and in Tag.
				TreeListNode group = tl.AppendNode(new object[] { "PRIMARY", "" }, tl.AppendNode(new object[] { "文件组", "" }, -1));
				foreach (string n in names.Split('|'))
					tl.AppendNode(new object[] { "f", n }, group).Tag = n;
				// When source and target are both Copy nothing is renamed. Otherwise a name
				// holding the database name has it replaced (Sales_log.ldf to Copy_log.ldf), and
				// other names take Copy_ with the next number while keeping their folder and
				// extension (raw to Copy_3).
				Set(fr, "dbName", dest == "Copy" ? "Copy" : "Sales");
				Set(fr, "destDBName", "Copy");
				Ui.Call(fr, "UpdateTreeListFile");
				Assert.Equal(renamed, string.Join("|", group.Nodes.Cast<TreeListNode>().Select(n => (string)n[1])));
				// The file-name column is read-only exactly when the files are being renamed for a
				// new database.
				Assert.Equal(dest != "Copy", Ui.Get<DevExpress.XtraTreeList.Columns.TreeListColumn>(fr, "treeListColumnFileName").OptionsColumn.ReadOnly);
			});
		}

		/// <summary>A server whose node has left the main tree is reported as deleted in either source's list.</summary>
		[Theory]
		[InlineData("cbSqlServ")]
		[InlineData("cbSqlServ2")]
		public void AServerNoLongerInTheMainTreeIsReportedDeleted(string list)
		{
			Ui.Run(delegate
			{
				FormRecovery fr = Open(Ui.StartMain("Sales"));
				ComboBox servers = Ui.Get<ComboBox>(fr, list);
				// Adding a name that no node of the main tree carries and selecting it makes the
				// form set the deleted-server error on that combo box.
				servers.SelectedIndex = servers.Items.Add(@"OLDHOST\GONE");
				Assert.Equal("该数据库服务器已被删除", Ui.Get<ErrorProvider>(fr, "errorProvider").GetError(servers));
			});
		}

		/// <summary>The target page: an existing name is refused only for a new database; over another database the log-tail page names that one.</summary>
		[Fact]
		public void TargetPageChecksTheNewNameAndTheTailPageNamesTheTarget()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Sales");
				MakeBackups(main);
				FormRecovery fr = Open(main);
				RestoreTests.PickHistory(fr, "数据库-完全");
				Assert.Equal(1, RestoreTests.Next(fr));
				// For a full backup, Next goes from page 1 straight to page 3, passing over page
				// 2.
				Assert.Equal(3, RestoreTests.Next(fr));
				Ui.Get<RadioButton>(fr, "rdBtnNewDB").Checked = true;
				Ui.Get<TextBox>(fr, "textBoxNewDB").Text = "Archive";
				// Archive already exists, so Next stays on page 3 and the name box carries the
				// error.
				Assert.Equal(3, RestoreTests.Next(fr));
				Assert.Equal("该数据库已存在", Ui.Get<ErrorProvider>(fr, "errorProvider").GetError(Ui.Get<TextBox>(fr, "textBoxNewDB")));
				Ui.Get<RadioButton>(fr, "rdBtnOverWrite").Checked = true;
				ComboBox target = Ui.Get<ComboBox>(fr, "cbDBToOW");
				target.SelectedIndex = target.FindStringExact("Archive");
				// Overwriting an existing database leads to page 4, whose text names the target,
				// Archive.
				Assert.Equal(4, RestoreTests.Next(fr));
				Assert.StartsWith("数据库Archive正在使用", Ui.Get<Label>(fr, "label14").Text);
			});
		}

		/// <summary>The restore script page 7 shows for one backup of the history and one choice on the pages before.</summary>
		[Theory]
		[InlineData("Archive", "a_full", "new", @"WITH MOVE ''Archive_Data'' TO ''D:\SQLData\ArchiveCopy.mdf'', MOVE ''Archive_Hist'' TO ''D:\SQLData\ArchiveCopy_Hist.ndf'', MOVE ''Archive_Log'' TO ''D:\SQLLogs\ArchiveCopy_log.ldf'', RECOVERY"" -L")]
		[InlineData("Inventory", "i_full", "norecovery", @"[Inventory] FROM VIRTUAL_DEVICE = ''vtvdi'' WITH NORECOVERY"" -L")]
		[InlineData("Inventory", "i_full", "standby", @"WITH STANDBY = ''D:\R\Undo_Inventory.dat''"" -L")]
		[InlineData("Inventory", "i_full", "mail", @"-L ""D:\R\i_full.vbf"" -M ""dba@example.com""'")]
		[InlineData("Inventory", "i_full", "mailfail", @"-L ""D:\R\i_full.vbf"" -m ""dba@example.com""'")]
		[InlineData("Inventory", "i_enc", "password", @"WITH RECOVERY"" -P ""{P}"" -L ""D:\R\i_enc.vbf""'")]
		[InlineData("Sales", "s_diff2", "discard", @"WITH REPLACE, NORECOVERY"" -L ""D:\R\s_full2.vbf""'")]
		[InlineData("Archive", "a_fg1", "primary", @"RESTORE DATABASE [Archive] FILEGROUP = ''PRIMARY'' FROM VIRTUAL_DEVICE = ''vtvdi'' WITH REPLACE, RECOVERY""")]
		public void RestoreScript(string db, string file, string choice, string expected)
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain(db);
				MakeBackups(main);
				FormRecovery fr = Open(main);
				DataTable all = Ui.Get<DataAccessTierClass>(fr, "datc").Execute("exec master..vtdata 'select I_backup_id, filename from backuphistory'");
				int id = (int)all.Rows.Cast<DataRow>().Single(r => r["filename"] as string == @"D:\R\" + file + ".vbf")["backup_id"];
				DevExpress.XtraGrid.Views.Grid.GridView gv = Ui.Get<DevExpress.XtraGrid.Views.Grid.GridView>(fr, "gridViewHistory");
				// Focusing the grid row with that backup_id and firing the click handler selects
				// the backup the way a user's click does.
				gv.FocusedRowHandle = Enumerable.Range(0, gv.RowCount).Single(i => (int)gv.GetDataRow(i)["backup_id"] == id);
				Ui.Call(fr, "gridViewHistory_Click", gv, EventArgs.Empty);
				Assert.Equal(1, RestoreTests.Next(fr));
				if (choice == "password")
				{
					// The encrypted backup is decrypted on page 1 with the password it was made
					// with.
					Ui.Get<TextBox>(fr, "textBoxDecrypt").Text = "secret";
					Ui.Click(fr, "btnDecrypt");
				}
				// Page 2 comes up here only for the file-group backup, and Next passes on from it
				// after the optional untick.
				if (RestoreTests.Next(fr) == 2)
				{
					if (choice == "primary")
					{
						// A click on the SECONDARY group (third row) unticks it with its file.
						TreeList tg = Ui.Get<TreeList>(fr, "treeListFileGroup");
						Func<string, int> prop = name => (int)typeof(TreeList).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tg);
						tg.FocusedNode = tg.Nodes[1];
						// The point is a third of the way across and two and a half row heights
						// below the tree's non-public RowsTop, which is the middle of the third
						// row.
						Ui.Call(fr, "treeListFileGroup_MouseUp", tg, new MouseEventArgs(MouseButtons.Left, 1, tg.Width / 3, prop("RowsTop") + prop("RowH") * 5 / 2, 0));
					}
					RestoreTests.Next(fr);
				}
				if (choice == "new")
				{
					Ui.Get<RadioButton>(fr, "rdBtnNewDB").Checked = true;
					Ui.Get<TextBox>(fr, "textBoxNewDB").Text = db + "Copy";
				}
				// Page 4 follows a restore over an existing database, and discarding the log tail
				// moves on from it.
				if (RestoreTests.Next(fr) == 4)
				{
					Ui.Get<RadioButton>(fr, "rdBtnDiscardLog").Checked = true;
					RestoreTests.Next(fr);
				}
				// Every case sets the recovery, standby and mail options from its choice;
				// "mailfail" also ticks chkSendOnlyFail, which turns -M into -m in the script.
				Ui.Get<RadioButton>(fr, "rbWithNoRecv").Checked = choice == "norecovery";
				Ui.Get<RadioButton>(fr, "rbStandby").Checked = choice == "standby";
				Ui.Get<CheckBox>(fr, "chkEmail").Checked = choice.StartsWith("mail");
				Ui.Get<TextBox>(fr, "txtEmailAddr").Text = "dba@example.com";
				Ui.Get<CheckBox>(fr, "chkSendOnlyFail").Checked = choice == "mailfail";
				Assert.Equal(6, RestoreTests.Next(fr));
				string script = Ui.Get<TextBox>(fr, "textBoxScript").Text;
				// {P} stands for the encrypted password. Contains pins only this part of the
				// script; the "discard" case shows that restoring s_diff2 starts from s_full2 with
				// REPLACE, NORECOVERY.
				Assert.Contains(expected.Replace("{P}", new Encrypt().EncryptString("secret")), script);
				// Script type 1 switches the text to the command line that starts with vtbackup
				// and -S.
				Ui.Get<ComboBox>(fr, "comboBoxScriptType").SelectedIndex = 1;
				Assert.StartsWith("vtbackup '-S \"RESTORE ", Ui.Get<TextBox>(fr, "textBoxScript").Text);
			});
		}
	}
}
