/*
 * Checks the exact backup script that FormBackup shows on its last wizard page (tab index 6) for
 * each backup type, selection and option. Each test opens FormMain on a database and drives the
 * wizard through BackupTests.WizardToSummary, with a hook that sets controls on chosen pages. It
 * then compares the textBoxScript text with a string built from the shared constants. The script
 * calls master..vtbackup with one single-quoted argument, so every quote inside it is doubled.
 * Switches such as -C, -P, -R, -l and -T are appended after the BACKUP statement according to the
 * options.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Xunit;

namespace SQLSrvGUI.Tests
{
	/// <summary>
	/// The engine script that page 7 builds for each backup type and option.
	/// </summary>
	public class BackupScriptTests : IClassFixture<StubServer>
	{
		/// <summary>
		/// Tail of every BACKUP statement under the default transfer size. The device name is in
		/// doubled quotes because it sits inside the procedure's single-quoted argument.
		/// </summary>
		private const string To = " TO VIRTUAL_DEVICE = ''vtvdi'' WITH BUFFERCOUNT = 4, MAXTRANSFERSIZE = 1048576";
		/// <summary>
		/// The -L switch with the default backup folder and name format. The placeholders are
		/// passed on unexpanded, so the expected script does not depend on the clock.
		/// </summary>
		private const string File_ = @" -L ""C:\Program Files\Microsoft SQL Server\MSSQL.1\MSSQL\Backup\<TYPE>_<INSTANCE>_<DATABASE>_<DATETIME>.vbf""";

		/// <summary>
		/// Reads the script shown for whichever script view cbScriptType has selected.
		/// </summary>
		private static string Script(FormBackup fb)
		{
			return Ui.Get<TextBox>(fb, "textBoxScript").Text;
		}

		[Fact]
		public void FullBackupScriptSummaryAndCommandLineView()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Sales");
				FormBackup fb = BackupTests.WizardToSummary(main, null);
				// Default options give compression level 1 (-C "1") and -R with overwrite left
				// ticked.
				string proc = @"master..vtbackup '-S ""BACKUP DATABASE [ Sales ]" + To + @""" -C ""1""" + File_ + " -R'";
				Assert.Equal(proc, Script(fb));
				ComboBox view = Ui.Get<ComboBox>(fb, "cbScriptType");
				// Index 1 is the command-line view: the same text without the leading "master..".
				view.SelectedIndex = 1;
				Assert.Equal(proc.Substring("master..".Length), Script(fb));
				// Switching back must restore the procedure form, so the view only changes
				// presentation and does not lose the script.
				view.SelectedIndex = 0;
				Assert.Equal(proc, Script(fb));

				TreeList summary = Ui.Get<TreeList>(fb, "treeListSummary");
				// Flattens the summary tree's second level into "label=value" rows. The top-level
				// nodes are only groups.
				string[] rows = summary.Nodes.Cast<TreeListNode>().SelectMany(n => n.Nodes.Cast<TreeListNode>()).Select(n => n[0] + "=" + n[1]).ToArray();
				Assert.Equal(new[] { @"SQL Server=VTHOST\SQL2005", "数据库=Sales", "备份类型=数据库-完全", "文件名=<TYPE>_<INSTANCE>_<DATABASE>_<DATETIME>.vbf",
					"备份位置=" + BackupTests.BackupDir, "镜像位置=无", "覆盖已存在的同名文件=是", "删除超过指定时间的文件=否", "备份前删除=否",
					"压缩=1", "加密=否", "检查备份文件=否", "发送通知邮件=否" }, rows);
			});
		}

		[Fact]
		public void DifferentialAndLogScripts()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Sales");
				// A full backup is run first, since the later differential and log scripts are
				// built against a database that has one.
				BackupTests.FullBackup(main, "Sales");

				FormBackup fb = BackupTests.WizardToSummary(main, (f, page) => { if (page == 1) BackupTests.SetType(f, "rdBtnDiff"); });
				Assert.Equal(@"master..vtbackup '-S ""BACKUP DATABASE [ Sales ]" + To + @", DIFFERENTIAL"" -C ""1""" + File_ + " -R'", Script(fb));

				// "截断事务日志" ticked (the default): a plain BACKUP LOG.
				fb = BackupTests.WizardToSummary(main, (f, page) => { if (page == 1) BackupTests.SetType(f, "rdBtnLog"); });
				// With truncation kept (SetType's default), the log script has no extra WITH
				// option.
				Assert.Equal(@"master..vtbackup '-S ""BACKUP LOG [ Sales ]" + To + @""" -C ""1""" + File_ + " -R'", Script(fb));
				// Nodes[0].Nodes[2] is the backup-type row in the summary's first group; its value
				// names the truncating log backup.
				Assert.Contains("事务日志(截断)", Ui.Get<TreeList>(fb, "treeListSummary").Nodes[0].Nodes[2][1].ToString());

				// Unticked: the log is kept, WITH NO_TRUNCATE.
				fb = BackupTests.WizardToSummary(main, (f, page) => { if (page == 1) BackupTests.SetType(f, "rdBtnLog", false); });
				Assert.Equal(@"master..vtbackup '-S ""BACKUP LOG [ Sales ]" + To + @", NO_TRUNCATE"" -C ""1""" + File_ + " -R'", Script(fb));
			});
		}

		[Fact]
		public void FileGroupScripts()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Archive");
				// Reruns the wizard for Archive as a file-group backup. It selects Archive on page
				// index 1 and hands page index 2 (the file-group tree) to the caller's action.
				Func<Action<FormBackup>, FormBackup> wizard = onFiles => BackupTests.WizardToSummary(main, (f, page) =>
				{
					if (page == 1)
					{
						BackupTests.SetType(f, "rdBtnFileGroup");
						BackupTests.ClickNode(f, "treeViewDB", BackupTests.DbNode(f, "Archive"));
					}
					if (page == 2)
						onFiles(f);
				});
				// Finds a top-level file-group node by the name in its first column.
				Func<FormBackup, string, TreeListNode> group = (f, name) =>
					Ui.Get<TreeList>(f, "treeListFileGroup").Nodes.Cast<TreeListNode>().First(n => (string)n[0] == name);

				// Page 3 lists the database's file groups with their files, all chosen.
				FormBackup fb = wizard(f =>
				{
					TreeList files = Ui.Get<TreeList>(f, "treeListFileGroup");
					Assert.Equal(new[] { "PRIMARY:Archive_Data", "SECONDARY:Archive_Hist" },
						files.Nodes.Cast<TreeListNode>().SelectMany(g => g.Nodes.Cast<TreeListNode>().Select(n => g[0] + ":" + n[0])).OrderBy(x => x));
					// ImageIndex 1 marks a group as wholly chosen; index 2 is set below for a
					// group chosen in part.
					Assert.All(files.Nodes.Cast<TreeListNode>(), g => Assert.Equal(1, g.ImageIndex));
				});
				string script = Script(fb);
				// Only the start, the pieces and the end are asserted, because the order of the
				// two FILEGROUP clauses is not fixed. The separator check confirms that a comma
				// joins them.
				Assert.StartsWith(@"master..vtbackup '-S ""BACKUP DATABASE [ Archive ] FILEGROUP = ''", script);
				Assert.Contains(" FILEGROUP = ''PRIMARY''", script);
				Assert.Contains(" FILEGROUP = ''SECONDARY''", script);
				Assert.Contains("''," + " FILEGROUP", script);
				Assert.EndsWith("''" + To + @""" -C ""1""" + File_ + " -R'", script);

				// One file group: the other one clicked off.
				fb = wizard(f => BackupTests.ClickNode(f, "treeListFileGroup", group(f, "PRIMARY")));
				Assert.Equal(@"master..vtbackup '-S ""BACKUP DATABASE [ Archive ] FILEGROUP = ''SECONDARY''" + To + @""" -C ""1""" + File_ + " -R'", Script(fb));

				// A group in part: only the files chosen in it (the seed's groups hold one file
				// each, so the part state is set as the tree shows it for a group of several).
				fb = wizard(f =>
				{
					BackupTests.ClickNode(f, "treeListFileGroup", group(f, "SECONDARY"));
					TreeListNode primary = group(f, "PRIMARY");
					// Both image indexes are set so the tree reads as a partial group whichever
					// state it checks. A partial group is scripted file by file with FILE =
					// instead of FILEGROUP =.
					primary.ImageIndex = primary.SelectImageIndex = 2;
				});
				Assert.Equal(@"master..vtbackup '-S ""BACKUP DATABASE [ Archive ] FILE = ''Archive_Data''" + To + @""" -C ""1""" + File_ + " -R'", Script(fb));
			});
		}

		[Fact]
		public void ExcludeAndSeveralDatabases()
		{
			Ui.Run(delegate
			{
				// With no database named, FormMain opens on the server, and the first root node is
				// focused so the wizard starts from the whole instance.
				FormMain main = Ui.StartMain(null);
				main.TreeListDB.FocusedNode = main.TreeListDB.Nodes[0];
				FormBackup fb = BackupTests.WizardToSummary(main, (f, page) =>
				{
					if (page == 1)
					{
						// With cbDB at index 1, clicking the root and then Sales yields an EXCLUDE
						// list that names Sales alone.
						Ui.Get<ComboBox>(f, "cbDB").SelectedIndex = 1;
						BackupTests.ClickNode(f, "treeViewDB", Ui.Get<TreeList>(f, "treeViewDB").Nodes[0]);
						BackupTests.ClickNode(f, "treeViewDB", BackupTests.DbNode(f, "Sales"));
					}
				});
				Assert.Equal(@"master..vtbackup '-S ""BACKUP DATABASE EXCLUDE [ Sales ]" + To + @""" -C ""1""" + File_ + " -R'", Script(fb));

				fb = BackupTests.WizardToSummary(main, (f, page) =>
				{
					if (page == 1)
						BackupTests.ClickNode(f, "treeViewDB", Ui.Get<TreeList>(f, "treeViewDB").Nodes[0].Nodes[1]);
					if (page == 4)
					{
						// Several databases: one name format for all, with <DATABASE>.
						Assert.True(Ui.Get<CheckBox>(f, "chkAutoName").Checked);
						// For several databases the automatic name is forced on and cannot be
						// unticked, so <DATABASE> stays in the file name.
						Assert.False(Ui.Get<CheckBox>(f, "chkAutoName").Enabled);
					}
				});
				Assert.Equal(@"master..vtbackup '-S ""BACKUP DATABASE [ Archive, Inventory, Sales ]" + To + @""" -C ""1""" + File_ + " -R'", Script(fb));
				// The summary reports the database count in place of a single database row.
				Assert.Contains("数据库数目=3", Ui.Get<TreeList>(fb, "treeListSummary").Nodes[0].Nodes.Cast<TreeListNode>().Select(n => n[0] + "=" + n[1]));
			});
		}

		[Fact]
		public void OptionsBecomeTheEngineArguments()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Inventory");
				string mirror = @"D:\Mirror";

				// Encrypted, not compressed, no overwrite, a smaller transfer size (a multiple of 64 KB).
				FormBackup fb = BackupTests.WizardToSummary(main, (f, page) =>
				{
					if (page == 4)
					{
						Ui.Get<CheckBox>(f, "chkOverWrite").Checked = false;
						// An entered 100 appears as MAXTRANSFERSIZE = 65536 in the expected
						// script, so the value is not written as typed.
						Ui.Get<NumericUpDown>(f, "UpDownMaxTransferSize").Value = 100;
					}
					if (page == 5)
					{
						Ui.Get<CheckBox>(f, "chkCompress").Checked = false;
						Ui.Get<CheckBox>(f, "chkEncrypt").Checked = true;
						Ui.Get<TextBox>(f, "txtPasswd").Text = Ui.Get<TextBox>(f, "txtComfirm").Text = "s3cret";
					}
				});
				// The expected password is computed with the same Encrypt class the form uses, so
				// only the placement of -P is checked.
				string password = new Encrypt().EncryptString("s3cret");
				// Without compression there is no -C, and with overwrite unticked there is no -R.
				// The encrypted password follows -P before the -L file.
				Assert.Equal(@"master..vtbackup '-S ""BACKUP DATABASE [ Inventory ] TO VIRTUAL_DEVICE = ''vtvdi'' WITH BUFFERCOUNT = 4, MAXTRANSFERSIZE = 65536"" -P """
					+ password + @"""" + File_ + "'", Script(fb));

				// Compression 9, verify, a mirror folder, old files deleted before (2 days), mail always.
				fb = BackupTests.WizardToSummary(main, (f, page) =>
				{
					if (page == 4)
					{
						Ui.Get<CheckBox>(f, "chkDel").Checked = true;
						Ui.Get<NumericUpDown>(f, "UpDownDay").Value = 2;
						// Two days with delete-before ticked becomes -T 48: the age is passed in
						// hours (2 × 24) with the upper-case switch.
						Ui.Get<CheckBox>(f, "chkDelBefBack").Checked = true;
					}
					if (page == 5)
					{
						Ui.Get<TrackBar>(f, "trackBarCompressRate").Value = 9;
						Ui.Get<CheckBox>(f, "chkVerity").Checked = true;
						Ui.Get<CheckBox>(f, "chkRedunct").Checked = true;
						Ui.Get<DevExpress.XtraEditors.ButtonEdit>(f, "bteCopyTo").Text = mirror;
						Ui.Get<CheckBox>(f, "chkEmail").Checked = true;
						Ui.Get<TextBox>(f, "txtEmailAddr").Text = "dba@example.com";
					}
				});
				// The trackbar gives -C "9", the mirror folder gains a trailing backslash after
				// -l, -V is the verify switch, and -M sends mail in every case.
				Assert.Equal(@"master..vtbackup '-S ""BACKUP DATABASE [ Inventory ]" + To + @""" -C ""9""" + File_
					+ @" -l ""D:\Mirror\"" -T 48 -V -R -M ""dba@example.com""'", Script(fb));

				// Old files deleted after the backup, counted in hours; mail on failure only.
				fb = BackupTests.WizardToSummary(main, (f, page) =>
				{
					if (page == 4)
					{
						Ui.Get<CheckBox>(f, "chkDel").Checked = true;
						Ui.Get<NumericUpDown>(f, "UpDownDay").Value = 5;
						// Unit index 1 takes the value as hours already, so 5 passes through as -t
						// 5. Lower-case -t is for deletion after the backup.
						Ui.Get<ComboBox>(f, "cbExpireUnit").SelectedIndex = 1;
					}
					if (page == 5)
					{
						Ui.Get<CheckBox>(f, "chkEmail").Checked = true;
						Ui.Get<CheckBox>(f, "chkSendOnlyFail").Checked = true;
						Ui.Get<TextBox>(f, "txtEmailAddr").Text = "dba@example.com";
					}
				});
				// Mail on failure only uses lower-case -m. With neither the mirror nor verify set,
				// -l and -V are absent.
				Assert.Equal(@"master..vtbackup '-S ""BACKUP DATABASE [ Inventory ]" + To + @""" -C ""1""" + File_
					+ @" -t 5 -R -m ""dba@example.com""'", Script(fb));
			});
		}
	}
}
